/*
 * Shows the confirmation panel that stays on screen while a building is placed after shopping or
 * moved, and ties its lifetime to one BuildingMoveMode. SetPanel binds the mode, subscribes to its
 * finish event, lays out the cancel and OK buttons by MovingType, fills the localized texts and
 * points every target follower at the mode's target. OK commits the mode. Closing the panel
 * cancels a mode that is still running, and a finishing mode closes the panel, so either side ends
 * the other. Reset unbinds the mode so the panel can be set again.
 */
using System.Collections;
using TallaZa.BuildingManagerMode;
using UnityEngine;

public class LSMovingBuildingPanel : LSBasePanel
{
    public enum MovingType
    {
        Shopping,
        Moving
    }

    [SerializeField]
    LSUILabel message;

    [SerializeField]
    LSUILabel subMessage;

    [SerializeField]
    UIButtonMessage uiOkButton;

    [SerializeField]
    UIButtonMessage uiCancelButton;

    [SerializeField]
    LSDeploymentTargetFollower[] targetFollowers;

    private BuildingMoveMode moveMode;

    private string MESSAGE_KEY = "BuildingMove_KonoBasyoDeIi";

    private string SUB_MESSAGE_KEY = "BuildingMove_IdouTap";

    /// <summary>
    /// The OK button moves to onPosition when the cancel button is shown (Moving) and to
    /// offPosition when it is hidden (Shopping). Only the x coordinate differs: 100 versus 0.
    /// </summary>
    private Vector3 onPosition = new Vector3(100, -190, 0);

    private Vector3 offPosition = new Vector3(0, -190, 0);

    protected override IEnumerator OnShow()
    {
        // An open main menu is faded out before the base show coroutine runs.
        if (MainMenuController.Instance.IsMenuOpen())
        {
			MainMenuController.Instance.FadeOutMenu();
        }
        yield return StartCoroutine(base.OnShow());
    }

    public override void Reset()
    {
        // Unsubscribing and clearing the field stops a mode from an earlier use from closing this
        // panel later. It also lets SetPanel run again, because SetPanel throws while a mode is
        // bound.
        if (moveMode != null)
        {
            moveMode.OnModeFinished -= MoveMode_OnModeFinished;
            moveMode = null;
        }
        base.Reset();
    }

    /// <summary>
    /// Precondition: the panel is fresh or has been Reset. A second call without Reset throws
    /// InvalidOperationException.
    /// </summary>
    public void SetPanel(BuildingMoveMode moveMode, MovingType type)
    {
        if (this.moveMode != null)
        {
            throw new System.InvalidOperationException("moveMode already set.");
        }
        this.moveMode = moveMode;
        moveMode.OnModeFinished += MoveMode_OnModeFinished;

        // Common setting
        switch (type)
        {
            // Both cases route the cancel button's click to CloseClick by name. Shopping hides the
            // button and Moving shows it.
            case MovingType.Shopping:
                SetButton(uiCancelButton, "CloseClick", false, offPosition);
                break;
            case MovingType.Moving:
                SetButton(uiCancelButton, "CloseClick", true, onPosition);
                break;
        }
        message.text = Localization.instance.Get(MESSAGE_KEY);
        subMessage.text = Localization.instance.Get(SUB_MESSAGE_KEY);

        foreach (var f in targetFollowers)
        {
            f.SetTarget(moveMode.Target);
        }
    }

    /// <summary>
    /// Close is called only while the panel is opened, opening or stocked, so a mode that finishes
    /// after the panel has closed does nothing. By then IsFinished is true, so Close does not
    /// cancel the mode again.
    /// </summary>
    private void MoveMode_OnModeFinished(IBuildingManagerMode sender)
    {
        if (State == SE9UIWindowState.Opened || State == SE9UIWindowState.Opening || IsStocked)
        {
            Close();
        }
    }

    /// <summary>
    /// The parameter named message is the button being configured, not the label field. The OK
    /// button's position is set here as a side effect of configuring the other button.
    /// </summary>
    private void SetButton(UIButtonMessage message, string methodName, bool isDisplay, Vector3 okButtonPosition)
    {
        message.target = gameObject;
        message.functionName = methodName;
        message.gameObject.SetActive(isDisplay);

        uiOkButton.transform.localPosition = okButtonPosition;
    }

    private void OkClick()
    {
        if (moveMode == null || moveMode.IsFinished)
        {
            UnityEngine.Debug.LogWarning("There are no open MoveMode.");
            Close();
            return;
        }
        // The panel does not close here. Closing is left to MoveMode_OnModeFinished.
        moveMode.Commit();
    }

    private void CloseClick()
    {
        Close();
    }

    public override void Close()
    {
        // The mode is cancelled before the base close so it is not left running once the panel is
        // gone. The IsFinished check skips a mode that has already committed or cancelled.
        if (moveMode != null && !moveMode.IsFinished)
        {
            moveMode.Cancel();
        }
        base.Close();
    }
}
