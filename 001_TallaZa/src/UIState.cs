/// <summary>
/// Older name of the window states (SE9UIWindowState), in the upper-case spelling.
/// </summary>
public static class UIState
{
	public const SE9UIWindowState CLOSED = SE9UIWindowState.Closed;
}
