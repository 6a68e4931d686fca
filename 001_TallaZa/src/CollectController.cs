/*
 * Drives an item-producing building: it shows an item icon while the item can be collected and
 * hides it while the building recovers. The state is PlayerBuildingData.NextRecoveredTime.
 * SetTimerAndUpdateCondition compares that time with now and, when it is still in the future, uses
 * Invoke to call itself again once it is reached. Start wires the icon's click guard, looks up the
 * factory data, and either re-evaluates at once or waits for construction to finish. CollectItem
 * credits the items and pushes the time forward by RecoveryTime. Each show or hide raises
 * OnStatusChanged.
 */
using UnityEngine;
using System;
using TallaZa.Data;

public class CollectController : BuildingController {

	ItemIconController itemIconController;

	/**<summary>変更された時（出現する時。消失する時）に通知をもらうハンドラ</summary>*/
	public System.Action<CollectController> OnStatusChanged;

	public BuildingFactory FactoryData { get; private set; }
	private CollectBuildingSprite Sprite { get { return (CollectBuildingSprite)base.Sprite; } }
	public DateTime NextCanCollectTime {
		get {
			// A missing time is filled with now, so the getter writes data and a building with no
			// stored time counts as ready.
			if (PlayerBuildingData.NextRecoveredTime == null) {
				PlayerBuildingData.NextRecoveredTime = LSDateTime.JapanNow;
			}
			return PlayerBuildingData.NextRecoveredTime.Value;
		}
		set { PlayerBuildingData.NextRecoveredTime = value; }
	}
	public bool CanCollect {
		get {
			// All three must hold: the player's own scene, the recovery time reached, and
			// construction finished.
			return LSGameManager.IsPlayerScene && NextCanCollectTime <= LSDateTime.JapanNow && this.IsConstructionCompleted;
		}
	}

	protected override void Start() {
		base.Start();
		itemIconController = this.gameObject.GetComponent<ItemIconController>();
		// Icon clicks are accepted only while the item can be collected.
		itemIconController.FuncCanClick = () => this.CanCollect;

		FactoryData = LSGameManager.GameContext.BuildingFactories.FindByBuildingId(PlayerBuildingData.BuildingId);
		if (FactoryData != null && FactoryData.Item != null) {
			itemIconController.SetItemImage(FactoryData.Item, FactoryData.ItemQuantity);

			// For an unfinished building, the timer starts only when the construction-completed
			// event fires.
			if (!PlayerBuildingData.IsConstructed) {
				OnConstructedCompleted += ProcessAfterConstructed;
			} else {
				SetTimerAndUpdateCondition();
			}
		}
	}

	protected override void UpdateSpriteParameters() {
		if (this.Sprite != null) {
			this.Sprite.CanCollect = CanCollect;
		}
		base.UpdateSpriteParameters();
	}

	/**<summary>完成した時に収穫可能の画像を表示するか、カウントダウンのアイコンを表示するかを決める
	 * CanCollectはすでに更新済みであることに注意</summary>*/
	public void ProcessAfterConstructed() {
		// Setting the time to now makes the first collection available right after construction.
		NextCanCollectTime = LSDateTime.JapanNow;
		SetTimerAndUpdateCondition();
	}

	public void SetTimerAndUpdateCondition() {
		if (!LSGameManager.IsPlayerScene) {
			OnBecomeUncollectable();
			return;
		}
		if (CanCollect) {
			OnBecomeCollectable();
			return;
		}
		// For example, with 90 seconds left this schedules a re-check in 90 seconds, which then
		// shows the icon.
		var diffTime = NextCanCollectTime - LSDateTime.JapanNow;
		Invoke("SetTimerAndUpdateCondition", (float)diffTime.TotalSeconds);
		OnBecomeUncollectable();
	}

	/**<summary>収穫する操作。 UIから呼ばれるので、BuildingHandlerには関与しない（通信は発生する）</summary>*/
	public void CollectItem(bool withAnimation = true) {
		if (FactoryData == null || FactoryData.Item == null) {
			return;
		}
		//作れるアイテムと数の値を、プレイヤのアイテムの管理に加算する
		LSGameManager.GameContext.Street.PlayerItems.IncrementItem(FactoryData.Item, FactoryData.ItemQuantity);
		//次に作成可能になる時間を設定
		NextCanCollectTime = LSDateTime.JapanNow.Add(FactoryData.RecoveryTime);
		if (withAnimation) {
			// With animation, hiding happens when the pop animation ends, and the re-check is
			// scheduled for the full RecoveryTime.
			itemIconController.PlayPopAnimation(OnBecomeUncollectable);
			Invoke("SetTimerAndUpdateCondition", (float)(NextCanCollectTime - LSDateTime.JapanNow).TotalSeconds);
		} else {
			OnBecomeUncollectable();
			// Without animation, the icon hides now, and the re-evaluation schedules its own
			// Invoke.
			SetTimerAndUpdateCondition();
		}
	}

	public void OnBecomeCollectable() {
        if (FactoryData == null) {
            return;
        }
        itemIconController.ShowItemIcon();
        UpdateSpriteParameters();
        if (Sprite != null) {
            Sprite.UpdateAnimation();
        }
		if (OnStatusChanged != null) OnStatusChanged(this);
    }

	public void OnBecomeUncollectable(UITweener tweener = null) {
		// If the building is still collectable, for example when RecoveryTime is zero, the icon
		// stays shown.
		if (CanCollect) {
			return;
		}
		itemIconController.HideItemIcon(null);
		UpdateSpriteParameters();
		if (Sprite != null) {
            Sprite.UpdateAnimation();
		}
		if (OnStatusChanged != null) OnStatusChanged(this);
	}

	protected override void OnDestroy() {
		CancelInvoke("ShowIcon");
		base.OnDestroy();
	}

	protected override void OnApplicationPause(bool pauseStatus) {
		// On resume the clock may have passed the next collectable time while paused, so the state
		// is recomputed.
		if (!pauseStatus) {
			SetTimerAndUpdateCondition();
		}
		base.OnApplicationPause(pauseStatus);
	}
}
