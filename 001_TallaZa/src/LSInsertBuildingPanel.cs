/*
 * Confirms or cancels a BuildingInsertMode from an OK button. SetInsertMode binds a mode once and
 * points each target follower at its target. OK commits the mode and closes, Close cancels the
 * mode if it is still unfinished, and a finishing mode closes the panel when it is open or
 * stocked. Reset unsubscribes and clears the mode so the panel can be bound again.
 */
using TallaZa.BuildingManagerMode;
using System;
using UnityEngine;

public class LSInsertBuildingPanel : SE9UIPanel
{
    [SerializeField]
    GameObject uiOkButton;

    [SerializeField]
    LSDeploymentTargetFollower[] targetFollowers;

    BuildingInsertMode insertMode;

    protected override void Awake()
    {
        UIEventListener.Get(uiOkButton).onClick += UIOkButton_OnClick;
    }

    public void SetInsertMode(BuildingInsertMode insertMode)
    {
        if (this.insertMode != null)
        {
            // Binding a second time without a Reset in between throws, so one panel never listens
            // to two modes.
            throw new InvalidOperationException("insertMode already set.");
        }

        this.insertMode = insertMode;
        this.insertMode.OnModeFinished += InsertMode_OnModeFinished;

        foreach (LSDeploymentTargetFollower i in targetFollowers)
        {
            i.SetTarget(insertMode.Target);
        }
    }

    void InsertMode_OnModeFinished(IBuildingManagerMode obj)
    {
        if (this.State == SE9UIWindowState.Opened || this.State == SE9UIWindowState.Opened || this.IsStocked)
        {
            Close();
        }
    }

    void UIOkButton_OnClick(GameObject sender)
    {
        if (this.insertMode == null || this.insertMode.IsFinished)
        {
            Debug.LogWarning("There are no open MoveMode.");
        }
        else
        {
            this.insertMode.Commit();
        }

        Close();
    }

    public override void Close()
    {
        // IsFinished is checked first so a mode that has already finished is not cancelled.
        if (this.insertMode != null && !this.insertMode.IsFinished)
        {
            this.insertMode.Cancel();
        }

        base.Close();
    }

    public override void Reset()
    {
        if (this.insertMode != null)
        {
            this.insertMode.OnModeFinished -= InsertMode_OnModeFinished;
            this.insertMode = null;
        }

        base.Reset();
    }
}
