/*
 * Panel shown while a decoration is moved, bound to one BuildingMoveMode through SetMoveMode.
 * Position-change events from the mode toggle the OK button according to CanCommit. Finish events
 * close the panel. Closing cancels an unfinished mode. Reset removes both subscriptions and clears
 * the mode so it can be bound again.
 */
using TallaZa.BuildingManagerMode;
using UnityEngine;

public class LSMovingDecoPanel : LSDeploymentDecoPanelBase
{
    [SerializeField]
    GameObject uiMessage;
    [SerializeField]
    GameObject uiBackground;

    private BuildingMoveMode moveMode;

    /// <summary>
    /// Throws if a mode is already bound, so Reset must run between uses.
    /// </summary>
    public void SetMoveMode(BuildingMoveMode moveMode)
    {
        if (this.moveMode != null)
        {
            throw new System.InvalidOperationException("moveMode already set.");
        }
        this.moveMode = moveMode;
        moveMode.OnModeFinished += MoveMode_OnModeFinished;
        moveMode.OnPositionChanged += MoveMode_OnPositionChanged;

        SetTarget(moveMode.Target);

        // The OK button state is set right away, because OnPositionChanged only reports later
        // moves.
        UpdateOkButtonActive();
        // The message and background are shown only when the target is a range-selection target,
        // and hidden otherwise.
        if (moveMode.Target is IBuildingRangeSelectionModeTarget)
        {
            uiMessage.SetActive(true);
            uiBackground.SetActive(true);
        }
        else
        {
            uiMessage.SetActive(false);
            uiBackground.SetActive(false);
        }
    }

    private void MoveMode_OnModeFinished(IBuildingManagerMode sender)
    {
        if (State == SE9UIWindowState.Opened || State == SE9UIWindowState.Opening || IsStocked)
        {
            Close();
        }
    }

    private void MoveMode_OnPositionChanged(BuildingMoveMode sender)
    {
        UpdateOkButtonActive();
    }

    /// <summary>
    /// Reads moveMode, so it must only run while a mode is bound.
    /// </summary>
    private void UpdateOkButtonActive()
    {
        uiOkButton.gameObject.SetActive(moveMode.CanCommit());
    }

    public override void Reset()
    {
        if (moveMode != null)
        {
            moveMode.OnModeFinished -= MoveMode_OnModeFinished;
            moveMode.OnPositionChanged -= MoveMode_OnPositionChanged;
            moveMode = null;
        }
        base.Reset();
    }

    protected override void UIOkButton_OnClick(GameObject sender)
    {
        // A mode that has already finished just closes the panel with a warning.
        if (moveMode.IsFinished)
        {
            UnityEngine.Debug.LogWarning("There are no open MoveMode.");
            Close();
            return;
        }
        // When Commit returns false, the panel stays open so the player can keep adjusting the
        // position.
        if (moveMode.Commit())
        {
            Close();
        }
    }

    protected override void UICancelButton_OnClick(GameObject sender)
    {
        Close();
    }

    public override void Close()
    {
        if (moveMode != null && !moveMode.IsFinished)
        {
            moveMode.Cancel();
        }
        base.Close();
    }
}
