/*
 * Error overlap dialog whose single button raises OnClick with the dialog itself. Reset clears all
 * subscribers, so a reused dialog keeps no earlier handlers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TallaZa.Data;
using UnityEngine;

public class LSButtonIfCannotLaunchByMarbleErrorOverlap : SE9UIDialog
{
    public override void Reset()
    {
        OnClick = null;
        base.Reset();
    }


    /// <summary>
    /// ボタンがクリックされた（イベント用）
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
    public event Action<LSButtonIfCannotLaunchByMarbleErrorOverlap> OnClick;

    private void OnButtonClick(GameObject sender)
    {
        if (OnClick != null) {
            OnClick(this);
        }

    }
}
