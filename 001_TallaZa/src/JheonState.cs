/// <summary>
/// States for Jheon, with None as the zero default value.
/// </summary>
public enum JheonState {
    None,
    Hello,
    Strolling,
    GoingHome,
    WaitingGlider,
    RidingOnGlider,
    AwayFromTownToHelp,
    Returned
}
