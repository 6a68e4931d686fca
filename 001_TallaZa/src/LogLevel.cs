/// <summary>
/// Levels run from Debug = 1 to None = 4, and no member has the value 0.
/// </summary>
public enum LogLevel
{
    Debug = 1,
    Warning,
    Error,
    None,
}
