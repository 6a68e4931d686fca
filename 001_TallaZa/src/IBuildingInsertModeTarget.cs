using TallaZa.BuildingManagerMode;

/// <summary>
/// 建物の挿入モード (BuildingInsertMode) で差し込まれるオブジェクト。
/// </summary>
public interface IBuildingInsertModeTarget : IDeploymentTarget
{
	/// <summary>いま動かしてよいか (動いている最中は false)</summary>
	bool CanMoveNow { get; }

	/// <summary>差し込む建物</summary>
	PlayerBuilding[] GetPlayerBuildings();

	void OnModeStarted(BuildingInsertMode mode);

	void OnPositionChanged(BuildingInsertMode mode);

	void OnModeFinished(BuildingInsertMode mode, bool commited);
}
