using System;


using UnityEngine;

/// <summary>
/// ここに実装するSOの便宜的なクラス
/// </summary>
/// 
[Serializable]
public class SerializableGroupItem
{
    /// <summary>
    /// Values are used as array indices, so their order matters.
    /// </summary>
    public enum GroupEnumId
    {
        GrpA,
        GrpB,
        GrpC,
        GrpD
    }
    /// <summary>
    /// 吹きだし的な何かの配置するボタン本体
    /// </summary>
    public GameObject prefabSource;
    /// <summary>
    /// 序列的な数字
    /// </summary>
    public GroupEnumId groupId;
    /// <summary>
    /// 確率を割り出す
    /// </summary>
    public float percent;
    /// <summary>
    /// 名前
    /// </summary>
    public string name;
}
