/*
 * Creates 2D resource doobers by passing the spawn position in either the grid slot or the screen
 * slot of one constructor and null in the other.
 */
using RALREVAN.WB;
using RALREVAN.WB2D;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D
{
	public class ResourceDooberFactory : RALREVAN.TK2D.ResourceDooberFactory
	{
		private static ResourceDooberFactory	s_instance;


		public ResourceDooberFactory()
		{
			s_instance = this;
		}
		public static new ResourceDooberFactory	Get				{ get { return s_instance; } }
		~ResourceDooberFactory()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}


		public override ResourceDoober		CreateResourceDooberAtGridLocation( UnityEngine.Vector2 vGridLocation_Spawn, string strResourceCode, long iResourceValue, string strDooberContext, float fHeightOverride = float.MinValue, float fEjectAngleOverride = float.MinValue, float fEjectionDelayOverride = -1 )
		{
			return new ResourceDoober( vGridLocation_Spawn, null, strResourceCode, iResourceValue, strDooberContext, fHeightOverride, fEjectAngleOverride, fEjectionDelayOverride );
		}

		public override ResourceDoober		CreateResourceDooberAtScreenLocation( UnityEngine.Vector2 vScreenLocation_Spawn, string strResourceCode, long iResourceValue, string strDooberContext, float fEjectionDelayOverride = -1 )
		{
			// Screen spawns take no height or eject angle, so float.MinValue fills both; these are
			// the same values the grid overload uses as defaults when no override is given.
			return new ResourceDoober( null, vScreenLocation_Spawn, strResourceCode, iResourceValue, strDooberContext, float.MinValue, float.MinValue, fEjectionDelayOverride );
		}
	}
}
