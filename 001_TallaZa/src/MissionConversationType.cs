/// <summary>
/// Opening = 0 is the default value and Ending = 1.
/// </summary>
public enum MissionConversationType
{
    Opening,
    Ending,
}
