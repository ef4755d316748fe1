public static class Game
{
	/// <summary>
	/// Switches on the wings' debug force lines.
	/// </summary>
	public static bool ShowDebug = false;
}
