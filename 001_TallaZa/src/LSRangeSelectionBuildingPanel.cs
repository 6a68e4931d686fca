/*
 * Panel that drives a building range-selection mode. It binds to one mode object and closes itself
 * when that mode finishes. On OK it commits the selection and hands the same target to the
 * building manager's insert mode. Closing cancels a mode that is still running, and Reset unhooks
 * the mode so that a new one can be set.
 */
using System;
using UnityEngine;

public class LSRangeSelectionBuildingPanel : SE9UIPanel
{
    [SerializeField]
    GameObject uiOkButton;

    TallaZa.BuildingManagerMode.BuildingRangeSelectionMode rangeSelectionMode;

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(uiOkButton).onClick += UIOkButton_OnClick;
    }

    public void SetRangeSelectionMode(TallaZa.BuildingManagerMode.BuildingRangeSelectionMode rangeSelectionMode)
    {
        // Only one mode may be bound between Resets; a second call throws.
        if (this.rangeSelectionMode != null)
        {
            throw new InvalidOperationException("rangeSelectionMode already set.");
        }

        this.rangeSelectionMode = rangeSelectionMode;
        rangeSelectionMode.OnModeFinished += RangeSelectionMode_OnModeFinished;
    }

    void RangeSelectionMode_OnModeFinished(TallaZa.BuildingManagerMode.IBuildingManagerMode sender)
    {
        if (State == SE9UIWindowState.Opened || State == SE9UIWindowState.Opened || IsStocked)
        {
            Close();
        }
    }

    void UIOkButton_OnClick(GameObject sender)
    {
        if (rangeSelectionMode == null || rangeSelectionMode.IsFinished)
        {
            Debug.LogWarning("There are no open MoveMode.");
        }
        else
        {
            // The target is read before Commit and then passed to the insert mode.
            var target = rangeSelectionMode.Target;

            rangeSelectionMode.Commit();

            var buildingManager = BuildingManager.Instance;
            buildingManager.StartInsertMode(target, true);
        }

        // Close runs on both paths; it cancels the mode only if the mode has not finished.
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

    public override void Reset()
    {
        if (rangeSelectionMode != null)
        {
            // Unsubscribing here keeps the old mode's finish event from closing this panel once a
            // new mode is bound.
            rangeSelectionMode.OnModeFinished -= RangeSelectionMode_OnModeFinished;
            rangeSelectionMode = null;
        }

        base.Reset();
    }
}
