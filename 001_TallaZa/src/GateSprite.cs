/*
 * Building sprite for an entrance gate that can also drive a second SsSprite for a sign. Load runs
 * the base load and then loads the sign from the building bundle. SetRendererActive shows and
 * hides the sign together with the main sprite. Unload clears the sign's animation before the base
 * releases the bundle.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SsSprite型のプレハブ化されたスプライトを構成するスクリプトにあたるが対象はゲート.
/// </summary>
[RequireComponent(typeof(SsSprite))]
public class GateSprite : BuildingSpriteBase
{
    [SerializeField]
    [Tooltip("指定されるとそのSsSpriteへ看板用画像をロードする. 指定されない場合は何もしない.")]
    private SsSprite signSprite;

    /// <summary>
    /// アニメーション等をロードして適用する.
    /// </summary>
    protected override void Load()
    {
        // The sign load runs after the base load whatever the base result.
        base.Load();
        
        LoadSignAnimation();
    }

    /// <summary>
    /// メッシュのプロパティ割当を外してからアセットバンドルリソースを開放する.
    /// </summary>
    public override void Unload()
    {
        if (signSprite != null)
        {
            signSprite.Animation = null;
        }

        base.Unload();
    }
    /// <summary>
    /// Keeps the sign's visibility in step with the main sprite.
    /// </summary>
    protected override void SetRendererActive(bool active)
    {
        base.SetRendererActive(active);
        if (signSprite != null)
        {
            signSprite.enabled = active;
        }
    }

    private bool LoadSignAnimation()
    {
        // With no sign sprite, or when the base load found no building bundle, the sign is skipped
        // without a log.
        if (signSprite == null || assetBundleRef == null)
            return false;

        bool loaded = false;

        var animationNames = new string[] {
            "sign_ssa",
            string.Format("{0}_sign_ssa", Building.Id)
        };
        foreach (var an in animationNames)
        {
            if (assetBundleRef.LoadSsAnimation(an, signSprite))
            {
                loaded = true;
                break;
            }
        }
        
        if (!loaded)
        {
            Debug.LogError("Failed to load animation of " + Building.Name);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 表示に応じたアニメーションファイル名のリストを返す.
    /// </summary>
    protected override IEnumerable<string> GetPossibleAnimationNames()
    {
        // Generic name first, then the id-prefixed one; with Id 4 this yields "entrance_ssa" then
        // "4_entrance_ssa".
        yield return "entrance_ssa";
        yield return string.Format("{0}_entrance_ssa", Building.Id);
    }
}
