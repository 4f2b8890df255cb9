namespace RALREVAN.WB
{
	/// <summary>
	/// Long-lives string identifiers for Features that may be not e.g. expressed in art
	/// </summary>
	public class Features
	{
		/// <summary>
		/// The string value is the long-lived identifier, so it must stay the same even if the
		/// constant is renamed.
		/// </summary>
		public const string HouseOrderHelp = "HouseOrderHelp";	// For help requests, display the house order interface instead of going directly to the building.
	}
}
