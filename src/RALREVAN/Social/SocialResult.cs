namespace RALREVAN.Social
{
	/// <summary>
	/// Result callback for async methods that don't contain meaningful information
	/// and that can't be passed as parameters.
	/// </summary>
	public class SocialResult
	{
		/// <summary>
		/// True when the social request succeeded.
		/// </summary>
		public bool Succeeded;					// did the social request succeed?
		/// <summary>
		/// True when the request updated the cached ID/name pairs of players.
		/// </summary>
		public bool CachedIDOrNameWasUpdated;   // did the social request contain information about the ID/name pairs of any players? (used for turn based games so we can display names)
	}
}
