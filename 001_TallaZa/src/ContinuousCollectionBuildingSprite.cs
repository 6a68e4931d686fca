/*
 * Building sprite that switches between "on" and "off" animations according to
 * IsContinuousCollectionModeEnabled. Changing the flag marks the sprite for reload, and
 * CopyParametersTo carries it to another sprite of the same type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SsSprite型のプレハブ化されたスプライトを構成するスクリプトにあたるが対象は連続収穫に対応した収穫建造物.
/// </summary>
[RequireComponent(typeof(SsSprite))]
public class ContinuousCollectionBuildingSprite : BuildingSpriteBase
{
    private bool _isContinuousCollectionModeEnabled;

    /// <summary>
    /// 連続収穫モードが有効かどうかを取得/設定する.
    /// 変更すると, それに連鎖して変更されるべき状態を自動的にマークする.
    /// </summary>
    public bool IsContinuousCollectionModeEnabled
    {
        get { return _isContinuousCollectionModeEnabled; }
        set
        {
            if (value != _isContinuousCollectionModeEnabled)
            {
                _isContinuousCollectionModeEnabled = value;
                this.changed = true;
            }
        }
    }

    public override void CopyParametersTo(BuildingSpriteBase target)
    {
        base.CopyParametersTo(target);
        // Targets of any other type get only the base properties and a warning.
        var collect = target as ContinuousCollectionBuildingSprite;
        if (collect != null)
        {
            collect.IsContinuousCollectionModeEnabled = this.IsContinuousCollectionModeEnabled;
        }
        else
        {
            Debug.LogWarning("Type mismatch.");
        }
    }

    /// <summary>
    /// 表示に応じたアニメーションファイル名のリストを返す.
    /// </summary>
    protected override IEnumerable<string> GetPossibleAnimationNames()
    {
        // Generic name first, then the id-prefixed one; with Id 7 and the mode off this yields
        // "off_ssa" then "7_off_ssa".
        var onoff = (IsContinuousCollectionModeEnabled) ? "on" : "off";
        yield return string.Format("{0}_ssa", onoff);
        yield return string.Format("{0}_{1}_ssa", Building.Id, onoff);
    }
};
