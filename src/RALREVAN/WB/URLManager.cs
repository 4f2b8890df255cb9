/*
 * Gives the world-building URL manager its own static accessor, which holds the latest instance
 * until that instance is finalized.
 */
using UnityEngine;

using RALREVAN;

namespace RALREVAN.WB
{
	public class URLManager : RALREVAN.URLManager
	{
		private static URLManager					s_instance;
		
		public static new URLManager				Get													{ get { return s_instance; } }
		
		public URLManager()																					{ s_instance = this; }
		~URLManager()																						{ if (ReferenceEquals(s_instance, this)) s_instance = null; }
	}
};
