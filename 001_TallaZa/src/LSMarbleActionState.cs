/// <summary>
/// Marble action states: Ready, Requesting, ProcessingResponse, Completed, Cancelled; Ready is
/// zero.
/// </summary>
public enum LSMarbleActionState
{
    Ready,
    Requesting,
    ProcessingResponse,
    Completed,
    Cancelled
}
