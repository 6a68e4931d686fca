/// <summary>
/// Explicit codes 1 to 6, so the default value 0 matches no member.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum MissionConditionType
{
    Mission = 1,
    Activity = 2,
    HistoryOfActivity = 3,
    ObjectExistance = 4,
    ObjectState = 5,
    MissionAbort = 6,
}
