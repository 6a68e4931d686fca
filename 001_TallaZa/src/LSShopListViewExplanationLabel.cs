/*
 * Applies a per-language font and maximum line count to the sibling LSUILabel, choosing them from
 * an inspector table keyed by the current localization language.
 */
using System;
using System.Linq;
using UnityEngine;

public class LSShopListViewExplanationLabel : MonoBehaviour
{
    [Serializable]
    public class LanguageData
    {
        public string lang;
        public LSUIFont font;
        public int maxLines;
    }

    public LanguageData[] languageData;
    private LSUILabel label;

    public string Text
    {
        get
        {
            return label == null ? string.Empty : label.text;
        }
        set
        {
            if (label != null)
            {
                label.text = value;
            }
        }
    }

    void Awake()
    {
        label = GetComponent<LSUILabel>();
        UpdateLabelSettings();
    }

    void OnEnable()
    {
        UpdateLabelSettings();
    }

    void OnFontLoaded(LSFontManager fontManager)
    {
        UpdateLabelSettings();
    }

    /// <summary>
    /// Does nothing when there is no label, no Localization instance, or no entry for the current
    /// language. Otherwise it applies the settings and resizes the label with MakePixelPerfect.
    /// </summary>
    public void UpdateLabelSettings()
    {
        if (label == null)
        {
            return;
        }

        var loc = Localization.instance;
        if (loc == null)
        {
            return;
        }
        // Only the first entry whose lang matches is used, so duplicate languages after it are
        // ignored.
        var data = languageData.FirstOrDefault(x => x.lang == loc.currentLanguage);
        if (data == null)
        {
            Debug.LogWarning("data to apply not found with language: " + loc.currentLanguage);
            return;
        }

        label.maxLineCount = data.maxLines;
        label.font = data.font;
        label.MakePixelPerfect();
    }

}
