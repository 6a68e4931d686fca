/*
 * Lets an object swapped in building-replace mode expose its building and hear when that mode
 * starts and when it ends, committed or not, with its partner.
 */
using TallaZa.BuildingManagerMode;

/// <summary>
/// 建物の入れ替えモード (BuildingReplaceMode) で入れ替えられるオブジェクト。
/// </summary>
public interface IBuildingReplaceModeTarget : IDeploymentTarget
{
	/// <summary>入れ替える建物</summary>
	PlayerBuilding PlayerBuilding { get; }

	void OnModeStarted(BuildingReplaceMode mode);

	/// <param name="secondTarget">入れ替え相手の建物</param>
	void OnModeFinished(BuildingReplaceMode mode, bool commited, PlayerBuilding secondTarget);
}
