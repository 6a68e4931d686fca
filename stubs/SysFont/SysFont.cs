// Stand-in for the SysFont plug-in's SysFont: only its text alignment kinds are used by the game.
public static class SysFont
{
	public enum Alignment { Left = 0, Center = 1, Right = 2 }
}
