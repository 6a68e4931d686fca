using System.Collections.Generic;
using TallaZa.Data;
using UnityEngine;

/// <summary>
/// 倉庫の出し入れ。倉庫は scenes_id.Warehouse のシーンで、入れた建物はそこに並ぶ。
/// 入れると建物は Loft から外れて倉庫のシーンに移り、出すと Loft の空いた区画に戻る。
/// </summary>
public class WarehouseManager : SE9Singleton<WarehouseManager>
{
	/// <summary>
	/// 倉庫に入れられる種類の建物か。おうち・お店・デコだけで、ゲートや工房などの施設は入れられない。
	/// </summary>
	public static bool CanPutType(PlayerBuilding playerBuilding)
	{
		switch (playerBuilding.BuildingType) {
		case buildings_building_type.House:
		case buildings_building_type.Shop:
		case buildings_building_type.Deco:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// 街 (Loft) の建物を倉庫に入れる。倉庫に空きがなければエラーを出して何もしない。
	/// </summary>
	/// <returns>入れたら true</returns>
	public bool PutInBuidlging(BuildingController building)
	{
		var playerBuilding = building.PlayerBuildingData;
		if (!Move(playerBuilding, scenes_id.Warehouse)) {
			return false;
		}
		playerBuilding.Status = player_buildings_status.WarehouseBuilding;
		Save();
		return true;
	}

	/// <summary>
	/// 倉庫の建物を街 (Loft) に戻す。街に空きがなければエラーを出して何もしない。
	/// </summary>
	/// <returns>戻したら true</returns>
	public bool PutOutBuidlging(BuildingController building)
	{
		var playerBuilding = building.PlayerBuildingData;
		if (!Move(playerBuilding, scenes_id.Loft)) {
			return false;
		}
		playerBuilding.Status = player_buildings_status.ConstructCompleted;
		Save();
		return true;
	}

	// 建物を別のシーンの空いている区画に移し、今のシーンからオブジェクトを消す。
	bool Move(PlayerBuilding playerBuilding, scenes_id toScene)
	{
		var street = LSGameManager.GameContext.Street;
		// The scene row is created when the player has none yet, so the warehouse opens with its
		// default land.
		street.PlayerScenes.GetItem(toScene);
		List<int> sections = street.PlayerBuildings.GetValidVacantSections(BuildingLaneType.Building, toScene, playerBuilding.Width);
		if (sections.Count == 0) {
			var loc = Localization.instance;
			LSShowDialog.ShowErrorDialog(loc.Get("Error_NoBuildingSpace"), loc.Get("Error_SellOrSpreadLand"), false, false, false);
			return false;
		}

		playerBuilding.SceneId = toScene;
		playerBuilding.LeftSection = sections[0];

		// The building's object and the combos belong to the town on screen; with no town built
		// (no BuildingManager) there is neither to update.
		var buildingManager = BuildingManager.Instance;
		if (buildingManager != null) {
			buildingManager.RemoveBuildingObject(playerBuilding.Id);
			ComboManager.Instance.UpdateComboMap();
		}
		return true;
	}

	void Save()
	{
		// Saved one frame later, as other places that change the town do.
		SE9UnityTools.CallAfterFrames(1, LSGameManager.Instance.SavePlayerData, this);
	}
}
