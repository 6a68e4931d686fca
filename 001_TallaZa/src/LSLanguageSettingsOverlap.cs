/*
 * A language picker. Awake sets the localized title and disables the button for the current
 * language, showing it with the BUTTON_NON_ACTIVE sprite. Choosing a language takes its 1-based
 * position in the available language list and opens the confirm dialog for that entry.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class LSLanguageSettingsOverlap : SE9UIOverlap
{
    const string BUTTON_NON_ACTIVE = "btn_orange_on";

    public LSUILabel titleLabel;
    public UIImageButton japaneseButton;
    public UIImageButton englishButton;
    public UIImageButton chineseButton;
    public UIImageButton thaiButton;


    protected override void Awake()
    {
        base.Awake();
        titleLabel.text = Localization.instance.Get("LanguageOverlapTitle");

        string lang = Localization.instance.currentLanguage;

        // Compared with the enum names, such as "ja". If the current language matches none of
        // them, all four buttons stay enabled.
        if (lang == LSUserLanguageCode.ja.ToString())
        {
            japaneseButton.disabledSprite = BUTTON_NON_ACTIVE;
            japaneseButton.isEnabled = false;

        }
        else if (lang == LSUserLanguageCode.en.ToString())
        {
            englishButton.disabledSprite = BUTTON_NON_ACTIVE;
            englishButton.isEnabled = false;
        }
        else if (lang == LSUserLanguageCode.zh_tw.ToString())
        {
            chineseButton.disabledSprite = BUTTON_NON_ACTIVE;
            chineseButton.isEnabled = false;
        }
        else if (lang == LSUserLanguageCode.th.ToString())
        {
            thaiButton.disabledSprite = BUTTON_NON_ACTIVE;
            thaiButton.isEnabled = false;
        }
    }

    protected override IEnumerator OnShow()
    {
        yield return StartCoroutine(base.OnShow());
    }

    void ChangeLanguageRequest(string languageType)
    {
        LSUserLanguage[] langList = LSUserLanguage.GetAllAvailableLanguages();
        // languageType is a 1-based number string; for example, "2" gives index 1 and so
        // langList[1]. When the list is empty, the dialog is shown without SetDialog being called.
        int listnum = int.Parse(languageType) - 1;
        var dialog = SE9UIManager.CreateWindow<LSLanguageConfirmOverlap>(string.Empty, true);
        if (langList.Length > 0)
        {
            dialog.SetDialog(langList[listnum]);
        }
        SE9UIManager.ShowWindow(dialog, false, true);
    }

    public override void Close()
    {
        base.Close();
    }
}
