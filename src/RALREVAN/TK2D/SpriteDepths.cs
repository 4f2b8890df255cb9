/*
 * Abstract base that exposes one shared instance through the static Get property and a set of
 * read-only integer values grouped by screen area: menus, tutorial, character dialog, director
 * input, splash screen and a startup blocker. The class fixes none of these numbers; a concrete
 * subclass supplies every value. The constructor registers each new object as the shared instance,
 * and the finalizer clears it only if it still refers to that object.
 */
using UnityEngine;

namespace RALREVAN.TK2D
{
	public abstract class SpriteDepths : GameComponent
	{
		//-----------------------------------
		// SpriteDepths()
		//-----------------------------------
		public SpriteDepths()
		{
			// The most recently constructed subclass wins, so building a second one replaces the
			// object that Get returns.
			s_instance = this;
		}

		//-----------------------------------
		// Get
		//-----------------------------------
		static private SpriteDepths	s_instance;
		static public SpriteDepths Get
		{
			// Returns null until some subclass has been constructed, and again after the
			// registered instance's finalizer has cleared it.
			get{return s_instance;}
		}

		//-----------------------------------
		// ~SpriteDepths()
		//-----------------------------------
		~SpriteDepths()
		{
			// The reference check keeps the finalizer of an older, replaced instance from
			// unregistering the newer one.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//-----------------------------------
		// Menu
		//-----------------------------------
		public abstract int Menu_SystemInfo_MinDepth{get;}
		/// <summary>
		/// Each value here and below is abstract and read-only, so any override that reads state
		/// decides for itself whether the number can change between reads.
		/// </summary>
		public abstract int Menu_SystemInfo_TouchInterceptor{get;}

		//-----------------------------------
		// TutorialManager
		//-----------------------------------
		public abstract int TutorialArrow{get;}
		public	abstract int TutorialTouchHole{get;}

		//-----------------------------------
		// MendelManager
		//-----------------------------------
		public	abstract int Character_Dialog_Text{get;}
		public	abstract int Character_Dialog_Text_Outline{get;}
		public	abstract int Character_Dialog_Character{get;}
		public	abstract int Character_Dialog_CharacterBackground{get;}
		public	abstract int Character_Dialog_Background{get;}
		public abstract int Director_UserInput_Hurrying{get;}
		public abstract int Director_UserInput_Waiting{get;}
		public abstract int Director_UserInput_Blocking{get;}

		//-----------------------------------
		// SplashScreen
		//-----------------------------------
		public abstract int SplashScreen_MinDepth{get;}

		//-----------------------------------
		// Menu_ResourceStore
		//-----------------------------------
		public	abstract int Menu_ResourceStore_TouchInterceptor{get;}
		public	abstract int Menu_ResourceStore_MinDepth{get;}

		//-----------------------------------
		// Menu_SplitTest_TouchInterceptor
		//-----------------------------------
		public	abstract int Menu_SplitTest_TouchInterceptor{get;}
		public	abstract int Menu_SplitTest_MinDepth{get;}

		//-----------------------------------
		// Menu_SplitOverride_TouchInterceptor
		//-----------------------------------
		public	abstract int Menu_SplitOverride_TouchInterceptor{get;}
		public	abstract int Menu_SplitOverride_MinDepth{get;}

		//-----------------------------------
		// StartupTouchBlocker
		//-----------------------------------
		public	abstract int StartupTouchBlocker{get;}
	}
}
