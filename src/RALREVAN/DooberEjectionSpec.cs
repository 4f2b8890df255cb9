/*
 * Reads the physical parameters of a doober's ejection arc from a property dictionary: spawn
 * height, speed and vertical angle ranges, gravity, ground height, bounce and drag, fade-out
 * timing, minimum velocities, a bounce limit and a scale change. The constructor fills it once and
 * it holds no behaviour; DooberBehaviorSpec receives it through SetEjectionSpec.
 */
using System.Collections.Generic;

namespace RALREVAN
{
	public class DooberEjectionSpec
	{
		public string EjectionKey;
		public float EjectionDelay;

		public float SpawnHeight;
		public float EjectSpeed_Min;
		public float EjectSpeed_Max;
		public float EjectAngle_Vertical_Degrees_Min;
		public float EjectAngle_Vertical_Degrees_Max;
		public float Acc_Gravity;
		public float GroundHeight;
		public float BounceCoefficient;
		public float DragCoefficient;

		public bool BeginFadeOutAtPeakHeight;
		public bool BeginFadeOutAtBaseHeight;
		public float FadeOutDelay;
		public float FadeOutTime;

		public float MinHorizontalVelocity;
		public float MinVerticalVelocity;

		public int MaxBounceCount;

		public float StartScale;
		public float ScaleDelta;

		public bool SeekWorldLocAfterSettle;

		public DooberEjectionSpec( Dictionary<string, string> properties )
		{
			EjectionKey										= properties.GetString( "Ejection Key" );
			EjectionDelay									= properties.GetFloat_Optional( "Ejection Delay" );
			SpawnHeight										= properties.GetFloat( "Spawn Height" );
			// Speed and vertical angle are stored as min/max pairs exactly as read. The
			// constructor does not order or validate them.
			EjectSpeed_Min									= properties.GetFloat( "Min Eject Speed" );
			EjectSpeed_Max									= properties.GetFloat( "Max Eject Speed" );
			// The angles stay in degrees, as the field names say. No conversion to radians happens
			// here.
			EjectAngle_Vertical_Degrees_Min					= properties.GetFloat( "Min Vertical Eject Angle" );
			EjectAngle_Vertical_Degrees_Max					= properties.GetFloat( "Max Vertical Eject Angle" );
			Acc_Gravity										= properties.GetFloat( "Gravity" );
			GroundHeight									= properties.GetFloat( "Ground Height" );
			BounceCoefficient								= properties.GetFloat( "Bounce Coefficient" );
			DragCoefficient									= properties.GetFloat( "Drag Coefficient" );

			// Two independent flags choose where fade-out begins. Both can be set at once, and
			// nothing here reconciles them.
			BeginFadeOutAtPeakHeight						= properties.GetBool_Optional( "Begin Fade Out At Peak Height" );
			BeginFadeOutAtBaseHeight						= properties.GetBool_Optional( "Begin Fade Out At Base Height" );
			FadeOutDelay									= properties.GetFloat_Optional( "Fade Out Delay" );
			FadeOutTime										= properties.GetFloat_Optional( "Fade Out Time" );

			MinHorizontalVelocity							= properties.GetFloat( "Min Horizontal Velocity" );
			MinVerticalVelocity								= properties.GetFloat( "Min Vertical Velocity" );

			// Max Bounce Count is the only integer in this spec; every other numeric setting is a
			// float.
			MaxBounceCount									= properties.GetInt( "Max Bounce Count" );

			StartScale										= properties.GetFloat_Optional( "Start Scale" );
			ScaleDelta										= properties.GetFloat( "Scale Delta" );

			SeekWorldLocAfterSettle							= properties.GetBool_Optional( "Seek World Location After Settle" );
		}
	}
}
