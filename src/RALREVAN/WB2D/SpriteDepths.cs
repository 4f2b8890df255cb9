using UnityEngine;

namespace RALREVAN.WB2D
{
	/// <summary>
	/// Abstract depth table whose numbers come from a concrete subclass. Get returns the most
	/// recently constructed instance.
	/// </summary>
	public abstract class SpriteDepths : RALREVAN.WB.SpriteDepths
	{
		private static SpriteDepths		s_instance;

		public abstract int				Menu_WorldEditor_MinDepth						{ get; }

		public abstract int 			InGame_FlyingObjects_High_Min					{ get; }

		public abstract int				InGame_FlyingObjects_Low_Min					{ get; }//For planes and birds, under the clouds but above everything else
		public abstract int				InGame_BuildingUpgradeBubble_MinDepth			{ get; }	//Constant, should be above all physical objects

		public abstract int				InGame_SpeechBubble_MinDepth					{ get; }	//Constant, should be above all physical objects

		//Grabber overlay will create an invisible surface *below* all WorldObjects that touches whenever a WorldObject is not being touched,
		//effectively grabbing touches that would otherwise hit WorldObjects
		public abstract int				InGame_BuildingGrabber_Overlay					{ get; }

		public abstract int				InGame_BuildingGrabber							{ get; }//Constant, should be above all physical objects, will be under the straw/petroleum direction arrows and other interactive icons

		public abstract int				InGame_DebugPersonText							{ get;  }
		public abstract int				InGame_DebugPersonTextBackground				{ get; }

		public abstract int				InGame_PlacingObject							{ get; }

		//Constant, should be above all physical objects. This will move to be *below* any human objects when they are in front of other objects
		public abstract int				InGame_WorldObjectAlwaysVisible					{ get; }

		public abstract int 			InGame_ResourceDooberPool						{ get; }
		public abstract int				InGame_ResourceDoober_MinDepth					{ get; }

		public abstract int				InGame_RoadTransitions							{ get; }
		public abstract int				InGame_Ground									{ get; }
		public abstract int				InGame_Expansion								{ get; }
		/// <summary>
		/// Surfaces occupy the inclusive range from InGame_Surface_Min to InGame_Surface_Max.
		/// </summary>
		public abstract int				InGame_Surface_Min								{ get; }
		public abstract int				InGame_Surface_Max								{ get; }

		public abstract int				InGame_Terrain									{ get; }
		public abstract int				InGame_Grid										{ get; }


		public abstract int 			InGame_WorldObject_FIRST						{ get; }


		/// <summary>
		/// Depth used for every pathfinding debug line segment.
		/// </summary>
		public abstract int				InGame_PathfindingDebugger						{ get; }


		public SpriteDepths()
		{
			s_instance = this;
		}
		public static new SpriteDepths	Get				{ get { return s_instance; } }
		~SpriteDepths()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
	}
}
