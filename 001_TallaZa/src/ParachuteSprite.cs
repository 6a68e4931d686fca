/*
 * Building sprite for a balloon with an optional basket object whose UITexture is loaded from the
 * same bundle. Load runs the base load with warnings suppressed, and if no animation results it
 * tries "1_ssa" and records IsFallbackAnimationUsed. The basket is hidden when that flag is set;
 * otherwise it is shown with its texture. SetRendererActive and Unload also toggle and clear the
 * basket texture.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SsSprite型のプレハブ化されたスプライトを構成するスクリプトにあたるが対象は収穫アイテムを備える風船.
/// </summary>
[RequireComponent(typeof(SsSprite))]
public class ParachuteSprite : BuildingSpriteBase
{
    [SerializeField]
    [Tooltip("指定されるとそのSsSpriteへ看板用画像をロードする. 指定されない場合は何もしない.")]
    private GameObject basket;

    public GameObject Basket { get { return basket; } }

    public bool IsFallbackAnimationUsed { get; private set; }

    protected override void Load()
    {
        // The base regex fallback still runs; its warnings are suppressed because this method adds
        // its own attempt afterwards.
        Load(loadFallbackAnimationIfFailed:true, suppressWarningEvenIfFailed:true);
        if (ssSprite.Animation == null)
        {
            Debug.LogWarning("Failed to load correct animation. Use instead alternative.");
            if (assetBundleRef.LoadSsAnimation("1_ssa", ssSprite))
            {
                OnLoaded();
                loaded = true;
            }
            // Set whether or not "1_ssa" loaded. Clearing changed stops UpdateAnimation from
            // reloading until a property changes again.
            IsFallbackAnimationUsed = true;
            // room3のようにイベントフラグ等状態の切替条件がシビアな場合はもう少し調整が必要そう.
            changed = false;
        }
        else
        {
            IsFallbackAnimationUsed = false;
        }

        if (basket != null)
        {
            // The basket is shown only when a regular or base-fallback animation loaded.
            if (IsFallbackAnimationUsed)
            {
                basket.SetActive(false);
            }
            else
            {
                basket.SetActive(true);
                // 個別オブジェクトを作る手間暇とリソースサイズを考えてここで対応する.
                var uiTexture = basket.GetComponentInChildren<UITexture>();
                if (uiTexture != null)
                {
                    assetBundleRef.LoadTexture("parachute_basket", uiTexture);
                }
            }
        }
    }

    public override void Unload()
    {
        if (basket != null)
        {
            var uiTexture = basket.GetComponentInChildren<UITexture>();
            if (uiTexture != null)
            {
                // The texture is cleared before base.Unload may release the bundle it came from.
                uiTexture.mainTexture = null;
            }
        }
        base.Unload();
    }

    protected override void SetRendererActive(bool active)
    {
        base.SetRendererActive(active);
        if (basket != null)
        {
            // 個別オブジェクトを作る手間暇とリソースサイズを考えてここで対応する.
            var uiTexture = basket.GetComponentInChildren<UITexture>();
            if (uiTexture != null)
            {
                uiTexture.enabled = active;
            }
        }
    }

    /// <summary>
    /// 表示に応じたアニメーションファイル名のリストを返す.
    /// </summary>
    protected override IEnumerable<string> GetPossibleAnimationNames()
    {
        yield return "background_ssa";
        yield return string.Format("{0}_background_ssa", Building.Id);
        // The last candidate uses the literal 47 where the others use the building id, giving
        // "47_background_ssa".
        yield return string.Format("{0}_background_ssa", 47);
    }
}
