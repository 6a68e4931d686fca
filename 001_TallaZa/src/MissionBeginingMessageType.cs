/// <summary>
/// Explicit codes 1 and 2, so the default value 0 matches no member.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum MissionBeginingMessageType
{
    Navigator = 1,
    SubNavigator = 2,
}
