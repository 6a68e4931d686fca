/*
 * An NGUI label that takes its font from an LSUIFont, rebuilding the UIFont when the font is
 * assigned, when the label starts or is re-enabled, and when fonts finish loading.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LSUILabel : UILabel
{
    [HideInInspector]
    [SerializeField]
    private LSUIFont mLsFont;
    
    public LSUIFont font
    {
        get
        {
            return mLsFont;
        }
        set
        {
            if (mLsFont != value)
            {
                mLsFont = value;
                UpdateFont(false);
            }
        }
    }


    protected override void Awake()
    {
        UpdateFont(true);
        base.Awake();
    }

    /// <summary>
    /// With bypassProperty set, the UIFont is written straight into the mFont field instead of
    /// going through the base font setter; Awake uses this path.
    /// </summary>
    public void UpdateFont(bool bypassProperty = false)
    {
        UIFont uiFont;
        if(mLsFont == null)
        {
            uiFont = null;
        }
        else
        {
            uiFont = mLsFont.ToUIFont();
        }

        if(bypassProperty)
        {
            mFont = uiFont;
        }
        else
        {
            base.font = uiFont;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Reapplies the font only after the label has started, because OnStart covers the first
        // enable.
        if (mStarted)
        {
            UpdateFont(false);
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        UpdateFont(false);
    }

    void OnFontLoaded(LSFontManager fontManager)
    {
        UpdateFont(false);
    }
}
