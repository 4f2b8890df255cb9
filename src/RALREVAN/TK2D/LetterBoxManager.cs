/*
 * Draws two bars over the scene, either a left and right pair or a bottom and top pair, from the
 * positions and sizes handed to RefreshLetterBoxSprites. Both sprites are created on its first
 * call and moved and resized on every call. CreateColliders adds two invisible sliced buttons over
 * the same rectangles, which later refreshes keep in step. The first bar's stored size decides
 * orientation: wider than tall means bottom and top bars, otherwise left and right, and the query
 * methods report extents on that basis.
 */
using System.Collections.Generic;

using UnityEngine;

namespace RALREVAN.TK2D
{
	/// <summary>
	/// Used to maintain potentially two bars on each side of the screen,
	/// normally used with widescreen and ultrawide aspect ratios.
	/// If no bars are needed, they will not be visible.
	/// </summary>
	public class LetterBoxManager : GameComponent
	{
		#region CONSTRUCTORS
		public LetterBoxManager() : base() { s_instance = this; }
		static LetterBoxManager() { }
		~LetterBoxManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
		#endregion

		#region STATIC
		static LetterBoxManager s_instance;
		public static LetterBoxManager Get { get { return s_instance; } }
		#endregion

		#region FIELDS
		tk2dSpriteFromTexture m_pSprite_LeftOrBottom;
		tk2dSpriteFromTexture m_pSprite_RightOrTop;
		Button m_pButton_LeftOrBottom;
		Button m_pButton_RightOrTop;
		/// <summary>
		/// Pair 1 is the left or bottom bar and pair 2 the right or top bar; all four values are
		/// kept so that buttons made later can copy them.
		/// </summary>
		Vector2 m_vPos1;
		Vector2 m_vSize1;
		Vector2 m_vPos2;
		Vector2 m_vSize2;
		#endregion

