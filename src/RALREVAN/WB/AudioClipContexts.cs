namespace RALREVAN.WB
{
	// This class a singleton object, meant to keep track of all AudioClipContexts for BWOMI
	using UnityEngine;

	/// <summary>
	/// Abstract table of audio context IDs; a concrete subclass supplies the integers and becomes
	/// Get when constructed.
	/// </summary>
	public abstract class AudioClipContexts : GameComponent
	{
		// This is the pubilc accessor for the singleton
		public static AudioClipContexts Get { get { return s_instance; } }
		
		/// <summary>
		/// Each member is an integer ID used to look up clips for one sound event; the numbering
		/// comes only from the subclass.
		/// </summary>
		public abstract int DebugSFX { get; }
		public abstract int SplashIntro { get; }
		public abstract int WorldMusic { get; }
		public abstract int LevelUpPresentation { get; }
		public abstract int LevelUpMusic { get; }
		public abstract int PlaceBuilding { get; }
		public abstract int RelocateBuilding { get; }
		public abstract int BuildingUnderConstruction { get; }
		public abstract int BuildingConstructing_Proximity { get; }
		public abstract int BuildingWaitingForCompletion { get; }
		public abstract int BuildingConstructionCompletion { get; }
		public abstract int PlayerMarket_Listings_ShowNextList { get; }
		public abstract int PlayerMarket_SuccessfulItemPurchase { get; }
		public abstract int PlayerMarket_ItemSold { get; }
		public abstract int PlayerMarket_PostedItem { get; }
		public abstract int Inbox_ClickedEntry { get; }
		public abstract int TimedCargo_Departing { get; }
		public abstract int TimedCargo_Arriving { get; }
		public abstract int TimedCargo_FulfilledOrder { get; }
		public abstract int TimedCargo_FulfilledAllOrders { get; }
		public abstract int Building_PeriodicResourcesReady { get; }
		public abstract int Building_OrderFulfilled { get; }
		public abstract int Building_DecorationPlaced { get; }
		public abstract int Building_TrashedOrder { get; }
		public abstract int ProductionContextMenu_TapEntry { get; }
		/// <summary>
		/// BloopIn and BloopOut are default sounds used when no more specific context is given.
		/// </summary>
		public abstract int BloopIn_Default { get; }
		public abstract int BloopOut_Default { get; }
		public abstract int Expansion_Purchase { get; }
		public abstract int Interactive_AddResource_Default { get; }
		public abstract int Erase_Road { get; }
		public abstract int Erase_Surface { get; }
		/// <summary>
		/// Four XP counting variants kept separate so a tally can change sound as it proceeds.
		/// </summary>
		public abstract int CountingXP_01 { get; }
		public abstract int CountingXP_02 { get; }
		public abstract int CountingXP_03 { get; }
		public abstract int CountingXP_04 { get; }
		public abstract int Building_Tap_Constructing { get; }
		public abstract int Hurry_General { get; }
		/// <summary>
		/// Proximity contexts belong to sounds tied to a position in the world.
		/// </summary>
		public abstract int CarDriving_Proximity { get; }
		public abstract int CarStart_Proximity { get; }
		public abstract int CarEnd_Proximity { get; }

		// make sure static cannot be called directly
		static AudioClipContexts() { }
		
		/// <summary>
		/// The finalizer clears the static instance, so Get can become null after collection unless
		/// another instance was made later.
		/// </summary>
		~AudioClipContexts()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		// Construction / Destruction
		public AudioClipContexts()
		{
			s_instance = this;
		}
		
		// static variables
		private static AudioClipContexts s_instance;
	}
}
