/*
 * Localizes the sibling widget by key, setting a label's text, an input's default text or a
 * sprite's name, and relocalizes when the language changes or the component is re-enabled after
 * starting.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class LSUILocalize : MonoBehaviour
{
    public string key;
    
    private bool mStarted;
    private string mLanguage;
    
    /// <summary>
    /// Skips the work when the language has not changed since the last Localize call.
    /// </summary>
    void OnLocalize(Localization loc)
    {
        if (mLanguage != loc.currentLanguage)
        {
            Localize();
        }
    }
    
    void OnEnable()
    {
        if (mStarted && Localization.instance != null)
        {
            Localize();
        }
    }
    
    void Start()
    {
        mStarted = true;
        if (Localization.instance != null)
        {
            Localize();
        }
    }

    /// <summary>
    /// Resolves the key through Localization.instance, so that instance must exist; the callers
    /// check for it.
    /// </summary>
    public void Localize()
    {
        Localization loc = Localization.instance;
        
        UIWidget widget = GetComponent<UIWidget>();
        UILabel lbl = widget as UILabel;
        UISysFontLabel sysLabel = widget as UISysFontLabel;
        UISprite sp = widget as UISprite;
        
        // On the first run, when no key is set, a UILabel's current text becomes the key. A
        // UISysFontLabel gets no such fallback.
        if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null)
        {
            key = lbl.text;
        }
        
        string val = string.IsNullOrEmpty(key) ? string.Empty : loc.Get(key);
        
        if (lbl != null)
        {
            // When the label is the one inside a parent UIInput, the localized value becomes the
            // input's placeholder text instead of its text.
            UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);
            if (input != null && input.label == lbl)
            {
                input.defaultText = val;
            }
            else
            {
                lbl.text = val;
            }
        }
        else if (sysLabel != null)
        {
            UIInput input = NGUITools.FindInParents<UIInput>(sysLabel.gameObject);
            if (input != null && input.label == sysLabel)
            {
                input.defaultText = val;
            }
            else
            {
                sysLabel.Text = val;
            }
        }
        else if (sp != null)
        {
            // For sprites, the localized value is the sprite name.
            sp.spriteName = val;
            sp.MakePixelPerfect();
        }
        mLanguage = loc.currentLanguage;
    }
}
