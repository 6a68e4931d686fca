/*
 * Drives one card in the gacha stamp-reward list, using the shared stamp reward table and the
 * player's stamp counts. The front face shows a bottle gauge of stamps gathered toward this
 * reward; once the reward is received, the back face shows the reward itself. ApplySettings caches
 * the shared data and calls SetView. PointCharge animates the gauge to the current count, then
 * either starts RecieveRewardItem's flip, which ends by asking ParentDialog to show the obtained
 * item, or asks ParentDialog for the result dialog. ResetFrontView flips a back face over to an
 * empty front, and all animations are coroutines timed with fixed waits and NGUI tweens.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

public class LSGachaStampChargeListViewItem : SE9UIListViewItem
{
	//初期状態が “カードオモテ面” のオブジェクト
	public GameObject frontCardObject;
	//カードオモテ面のコンテンツオブジェクト
	public GameObject frontContentsObject;
	//カードオモテ面のタイトルを表示するスプライトスライサー
	public UISprite frontItemNameSprite;
	//カードオモテ面の画像を表示するスプライトスライサー
	public UISprite frontrRewardItemSprite;
	//カードオモテ面に表示する数量を表示するラベル
	public LSUILabel frontRewardItemQuantityLabel;
	//カードオモテ面に表示するスタンプの累計ラベル
	public LSUILabel frontChargePointLabel;
	//カードオモテ面に表示する必要スタンプ数のラベル
	public LSUILabel frontRequiredPointLabel;
	//カードオモテ面に表示するスタンプ数を表すボトル前面のスプライトスライサー
	public UISprite bottoleFrontSprite;
	//カードオモテ面に表示するスタンプ数を表すボトル背面のスプライトスライサー
	public UISprite bottoleBackSprite;
	//初期状態が “カードウラ面” のオブジェクト
	public GameObject backCardObject;
	//カードウラ面のコンテンツオブジェクト,ボトルの画像を移動させボトルを隠すために使用する
	public GameObject backContentsObject;
	//カードウラ面に表示する報酬名のラベル
	public LSUILabel backRewardItemNameLabel;
	//カードウラ面に表示する報酬を表示するスプライトスライサー
	public UISprite backRewardItemSprite;
	//カードウラ面に表示する数量を表示するラベル
	public LSUILabel backRewardItemQuantityLabel;
	//カードウラ面に表示する白抜きで光ってみえるオブジェクト
	public GameObject backRewardGetObject;
	//反転アニメーション時にカードオブジェクトの影を表示するオブジェクト
	public GameObject cardshadowbOject;

	//報酬スプライト
	public LSSpriteImage spriteCoin;
	public LSSpriteImage spriteHeart;
	public LSSpriteImage spriteMarble;


	/// <summary>
	/// ApplySettings caches both from the game context, and every view method reads them, so
	/// ApplySettings must run before any of them.
	/// </summary>
	private StampRewardSet stampRewards = null;
	private PlayerStampCount playerStampCounts = null;

	/// <summary>
	/// The owning dialog sets this, and RecieveRewardItem and PointCharge call back into it, so it
	/// must be set before either runs.
	/// </summary>
	public LSGachaStampChargeListDialog ParentDialog { get; set; }
	public StampReward StampReward { get; set; }

	public override void ApplySettings ()
	{
		base.ApplySettings ();

		stampRewards = LSGameManager.GameContext.StampRewards;
		playerStampCounts = LSGameManager.GameContext.Street.PlayerStampCount;
		// This is a direct cast, so a value of another type under "STAMP_REWARD" throws instead of
		// yielding null.
		StampReward stampReward = (StampReward)this.Settings[ "STAMP_REWARD" ];
		this.StampReward = stampReward;

		SetView ();
	}

	public void SetView()
	{
		// Despite its name, this holds the stamp count at which the player last received a reward.
		// If it has reached this card's StampCounts, the card shows its back: last received 20
		// with a card at 20 shows the back, while a card at 30 shows the front.
		int requiredStampCount = playerStampCounts.LastReceivedRewardStampCounts;

		if ( requiredStampCount >= this.StampReward.StampCounts )
		{
			SetBackView ();
			frontCardObject.SetActive ( false );
			backCardObject.SetActive ( true );
		}
		else
		{
			SetFrontView ();
			frontCardObject.SetActive ( true );
			backCardObject.SetActive ( false );
		}
	}

	public void SetFrontView()
	{
		// rewardPointNum is the gauge's full size and previousRewardPoint the point the gauge
		// starts from, both looked up in the reward table by this card's StampCounts.
		int rewardPointNum = stampRewards.GetRewardPointNum ( this.StampReward.StampCounts );
		int previousRewardPoint = stampRewards.GetPreviousRewardPointNum ( this.StampReward.StampCounts );

		//表示用ポイントを見てみる(表示用現在ポイント = 現在ポイント%総必要ポイント)
		int playerStampPoint = playerStampCounts.StampCounts % stampRewards.GetAllPointNum();	
		//全部獲得済みの時の現在ポイント(01/31)はゼロでさらにもう一度貯めると(現在ポイント2/28)余りはゼロでさらに報酬対象点も現在点もゼロのため0となるので必要総数や現在値をセットする
		if( playerStampCounts.StampCounts != 0 &&  playerStampCounts.LastReceivedRewardStampCounts != 0 && playerStampPoint == 0) 
		{
			// With a table total of 30 and 60 stamps, 60 % 30 is 0. Because the player has stamps
			// and has received a reward, the point becomes a full round of 30 so cards read as
			// filled; a player with no stamps keeps 0.
			playerStampPoint = stampRewards.GetAllPointNum();
		}
		

		//ゲージ演出用の各種スプライトをマスターデータから呼び出す
		//ボトルの背面スプライトを設定
		LSSpriteImage backBottolSprite = (LSSpriteImage)this.StampReward.GaugeEmptySprite;
		// Each gauge sprite is optional, and when the master data has none the UISprite keeps
		// whatever it showed before.
		if ( backBottolSprite != null)
		{
			ISpriteImageExtension.SetSpriteImage( bottoleBackSprite, backBottolSprite, false );
		}

		//ボトル前面のスプライトを設定
		LSSpriteImage frontBottolSprite = (LSSpriteImage)this.StampReward.GaugeFullSprite;
		if ( frontBottolSprite != null)
		{
			ISpriteImageExtension.SetSpriteImage( bottoleFrontSprite, frontBottolSprite, false );
		}

		//ゲージの初期値が下でスタンプ数に従い下から徐々に溜まっていくようにする
		bottoleFrontSprite.type = UISprite.Type.Filled;
		bottoleFrontSprite.fillDirection = UISprite.FillDirection.Vertical;
		bottoleFrontSprite.invert = false;

		//表示上の”ポイント”部分のスプライトを設定
		LSSpriteImage spGaugeNameSprite = (LSSpriteImage)this.StampReward.GaugeLabelSprite;
		if ( spGaugeNameSprite != null)
		{
			ISpriteImageExtension.SetSpriteImage( frontItemNameSprite, spGaugeNameSprite, false );
		}

		frontRewardItemQuantityLabel.text = "Ｘ" + this.StampReward.RewardQuantity;
		frontRequiredPointLabel.text = rewardPointNum.ToString();

		// The wrapped point falls in exactly one of three bands. Example with previousRewardPoint
		// 10, StampCounts 20 and rewardPointNum 10: a point of 10 or less shows 0 and an empty
		// gauge, 14 shows 4 and a 0.4 fill, and 25 shows 10 and a full gauge.
		if ( playerStampPoint <= previousRewardPoint )
		{
			//前回の報酬からまだスタンプを溜めていない
			frontChargePointLabel.text = "0";
			//ゲージを空にする
			bottoleFrontSprite.fillAmount = 0;
		}
		else if ( previousRewardPoint < playerStampPoint && playerStampPoint <= this.StampReward.StampCounts)
		{
			//前回の報酬からどのくらいスタンプを溜めたか
			frontChargePointLabel.text = (playerStampPoint - previousRewardPoint).ToString();
			//溜めた分だけゲージを満たす
			bottoleFrontSprite.fillAmount = (playerStampPoint - previousRewardPoint)/(float)rewardPointNum;
		}
		else if ( playerStampPoint > this.StampReward.StampCounts)
		{
			// Past this card's threshold, the label is capped at rewardPointNum rather than
			// showing the raw difference.
			frontChargePointLabel.text = rewardPointNum.ToString();
			bottoleFrontSprite.fillAmount = 1;
		}

		SetRewardSpriteImage( frontrRewardItemSprite );
	}

	//カードの表面をリセットして再表示する
	public void ResetFrontView()
	{
		// This is the same setup as SetFrontView, but the gauge and charged count are forced to
		// zero whatever the player's stamps, so PointCharge can then animate up from an empty
		// gauge.
		int rewardPointNum = stampRewards.GetRewardPointNum ( this.StampReward.StampCounts );

		//ボトルの背面スプライトを設定
		LSSpriteImage backBottolSprite = (LSSpriteImage)this.StampReward.GaugeEmptySprite;
		if ( backBottolSprite != null)
		{
			ISpriteImageExtension.SetSpriteImage( bottoleBackSprite, backBottolSprite, false );
		}

		//ボトル前面のスプライトを設定
		LSSpriteImage frontBottolSprite = (LSSpriteImage)this.StampReward.GaugeFullSprite;
		if ( frontBottolSprite != null)
		{
			ISpriteImageExtension.SetSpriteImage( bottoleFrontSprite, frontBottolSprite, false );
		}

		//ゲージの初期値が下でスタンプ数に従い下から徐々に溜まっていくようにする
		bottoleFrontSprite.type = UISprite.Type.Filled;
		bottoleFrontSprite.fillDirection = UISprite.FillDirection.Vertical;
		bottoleFrontSprite.invert = false;
		bottoleFrontSprite.fillAmount = 0;

		//表示上の”ポイント”部分のスプライトを設定
		LSSpriteImage spGaugeNameSprite = (LSSpriteImage)this.StampReward.GaugeLabelSprite;
		if ( spGaugeNameSprite != null)
		{
			ISpriteImageExtension.SetSpriteImage( frontItemNameSprite, spGaugeNameSprite, false );
		}

		frontRewardItemQuantityLabel.text = "Ｘ" + this.StampReward.RewardQuantity;
		frontRequiredPointLabel.text = rewardPointNum.ToString();
		frontChargePointLabel.text = "0";

		SetRewardSpriteImage( frontrRewardItemSprite );

		// The back card is passed as frontObj, so this turns the currently shown back face away
		// and reveals the reset front.
		StartCoroutine ( PlayReverseCardAnimation ( backCardObject, frontCardObject ) );
	}


	/// <summary>
	/// Fills only the back face's contents; callers decide which card object is active.
	/// </summary>
	public void SetBackView()
	{
		backRewardItemNameLabel.text = GetRewardItemName();

		SetRewardSpriteImage(backRewardItemSprite);	

		backRewardItemQuantityLabel.text = "Ｘ" + this.StampReward.RewardQuantity.ToString();
	}
	
	/// <summary>
	/// The flip has two 0.7 s halves. First frontObj turns edge-on (90° about Y) while the shadow's
	/// x scale shrinks to 0; then backObj, started at 90°, turns to face forward while the shadow
	/// regains its scale. The final 1.2 s wait covers the 0.7 s tween plus 0.5 s, so action runs
	/// 1.9 s after the start.
	/// </summary>
	public IEnumerator PlayReverseCardAnimation( GameObject frontObj, GameObject backObj, System.Action action = null)
	{
		Quaternion defaultQuaternion = Quaternion.Euler ( 0.0f, 0.0f, 0.0f ) ;
		Quaternion tweenQuaternion = Quaternion.Euler ( 0.0f, 90.0f, 0.0f );
		// The shadow's scale is captured before any tween so the second half can restore it.
		Vector3 shadowScale = cardshadowbOject.transform.localScale;
		Vector3 tweenShadowScale = new Vector3 ( 0 , shadowScale.y , shadowScale.z );

		TweenRotation.Begin ( frontObj, 0.7f, tweenQuaternion );
		TweenScale.Begin ( cardshadowbOject, 0.7f, tweenShadowScale );
		yield return new WaitForSeconds( 0.7f );		

		// Snapping frontObj back to 0° leaves it upright for its next showing. Presetting backObj
		// to 90° matters because NGUI's TweenRotation.Begin tweens from the object's current
		// rotation, so the next tween starts edge-on.
		frontObj.transform.localRotation = defaultQuaternion;
		backObj.transform.localRotation = tweenQuaternion;

		frontObj.SetActive(false);
		backObj.SetActive(true);

		TweenRotation.Begin ( backObj, 0.7f, defaultQuaternion );
		TweenScale.Begin ( cardshadowbOject, 0.7f, shadowScale );
		
		yield return new WaitForSeconds( 1.2f );	
		if(action != null)
		{
			action();
		}
	}

	/// <summary>
	/// Both faces grow to 1.15 over 1.7 s while two quick flip cycles run, each turning front,
	/// back, front in four 0.15 s steps (1.2 s in all). A slow 0.5 s + 0.5 s flip then ends on
	/// backObj and the glow object pops in, so action is called after 1.2 + 1.0 + 0.2 + 0.1 + 0.5 =
	/// 3.0 s.
	/// </summary>
	public IEnumerator PlayRotationCardAnimation( GameObject frontObj, GameObject backObj, System.Action action = null )
	{
		Quaternion defaultQuaternion = Quaternion.Euler ( 0.0f, 0.0f, 0.0f ) ;
		Quaternion tweenQuaternion = Quaternion.Euler ( 0.0f, 90.0f, 0.0f );
		Vector3 defaultScale = new Vector3 ( 1.0f , 1.0f , 1.0f );
		Vector3 tweenScale = new Vector3 ( 1.15f , 1.15f , 1.0f );
		Vector3 tweenGetScale = new Vector3 ( 1.25f , 1.25f , 1.0f );
		Vector3 tweenGetSecondScale = new Vector3 ( 0.95f , 0.95f , 1.0f );
		int count = 0;

		// Shadow, glow and back contents are hidden so only bare card faces spin; all three are
		// reactivated after the final flip.
		cardshadowbOject.SetActive( false );
		backRewardGetObject.SetActive( false );
		backContentsObject.SetActive( false );
		frontObj.SetActive( true );
		backObj.SetActive( false );

		frontObj.transform.localScale = defaultScale;
		backObj.transform.localScale = defaultScale;
		TweenScale.Begin ( frontObj, 1.7f, tweenScale );
		TweenScale.Begin ( backObj, 1.7f, tweenScale );

		while( count < 2)
		{
			frontObj.transform.localRotation = defaultQuaternion;
			backObj.transform.localRotation = tweenQuaternion;
			TweenRotation.Begin ( frontObj, 0.15f, tweenQuaternion );
			yield return new WaitForSeconds( 0.15f );

			// The front contents are hidden from the first half-turn on, so the spinning front
			// stays empty until they are restored at the end.
			if( count == 0)
			{
				frontContentsObject.SetActive( false );
			}

			frontObj.SetActive(false);
			backObj.SetActive(true);

			TweenRotation.Begin ( backObj, 0.15f, defaultQuaternion );
			yield return new WaitForSeconds( 0.15f );

			frontObj.SetActive(false);
			backObj.SetActive(true);
			TweenRotation.Begin ( backObj, 0.15f, tweenQuaternion );
			yield return new WaitForSeconds( 0.15f );

			frontObj.SetActive(true);
			backObj.SetActive(false);			
			TweenRotation.Begin ( frontObj, 0.15f, defaultQuaternion );

			yield return new WaitForSeconds( 0.15f );
			count++;
		}

		TweenRotation.Begin ( frontObj, 0.5f, tweenQuaternion );

		yield return new WaitForSeconds( 0.5f );
		frontObj.SetActive(false);
		backObj.SetActive(true);
		TweenRotation.Begin ( backObj, 0.5f, defaultQuaternion );

		// This starts at 1.7 s, exactly when the 1.15 grow tween ends, and shrinks both faces back
		// to 1 during the final 0.5 s turn.
		TweenScale.Begin ( frontObj, 0.5f, defaultScale );
		TweenScale.Begin ( backObj, 0.5f, defaultScale );
		yield return new WaitForSeconds( 0.5f );

		cardshadowbOject.SetActive( true );
		// A zero-duration alpha tween makes the glow transparent before it is activated, so the
		// 0.5 s fade to 1 starts from invisible.
		TweenAlpha.Begin( backRewardGetObject, 0, 0);
		backRewardGetObject.SetActive( true );		
		frontContentsObject.SetActive( true );
		backContentsObject.SetActive( true );		
		
		// The glow's scale pops to 1.25, then 0.95, then 1 in 0.2 s and 0.1 s steps while the fade
		// runs.
		TweenScale.Begin( backRewardGetObject, 0.2f, tweenGetScale );
		TweenAlpha.Begin( backRewardGetObject, 0.5f, 1);

		yield return new WaitForSeconds( 0.2f );

		TweenScale.Begin( backRewardGetObject, 0.1f, tweenGetSecondScale );

		yield return new WaitForSeconds( 0.1f );

		TweenScale.Begin( backRewardGetObject, 0.1f, defaultScale );

		yield return new WaitForSeconds( 0.5f );

		if( action != null)
		{
			action ();
		}
	}

	//報酬名取得メソッド
	public string GetRewardItemName()
	{
		// Coin, heart and marble rewards get a localized name, and item rewards get the item's own
		// name. A missing reward, a missing item or an unknown type returns an empty string.
		IReceivableReward reward = this.StampReward.Reward; //ポイントの報酬を取得
		string rewardType = string.Empty;
		var localization = Localization.instance;

		if (reward == null) 
		{
			Debug.LogWarning("no rewards?");
		} 
		else 
		{
			switch (reward.RewardType) 
			{
				case LSReceivableRewardType.Coin:
					rewardType = localization.Get("Common_Coin");
					break;

				case LSReceivableRewardType.Heart:
					rewardType = localization.Get("Common_Heart");
					break;

				case LSReceivableRewardType.Item:
					// This cast assumes every Item-type reward is an LSReceivableItemReward; any
					// other type throws InvalidCastException.
					Item rewardItem = ((LSReceivableItemReward)reward).Item;
					if (rewardItem != null) 
					{
						rewardType = rewardItem.Name;
					}
					break;

				case LSReceivableRewardType.Marble:
					rewardType = localization.Get("Common_Marble");
					break;

				default:
					Debug.Log("unknown type: " + this.StampReward.RewardType);
					break;
			}
		}

		return rewardType;
	}


	//画像セット
	public void SetRewardSpriteImage(UISprite sprite)
	{
		// Returns without change when no reward is assigned. The same holds below whenever no
		// image is found, so the target sprite keeps its previous picture.
		if(this.StampReward == null)
		{
			return;
		}

		IReceivableReward reward = this.StampReward.Reward;

		if (reward == null) 
		{
			Debug.LogWarning("no rewards?");
		} 
		else 
		{
			ISpriteImage image = null;
			switch (reward.RewardType) 
			{
				case LSReceivableRewardType.Coin:
					image = spriteCoin;
					break;

				case LSReceivableRewardType.Heart:
					image = spriteHeart;
					break;

				case LSReceivableRewardType.Item:
					// Item rewards use the item's sprite only when a target id and an Item are
					// both present, while coin, heart and marble use the sprites assigned in the
					// inspector.
					if(this.StampReward.RewardTargetId != null)
					{
						Item rewardItem =((LSReceivableItemReward)reward).Item;
						if ( rewardItem != null )
						{
							image = rewardItem.Sprite;
						}
					}
					break;

				case LSReceivableRewardType.Marble:
					image = spriteMarble;
					break;

				default:
					Debug.Log("unknown type: " + this.StampReward.RewardType);
					break;
			}

			if (image != null) 
			{
				ISpriteImageExtension.SetSpriteImage(sprite, image, true);
			}
		}
	}


	//報酬受け取り演出
	public void RecieveRewardItem()
	{
		// The back face is filled before the flip so the reward is already in place when it turns
		// into view, and the get-item dialog opens only after the 3 s animation.
		SetBackView();
		StartCoroutine( PlayRotationCardAnimation( frontCardObject, backCardObject,(()=>
        {       
			ParentDialog.ShowGetItemDialog(this.StampReward);
        })));
	}

	//ポイントチャージ演出
	public IEnumerator PointCharge()
	{
		// The wrapped point is recomputed exactly as in SetFrontView, so both agree on where the
		// gauge ends.
		int rewardPoint = stampRewards.GetRewardPointNum(this.StampReward.StampCounts);
		int playerStampPoint = playerStampCounts.StampCounts % stampRewards.GetAllPointNum();

		//表示用ポイントを見てみる(表示用現在ポイント = 現在ポイント%総必要ポイント)
		//全部獲得済みの時の現在ポイント(01/31)はゼロでさらにもう一度貯めると(現在ポイント2/28)余りはゼロで,さらに報酬対象点も現在点もゼロのため0となるので必要総数や現在値をセットする
		if( playerStampCounts.StampCounts != 0 && playerStampCounts.LastReceivedRewardStampCounts != 0 && playerStampPoint == 0) 
		{
			playerStampPoint = stampRewards.GetAllPointNum();
		}

		int previousRewardPoint = stampRewards.GetPreviousRewardPointNum(this.StampReward.StampCounts);

		// This value is not clamped. For example, previousRewardPoint 10, point 25 and rewardPoint
		// 10 give 1.5, and the label later shows 15.
		float afterAmount = (float)(playerStampPoint - previousRewardPoint)/ (float)rewardPoint;
		// The animation starts from the sprite's current fill, so SetFrontView or ResetFrontView
		// must have set the gauge first; if afterAmount is lower, the gauge moves down.
		float beforAmount = bottoleFrontSprite.fillAmount;		
		float differenceAmount = (afterAmount - beforAmount);

		// Fifty steps of 0.02 s take about 1 s. The assignment after the loop snaps to
		// afterAmount, removing float drift left by the repeated additions.
		for(int i = 0; i < 50; i ++)
		{
			bottoleFrontSprite.fillAmount = bottoleFrontSprite.fillAmount + (differenceAmount/50);

			yield return new WaitForSeconds( 0.02f );
		}

		bottoleFrontSprite.fillAmount = afterAmount;
		frontChargePointLabel.text = (playerStampPoint - previousRewardPoint).ToString();
		
		yield return new WaitForSeconds(0.2f);

		// A gauge at or over full triggers the reward flip; otherwise the parent dialog shows the
		// result for this reward.
		if (afterAmount >= 1) 
		{
			RecieveRewardItem();
		} else {
			ParentDialog.ShowResultDialog(this.StampReward);
		}
	}
}
