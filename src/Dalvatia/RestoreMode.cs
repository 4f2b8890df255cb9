namespace Dalvatia
{
	/// <summary>
	/// The save and restore modes the board game tells apart: mode 1 is the data that is not
	/// kept as the player's own save, which the board game's state stays out of.
	/// </summary>
	public enum RestoreMode
	{
		Volatile = 1,
	}
}
