/*
 * Wraps a font type and size, and turns them into an NGUI UIFont backed by the font manager's
 * dynamic font.
 */
using UnityEngine;

public class LSUIFont : MonoBehaviour
{
    public int fontSize;
    public LSFontType fontType;

    private UIFont uiFont;

    /// <summary>
    /// The font stays null when there is no LSFontManager.
    /// </summary>
    public UIFont ToUIFont()
    {
        var fontManager = LSFontManager.Instance;
        Font font = null;
        if(fontManager != null)
        {
            font = fontManager.GetFont(fontType, true);
        }

        // The UIFont object is created once per LSUIFont and kept across scene loads; later calls
        // reuse it and only update its size and font.
        if(uiFont == null)
        {
            var name = "_UIFont [" + base.name + "]";
            var gameObject = new GameObject(name);
            DontDestroyOnLoad(gameObject);
            uiFont = gameObject.AddComponent<UIFont>();
        }
        uiFont.dynamicFontSize = fontSize;
        uiFont.dynamicFont = font;
        return uiFont;
    }
}
