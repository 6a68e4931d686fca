/*
 * Building sprite whose animation depends on whether the building has something to collect;
 * changing CanCollect marks it for reload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SsSprite型のプレハブ化されたスプライトを構成するスクリプトにあたるが対象は収穫建造物.
/// </summary>
[RequireComponent(typeof(SsSprite))]
public class CollectBuildingSprite : BuildingSpriteBase
{
    private bool _canCollect;

    /// <summary>
    /// この屋台に収穫可能なアイテムがあるかどうかを取得/設定する.
    /// 変更すると, それに連鎖して変更されるべき状態を自動的にマークする.
    /// </summary>
    public bool CanCollect
    {
        get { return _canCollect; }
        set
        {
            if (value != _canCollect)
            {
                _canCollect = value;
                this.changed = true;
            }
        }
    }

    public override void CopyParametersTo(BuildingSpriteBase target)
    {
        base.CopyParametersTo(target);
        // When the target is another sprite type, only the base properties are copied and a
        // warning is logged.
        var collect = target as CollectBuildingSprite;
        if (collect != null)
        {
            collect.CanCollect = this.CanCollect;
        }
        else
        {
            // ダウンキャストに失敗したので何もしない - そもそも通常は不正な状態.
            Debug.LogWarning("Type mismatch.");
        }
    }

    /// <summary>
    /// 表示に応じたアニメーションファイル名のリストを返す.
    /// </summary>
    protected override IEnumerable<string> GetPossibleAnimationNames()
    {
        string stateKeyword;
        if (!CanCollect)
            stateKeyword = "unavailable";
        else
            stateKeyword = "available";
        // Names run from most to least specific: state names before plain ones, each with a "1_"
        // form first and then the id-prefixed form. Example: Id 5 with CanCollect true gives
        // "1_available_ssa", "5_available_ssa", "1_ssa", "5_ssa".
        yield return string.Format("1_{0}_ssa", stateKeyword);
        yield return string.Format("{0}_{1}_ssa", Building.Id, stateKeyword);

        yield return "1_ssa";
        yield return string.Format("{0}_ssa", Building.Id);
    }
};
