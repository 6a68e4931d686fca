/*
 * Plays a lucky-friend reward animation once and closes when it ends. The animation is loaded from
 * the asset bundle named by Reward.AssetBundleId, as the object named after the bundle plus
 * "_ssa". If that bundle is missing or not downloaded, the panel closes at once.
 */
using UnityEngine;
using System.Collections;

public class LSLuckyFriendRewardAnimationPanel : LSBasePanel
{
    public SsSprite rewardAnimation;

    public LuckyFriendReward Reward
    {
        get;
        set;
    }

    protected override IEnumerator OnShow()
    {
        var assetBundle = LSGameManager.GameContext.AssetBundleData.Get(Reward.AssetBundleId);
        if (assetBundle != null && assetBundle.IsDownloaded())
        {
            var anim = assetBundle.AssetBundleRef.GetObject<SsAnimation>(assetBundle.Name + "_ssa");
            rewardAnimation.Animation = anim;
            rewardAnimation.AnimFrame = 0;
            rewardAnimation.PlayCount = 1;
            rewardAnimation.Play();

            rewardAnimation.AnimationFinished += delegate(SsSprite _) {
                rewardAnimation.Animation = null;
                Close();
            };
        }
        else
        {
            Close();
        }

        yield return StartCoroutine(base.OnShow());
    }
}
