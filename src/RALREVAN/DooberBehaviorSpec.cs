/*
 * Parses a string-keyed property dictionary into the settings for one kind of doober: resource and
 * context categories, collection flags, depth, post-eject timing and settle animation, destination
 * contexts, decals and VFX flags. The constructor fills every field except EjectionSpec, which
 * stays null until SetEjectionSpec attaches a separately built DooberEjectionSpec. EjectionKey
 * here is read under the same property name, "Ejection Key", that DooberEjectionSpec uses for its
 * own key.
 */
using System.Collections.Generic;

namespace RALREVAN
{
	public class DooberBehaviorSpec
	{
		public string DooberResourceCategory;
		public string DooberContextCategory;
		public bool AwardResourcesOnSpawn;

		public bool UserCollectible;
		public bool AutoCollectible;

		public bool ShowSignForCount;

		public int DooberDepth;

		public bool ScaleIndependentOfWorld;

		public string EjectionKey;
		public float PostEjectDurationBeforeDelay;
		public float PostEjectDelay;
		public string PostEjectSettleAnimKey;

		public bool ShowCountText;

		public bool AlwaysOnTop;

		public float PostEjectSettleTimeThresholdForSpeedAdjust;
		public float PostEjectSettleSpeedAdjust;

		public string FlyToScreenLocation_LocationContext;
		public string FlyToScreenLocation_OffsetContext;
		public string TextOffsetContext;

		public string[] DecalConfigs;

		public DooberEjectionSpec EjectionSpec;

		public bool ShouldSpawnVFX;

		public bool DelayVFXUntilFinalMotion;

		/// <summary>
		/// The categories, the two collection flags and the settle anim key use the plain getters,
		/// while the rest use the _Optional ones. Depth is the only property given an explicit
		/// default argument, 0.
		/// </summary>
		public DooberBehaviorSpec( Dictionary<string, string> properties )
		{
			DooberResourceCategory					= properties.GetString( "Doober Resource Category" );
			DooberContextCategory					= properties.GetString( "Doober Context Category" );
			AwardResourcesOnSpawn					= properties.GetBool( "Award Resources On Spawn" );

			UserCollectible							= properties.GetBool( "User Collectible" );
			AutoCollectible							= properties.GetBool( "Auto Collectible" );

			ShowSignForCount						= properties.GetBool_Optional( "Show Sign For Count" );
			
			DooberDepth								= properties.GetInt_Optional( "Depth", 0 );
			
			ScaleIndependentOfWorld					= properties.GetBool_Optional( "Scale Independent Of World" );
			
			EjectionKey								= properties.GetString_Optional( "Ejection Key" );

			PostEjectDurationBeforeDelay			= properties.GetFloat_Optional( "Post Eject Duration Before Delay" );
			PostEjectDelay							= properties.GetFloat_Optional( "Post Eject Delay" );
			PostEjectSettleAnimKey					= properties.GetString( "Post Eject Settle Anim Key" );
			ShowCountText							= properties.GetBool_Optional( "Show Count Text" );

			AlwaysOnTop								= properties.GetBool_Optional( "Always On Top" );

			// The threshold and the speed adjust are read as a pair, and both come from the
			// optional getter.
			PostEjectSettleTimeThresholdForSpeedAdjust = properties.GetFloat_Optional( "Post Eject Settle Time Threshold For Speed Adjust" );
			PostEjectSettleSpeedAdjust				= properties.GetFloat_Optional( "Post Eject Settle Speed Adjust" );

			// The data keys say "Destination", but their values land in the FlyToScreenLocation_
			// fields, so field names and property names differ here.
			FlyToScreenLocation_LocationContext		= properties.GetString_Optional( "Destination Location Context" );
			FlyToScreenLocation_OffsetContext		= properties.GetString_Optional( "Destination Offset Context" );
			TextOffsetContext						= properties.GetString_Optional( "Text Offset Context" );

			DecalConfigs							= properties.GetArrayOfStrings_Optional( "Decal Configs" );

			ShouldSpawnVFX							= properties.GetBool_Optional( "Should Spawn VFX" );

			DelayVFXUntilFinalMotion				= properties.GetBool_Optional( "Delay VFX Until Final Motion" );
		}

		/// <summary>
		/// Plain assignment with no null check, so passing null detaches a spec that was attached
		/// before.
		/// </summary>
		public void SetEjectionSpec( DooberEjectionSpec pEjectionSpec ) { EjectionSpec = pEjectionSpec; }
	}
}
