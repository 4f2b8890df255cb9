/*
 * Overrides the RALREVAN.WB.AudioClipContexts properties with fixed integer ids for the
 * city-building cues. These cover world and level-up music, building placement and construction,
 * the player market, timed cargo, resource and XP counting, expansions and car proximity sounds.
 * As in the other context classes, the constructor publishes the newest instance through the
 * static Get, and the finalizer clears it only if it still points at this object. The values
 * continue upward from those used by AudioClipContexts_Base and AudioClipContexts_Monopoly, so the
 * three classes do not overlap, and DebugSFX at 0 is the only id here below 22.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class AudioClipContexts_WB : RALREVAN.WB.AudioClipContexts
	{
		// Create an Static Instance
		static private AudioClipContexts_WB s_instance;
		
		public AudioClipContexts_WB()
		{
			s_instance = this;	
		}
			
		~AudioClipContexts_WB()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}	
		
		public static AudioClipContexts_WB Get 
		{
			get
			{
				return s_instance;
			}
		}
        
        //---------------------------------------------
        // List of AudioClip Context
        //---------------------------------------------
		public override int DebugSFX                                    { get { return 0; } }				
		/// <summary>
		/// From here the ids climb from 22, directly after AudioClipContexts_Base's last id of 21,
		/// and end at 60 with CarEnd_Proximity.
		/// </summary>
		public override int SplashIntro                                 { get { return 22; } }
        public override int WorldMusic                                  { get { return 23; } }
        public override int LevelUpPresentation                         { get { return 24; } }
        public override int LevelUpMusic                                { get { return 25; } }
        public override int PlaceBuilding								{ get { return 26; } }
        public override int RelocateBuilding                            { get { return 27; } }
        public override int BuildingUnderConstruction                   { get { return 28; } }
        /// <summary>
        /// Construction takes consecutive ids 28 to 31 in this order: under construction,
        /// proximity, waiting for completion and completion.
        /// </summary>
        public override int BuildingConstructing_Proximity              { get { return 29; } }
        public override int BuildingWaitingForCompletion                { get { return 30; } }
        public override int BuildingConstructionCompletion              { get { return 31; } }
        public override int PlayerMarket_Listings_ShowNextList          { get { return 32; } }
        public override int PlayerMarket_SuccessfulItemPurchase         { get { return 33; } }
        public override int PlayerMarket_ItemSold                       { get { return 34; } }
        public override int PlayerMarket_PostedItem                     { get { return 35; } }
        public override int Inbox_ClickedEntry                          { get { return 36; } }
        /// <summary>
        /// The two timed-cargo ids are out of declaration order: Departing is 37 and Arriving is
        /// 38. Reordering these lines must keep each name with its own value.
        /// </summary>
        public override int TimedCargo_Arriving                         { get { return 38; } }
        public override int TimedCargo_Departing                        { get { return 37; } }
        public override int TimedCargo_FulfilledOrder                   { get { return 39; } }
        public override int TimedCargo_FulfilledAllOrders               { get { return 40; } }
        public override int Building_PeriodicResourcesReady             { get { return 41; } }
        public override int Building_OrderFulfilled                     { get { return 42; } }
        public override int Building_DecorationPlaced                   { get { return 43; } }
        public override int Building_TrashedOrder                       { get { return 44; } }
        public override int ProductionContextMenu_TapEntry              { get { return 45; } }
        public override int BloopIn_Default                             { get { return 46; } }
        public override int BloopOut_Default                            { get { return 47; } }
        public override int Expansion_Purchase                          { get { return 48; } }
        public override int Interactive_AddResource_Default             { get { return 49; } }
        public override int Erase_Road                                  { get { return 50; } }
        public override int Erase_Surface                               { get { return 51; } }
        /// <summary>
        /// The four XP counting variants take consecutive ids 52 to 55, so variant n is 51 + n.
        /// </summary>
        public override int CountingXP_01                               { get { return 52; } }
        public override int CountingXP_02                               { get { return 53; } }
        public override int CountingXP_03                               { get { return 54; } }
        public override int CountingXP_04                               { get { return 55; } }
        public override int Building_Tap_Constructing                   { get { return 56; } }
        public override int Hurry_General                               { get { return 57; } }
        /// <summary>
        /// The three car proximity cues close the list at 58 to 60, and 60 is the highest id in any
        /// of the context classes.
        /// </summary>
        public override int CarDriving_Proximity                        { get { return 58; } }
        public override int CarStart_Proximity                          { get { return 59; } }
        public override int CarEnd_Proximity                            { get { return 60; } }
	}
}
