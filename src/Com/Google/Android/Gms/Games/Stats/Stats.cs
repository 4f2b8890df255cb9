namespace Com.Google.Android.Gms.Games.Stats {
	/// <summary>
	/// <para>Interface for accessing player stats. Player stat results are cached for a set period of time as defined by the platform configuration. This caching mitigates quota problems by drawing stat requests from the backend. Note that timeout errors (TIMEOUT in Status) may occur. In these cases, the client should return the previously cached predictions and is expected to try again later to see if the request succeeds. Responses which time out do not count against quota, so there's no penalty for retrying for new data until it is available or the game needs the results. New data will be available at or before the expiration time defined within the PlayerStats object. When estimations are computed for a game the time at which that estimate was computed is stored. It is independent of when the stat call is made (though not before that time). If the cached data is good enough it is returned immediately without querying the backend. This currently returns non-null if the cached data is less than 30 days old (this may be extended in the future if we compute statistics less frequently). If the caller is requesting updated results, those will be returned if the backend does not time out within its allotted window. If there is no data within 30 days the user had no spend/engagement activity within the user update window, and we do not return a result so it will not be shown to the game.  </para>
	/// </summary>
	/// <java-name>
	/// com/google/android/gms/games/stats/Stats
	/// </java-name>
	public interface Stats {

		/// <java-name>
		/// loadPlayerStats
		/// </java-name>
		global::Com.Google.Android.Gms.Common.Api.PendingResult<global::Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject> loadPlayerStats(global::Com.Google.Android.Gms.Common.Api.GoogleApiClient arg0, bool arg1);
	}
}
