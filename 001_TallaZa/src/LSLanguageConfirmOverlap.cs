/*
 * Confirms a chosen language. SetDialog stores it and puts its display name into a localized
 * message. OK opens an LSResetConfirmOverlap carrying that language and leaves this dialog open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LSLanguageConfirmOverlap : SE9UIOverlap
{
    public UISysFontLabel choiseLanguage;
    private LSUserLanguage language;

    public void SetDialog(LSUserLanguage language)
    {
        choiseLanguage.Text = String.Format(Localization.instance.Get("LaunguageConfirmOverlapMessageLabel2"), language.DisplayName);
        this.language = language;
    }

    void OkButton()
    {
        // 確認
        var resetDialog = SE9UIManager.CreateWindow<LSResetConfirmOverlap>(string.Empty, true);
        resetDialog.Language = language;
        SE9UIManager.ShowWindow(resetDialog, false, true);
    }

    public override void Close()
    {
        base.Close();
    }

    protected override IEnumerator OnShow()
    {
        return base.OnShow();
    }
}
