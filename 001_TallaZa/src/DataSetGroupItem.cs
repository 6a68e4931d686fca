/*
 * Asset holding popup group items, the group order that fills result slots, and a total slot
 * count.
 */
using System.Collections.Generic;

using UnityEngine;

/**
 * Dataセットに使用する独自のクラスです
 * このエディター内で使用するのを推奨
 **/

public class DataSetGroupItem : ScriptableObject
{
    public int totalItemCount;
    // 実装したいゲーム序列リストを代入
    public SerializableGroupItem.GroupEnumId[] sectionFill;
    // 実装したい序列のリストを挿入
    public List<SerializableGroupItem> groupItem;
}
