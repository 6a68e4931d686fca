using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タブの縦と払いの大きさを指定します
/// </summary>
public class ShopMenuTabDefine : ScriptableObject
{
    /// <summary>
    /// 選択時の大きさ
    /// </summary>
    public Vector3 onSpriteSize = Vector3.zero;
    /// <summary>
    /// 非選択時のタブ
    /// </summary>
    public Vector3 offSpriteSize = Vector3.zero;

    /// <summary>
    /// そのシーンのタブ定義情報
    /// </summary>
    public List<SceneShopMenuTabDefine> tabDefineList = new List<SceneShopMenuTabDefine>();
}
