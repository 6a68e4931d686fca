/*
 * Shows a lucky friend reward with its quantity, an icon picked by reward type, and an effect
 * animation from the reward's asset bundle. The layer order read in Awake is restored on Close, so
 * a raise made by SetOverOverlapParameter lasts only until the dialog closes.
 */
using TallaZa.Data;
using System.Collections;
using UnityEngine;

public class LSLuckyFriendRewardDialog : SE9UIDialog
{
	const string REWARD_NUM_TEXT_FORMAT = "x {0}";
	
	
	public UISprite rewardSprite;
	public LSUILabel rewardNumLabel;
	
	public LSSpriteImage spriteCoin;
	public LSSpriteImage spriteHeart;
	public LSSpriteImage spriteMarble;
	
	public SsSprite rewardEffectAnimation;

	private int originalDialogLayerOrder = 4;


	public LuckyFriendReward RewardData { get; set; }

	protected override void Awake()
	{
		base.Awake();
		this.originalDialogLayerOrder = GetLayer().order;
	}

	public void SetOverOverlapParameter()
	{
		//  次のダイアログへの遷移などの各種オーバーラップを防止するためのもの
		this.GetLayer().order = 999;
	}
	
	protected override IEnumerator OnShow()
	{
		// For a quantity of 3, the label reads "x 3".
		rewardNumLabel.text = string.Format(REWARD_NUM_TEXT_FORMAT, RewardData.RewardQuantity);

		var reward = RewardData.Reward;
		if (reward == null)
		{
			Debug.LogWarning("no rewards?");
		}
		else
		{
			ISpriteImage spriteReward = null;
			switch (reward.RewardType)
			{
				case LSReceivableRewardType.Coin:
					spriteReward = this.spriteCoin;
					break;
				case LSReceivableRewardType.Heart:
					spriteReward = this.spriteHeart;
					break;
				case LSReceivableRewardType.Item:
					// An item reward gets an icon only when it has a target id and its item is not
					// null. Otherwise, as with unknown types, the sprite keeps its current image.
					if (RewardData.RewardTargetId != null)
					{
						var targetItem = ((LSReceivableItemReward)reward).Item;
						spriteReward = targetItem == null ? null : targetItem.Sprite;
					}
					break;
				case LSReceivableRewardType.Marble:
					spriteReward = this.spriteMarble;
					break;
				default:
					Debug.Log("unknown type: " + reward.RewardType);
					break;
			}

			if (spriteReward != null)
			{
				rewardSprite.SetSpriteImage(spriteReward, true);
			}
		}

		var assetBundle = LSGameManager.GameContext.AssetBundleData.Get(RewardData.AssetBundleId);
		// The effect is loaded only from an already downloaded bundle, using the bundle name plus
		// "_effect_ssa", and starts at frame 0.
		if (assetBundle != null && assetBundle.IsDownloaded())
		{
			var anim = assetBundle.AssetBundleRef.GetObject<SsAnimation>(assetBundle.Name + "_effect_ssa");
			rewardEffectAnimation.Animation = anim;
			rewardEffectAnimation.AnimFrame = 0;
			rewardEffectAnimation.PlayCount = 0;
		}

		yield return StartCoroutine(base.OnShow());
	}

	public override void Close()
	{
		// アニメーションをとめないとソニックラグ発動、、、。
		rewardEffectAnimation.Animation = null;
		base.Close();

		this.GetLayer().order = originalDialogLayerOrder;
	}

	void Ok_Click(GameObject sender)
	{
		Close();
	}
}
