/// <summary>
/// Two font variants, TypeA as the default and TypeB.
/// </summary>
public enum LSFontType
{
    TypeA,
    TypeB
}