		#region MANIPULATORS
		public void RefreshLetterBoxSprites( Vector2 vPos1, Vector2 vSize1, Vector2 vPos2, Vector2 vSize2 )
		{
			m_vPos1 = vPos1;
			m_vSize1 = vSize1;
			m_vPos2 = vPos2;
			m_vSize2 = vSize2;

			// Both sprites are created together, so checking one of them stands for both.
			if( m_pSprite_LeftOrBottom == null )
			{
				GameObject pGO = new GameObject();

				pGO.transform.parent = MTLTK2D.Get.transform;
				pGO.layer = (int)RenderLayer.AlwaysOnTop;
				pGO.name = "Letter Box Left Or Top";
				m_pSprite_LeftOrBottom = pGO.AddComponent< tk2dSpriteFromTexture >();
				m_pSprite_LeftOrBottom.spriteCollectionSize.pixelsPerMeter = 1;
				m_pSprite_LeftOrBottom.Create( m_pSprite_LeftOrBottom.spriteCollectionSize, (Texture)Resources.Load( "Textures/LetterBoxPixel" ), tk2dBaseSprite.Anchor.LowerLeft );
				m_pSprite_LeftOrBottom.SetGlobalDepth( -1f );
				m_pSprite_LeftOrBottom.SetScaleXY( 1, 1 );

				pGO = new GameObject();
				pGO.transform.parent = MTLTK2D.Get.transform;
				pGO.layer = (int)RenderLayer.AlwaysOnTop;
				pGO.name = "Letter Box Right Or Bottom";
				m_pSprite_RightOrTop = pGO.AddComponent< tk2dSpriteFromTexture >();
				m_pSprite_RightOrTop.spriteCollectionSize.pixelsPerMeter = 1;
				m_pSprite_RightOrTop.Create( m_pSprite_RightOrTop.spriteCollectionSize, (Texture)Resources.Load( "Textures/LetterBoxPixel" ), tk2dBaseSprite.Anchor.LowerLeft );
				m_pSprite_RightOrTop.SetGlobalDepth( -1f );
				m_pSprite_RightOrTop.SetScaleXY( 1, 1 );
			}
			
			// Runs on every call, not just the first, so the bars follow each new layout.
			m_pSprite_LeftOrBottom.SetPositionXY( m_vPos1 );
			m_pSprite_LeftOrBottom.SetScaleForSize( m_vSize1 );
			m_pSprite_RightOrTop.SetPositionXY( m_vPos2 );
			m_pSprite_RightOrTop.SetScaleForSize( m_vSize2 );

			// Buttons exist only after CreateColliders, so before that only the sprites are
			// updated.
			if( m_pButton_LeftOrBottom != null )
			{
				RefreshButtons();
			}
		}
		public void CreateColliders()
		{
			// Does nothing before the first RefreshLetterBoxSprites; calling it again builds a new
			// pair of buttons and drops the references to the previous ones.
			if( m_pSprite_LeftOrBottom != null )
			{
				List< float > lst_fBorders = new List< float >();
				lst_fBorders.Add( 1 );
				lst_fBorders.Add( 1 );
				lst_fBorders.Add( 1 );
				lst_fBorders.Add( 1 );
				// A border of 1 on each of the four sides for the sliced buttons.
				ScreenNineGridBorders pNineGrid = new ScreenNineGridBorders( lst_fBorders );

				m_pButton_LeftOrBottom = TK2DFactory.Get.CreateSlicedButton( null,
 																					 "WhiteSquare_MiddleCenter",
 																					 "WhiteSquare_MiddleCenter",
 																					 pNineGrid,
 																					 tk2dBaseSprite.Anchor.LowerLeft,
 																					 null,
 																					 null,
 																					 -2f,
 																					 null,
 																					 null,
 																					 null,
 																					 null,
 																					 null,
 																					 null );
				// Alpha 0 keeps the buttons invisible over the bars, while the sprites supply the
				// look.
				m_pButton_LeftOrBottom.SetAlpha( 0 );
				m_pButton_RightOrTop = TK2DFactory.Get.CreateSlicedButton( null,
 																				   "WhiteSquare_MiddleCenter",
 																				   "WhiteSquare_MiddleCenter",
 																				   pNineGrid,
 																				   tk2dBaseSprite.Anchor.LowerLeft,
 																				   null,
 																				   null,
 																				   -2f,
 																				   null,
 																				   null,
 																				   null,
 																				   null,
 																				   null,
 																				   null );
				m_pButton_RightOrTop.SetAlpha( 0 );
				
				// Places the new buttons on the rectangles stored by the last refresh.
				RefreshButtons();
			}
		}
		public string GetLetterBoxInfoForSystemMenu()
		{
			// Both sizes at zero, the state before any refresh, reads as no bars.
			if( m_vSize1 == Vector2.zero && m_vSize2 == Vector2.zero )
			{
				return "<NONE>";
			}
			else if( m_vSize1.x > m_vSize1.y )
			{
				return "Top : " + m_vSize1.y + " , Bottom : " + m_vSize2.y;
			}
			else
			{
				return "Left : " + m_vSize1.x + " , Right : " + m_vSize2.x;
			}
		}
		/// <summary>
		/// A horizontal layout has no left bar. Example: a first size of (240, 1080) is taller than
		/// wide, so the width 240 is returned.
		/// </summary>
		public float GetLeftBarWidth()
		{
			if( m_vSize1.x > m_vSize1.y )
			{
				return 0;
			}
			else
			{
				return m_vSize1.x;
			}
		}
		/// <summary>
		/// Only a horizontal layout has a bottom bar: a first size of (1920, 60) returns 60.
		/// </summary>
		public float GetBottomBarHeight()
		{
			if( m_vSize1.x > m_vSize1.y )
			{
				return m_vSize1.y;
			}
			else
			{
				return 0;
			}
		}
		public float GetTopBarHeight()
		{
			if( m_vSize1.x > m_vSize1.y )
			{
				return m_vSize2.y;
			}
			else
			{
				return 0;
			}
		}
		/// <summary>
		/// Requires both buttons; callers reach it only once CreateColliders has built them.
		/// </summary>
		void RefreshButtons()
		{
			m_pButton_LeftOrBottom.SetPositionXY( m_vPos1 );
			m_pButton_LeftOrBottom.SetScaleForSize( m_vSize1 );
			m_pButton_RightOrTop.SetPositionXY( m_vPos2 );
			m_pButton_RightOrTop.SetScaleForSize( m_vSize2 );
		}
		#endregion
	}
}
