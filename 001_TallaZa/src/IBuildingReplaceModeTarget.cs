using TallaZa.BuildingManagerMode;

/// <summary>
/// 建物の入れ替えモード (BuildingReplaceMode) で入れ替えられるオブジェクト。
/// </summary>
public interface IBuildingReplaceModeTarget
{
	/// <summary>入れ替える建物</summary>
	PlayerBuilding PlayerBuilding { get; }

	/// <summary>置かれるレーン</summary>
	BuildingLaneType LaneType { get; }

	/// <summary>占める区画の数</summary>
	int SectionWidth { get; }

	void OnModeStarted(BuildingReplaceMode mode);

	/// <param name="secondTarget">入れ替え相手の建物</param>
	void OnModeFinished(BuildingReplaceMode mode, bool commited, PlayerBuilding secondTarget);
}
