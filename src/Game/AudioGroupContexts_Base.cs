/*
 * Maps the two audio groups to fixed ids by overriding RALREVAN.AudioGroupContexts, with the
 * newest instance reachable through the static Get.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class AudioGroupContexts_Base : RALREVAN.AudioGroupContexts
	{
		// Create an Static Instance
		static private AudioGroupContexts_Base s_instance;
		
		public AudioGroupContexts_Base()
		{
			s_instance = this;	
		}
			
		~AudioGroupContexts_Base()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}	
		
		public static AudioGroupContexts_Base Get 
		{
			get
			{
				return s_instance;
			}
		}
        
        //---------------------------------------------
        // List of AudioGroup Context
        //---------------------------------------------
        public override int Music               { get { return 1; } }
		/// <summary>
		/// SFX is group 0 and Music is group 1. Every registration in AudioManager passes one of
		/// these two properties.
		/// </summary>
		public override int SFX					{ get { return 0; } }
	}
}
