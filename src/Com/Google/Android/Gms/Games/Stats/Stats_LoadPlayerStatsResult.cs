namespace Com.Google.Android.Gms.Games.Stats {
	/// <summary>
	/// <para>Holds result data for a player stats query. </para>
	/// </summary>
	public interface Stats_LoadPlayerStatsResult : global::Com.Google.Android.Gms.Common.Api.Result {

		/// <java-name>
		/// getPlayerStats
		/// </java-name>
		global::Com.Google.Android.Gms.Games.Stats.PlayerStats getPlayerStats();
	}
}
