/*
 * Deco version of the insert confirmation. SetInsertMode binds a BuildingInsertMode once and
 * passes its target to the base panel. The message, background and target followers show only when
 * that target supports range selection. OK commits the mode, and both OK and Cancel end in Close,
 * which cancels a mode that is still unfinished. A finishing mode closes the panel when it is open
 * or stocked, and Reset unsubscribes and clears the mode.
 */
using TallaZa.BuildingManagerMode;
using System;
using UnityEngine;

public class LSInsertDecoPanel : LSDeploymentDecoPanelBase
{
    [SerializeField]
    GameObject uiMessage;

    [SerializeField]
    GameObject uiBackground;

    [SerializeField]
    LSDeploymentTargetFollower[] targetFollowers;

    BuildingInsertMode insertMode;

    public void SetInsertMode(BuildingInsertMode insertMode)
    {
        if (this.insertMode != null)
        {
            throw new InvalidOperationException("insertMode already set.");
        }

        this.insertMode = insertMode;
        this.insertMode.OnModeFinished += InsertMode_OnModeFinished;

        // After the base panel gets the target, the as-cast below yields null for a target without
        // IBuildingRangeSelectionModeTarget, which selects the branch that hides the message,
        // background and followers.
        SetTarget(insertMode.Target);

        // check range seletion mode
        if ((insertMode.Target as IBuildingRangeSelectionModeTarget) != null) // is some reason, use explicit cast assignment got error.
        {
            uiMessage.SetActive(true);
            uiBackground.SetActive(true);

            foreach (LSDeploymentTargetFollower i in targetFollowers)
            {
                // このオブジェクトが非アクティブだと、アニメーションが実行できないので強制的にアクティブにする
                i.gameObject.SetActive(true);

                i.SetTarget(insertMode.Target);
            }
        }
        else
        {
            uiMessage.SetActive(false);
            uiBackground.SetActive(false);

            foreach (LSDeploymentTargetFollower i in targetFollowers)
            {
                i.gameObject.SetActive(false);
            }
        }
    }

    void InsertMode_OnModeFinished(IBuildingManagerMode sender)
    {
        if (this.State == SE9UIWindowState.Opened || this.State == SE9UIWindowState.Opened || this.IsStocked)
        {
            Close();
        }
    }

    public override void Reset()
    {
        if (this.insertMode != null)
        {
            // Unsubscribing before clearing lets SetInsertMode accept a new mode without the old
            // one still being able to close this panel.
            this.insertMode.OnModeFinished -= InsertMode_OnModeFinished;
            this.insertMode = null;
        }

        base.Reset();
    }

    protected override void UIOkButton_OnClick(GameObject sender)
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

    protected override void UICancelButton_OnClick(GameObject sender)
    {
        // Cancel depends on Close, which cancels the mode only if it has not already finished.
        Close();
    }

    public override void Close()
    {
        if (this.insertMode != null && !this.insertMode.IsFinished)
        {
            this.insertMode.Cancel();
        }

        base.Close();
    }
}
