/*
 * Panel bound to one building replace mode. It points each target follower at the mode's target,
 * closes when the mode finishes, and cancels an unfinished mode when closed. Reset unhooks the
 * mode so that another can be set.
 */
using System;
using UnityEngine;

public class LSReplaceBuildingPanel : SE9UIPanel
{
    [SerializeField]
    LSDeploymentTargetFollower[] targetFollowers;

    TallaZa.BuildingManagerMode.BuildingReplaceMode replaceMode;

    public void SetReplaceMode(TallaZa.BuildingManagerMode.BuildingReplaceMode replaceMode)
    {
        // Throws if a mode is already bound; Reset must run before another mode is bound.
        if (this.replaceMode != null)
        {
            throw new InvalidOperationException("replaceMode already set.");
        }

        this.replaceMode = replaceMode;
        this.replaceMode.OnModeFinished += ReplaceMode_OnModeFinished;

        // Every follower in the array gets the same target; an empty array sets none.
        foreach (var f in targetFollowers)
        {
            f.SetTarget(replaceMode.Target);
        }
    }

    public void ClosePanel()
    {
        Close();
    }

    public override void Reset()
    {
        if (replaceMode != null)
        {
            replaceMode.OnModeFinished -= ReplaceMode_OnModeFinished;
            replaceMode = null;
        }

        base.Reset();
    }

    public override void Close()
    {
        if (replaceMode != null && !replaceMode.IsFinished)
        {
            replaceMode.Cancel();
        }

        base.Close();
    }

    void ReplaceMode_OnModeFinished(TallaZa.BuildingManagerMode.IBuildingManagerMode sender)
    {
        // Close runs only while the panel is open or stocked.
        if (State == SE9UIWindowState.Opened || State == SE9UIWindowState.Opened || IsStocked)
        {
            Close();
        }
    }
}
