namespace RALREVAN.WB
{
	/// <summary>
	/// Context given when requesting markers from the world.
	/// A marker is really just a response to an object manager's location-based request.  If the marekr can't be fulfilled
	///   then a null response is returned and it's up to the caller to decide how to proceed.  
	/// </summary>
	public class WorldObjectMarkerType
	{
		/// <summary>
		/// Each value is the marker name an object manager is asked for. An unmatched name gets a
		/// null reply that the caller must handle.
		/// </summary>
		public const string Timer_Construction					= "Construction Timer";
		public const string Timer_Upgrade						= "Upgrade Timer";
		public const string Timer_Restore						= "Restore Timer";
		public const string Bubble_HarvestReady					= "Resource Indicator";
		/// <summary>
		/// Each _Ground variant pairs with the marker above it, and its name adds "On Ground" or
		/// "Shadow".
		/// </summary>
		public const string Bubble_HarvestReady_Ground			= "Resource Indicator On Ground";
		public const string Bubble_ProductionGood				= "Production Good Bubble";
		public const string Bubble_ProductionGood_Ground		= "Production Good Bubble On Ground";
		public const string Bubble_UpgradeReady					= "Upgrade Ready";
		public const string Bubble_UpgradeReady_Ground			= "Upgrade Ready On Ground";
		public const string DooberSpawn_XP						= "Resource Doober Spawn (xp)";
		public const string DooberSpawn_XP_Ground				= "Resource Doober Spawn On Ground (xp)";
		public const string DooberSpawn_HC						= "Resource Doober Spawn (hc)";
		public const string DooberSpawn_HC_Ground				= "Resource Doober Spawn On Ground (hc)";
		/// <summary>
		/// The SC and SC_Denoms spawns differ in how the doobers animate, so the two must not be
		/// swapped.
		/// </summary>
		public const string DooberSpawn_SC						= "Resource Doober Spawn (sc)";	// SC doobers spawn as a ragdoll effect and fly past the whole id, into a pool.
		public const string DooberSpawn_SC_Ground				= "Resource Doober Spawn On Ground (sc)";
		public const string DooberSpawn_SC_Denoms				= "Resource Doober Spawn (sc_individual)";	// SC_Denoms doobers spawn as fountain, with a ground collection, and animate one at a time until they are destroyed.
		public const string DooberSpawn_SC_Denoms_Ground		= "Resource Doober Spawn On Ground (sc_individual)";
		public const string DooberSpawn_Item					= "Resource Doober Spawn (good)";
		public const string DooberSpawn_Item_Ground				= "Resource Doober Spawn On Ground (good)";
		/// <summary>
		/// The end and shadow markers together anchor the finish of the upgrade doober's playback.
		/// </summary>
		public const string UpgradeDoober_End					= "Upgrade Doober End"; // This is the content marker which should respond with the anchor transform suitable for the end of the playback for an upgrade doober.
		public const string UpgradeDoober_Shadow				= "Upgrade Doober Shadow"; // This is the content marker which should respond with the anchor transform suitable for the shadow representation of the upgrade end doober.
		public const string ContextMenu_Anchor					= "Context Menu Anchor";
		public const string LandmarkRestorable					= "Landmark Restorable"; // This contet marker is presented by landmarks which are in the restoration state (and not restored).
		public const string AchievementCompleted				= "Achievement Completed";
		public const string Bubble_HelpNeeded_Constructing		= "Help Needed (Constructing)";
		public const string Bubble_HelpNeeded_Constructing_Ground	= "Help Needed Shadow (Constructing)";
		public const string Bubble_HelpNeeded_Constructed		= "Help Needed";
		public const string Bubble_HelpNeeded_Constructed_Ground	= "Help Needed Shadow";
		public const string Bubble_HelpReceived_Constructing		= "Help Received (Constructing)";
		public const string Bubble_HelpReceived_Constructing_Ground	= "Help Received Shadow (Constructing)";
		public const string Bubble_HelpReceived_Constructed		= "Help Received";
		public const string Bubble_HelpReceived_Constructed_Ground	= "Help Received Shadow";
	}
}
