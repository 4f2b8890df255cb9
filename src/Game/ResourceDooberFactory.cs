/*
 * Factory override that makes the library's doober requests create the game's own ResourceDoober
 * type. Grid spawns pass a null screen location and forward the height, eject angle and ejection
 * delay overrides. Screen spawns pass a null grid location and forward only the ejection delay.
 * The default override values are passed through unchanged for the doober to interpret.
 */
using UnityEngine;
using RALREVAN.WB2D;
using RALREVAN.TK2D;

namespace Game
{
	public class ResourceDooberFactory : RALREVAN.WB2D.ResourceDooberFactory
	{
		//------------------------------------------------------------------------------------------------------------
		#region Member Data

		private static ResourceDooberFactory s_instance;

		#endregion

		//------------------------------------------------------------------------------------------------------------
		#region De/Constructors

		public ResourceDooberFactory() : base()
		{
			s_instance = this;
		}

		///--------------------------------------------------------------------------------------------
		~ResourceDooberFactory()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		///--------------------------------------------------------------------------------------------
		public static ResourceDooberFactory Get { get { return s_instance; } }

		#endregion
		
		//------------------------------------------------------------------------------------------------------------
		#region Methods

		public override RALREVAN.WB2D.ResourceDoober CreateResourceDooberAtGridLocation(Vector2 vGridLocation_Spawn, string strResourceCode, long iResourceValue, string strDooberContext,
																			float fHeightOverride = float.MinValue,  float fEjectAngleOverride = float.MinValue, float fEjectionDelayOverride = -1.0f)
		{
			// A null screen location marks this as a grid spawn.
			return new ResourceDoober(vGridLocation_Spawn, null, strResourceCode, iResourceValue, strDooberContext, fHeightOverride, fEjectAngleOverride, fEjectionDelayOverride);
		}

		public override RALREVAN.WB2D.ResourceDoober CreateResourceDooberAtScreenLocation(Vector2 vScreenLocation_Spawn, string strResourceCode, long iResourceValue, string strDooberContext, float fEjectionDelayOverride = -1.0f)
		{
			// A null grid location marks this as a screen spawn, and the height and angle
			// overrides are not forwarded.
			return new ResourceDoober(null, vScreenLocation_Spawn, strResourceCode, iResourceValue, strDooberContext, fEjectionDelayOverride);
		}

		#endregion

	} //class ResourceDooberFactory
} //namespace Game
