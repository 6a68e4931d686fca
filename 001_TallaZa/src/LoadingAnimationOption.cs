/// <summary>
/// Bit flags that can be combined, e.g. UseProgressBar | UseTips = 3; None is 0.
/// </summary>
[System.Flags]
public enum LoadingAnimationOption
{
    None = 0,
    UseProgressBar = 1 << 0,
    UseTips = 1 << 1,
}
