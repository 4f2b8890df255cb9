namespace Com.Google.Android.Gms.Games.Stats {
	/// <summary>
	/// <para>Interface for snapshot predictions as of the start of the session. Users should save the predictions locally since getPlayerStats waits for processing in the backend. Any queries which time out or otherwise fail will still return the cached predictions until a new valid response can be generated. </para>
	/// </summary>
	/// <java-name>
	/// com/google/android/gms/games/stats/PlayerStats
	/// </java-name>
	public interface PlayerStats {

		/// <java-name>
		/// getAverageSessionLength
		/// </java-name>
		float getAverageSessionLength();

		/// <java-name>
		/// getChurnProbability
		/// </java-name>
		float getChurnProbability();

		/// <java-name>
		/// getDaysSinceLastPlayed
		/// </java-name>
		int getDaysSinceLastPlayed();

		/// <java-name>
		/// getNumberOfPurchases
		/// </java-name>
		int getNumberOfPurchases();

		/// <java-name>
		/// getNumberOfSessions
		/// </java-name>
		int getNumberOfSessions();

		/// <java-name>
		/// getSessionPercentile
		/// </java-name>
		float getSessionPercentile();

		/// <java-name>
		/// getSpendPercentile
		/// </java-name>
		float getSpendPercentile();

		/// <java-name>
		/// getSpendProbability
		/// </java-name>
		float getSpendProbability();

		/// <java-name>
		/// getHighSpenderProbability
		/// </java-name>
		float getHighSpenderProbability();

		/// <java-name>
		/// getTotalSpendNext28Days
		/// </java-name>
		float getTotalSpendNext28Days();
	}
}
