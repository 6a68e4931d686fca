/// <summary>
/// 加算ボーナスを取得するクラス。
/// </summary>
public class BonusManager
{
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	public BonusManager()
	{
	}
	
	/// <summary>
	/// 対象の建物に影響する加算ボーナスを返す
	/// </summary>
	/// <returns>The total bonus with combo.</returns>
	/// <param name="building">Building.</param>
	public static float GetTotalBonusWithCombo( PlayerBuilding building ) {
		// The area bonus sums the BonusPercent of every qualifying bonus building on the active
		// street whose widened area overlaps this building's sections.
		float buildingBonus = GetBuildingBonus( building );
		// The combo share is added unchanged to the area share, so both must be on the same
		// fractional scale, where 0.1 means 10%.
		float comboBonus = ComboManager.Instance.GetBonus( building );
		return buildingBonus + comboBonus;
	}
	
	/// <summary>
	/// 指定の建物に対して、ボーナスの影響を受ける建物を取得する。
	/// 取得した建物に掛かるボーナスの合計を返す。
	/// </summary>
	/// <returns>ボーナスの合計(例:10%ならば0.1)</returns>
	/// <param name="targetBuilding">Target building.</param>
	private static float GetBuildingBonus( PlayerBuilding targetBuilding ) {
		var targetLeftSection = targetBuilding.LeftSection;
		var targetRightSection = targetBuilding.RightSection;
		float bonus = 0;
		// Matching buildings add up, so overlapping bonus areas stack, and the result is 0 when no
		// building qualifies.
		foreach (var building in LSGameManager.GameContext.ActiveStreet.PlayerBuildings.GetAllWithoutSpecialDeco(onlyPure : true))
		{
			// ボーナス持ちでないものは飛ばす
			if (building.NowLevelData.BonusPercent == 0 || building.NowLevelData.BonusAreaWidth == 0) continue;
			// シーンが違うものは飛ばす
			if (building.SceneId != LSGameManager.CurrentScene) continue;
			// 開発中・配置中のものは飛ばす
			if (building.Status == player_buildings_status.UnderConstructing) continue;
			if (building.Status == player_buildings_status.Deploying) continue;
			
			// 建物のボーナス区画の左端と右端を取得する
			var leftSection = building.LeftSection - building.NowLevelData.BonusAreaWidth;
			// Example: a bonus building spanning sections 5 to 6 with width 2 gives 3 and 8.
			// Because the test below is strict, a target edge at 4 counts, while edges exactly at
			// 3 or 8, or a target from 2 to 9 that encloses the area, do not.
			var rightSection = building.RightSection + building.NowLevelData.BonusAreaWidth;
			
			// 対象区画が建物にかかる場合は、bonusを追加
			if ((leftSection < targetLeftSection && targetLeftSection < rightSection) || (leftSection < targetRightSection && targetRightSection < rightSection))
			{
				// The percent is turned into a fraction, so 10 adds 0.1.
				bonus += building.NowLevelData.BonusPercent / 100f;
			}
		}
		return bonus;
	}
}
