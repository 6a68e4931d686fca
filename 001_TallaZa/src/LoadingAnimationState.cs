/// <summary>
/// Ready = 0, Showing = 1 and Dismissed = 2, so a default value is Ready.
/// </summary>
public enum LoadingAnimationState
{
    Ready,
    Showing,
    Dismissed,
}
