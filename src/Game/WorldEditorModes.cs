namespace Game
{
	/// <summary>
	/// The world editor's modes, in the order of its mode buttons. Saves store the mode as its
	/// number.
	/// </summary>
	public enum WorldEditorModes
	{
		Move,
		Road,
		Surface,
	}
}
