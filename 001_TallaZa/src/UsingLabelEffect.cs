/*
 * Applies a LabelEffectData to the LSUILabel on the same object, on Awake and whenever Inspector
 * values change through OnValidate. GetLabelEffectDataToApply picks the asset for Localization's
 * current language (ja, en, zh_tw or th). It falls back to labelEffectData when there is no
 * localization, the language is unknown or its slot is empty. Apply then sets font, optional
 * pixel-perfect size, text color and effect style. When an effect is set it also writes effect
 * color and distance, and it writes spacing when enabled. With no asset at all it logs a warning,
 * but only during play.
 */
using UnityEngine;
using System.Collections.Generic;

// ラベルエフェクトをInspector上で設定して、
// Applyでシーンに反映するスクリプト
[AddComponentMenu("NGUI/UI/UsingLabelEffect")]
public class UsingLabelEffect : MonoBehaviour 
{
    /// <summary>
    /// Inspector用
    /// </summary>
    public bool applydefaultFontSize = true;
    /// <summary>
    /// Default asset, used whenever no language-specific asset applies.
    /// </summary>
    public LabelEffectData labelEffectData;
    public LabelEffectData jaLabelEffectData;
    public LabelEffectData enLabelEffectData;
    public LabelEffectData zhTwLabelEffectData;
    public LabelEffectData thLabelEffectData;

    /// <summary>
    /// 言語ごとのEffectData振り分け用
    /// </summary>
    private static Dictionary<string, int> LanguageToEffectDataType;

    private void Awake()
    {    
        Apply();
    }
    
    /// <summary>
    /// Runs in the editor when Inspector values change, so edits show without entering play mode.
    /// </summary>
    private void OnValidate()
    {
        Apply();
    }

    private void Apply()
    {
        // スクリプトが指定したラベルへ設定をApply
        var labelEffectToApply = GetLabelEffectDataToApply();
        if( labelEffectToApply != null )
        {
            // 文字色
            var textColor = LSColorDefine.GetLabelEffectColor( labelEffectToApply.textColor );

            var uiLabel = gameObject.GetComponent<LSUILabel>();
            if( uiLabel != null )
            {
                // フォント
                uiLabel.font = labelEffectToApply.defaultFont;
                
                // When enabled, the label is made pixel perfect after the font change; turn it off
                // to keep a hand-set size.
                if ( applydefaultFontSize ) 
                {
                    uiLabel.MakePixelPerfect( );
                }

                // 文字色
                uiLabel.color = textColor;

                // 縁取り、影
                uiLabel.effectStyle = labelEffectToApply.effect;

                // Effect color and distance are only written when some effect is set; with None,
                // the label's previous values stay.
                if ( uiLabel.effectStyle != UILabel.Effect.None )
                {
                    // 縁取り、影　色
                    uiLabel.effectColor = LSColorDefine.GetLabelEffectColor( labelEffectToApply.effectColor );
                    // 縁取り、影　位置
                    uiLabel.effectDistance = labelEffectToApply.effectDistance;
                }

                // With applySpacing off, the label's spacing settings are left as they were, not
                // switched off.
                if (labelEffectToApply.applySpacing) 
                {
                    uiLabel.applyReplaceFontSpacing = labelEffectToApply.applySpacing;
                    uiLabel.replaceFontSpacingX = labelEffectToApply.spacingWidth;
                    uiLabel.replaceFontSpacingY = labelEffectToApply.spacingHeight;
                }
            }
        }
        else
        {
            // エディタ起動時に毎回処理が起きるので、プレイ時間中のみログ表示する
            if ( Application.isPlaying )
            {
                var path = SE9Utility.Instance.GetGameObjectPath( gameObject );
                SE9Logger.LogWarning( string.Format( "Not Set LabelEffectData !!! : {0}", path ) );
            }
        }
    }

    // 現在の設定言語に合ったLabelEffectDataの取得
    public LabelEffectData GetLabelEffectDataToApply()
    {
        // The language lookup happens only when Localization.instance exists; a null result falls
        // through to the default asset.
        var locali = Localization.instance;

        LabelEffectData labelEffectToApply = null;
        // まずローカライズ情報が取れるなら言語ごとの設定を探す
        if( locali != null )
        {
            // ローカライズ言語用の設定を探す
            labelEffectToApply = GetLabelEffectDataOfLanguage( locali.currentLanguage );
        }

        // それでも設定を見つけられない時はデフォルトを設定する
        if( labelEffectToApply == null )
        {
            labelEffectToApply = labelEffectData;
        }
        return labelEffectToApply;
    }

    // 指定言語のLabelEffectDataの取得
    public LabelEffectData GetLabelEffectDataOfLanguage( string lang  )
    {
        if( lang == null )
        {
            return null;
        }

        // The map is static and built once on the first call, then shared by every instance.
        if( LanguageToEffectDataType == null )
        {
            LanguageToEffectDataType = new Dictionary<string, int>( 4 );
            LanguageToEffectDataType.Add( "ja", 0 );
            LanguageToEffectDataType.Add( "en", 1 );
            LanguageToEffectDataType.Add( "zh_tw", 2 );
            LanguageToEffectDataType.Add( "th", 3 );
        }

        int value;
        // Unknown language codes return null, so the caller uses the default.
        if( !LanguageToEffectDataType.TryGetValue( lang, out value ) )
        {
            return null;
        }

        // Each code maps to its own slot; an unassigned slot also returns null, which likewise
        // falls back to the default.
        switch( value )
        {
        // 日本
        case 0:
            return jaLabelEffectData;
        // 英語
        case 1:
            return enLabelEffectData;
        // 台湾
        case 2:
            return zhTwLabelEffectData;
        // タイ
        case 3:
            return thLabelEffectData;
        }
        return null;
    }
}
