/// <summary>
/// Game phases from Launching through Playing and ReLaunching; Launching is the default.
/// </summary>
public enum LSGameState
{
	Launching,
	Opening,
	Playing,
	ReLaunching
}
