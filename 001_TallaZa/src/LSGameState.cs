public enum LSGameState
{
	/// <summary>
	/// Launching is zero and therefore the default game state.
	/// </summary>
	Launching,
	Opening,
	Playing,
	ReLaunching,
	/// <summary>
	/// Controllers are being loaded for a screen; ParentAPI does not send the player to maintenance then.
	/// </summary>
	ControllerLoading
}
