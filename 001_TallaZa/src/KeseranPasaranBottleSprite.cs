/*
 * Building sprite for a bottle whose animation is "playing" during a game session and "waiting"
 * otherwise. Changing InGameSession marks it for reload, and CopyParametersTo carries the flag to
 * another sprite of this type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SsSprite型のプレハブ化されたスプライトを構成するスクリプトにあたるが対象は期間イベント用のけせらんぱせらんのビン.
/// </summary>
[RequireComponent(typeof(SsSprite))]
public class KeseranPasaranBottleSprite : BuildingSpriteBase
{
    private bool _inGameSession;

    /// <summary>
    /// ミニゲーム中かどうかを取得/設定する.
    /// 変更すると, それに連鎖して変更されるべき状態を自動的にマークする.
    /// </summary>
    public bool InGameSession
    {
        get { return _inGameSession; }
        set
        {
            if (value != _inGameSession)
            {
                _inGameSession = value;
                this.changed = true;
            }
        }
    }

    public override void CopyParametersTo(BuildingSpriteBase target)
    {
        base.CopyParametersTo(target);
        var sprite = target as KeseranPasaranBottleSprite;
        if (sprite != null)
        {
            sprite.InGameSession = this.InGameSession;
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
        string stateKeyword = InGameSession ? "playing" : "waiting";
        // Generic name first, then the id-prefixed one; with Id 3 in a session this yields
        // "playing_ssa" then "3_playing_ssa".
        yield return string.Format("{0}_ssa", stateKeyword);
        yield return string.Format("{0}_{1}_ssa", Building.Id, stateKeyword);
    }
}
