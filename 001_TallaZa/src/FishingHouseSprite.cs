/*
 * Building sprite for a hut that can also drive a second SsSprite for a sign. Load runs the base
 * load and then loads the sign from the same building bundle. SetRendererActive shows and hides
 * the sign together with the main sprite. Unload clears the sign's animation before the base
 * releases the bundle.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SsSprite型のプレハブ化されたスプライトを構成するスクリプトにあたるが対象は釣り屋台.
/// </summary>
[RequireComponent(typeof(SsSprite))]
public class FishingHouseSprite : BuildingSpriteBase
{
    [SerializeField]
    [Tooltip("指定されるとそのSsSpriteへ看板用画像をロードする. 指定されない場合は何もしない.")]
    private SsSprite signSprite;

    /// <summary>
    /// アニメーション等をロードして適用する.
    /// </summary>
    protected override void Load()
    {
        // The base load uses the default fallback path; the sign load runs afterwards whatever the
        // base result.
        base.Load();
        
        LoadSignAnimation();
    }

    /// <summary>
    /// メッシュのプロパティ割当を外してからアセットバンドルリソースを開放する.
    /// </summary>
    public override void Unload()
    {
        // The sign is cleared first, while the bundle it came from is still referenced.
        if (signSprite != null)
        {
            signSprite.Animation = null;
        }

        base.Unload();
    }

    /// <summary>
    /// スプライトの描画状態を変更する.
    /// </summary>
    /// <param name="active"></param>
    protected override void SetRendererActive(bool active)
    {
        base.SetRendererActive(active);
        if (signSprite != null)
        {
            signSprite.enabled = active;
        }
    }

    /// <summary>
    /// 看板用画像のアニメーションをロードして適用する.
    /// </summary>
    /// <returns></returns>
    private bool LoadSignAnimation()
    {
        // With no sign sprite, or when the base load found no building bundle, the sign is skipped
        // without a log.
        if (signSprite == null || assetBundleRef == null)
            return false;

        bool loaded = false;

        // Generic sign name first, then the one prefixed with the building id.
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
        yield return "hut_ssa";
        yield return string.Format("{0}_hut_ssa", Building.Id);
    }
}
