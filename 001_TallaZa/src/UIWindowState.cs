/// <summary>
/// Older name of the window states (SE9UIWindowState).
/// </summary>
public static class UIWindowState
{
	public const SE9UIWindowState Closed = SE9UIWindowState.Closed;
}
