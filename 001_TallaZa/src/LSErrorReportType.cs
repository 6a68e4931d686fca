/// <summary>
/// Error report kinds numbered from 1 up to 8 for StartingPanel.
/// </summary>
public enum LSErrorReportType
{
    LaunchingFailedAndDataReset = 1,
    VisitToFriendFailed,
    Crash,
    LaunchingFailed,
    UnexpectedException,
    SceneSwitched,
    HelpRequested,
    StartingPanel
}
