/*
 * Adds a call-vehicle icon to a vehicle station's building icons. The icon shows only while the
 * station is callable and the building is neither a warehouse nor a sleep building, and clicking
 * it calls the station.
 */
using UnityEngine;

public class VehicleStationIconController : BuildingIconController {
	public GameObject callVehicleIconPrefab;
	private GameObject callVehicleIcon;
	private VehicleStation vehicleStation;

	/// <summary>Awake.</summary>
	protected override void Awake() {
		base.Awake();
		vehicleStation = GetComponent<VehicleStation>();
	}
	/// <summary>
	/// アイコンの更新
	/// </summary>
	public override void UpdateIcon(){
		base.UpdateIcon();
		UpdateCallVehicleIcon();
	}
	/// <summary>
	/// 呼び出しアイコンを設置する。
	/// </summary>
	public void UpdateCallVehicleIcon() {
		if (gameObject == null || !gameObject.activeInHierarchy || !enabled) return;
		if(this.controller.PlayerBuildingData.IsWarehouseBuilding || this.controller.PlayerBuildingData.IsSleepBuilding) {
			if(callVehicleIcon != null) callVehicleIcon.SetActive(false);
		}else{
			if(vehicleStation.IsCallable){
				// The icon is created once, with its sprite loaded from the station data, and
				// later updates only toggle it on or off.
				if(callVehicleIcon == null) {
					callVehicleIcon = AddIcon(callVehicleIconPrefab, gameObject, "CallVehicleIcon_Click", 1);
					UISprite sprite = callVehicleIcon.GetComponentInChildren<UISprite>();
					VehicleStationData vd = vehicleStation.VehicleStationData;
					vd.LoadCallIconTo(sprite);
					sprite.MakePixelPerfect();
				}
				callVehicleIcon.SetActive(true);
			}else{
				if(callVehicleIcon != null) callVehicleIcon.SetActive(false);
			}
		}
	}
	/// <summary>
	/// This is the click handler named in AddIcon above.
	/// </summary>
	private void CallVehicleIcon_Click(){
		vehicleStation.Call();
	}
}
