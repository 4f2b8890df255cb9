namespace Game
{
	/// <summary>
	/// The mode handed to the save and restore functions. Mode 1 is the data shared with other
	/// players (what a visitor sees), which per-player state stays out of.
	/// </summary>
	public enum ProtobufSerializationMode
	{
		SocialData = 1,
	}
}
