/*
 * Describes one Harapeko's visual assets: seven SsAnimation slots, a UI atlas and icon, display
 * scales, and tuning for the getting-up tween. GetAnimation maps an AnimationType to its slot.
 * CreateFromAssetBundle builds an instance from an asset bundle, returning either the bundle's own
 * serialized description or one assembled from animations looked up by fixed names.
 */
using UnityEngine;

/// <summary>Harapekoのアセット（モーションや状態に応じたアニメーションを持っている）</summary>
public class HarapekoAssetDescription : ScriptableObject
{
    /// <summary>
    /// Each slot is either serialized in a bundled description asset or filled by name in
    /// CreateFromAssetBundle; an empty slot makes GetAnimation return null for its type.
    /// </summary>
    public SsAnimation animationWalk;
    public SsAnimation animationRun;
    public SsAnimation animationDown1;
    public SsAnimation animationDown2;
    public SsAnimation animationDown3;
    public SsAnimation animationHappy;
    public SsAnimation animationGetUp;

    /// <summary>
    /// The name-based fallback in CreateFromAssetBundle never sets the atlas, icon, scales or tween
    /// settings, so those keep the defaults declared here, for example scaleOnUI 0.25.
    /// </summary>
    public UIAtlas atlas;
    public string iconSpriteName;
    public float scaleOnUI = 0.25f;
    public Vector2 shadowScale = new Vector2(600.0f, 100.0f);

    // ほかほかフィーバー着地後アニメーション用
    public float gettingUpTweenDelay = 0.6f;
    public float gettingUpTweenDuration = 0.6f;
    public float gettingUpTweenOffsetX = 150f;
    /// <summary>
    /// The default curve eases from value 0 at time 0 to value 1 at time 1.
    /// </summary>
    public AnimationCurve gettingUpTweenAnimationCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

    /// <summary>アニメーションタイプから対応するアニメーションを取得します</summary>
    /// <param name="animType">アニメーションタイプ</param>
    /// <returns>アニメーションタイプに対応したアニメーション。対応するアニメーションが無い場合は null を返します</returns>
    public SsAnimation GetAnimation(HarapekoData.AnimationType animType)
    {
        switch (animType) {
            case HarapekoData.AnimationType.Walk: return animationWalk;
            case HarapekoData.AnimationType.Run: return animationRun;
            case HarapekoData.AnimationType.Down1: return animationDown1;
            case HarapekoData.AnimationType.Down2: return animationDown2;
            case HarapekoData.AnimationType.Down3: return animationDown3;
            case HarapekoData.AnimationType.Happy: return animationHappy;
            case HarapekoData.AnimationType.GetUp: return animationGetUp;
            // Any type without a slot here yields null, including values outside the seven listed,
            // so callers must check the result.
            default: return null;
        }
    }

    /// <summary>アセットバンドルから Harapeko アセットを読み込んだ HarapekoAssetDescription を返します</summary>
    /// <param name="abRef">Harapeko のアセットを含む AssetBundle</param>
    /// <returns>生成した HarapekoAssetDescription</returns>
    /// <remarks>
    /// アセットバンドルに MainAsset の HarapekoAssetDescription が含まれる場合はそちらを返します。
    /// そうでない場合は他のアセットから生成した HarapekoAssetDescription を返します。
    /// </remarks>
    public static HarapekoAssetDescription CreateFromAssetBundle(SE9AssetBundleManager.AssetBundleRef abRef)
    {
        HarapekoAssetDescription assetDesc = abRef.LoadMainAsset<HarapekoAssetDescription>();
        if (assetDesc != null) {
            return assetDesc;
        }
        // Reached only when the bundle has no main description; the instance is created in memory
        // and filled from named animations.
        assetDesc = ScriptableObject.CreateInstance<HarapekoAssetDescription>();
        assetDesc.animationWalk = abRef.GetSsAnimation("walk_ssa");
        assetDesc.animationRun = abRef.GetSsAnimation("run_ssa");
        assetDesc.animationDown1 = abRef.GetSsAnimation("down1_ssa");
        assetDesc.animationDown2 = abRef.GetSsAnimation("down2_ssa");
        assetDesc.animationDown3 = abRef.GetSsAnimation("down3_ssa");
        assetDesc.animationHappy = abRef.GetSsAnimation("happy_ssa");
        assetDesc.animationGetUp = abRef.GetSsAnimation("getup_ssa");
        return assetDesc;
    }
}
