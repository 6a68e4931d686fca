/// <summary>
/// Loading contents kinds, where None = 0, so a default value selects none.
/// </summary>
public enum LoadingAnimationContentsType
{
    None,
    FirstLaunch,
    Launch,
    VisitingFriend,
    MoveStreet,
}
