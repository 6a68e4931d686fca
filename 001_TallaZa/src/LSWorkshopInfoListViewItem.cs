/*
 * One row of the workshop production list for a PlayerBuilding stored in Settings under
 * "PlayerBuilding". ApplySettings shows the building image and name, then exactly one status area:
 * waiting when nothing is being made, complete when no time remains, or generating with a
 * countdown. Update watches the countdown and reapplies the settings when it reaches zero, so the
 * row moves on to complete. Clicking the row switches to the building's scene and puts the camera
 * in front of it.
 */
using UnityEngine;
using TallaZa.Data;

/// <summary>
/// ワークショップ制作情報リストのアイテム.
/// </summary>
public class LSWorkshopInfoListViewItem : SE9UIListViewItem
{
		/// <summary>
		/// 作業場名
		/// </summary>
		public LSUILabel buildingNameLabel;
		/// <summary>
		/// 作っているアイテム名
		/// </summary>
		public LSUILabel generatingItemNameLabel;
		/// <summary>
		/// 作成中の残り時間
		/// </summary>
		public SE9CountingLabel generatingTimeLabel;
		/// <summary>
		/// ステータスエリア（完成）
		/// </summary>
		public GameObject StatusCompleteArea;
		/// <summary>
		/// ステータスエリア（制作中）
		/// </summary>
		public GameObject StatusGeneratingArea;
		/// <summary>
		/// ステータスエリア（未稼動）
		/// </summary>
		public GameObject StatusWaitingArea;
		/// <summary>
		/// 作業場
		/// </summary>
		public UISprite buildingSprite;
		/// <summary>
		/// 作業場
		/// </summary>
		public UISpriteFit buildingSpriteFit;
		/// <summary>
		/// 作っているアイテムエリア
		/// </summary>
		public GameObject itemSpriteArea;
		/// <summary>
		/// 作っているアイテム
		/// </summary>
		public UISprite itemSprite;


		/// <summary>
		/// Set only while a countdown is running, so the reapply at zero happens once per
		/// countdown.
		/// </summary>
		private bool isCountDown = false;

		private void Update ()
		{
			if (isCountDown) {
				if (generatingTimeLabel.Value <= 0) {
					isCountDown = false;
					ApplySettings ();
				}
			}
		}

		public override void ApplySettings ()
		{
			base.ApplySettings ();

			PlayerBuilding playerBuilding = (PlayerBuilding)this.Settings ["PlayerBuilding"];

			//ワークショップの画像読み込み
			playerBuilding.Building.LoadShopMenuImageSpriteTo (this.buildingSprite);
			// Buildings with id 53 or 72 get a taller 90×130 box with a bottom pivot and 0.75
			// fill; all others fit 90×100, centred and fully filled.
			if (playerBuilding.Building.Id == 53 || playerBuilding.Building.Id == 72) {
				buildingSpriteFit.targetSize = new Vector2 (90,130);
				buildingSprite.fillAmount = 0.75f;
				buildingSprite.pivot = UIWidget.Pivot.Bottom;
			} else {
				buildingSpriteFit.targetSize = new Vector2 (90,100);
				buildingSprite.fillAmount = 1.0f;
				buildingSprite.pivot = UIWidget.Pivot.Center;
			}

			//作業場名
			buildingNameLabel.text = playerBuilding.Name;

			//ステータス
			this.StatusCompleteArea.SetActive (false);
			this.StatusGeneratingArea.SetActive (false);
			this.StatusWaitingArea.SetActive (false);

			this.itemSpriteArea.SetActive (false);
			PlayerItem generatingPlayerItem = playerBuilding.GeneratingPlayerItem;
			if (generatingPlayerItem != null) {
					this.itemSpriteArea.SetActive (true);

					//作っているアイテムの画像読み込み
					this.itemSprite.SetSpriteImage (generatingPlayerItem.MasterItem.Sprite);

					//作っているアイテム名
					generatingItemNameLabel.text = generatingPlayerItem.MasterItem.GetDisplayName (20);

					//作成中の残り時間
					int remainningTimeSec = generatingPlayerItem.GetRemainingTimeForGenerating (playerBuilding.Level);
					if (remainningTimeSec <= 0) {
						this.StatusCompleteArea.SetActive (true);
					} else {
						this.isCountDown = true;
						this.StartActionCountDown (remainningTimeSec);
						this.StatusGeneratingArea.SetActive (true);
					}
			} else {
				//未稼働ステータス
				this.StatusWaitingArea.SetActive (true);
			}
		}




		/// <summary>
		/// カウントダウンを開始する
		/// </summary>
		/// <param name="time">カウントダウンを行う時間.(秒)</param>
		private void StartActionCountDown (int time)
		{
			// The label's Value holds the remaining seconds that Update checks against zero.
			this.generatingTimeLabel.Value = time;

			this.generatingTimeLabel.StartCount ();
		}


		private void WorkShopItemOnClicked(){
			var panel = SE9UIManager.GetShownWindow<LSWorkshopInfoListDialog>();
			// The dialog's animation type is set to None before leaving the list.
			panel.animationType = SE9AnimationManager.AnimationType.None;

			PlayerBuilding playerBuilding = (PlayerBuilding)this.Settings ["PlayerBuilding"];

			//街に戻ったときに工房のところに表示を合わせる
			LSGameManager.Instance.SwitchScene (playerBuilding.SceneId, true, null, false, () => {
				// Runs after the scene switch, so the building object in the new scene is the
				// camera's target.
				BuildingManager.Instance.MoveCameraInFrontOfBuilding (playerBuilding.BuildingObject.transform);
			});
		}
}
