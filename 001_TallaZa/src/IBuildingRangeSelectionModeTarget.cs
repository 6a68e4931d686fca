/*
 * Callbacks a selection-range object receives from BuildingRangeSelectionMode on start, selection
 * change and finish, committed or not.
 */
using TallaZa.BuildingManagerMode;

/// <summary>
/// 一括範囲選択モード (BuildingRangeSelectionMode) の選択範囲を表すオブジェクト。
/// </summary>
public interface IBuildingRangeSelectionModeTarget : IBuildingInsertModeTarget
{
	void OnModeStarted(BuildingRangeSelectionMode mode);

	void OnSelectionChanged(BuildingRangeSelectionMode mode);

	void OnModeFinished(BuildingRangeSelectionMode mode, bool commited);
}
