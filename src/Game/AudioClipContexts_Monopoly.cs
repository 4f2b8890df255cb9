/*
 * Overrides the Dalvatia.AudioClipContexts properties with fixed integer ids for the board game's
 * cues: a general reward, showing and hiding the tile track, the dice roll, card scratching and
 * twelve marker-moving steps. The constructor stores the newest instance in a static field that
 * Get returns. The finalizer clears that field only while it still refers to the object being
 * finalized, so Get is null until an instance has been constructed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class AudioClipContexts_Monopoly : Dalvatia.AudioClipContexts
	{
		// Create an Static Instance
		static private AudioClipContexts_Monopoly s_instance;
		
		public AudioClipContexts_Monopoly()
		{
			s_instance = this;	
		}
			
		~AudioClipContexts_Monopoly()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}	
		
		public static AudioClipContexts_Monopoly Get 
		{
			get
			{
				return s_instance;
			}
		}
        
        //---------------------------------------------
        // List of AudioClip Context
        //---------------------------------------------
		public override int GeneralReward				    { get { return 1; } }
		public override int ShowTileTrack				    { get { return 2; } }
		public override int HideTileTrack				    { get { return 3; } }
		public override int RollDice					    { get { return 4; } }
		public override int CardScratching			        { get { return 5; } }
		/// <summary>
		/// The marker-moving ids have no gaps, running from 6 for step 1 to 17 for step 12, so step
		/// n maps to n + 5.
		/// </summary>
		public override int TileTrackMarkerMoving_1		    { get { return 6; } }
		public override int TileTrackMarkerMoving_2		    { get { return 7; } }
		public override int TileTrackMarkerMoving_3		    { get { return 8; } }
		public override int TileTrackMarkerMoving_4		    { get { return 9; } }
		public override int TileTrackMarkerMoving_5		    { get { return 10; } }
		public override int TileTrackMarkerMoving_6		    { get { return 11; } }
		public override int TileTrackMarkerMoving_7		    { get { return 12; } }
		public override int TileTrackMarkerMoving_8		    { get { return 13; } }
		public override int TileTrackMarkerMoving_9		    { get { return 14; } }
		public override int TileTrackMarkerMoving_10		{ get { return 15; } }
		public override int TileTrackMarkerMoving_11		{ get { return 16; } }
		public override int TileTrackMarkerMoving_12		{ get { return 17; } }
	}
}
