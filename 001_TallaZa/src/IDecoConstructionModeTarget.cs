using TallaZa.BuildingManagerMode;

/// <summary>
/// デコ (道・壁紙) の建設モード (DecoConstructionMode) で置かれるオブジェクト。
/// </summary>
public interface IDecoConstructionModeTarget
{
	/// <summary>置くデコのマスターデータ</summary>
	Building Deco { get; }

	/// <summary>置かれるレーン</summary>
	BuildingLaneType LaneType { get; }

	void OnModeStarted(DecoConstructionMode mode);

	void OnPositionChanged(DecoConstructionMode mode);

	/// <param name="commitedBuilding">置いた建物 (やめたときは null)</param>
	void OnModeFinished(DecoConstructionMode mode, bool commited, PlayerBuilding commitedBuilding);
}
