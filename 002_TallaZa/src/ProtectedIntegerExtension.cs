/// <summary>
/// Turns a plain number into a ProtectedInteger where one is wanted (e.g. Player.AddCoin).
/// </summary>
public static class ProtectedIntegerExtension
{
	public static ProtectedInteger ToProtectedInteger(this int value)
	{
		return new ProtectedInteger(value);
	}
}
