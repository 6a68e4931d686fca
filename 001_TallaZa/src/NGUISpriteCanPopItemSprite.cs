/*
 * Shows a collectible item through an NGUI UISprite whose image depends on the taps remaining, and
 * plays a tween on collection that reports back through the caller's callback.
 */
using System;
using UnityEngine;

public class NGUISpriteCanPopItemSprite : CanPopItemSpriteBase {
	[Tooltip("このアイテムの採取時に再生するTween")]
	[SerializeField]
	private UITweener collectingTween;
		
	[Tooltip("このアイテムのスプライトを表示するUISprite")]
	[SerializeField]
	private UISprite uiSprite;

	/// <summary>
	/// Swaps in the image for this sequenceIndex, then calls onPlayingFinished with this sprite
	/// when the restarted tween finishes.
	/// </summary>
	public override void PlayCollectingAnimation(int sequenceIndex, System.Action<CanPopItemSpriteBase> onPlayingFinished) {
		PauseWaitingToBeCollected(sequenceIndex);
		
		collectingTween.Reset();
		collectingTween.onFinished = (_) => {
			if(onPlayingFinished != null) {
				onPlayingFinished(this);	
			}
		};
		collectingTween.Play(true);
	}

	public override void PauseWaitingToBeCollected(int sequenceIndex) {
		// アイテムを取りきっていないら0スタートなのでスライス範囲判定用タップ数に+1してから数字を判定
		// tapNumのスタートは1、sequenceIndexのスタートは0

		#region 鉱石アイテムのスライス範囲判定対応
		int? imageSpriteId = null;

		var item = this.PlayerCanPopItem.MasterData;

		// Example: with MaxTapNum 3, sequenceIndex 0 gives 2 and ImageSpriteId3, and sequenceIndex
		// 2 gives 0 and ImageSpriteId. A result outside 0 to 2 throws.
		switch (this.PlayerCanPopItem.MaxTapNum - sequenceIndex - 1)
		{
			case 0:
				imageSpriteId = item.ImageSpriteId;
				break;
			case 1:
				if (item.ImageSpriteId2.HasValue)
				{
					imageSpriteId = item.ImageSpriteId2.Value;
				}
				break;
			case 2:
				if (item.ImageSpriteId3.HasValue)
				{
					imageSpriteId = item.ImageSpriteId3.Value;
				}
				break;
			default:
				//範囲チェック
				throw new IndexOutOfRangeException();
		}

		if (imageSpriteId == null)
		{
			//特定できないならエラーを出す
			throw new IndexOutOfRangeException();
		}

		Sprite visibleSpriteData = this.PlayerCanPopItem.Context.Sprites.Get(
			imageSpriteId.Value
		);
		#endregion

		// With no sprite data, the current image stays and only a warning is logged.
		if(visibleSpriteData == null) {
			Debug.LogWarning("Could not find sprite data with id: " + imageSpriteId);
			return;
		}

		visibleSpriteData.LoadWithSmartRefTo(uiSprite);
		uiSprite.MakePixelPerfect();
	}

	public override Bounds GetBounds() {
		var scale = uiSprite.cachedTransform.localScale;
		// Example: with pivotOffset zero, scale (100, 50) and position at the origin, the centre
		// is (50, -25) and the size equals the scale.
		var center = uiSprite.cachedTransform.localPosition + Vector3.Scale(scale, uiSprite.pivotOffset + new Vector2(0.5f, -0.5f));
		return new Bounds(center, scale);
	}

	public override bool ShouldPopItemIcon(int sequenceIndex) {
		// NGUISpriteの場合は表示物が常にアイテムのスプライトであるため、trueを返す
		return true;
	}

	void OnEnable() {
		if(uiSprite != null) {
			uiSprite.enabled = true;	
		}
	}

	void OnDisable() {
		if(uiSprite != null) {
			uiSprite.enabled = false;	
		}
	}
}
