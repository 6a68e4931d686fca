/*
 * Panel for range selection of floor or wallpaper lanes. It binds one mode object, gives its
 * target to the OK and Cancel buttons, shows the message matching the lane type, and closes when
 * the mode finishes. OK commits the mode and starts insert mode on the same target. Cancel, like
 * any close, cancels a mode that is still running.
 */
using System;
using System.Collections;
using UnityEngine;

public class LSRangeSelectionDecoPanel : SE9UIPanel
{
    [SerializeField]
    LSDecoControllButton uiOkButton;

    [SerializeField]
    LSDecoControllButton uiCancelButton;

    [SerializeField]
    GameObject uiWallpaperMessage;

    [SerializeField]
    GameObject uiFloorMessage;

    TallaZa.BuildingManagerMode.BuildingRangeSelectionMode rangeSelectionMode;

    protected override void Awake()
    {
        base.Awake();

        // Plain assignment replaces any earlier click handler on these buttons instead of adding
        // one.
        UIEventListener.Get(uiOkButton.gameObject).onClick = UIOkButton_OnClick;
        UIEventListener.Get(uiCancelButton.gameObject).onClick = UICancelButton_OnClick;
    }

    public void SetRangeSelectionMode(TallaZa.BuildingManagerMode.BuildingRangeSelectionMode rangeSelectionMode)
    {
        if (this.rangeSelectionMode != null)
        {
            // Only one mode may be bound between Resets; Reset clears the field and the button
            // targets.
            throw new InvalidOperationException("rangeSelectionMode already set.");
        }

        this.rangeSelectionMode = rangeSelectionMode;
        rangeSelectionMode.OnModeFinished += RangeSelectionMode_OnModeFinished;
        uiOkButton.Target = rangeSelectionMode.Target;
        uiCancelButton.Target = rangeSelectionMode.Target;

        var laneType = rangeSelectionMode.LaneType;
        // At most one message is shown: a Road lane shows the floor text, Wallpaper shows the
        // wallpaper text, and any other lane shows neither.
        uiFloorMessage.SetActive(laneType == BuildingLaneType.Road);
        uiWallpaperMessage.SetActive(laneType == BuildingLaneType.Wallpaper);
    }

    void RangeSelectionMode_OnModeFinished(TallaZa.BuildingManagerMode.IBuildingManagerMode sender)
    {
        // Close is called only while the panel is open or stocked, so a finish that arrives after
        // the panel has closed does nothing here.
        if (State == SE9UIWindowState.Opened || State == SE9UIWindowState.Opened || IsStocked)
        {
            Close();
        }
    }

    protected override IEnumerator OnShow()
    {
        // An open main menu is faded out first, before the base show runs.
        if (MainMenuController.Instance.IsMenuOpen())
        {
            MainMenuController.Instance.FadeOutMenu();
        }

        yield return StartCoroutine(base.OnShow());
    }

    public override void Reset()
    {
        if (rangeSelectionMode != null)
        {
            rangeSelectionMode.OnModeFinished -= RangeSelectionMode_OnModeFinished;
            rangeSelectionMode = null;
        }
        uiOkButton.Target = null;
        uiCancelButton.Target = null;

        base.Reset();
    }

    void UIOkButton_OnClick(GameObject sender)
    {
        if (rangeSelectionMode == null || rangeSelectionMode.IsFinished)
        {
            Debug.LogWarning("There are no open MoveMode.");
        }
        else
        {
            // The target is captured before Commit and handed to the insert mode afterwards.
            var target = rangeSelectionMode.Target;

            rangeSelectionMode.Commit();

            var buildingManager = BuildingManager.Instance;
            buildingManager.StartInsertMode(target, true);
        }

        Close();
    }

    void UICancelButton_OnClick(GameObject sender)
    {
        // Cancel relies on Close, which cancels the mode if it has not finished.
        Close();
    }

    public override void Close()
    {
        if (rangeSelectionMode != null && !rangeSelectionMode.IsFinished)
        {
            rangeSelectionMode.Cancel();
        }

        base.Close();
    }
}
