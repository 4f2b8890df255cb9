using UnityEngine;

using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB2D;
using RALREVAN.Util;

using LocalSpriteDepth_Base = RALREVAN.TK2D.Menu_Base.LocalSpriteDepth;

namespace Game
{
	public class Menu_Context_Ship : RALREVAN.WB2D.Menu_Context_Base
	{
		#region Constructors
		/// <summary>
		/// The constructor.
		/// </summary>
		public Menu_Context_Ship ()
		{
			// Don't do anything here.
		}
		#endregion
		
		#region RALREVAN.TK2D.Menu_Base Overrides
		/// <summary>
		/// Methods to determine which local sprite depth is which (based on values in JSON_Menu_Context_Base).  
		/// </summary>
		/// <returns>
		/// The local sprite depth.
		/// </returns>
		/// <param name='eLocalSpriteDepth'>
		/// E local sprite depth.
		/// </param>
		public override int ResolveLocalSpriteDepth(LocalSpriteDepth_Base eLocalSpriteDepth)
		{
			// Base values map onto this menu's own layout; anything unlisted falls to depth 0.
			LocalSpriteDepth_Base eLSD_Base = (LocalSpriteDepth_Base)eLocalSpriteDepth;
			switch (eLSD_Base)
        	{
				case LocalSpriteDepth_Base.Scroller_Max:
					return (int)LocalSpriteDepth.Scroller_Max;

				// Don't allow the derived class to define extra sprites at the individual
				// widget level, so no derived menus can appear in front of the ButtonDecal:
				case LocalSpriteDepth_Base.ButtonDecal:
					return (int)LocalSpriteDepth.ButtonDecal;
				case LocalSpriteDepth_Base.Button:
					return (int)LocalSpriteDepth.Button;
				case LocalSpriteDepth_Base.Text:
					return (int)LocalSpriteDepth.Text;
				case LocalSpriteDepth_Base.Text_Outline:
					return (int)LocalSpriteDepth.Text_Outline;
				case LocalSpriteDepth_Base.Rectangle_Front:
					return (int)LocalSpriteDepth.Rectangle_Front;
				case LocalSpriteDepth_Base.Rectangle_Mid:
					return (int)LocalSpriteDepth.Rectangle_Mid;
				case LocalSpriteDepth_Base.Rectangle_Back:
					return (int)LocalSpriteDepth.Rectangle_Back;
				case LocalSpriteDepth_Base.Background:
					return (int)LocalSpriteDepth.Background;
				default:
					return 0;
			}
		}
		#endregion
		
		#region Factory
		public void Create( Ship pShip )
		{	
			// Set up base class components:
			CreateContextMenu( "Menu Context Ship",
				4452,
				4488,
				pShip.View.Position,
				Vector2.zero,
				JSONData.Get.Menus_Game.Context_Ship.MenuContextConfig );

			// Create widgets:
			m_pView_DraggableEntries = new View_Paged_DraggableEntries_ShipActions();
			// 2 and 13 are passed to the ship actions view; 13 matches View_DraggableEntries_Min
			// in the depth table below.
			m_pView_DraggableEntries.Create( 
				2, 
				13, 
					PositionParent, 
					pShip );

			// Do some common initialization:
			FinishCreation();
		}

		public override void Destroy()
		{
			#region Destroy Member Data
			RALREVANEngine.SafeDestroy( ref m_pView_DraggableEntries );
			#endregion
		
			// Do base destruction.
			base.Destroy();
		}	
		#endregion
		
		#region Member Data
		private View_Paged_DraggableEntries_ShipActions m_pView_DraggableEntries;
		#endregion

		#region Helper Classes, Structs, Enums
		/// <summary>
		/// Depths 13 to 27 are kept for the draggable entries view, between the scroller and the
		/// button decal layers.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,
			Scroller_Min = 0, 
			Scroller_Max = 12, 
			View_DraggableEntries_Min = 13, 
			View_DraggableEntries_Max = 27,

			ButtonDecal = 28,
			Button = 29,
			Text = 30,
			Text_Outline = 31,
			Rectangle_Front = 32,
			Rectangle_Mid = 33,
			Rectangle_Back = 34,
			Background = 35,
			/// <summary>
			/// COUNT must stay one past the last real depth, and LAST follows from it.
			/// </summary>
			COUNT = 36,
			LAST = (COUNT - 1)
		};
		#endregion
	}
}
