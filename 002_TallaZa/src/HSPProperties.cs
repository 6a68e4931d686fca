/// <summary>
/// Values that describe the player's HSP session, read from HSPCore (hspLoginStatus, hspLoginResult).
/// </summary>
public class HSPProperties
{
	/// <summary>How the player is logged in to HSP.</summary>
	public enum HSPLoginStatus
	{
		NotLoggedIn,
		LoginAsGuest,
		LoginViaHSP,
	}

	/// <summary>Whether the HSP login holds.</summary>
	public enum HSPLoginResult
	{
		LoginFailed,
		LoginSucceeded,
	}
}
