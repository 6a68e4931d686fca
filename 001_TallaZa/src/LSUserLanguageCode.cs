/// <summary>
/// Language codes, with unknown = 0, so an unset value reads as unknown.
/// </summary>
public enum LSUserLanguageCode
{
    unknown,
    ja,
    en,
    zh_tw,
    th,
}
