/*
 * Shows a water-wheel icon on the building once a bucket is ready. Clicking the icon grants one
 * bucket item, resets the stored fill status, hides the icon and plays the floating water sprite.
 */
using UnityEngine;

/// <summary>
/// お風呂で水を増やす苦行のイコンを管理する
/// </summary>
public class WaterWheelsIconController : BuildingIconController {
	public UISpriteAnimation bucketAnm;
	public FloatItemMotion floatWaterMotion;// 水が1上がるアニメーション

	public GameObject waterWheelIconPrefab;
	private bool hasGottenWaterBucket = false;
	private GameObject waterWheelIcon = null;

	protected override void Awake() {
		base.Awake();
		// The icon is created once, here in Awake, and starts hidden.
		waterWheelIcon = AddIcon(waterWheelIconPrefab, gameObject, "WaterWheelIcon_Click",float.MaxValue);
		HideWaterWheelIcon();
	}

	public override void UpdateIcon() {
		if(gameObject == null || !gameObject.activeInHierarchy || !enabled) return;
		base.UpdateIcon();
		
		// The icon shows when ShowWaterWheelIcon set the flag or when the street status holds 1.
		if(hasGottenWaterBucket || LSGameManager.GameContext.Street.OtherStatus.WaterWheelFillWater == 1) {
			ShowWaterWheelIcon();
		}
	}


	/// <summary>
	/// 水をくむアイコンを設置する
	/// </summary>
	public void ShowWaterWheelIcon() {
		// Inactive or disabled controllers neither set the flag nor show the icon.
		if(gameObject == null || !gameObject.activeInHierarchy || !enabled) return;
		hasGottenWaterBucket = true;
		waterWheelIcon.gameObject.SetActive(true);
	}
	public void HideWaterWheelIcon() {
		hasGottenWaterBucket = false;
		waterWheelIcon.gameObject.SetActive(false);
	}
	private void WaterWheelIcon_Click() {
		LSGameManager.GameContext.Street.PlayerItems.IncrementItem((int)items_id.WaaterWheelBucket,1);
		// Setting the status to 0 here and clearing the flag in HideWaterWheelIcon keep UpdateIcon
		// from showing the icon again until a new bucket is ready.
		LSGameManager.GameContext.Street.OtherStatus.WaterWheelFillWater = 0;
		HideWaterWheelIcon();
		bucketAnm.Reset();
		bucketAnm.Stop();
		Item waterItem = LSGameManager.GameContext.Items.Get(items_id.Water);
		// The float motion plays only when the Water item exists, and it starts from the local
		// origin.
		if(waterItem != null){
			floatWaterMotion.Image = waterItem.Sprite;
			floatWaterMotion.transform.localPosition = Vector3.zero;
			floatWaterMotion.StartFloatMotion();
		}
	}
}
