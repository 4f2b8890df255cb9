/*
 * Scene singleton reached through Get that exposes three inspector-set build values (debug menu,
 * low-memory exit, achievement prefix) through read-only properties.
 */
using UnityEngine;

namespace RALREVAN
{
	public class BuildSettings : MonoBehaviour
	{
		#region static
		private static BuildSettings s_instance;
		public static BuildSettings Get { get { return s_instance; } }

		/// <summary>
		/// Get is null before Awake and after OnDestroy; if several instances exist, the last one
		/// awakened is returned.
		/// </summary>
		protected void Awake()    { s_instance = this; }
		protected void OnDestroy(){ s_instance = null; }
		#endregion

		#region fields
		[SerializeField] private bool	_DebugMenuEnabled	 = true;
		[SerializeField] private bool	_AllowLowMemoryExit	 = true;
		[SerializeField] private string _AchievementPrefix	 = string.Empty;
		#endregion

		#region properties
		public bool		DebugMenuEnabled				{ get { return _DebugMenuEnabled;	  } }
		public bool		AllowLowMemoryExit				{ get { return _AllowLowMemoryExit;	  } }
		public string	AchievementPrefix				{ get { return _AchievementPrefix;	  } }
		#endregion
	}
}
