/// <summary>
/// Three kinds, with None = 0 as the default value.
/// </summary>
public enum MissionConversationAnimationType
{
    None,
    Character,
    Prefab,
}
