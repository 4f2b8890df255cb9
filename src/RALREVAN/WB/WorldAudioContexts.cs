namespace RALREVAN.WB
{
	/// <summary>
	/// Context given when requesting audio regions.
	/// </summary>
	public class WorldAudioContexts
	{
		/// <summary>
		/// These string values are the audio region names that get looked up, so they must stay
		/// stable.
		/// </summary>
		public const string Building_PeriodicResourcesReady		= "Building_PeriodicResourcesReady"; // This is the periodic building resources sound which occurs when one logic item completes and is ready.
		/// <summary>
		/// The proximity contexts are used for spatialized sound around world objects.
		/// </summary>
		public const string BuildingConstructing_Proximity		= "BuildingConstructing_Proximity"; // The context for sound spatialization, which indicates sound around construction sites.
		public const string ProductionStructure_Producing		= "ProductionStructure_Producing"; // The context for sound spatialization, which indicates production structures are currently churning.
		public const string Car_Proximity						= "Car_Proximity"; // The context for sound spatialization, which indicates sound cars as they travel along the road network.
		public const string Building_IdleProximity				= "Building_IdleProximity"; // The context for sound spatialization, which indicates sound around ready buildings which have resources to collect.
	}
}
