/// <summary>
/// Answers occupancy by section, scene and lane, and finds a building's left and right sections.
/// </summary>
public interface IPlayerBuildingMap
{
    bool HasPlayerBuildingAt(int section, scenes_id sceneId, BuildingLaneType laneType);
    bool TryGetSectionOf(PlayerBuilding playerBuilding,
        out int leftSection, out int rightSection);
}
