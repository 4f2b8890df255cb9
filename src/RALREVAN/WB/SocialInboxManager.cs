/*
 * Keeps a static reference to the most recently constructed social inbox component; it adds no
 * other behaviour to its GameComponent base.
 */
using UnityEngine;
using static RALREVAN.ServerCommunication;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN.Util;

namespace RALREVAN.WB
{	
	/// <summary>
	/// Singleton component for the social inbox.
	/// </summary>
	public class SocialInboxManager : GameComponent
	{
		private static SocialInboxManager s_instance = null;
		public static SocialInboxManager Get { get { return s_instance; } }

		public SocialInboxManager() { s_instance = this; }
		/// <summary>
		/// The check leaves the reference alone if a newer inbox manager has already replaced this
		/// one.
		/// </summary>
		~SocialInboxManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
	}
}
