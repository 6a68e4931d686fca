/*
 * Maps each label colour type to the outline colour used for label effects. The table is built on
 * the first lookup and kept in a static field, so every later call reuses it instead of rebuilding
 * it.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 全ゲーム単位で使いまわされるColor定義。　必要になったら追加してください
/// </summary>
public class LSColorDefine
{
    /// <summary>
    /// LabelEffect用のカラーリスト
    /// </summary>
    static Dictionary<LabelColorType, Color> labelColorTable = null;
    /// <summary>
    /// Fills a local dictionary and assigns it to the static field only at the end, so the field
    /// stays null until every entry has been added.
    /// </summary>
    static void CreateLabelColorTable()
    {
        Dictionary<LabelColorType, Color> table = new Dictionary<LabelColorType, Color>();
        // Each Color32 takes red, green, blue and alpha as bytes from 0 to 255. It converts
        // implicitly to Color, whose components are those bytes divided by 255.
        table.Add(LabelColorType.TypeA, new Color32(50,25,11,255));
        table.Add(LabelColorType.TypeB, new Color32(142,98,98,255));
        table.Add(LabelColorType.TypeC, new Color32(255,255,255,255));
        table.Add(LabelColorType.TypeD, new Color32(174,53,41,255));
        table.Add(LabelColorType.TypeE, new Color32(208,80,15,255));
        table.Add(LabelColorType.TypeF, new Color32(13,150,115,255));
        table.Add(LabelColorType.TypeG, new Color32(249,69,111,255));
        table.Add(LabelColorType.TypeH, new Color32(230,126,34,255));
        table.Add(LabelColorType.TypeI, new Color32(255,0,0,255));
        table.Add(LabelColorType.TypeJ, new Color32(125,56,13,255));
        table.Add(LabelColorType.TypeK, new Color32(5,81,170,255));
        table.Add(LabelColorType.TypeL, new Color32(213,48,74,255));
        table.Add(LabelColorType.TypeM, new Color32(168,90,12,255));
        table.Add(LabelColorType.TypeN, new Color32(82,62,160,255));
        table.Add(LabelColorType.TypeO, new Color32(210,193,192,255));
        table.Add(LabelColorType.TypeP, new Color32(77,38,15,255));
        table.Add(LabelColorType.TypeQ, new Color32(255,62,98,255));
        table.Add(LabelColorType.TypeR, new Color32(224,199,159,255));
        table.Add(LabelColorType.TypeS, new Color32(188,83,19,255));
        table.Add(LabelColorType.TypeT, new Color32(36,65,149,255));
        table.Add(LabelColorType.TypeU, new Color32(194,61,61,255));
        table.Add(LabelColorType.TypeV, new Color32(115,123,119,255));
        table.Add(LabelColorType.TypeW, new Color32(94,167,106,255));
        table.Add(LabelColorType.TypeX, new Color32(221,159,17,255));
        table.Add(LabelColorType.TypeY, new Color32(227,255,128,255));
        table.Add(LabelColorType.TypeZ, new Color32(133,255,236,255));
        table.Add(LabelColorType.TypeA2, new Color32(255,203,128,255));
        table.Add(LabelColorType.TypeB2, new Color32(237,227,74,255));
        table.Add(LabelColorType.TypeC2, new Color32(220,131,236,255));
        table.Add(LabelColorType.TypeD2, new Color32(222,210,185,255));
        // This entry's alpha of 85 is the only one below 255 in the table, so its outline is drawn
        // partly transparent.
        table.Add(LabelColorType.TypeE2, new Color32(7,0,2,85));
        table.Add(LabelColorType.TypeF2, new Color32(162,207,219,255));
        table.Add(LabelColorType.TypeG2, new Color32(112,77,31,255));
        table.Add(LabelColorType.TypeH2, new Color32(70,31,18,255));
        table.Add(LabelColorType.TypeI2, new Color32(229,154,57,255));
        table.Add(LabelColorType.TypeJ2, new Color32(255,204,102,255));
        table.Add(LabelColorType.TypeK2, new Color32(51,0,0,255));
        table.Add(LabelColorType.TypeL2, new Color32(213,0,5,255));
        table.Add(LabelColorType.TypeM2, new Color32(238,165,209,255));
        table.Add(LabelColorType.TypeN2, new Color32(240,119,3,255));
        table.Add(LabelColorType.TypeO2, new Color32(0,0,0,255));
        table.Add(LabelColorType.TypeP2, new Color32(253,186,208,255));
        table.Add(LabelColorType.TypeQ2, new Color32(254,219,34,255));
        table.Add(LabelColorType.TypeR2, new Color32(160,209,255,255));
        table.Add(LabelColorType.TypeS2, new Color32(236,255,13,255));
        table.Add(LabelColorType.TypeT2, new Color32(113,91,54,255));
        table.Add(LabelColorType.TypeU2, new Color32(255,255,70,255));
        table.Add(LabelColorType.TypeV2, new Color32(58,32,10,255));
        table.Add(LabelColorType.TypeW2, new Color32(254,241,5,255));
        table.Add(LabelColorType.TypeX2, new Color32(154,107,2,255));
        // Dictionary.Add throws on a repeated key, so listing a type twice makes the first lookup
        // fail with an exception.
        table.Add(LabelColorType.TypePetWalk, new Color32(255,204,166,255));
        labelColorTable = table;
    }

    /// <summary>
    /// LabelColorTypeからラベルのエフェクトに使われるOutlineの色を取得する
    ///     LabelColorType自体が別の用途に使われてるので、色追加用のタイプの追加や、名前変更などはしないでください
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static Color GetLabelEffectColor(LabelColorType type)
    {
        // A null field means the table has not been built yet; it is created here once and reused
        // afterwards.
        if (labelColorTable == null)
        {
            CreateLabelColorTable();
        }
        // A type without an entry makes the indexer throw KeyNotFoundException rather than return
        // a default colour, so each new type needs a row in CreateLabelColorTable.
        return labelColorTable[type];
    }
}
