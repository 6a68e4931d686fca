/*
 * Asset holding label styling (font, text and effect color types, effect style and distance,
 * optional spacing); on Awake the color field is filled from textColor through LSColorDefine.
 */
using UnityEngine;

public class LabelEffectData : ScriptableObject {

    public LSUIFont              defaultFont;
    public LabelColorType       textColor;
    public Color                color;
    public UILabel.Effect       effect;
    public LabelColorType       effectColor;
    public Vector2              effectDistance;
    public bool                 applySpacing;
    public int                  spacingWidth;
    public int                  spacingHeight;

    private void Awake () 
    {
        color = LSColorDefine.GetLabelEffectColor(textColor);
    }
}
