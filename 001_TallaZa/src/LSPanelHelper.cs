/*
 * Maps each PanelType to the string id under which its panel is registered with LSPanelController,
 * and maps ids back to types.
 */
using UnityEngine;
/// <summary>
/// Static class used for descent the panel ID
/// </summary>
public static class LSPanelHelper
{
	public static string GetId(PanelType type)
	{
		switch (type)
		{	
			// GetPanelType excludes None from matching, so the id "A" falls through to its final
			// return of None instead.
			case PanelType.None:
				return "A";
			case PanelType.BuildTime:
				return "LSPanelBuildTime";
			case PanelType.GenerateItemTime:
				return "LSPanelGenerateItemTime";
			case PanelType.LSBonusPanel:
				return "LSBonusPanel";
			case PanelType.FishingPanel:
				return "LSPanelFishing";
			case PanelType.WaterWheelPanel:
				return "WaterWheelPanel";
			case PanelType.WorkShopPanel:
				return "WorkShopPanel";
			case PanelType.KeseranPasaranPanel:
				return "KeseranPasaranPanel";
			case PanelType.ResidentPanel:
				return "ResidentPanel";
			case PanelType.LSPanelShop:
				return "LSPanelShop";
			case PanelType.VehicleStationPanel:
				return "VehicleStationPanel";
			case PanelType.HousePanel:
				return "HousePanel";
			case PanelType.LSGatePanel:
				return "LSGatePanel";
			case PanelType.Collect:
				return "LSPanelCollect";
			case PanelType.SweetsCatchPanel:
				return "LSSweetsCatchPanel";
			case PanelType.LSPanelContinuousCollection:
				return "LSPanelContinuousCollection";
			case PanelType.LSPanelPet:
				return "LSPanelPet";
			case PanelType.LSPanelPetHouse:
				return "LSPanelPetHouse";
			case PanelType.LSPanelBuildingUtility:
				return "LSPanelBuildingUtility";
			case PanelType.LSPanelMissionLibrary:
				return "LSPanelMissionLibrary";
			case PanelType.LSPanelFriendBuilding:
				return "LSPanelFriendBuilding";
			case PanelType.Pin:
				return "LSPanelPin";
			case PanelType.PinBuildTime:
				return "LSPanelPinBuildTime";
			case PanelType.LSPanelTakarakujiSeller:
				return "LSPanelTakarakujiSeller";
			case PanelType.LSPanelItemAutoCollector:
				return "LSPanelItemAutoCOllector";
			// Any unlisted type yields "Error", which LSPanelEvent treats as a failed lookup, just
			// as it treats null.
			default:
				return "Error";
		}
	}

	/// <summary>
	/// GetId の逆: パネルの ID (登録名) から種類を返す。どの種類の ID でもなければ None。
	/// </summary>
	public static PanelType GetPanelType(string id)
	{
		// Scans Enum.GetValues linearly and calls GetId for each type. Because unmapped types also
		// produce "Error", passing "Error" returns the first such type in GetValues order when one
		// exists, rather than None.
		foreach (PanelType type in System.Enum.GetValues(typeof(PanelType))) {
			if (type != PanelType.None && GetId(type) == id) {
				return type;
			}
		}
		return PanelType.None;
	}
}
