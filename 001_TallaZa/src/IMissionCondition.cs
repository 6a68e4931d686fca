/// <summary>
/// Describes one mission condition by its required ConditionType plus nullable ids, object states
/// and a count, any of which may be absent.
/// </summary>
public interface IMissionCondition
{
    MissionConditionType ConditionType { get; }
    int? RequiredMissionId { get; }
    ActivityType? ActivityId { get; }
    mission_object_type? ObjectType { get; }
    mission_prerequiresites_object_state_id? ObjectStateId { get; }
    int? TakarakujiEventId { get; }
    int? BuildingId { get; }
    int? CharacterId { get; }
    int? SceneId { get; }
    int? ItemId { get; }
    int? ComboId { get; }
    int? Count { get; }
}
