namespace RALREVAN.TK2D
{
	/// <summary>
	/// The menus and sprites layer's command line. It adds no commands of its own: the game's
	/// layers derive from it and handle their commands in ExecuteCommand before passing the rest
	/// down to the base commands.
	/// </summary>
	public class CommandLine : RALREVAN.CommandLine
	{
	}
}
