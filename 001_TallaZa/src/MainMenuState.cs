/// <summary>
/// Four menu states, with Closed = 0 as the default value.
/// </summary>
public enum MainMenuState
{
    Closed,
    Opening,
    Opened,
    Closing,
}
