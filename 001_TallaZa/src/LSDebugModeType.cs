/// <summary>
/// Debug modes; Disabled is zero, so a default value means disabled.
/// </summary>
public enum LSDebugModeType
{
    Disabled,
    Full,
    QA
}
