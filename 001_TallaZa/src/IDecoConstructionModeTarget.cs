using TallaZa.BuildingManagerMode;

/// <summary>
/// デコ (道・壁紙) の建設モード (DecoConstructionMode) で置かれるオブジェクト。
/// </summary>
public interface IDecoConstructionModeTarget : IDeploymentTarget
{
	/// <summary>置くデコのマスターデータ</summary>
	Building Deco { get; }

	void OnModeStarted(DecoConstructionMode mode);

	void OnPositionChanged(DecoConstructionMode mode);

	/// <param name="commitedBuilding">置いた建物 (やめたときは null)</param>
	void OnModeFinished(DecoConstructionMode mode, bool commited, PlayerBuilding commitedBuilding);
}
