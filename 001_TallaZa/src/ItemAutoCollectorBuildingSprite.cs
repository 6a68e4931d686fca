/*
 * Building sprite for a building that gathers items over time; its animation follows a Motion
 * state and, while collecting, a progress value. Any change to Motion or CollectionProgress marks
 * the sprite changed, even within the same third of progress, so the next UpdateAnimation reloads.
 * GetPossibleAnimationNames maps the state to a keyword and yields a level-specific name before a
 * plain one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SsSprite型のプレハブ化されたスプライトを構成するスクリプトにあたるが対象は周期的にアイテムを収集する建造物.
/// (たいこの屋台, もののけのゆのみのこと)
/// </summary>
[RequireComponent(typeof(SsSprite))]
public class ItemAutoCollectorBuildingSprite : BuildingSpriteBase
{
    /// <summary>
    /// モーションの種別を示す.
    /// </summary>
    public enum Motions
    {
        Waiting,
        Collecting,
        CollectionDone,
        Recovering,
    };

    private Motions _motion;
    private float _collectionProgress;

    /// <summary>
    /// アイテム回収時のモーションを指定して取得/設定する. 設定すると, 連鎖して変更が必要な状態を自動的にマークする.
    /// </summary>
    public Motions Motion
    {
        get { return _motion; }
        set
        {
            if (value != _motion)
            {
                _motion = value;
                this.changed = true;
            }
        }
    }

    /// <summary>
    /// 次の自動収集アイテムまでの円グラフが表示されている前提でのその進捗を Motion==Collecting とした時に参照する.
    /// 取得/設定すると, それに連鎖して変更されるべき状態を自動的にマークする.
    /// </summary>
    public float CollectionProgress
    {
        get { return _collectionProgress; }
        set
        {
            if (value != _collectionProgress)
            {
                _collectionProgress = value;
                this.changed = true;
            }
        }
    }

    public override void CopyParametersTo(BuildingSpriteBase target)
    {
        base.CopyParametersTo(target);
        var autoCol = target as ItemAutoCollectorBuildingSprite;
        if (autoCol != null)
        {
            // Copies Motion on top of the base properties; targets of other types get a warning
            // instead.
            autoCol.Motion = this.Motion;
        }
        else
        {
            Debug.LogWarning("Type mismatch.");
        }
    }

    /// <summary>
    /// 設定されているモーション状態に応じたファイル名を返す.
    /// </summary>
    protected override IEnumerable<string> GetPossibleAnimationNames()
    {
        string motionKeyword;
        switch (Motion)
        {
            case Motions.Waiting:
                motionKeyword = "waiting";
                break;

            case Motions.Collecting:
                // Progress is split into thirds. 0.2 gives "collecting0" and 0.5 gives
                // "collecting1". 0.7 or anything higher, including values over 1, gives
                // "collecting2", and negative values give "collecting0".
                if (CollectionProgress < 0.33333334f)
                    motionKeyword = "collecting0";
                else if (CollectionProgress < 0.6666667f)
                    motionKeyword = "collecting1";
                else
                    motionKeyword = "collecting2";
                break;

            case Motions.CollectionDone:
                motionKeyword = "collection-done";
                break;

            case Motions.Recovering:
                motionKeyword = "recovering";
                break;

            // Reached only for a value cast outside the four members. Because the method is an
            // iterator, the exception surfaces when Load enumerates the names.
            default:
                throw new System.NotSupportedException();
        }

        // Level-specific name first; for example Level 2 while waiting gives "2_waiting_ssa", then
        // "waiting_ssa".
        yield return string.Format("{0}_{1}_ssa", Level, motionKeyword);
        yield return string.Format("{0}_ssa", motionKeyword);
    }
}
