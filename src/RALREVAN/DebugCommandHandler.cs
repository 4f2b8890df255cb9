/*
 * Turns debug menu button presses into audio toggles and keeps a static handle to the most
 * recently constructed handler. ProcessCommand looks the full button name up in a name-to-index
 * table built on first use. It then switches on the index to toggle either the music group or the
 * sound-effects group.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;

namespace RALREVAN
{
	public class DebugCommandHandler : GameComponent
	{
		// Fields.
		private static DebugCommandHandler s_instance;
		private static Dictionary<string, int> s_dct_strCommand_to_nCommandIndex;
		

		// Constructors.
		#region

		public DebugCommandHandler()
		{
			// Each new instance replaces the static handle, so Get returns the last one
			// constructed.
			s_instance = this;
		}
		
		static DebugCommandHandler ()
		{
		}


		#endregion
		// Properties.
		public static DebugCommandHandler Get
		{
			get
			{
				return s_instance;
			}
		}


		// Finalizers.
		~DebugCommandHandler ()
		{
			// Clears the handle only if it still points at this object, so a later instance stays
			// registered.
			Interlocked.CompareExchange(ref s_instance, null, this);
		}


		// Delegates.
		public virtual bool ShouldHighlightButton (string strMenu, string strButton) {
		     return (
		        false 
		    );
		}
		
		protected virtual void ProcessCommand (string strButtonFullName) {
		    
		    string strCommand = strButtonFullName;
		    
		    if (strCommand != null) {
		        // The table is filled in a local and assigned to the static field only once it is
		        // complete.
		        if (s_dct_strCommand_to_nCommandIndex == null) {
		            Dictionary<string, int> dct_strCommand_to_nCommandIndex = new Dictionary<string, int>(2);
		            dct_strCommand_to_nCommandIndex.Add("Debug.Audio.Toggle<br>Music", 0);
		            dct_strCommand_to_nCommandIndex.Add("Debug.Audio.Toggle<br>SFX", 1);
		            s_dct_strCommand_to_nCommandIndex = dct_strCommand_to_nCommandIndex;
		        }
		        
		        int nCommandIndex;
		        // Names not in the table, and a null name, fall through with no effect.
		        if (s_dct_strCommand_to_nCommandIndex.TryGetValue(strCommand, out nCommandIndex)) {
		            switch (nCommandIndex) {
		                case 0:
		                    AudioManager.Get.ToggleAudioGroup(AudioGroupContexts.Get.Music);
		                    break;
		                case 1:
		                    AudioManager.Get.ToggleAudioGroup(AudioGroupContexts.Get.SFX);
		                    break;
		            }
		        }
		    }
		    
		}



	}
}
