/// <summary>
/// Where an SE9TriedCoroutine stands: still running, ended normally, or stopped by an exception
/// (SE9TriedCoroutine.ThrownException).
/// </summary>
public enum SE9TriedCoroutineState
{
    Running,
    Finished,
    ExceptionThrown
}
