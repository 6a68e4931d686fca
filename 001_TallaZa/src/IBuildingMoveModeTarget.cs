/*
 * Callbacks an object moved in BuildingMoveMode receives on start, position change and finish,
 * plus the buildings moving with it.
 */
using TallaZa.BuildingManagerMode;

/// <summary>
/// 建物の移動モード (BuildingMoveMode) で動かされるオブジェクト。
/// </summary>
public interface IBuildingMoveModeTarget : IDeploymentTarget
{
	/// <summary>一緒に動かす建物</summary>
	PlayerBuilding[] GetPlayerBuildings();

	void OnModeStarted(BuildingMoveMode mode);

	void OnPositionChanged(BuildingMoveMode mode);

	void OnModeFinished(BuildingMoveMode mode, bool commited);
}
