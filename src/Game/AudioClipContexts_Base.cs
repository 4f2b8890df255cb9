/*
 * Supplies fixed integer ids for four general cues: default button click, menu open, menu close
 * and bonus reward. It does this by overriding the RALREVAN.AudioClipContexts properties, and the
 * static Get returns the most recently constructed instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class AudioClipContexts_Base : RALREVAN.AudioClipContexts
	{
		// Create an Static Instance
		static private AudioClipContexts_Base s_instance;
		
		public AudioClipContexts_Base()
		{
			s_instance = this;	
		}
			
		~AudioClipContexts_Base()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}	
		
		public static AudioClipContexts_Base Get 
		{
			get
			{
				return s_instance;
			}
		}
        
        //---------------------------------------------
        // List of AudioClip Context
        //---------------------------------------------
        public override int Button_OnClick_Default						{ get{ return 18;} }
        /// <summary>
        /// These ids run from 18 to 21. They sit between the board-game cues, which use 1 to 17,
        /// and the WB cues, which start at 22.
        /// </summary>
        public override int Menu_Open_Default                           { get{ return 19;} }
        public override int Menu_Close_Default                          { get{ return 20;} }        
        public override int BonusReward                                 { get{ return 21;} }
	}
}
