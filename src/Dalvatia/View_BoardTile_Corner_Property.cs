/*
 * Builds an animated corner view of a property tile from the View_BoardTile_Corner_Property config
 * and the tile's BoardTileSpec. It parents a tinted colour strip, a decal, a sliced background
 * sized from the decal and a localized name label to one root object. The constructor starts a
 * scale-up from zero, Close scales back down, and Destroy stops tracked coroutines before
 * releasing each visual.
 */
using RALREVAN;
using System.Collections;
using UnityEngine;
using TK2D = RALREVAN.TK2D;
using Util = RALREVAN.Util;
using RALREVAN.TK2D;

namespace Dalvatia
{
	public class View_BoardTile_Corner_Property : View
	{
		public View_BoardTile_Corner_Property( string strBoardTileID, int iMinDepth )
		{
			m_pConfig = JSONData.Get.Menus.View_BoardTile_Corner_Property;
			BoardTileSpec pSpec = BoardTileSpecManager.Get.GetBoardTileSpec( strBoardTileID );

			m_pRootObject = TK2D.MTLTK2D.Get.CreateEmptyGameObject( "Property Tile Corner View" );
			m_pRootObject.transform.SetPositionXY( m_pConfig.Pos_Root.V2 );
			m_pRootObject.transform.SetLocalDepth( iMinDepth );
			m_pRootObject.transform.SetScaleXY( m_pConfig.Scale_Root.V2 );

			m_pVisual_ColorStrip = new TK2D.RALREVANSprite( m_pConfig.SpriteConfig_ColorStrip, (int)LocalSpriteDepth.ColorStrip, m_pRootObject.transform, pSpec.ColorStripTexture );
			// The strip's colour comes from the spec's tint rather than from its texture.
			m_pVisual_ColorStrip.SetColor( pSpec.ColorStripColor );

			m_pVisual_Decal = new TK2D.RALREVANSprite( m_pConfig.SpriteConfig_Decal, (int)LocalSpriteDepth.Decal, m_pRootObject.transform, pSpec.DecalTexture );
			// Background width follows the decal's width; its height is the board-wide tile
			// background height.
			float fWidth = (m_pVisual_Decal as TK2D.RALREVANBaseSprite).GetWidth();

			m_pVisual_Background = TK2D.TK2DFactory.Get.CreateSlicedSprite( null, pSpec.BackgroundTexture, null, (int)LocalSpriteDepth.Background, m_pRootObject.transform );
			m_pVisual_Background.anchor = m_pConfig.SpriteConfig_Background.Anchor;
			m_pVisual_Background.SetDimensions( fWidth, JSONData.Get.BoardGame.Height_BoardTileBackground.Float );
			m_pVisual_Background.SetPositionXY( m_pConfig.SpriteConfig_Background.Pos.V2 );

			// The label uses the text key of the first BoardTileText entry for this tile ID,
			// localized once at creation, so the ID needs at least one entry there.
			m_pText_Name = new TK2D.RALREVANText( m_pConfig.TextConfig_Name, (int)LocalSpriteDepth.Name, m_pRootObject.transform, TK2D.MTLTK2D.Get.CurrentRenderLayer, JSONData.Get.BoardGame.BoardTileText[strBoardTileID][0].TextKey.LocalizeKey(), false );

			RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_Show( ) ) );
		}

		#region Overrides

		public override void Destroy()
		{
			// Coroutines stop before any visual is released; the background is a raw
			// tk2dSlicedSprite and goes through the TK2D SafeDestroy rather than the engine one.
			StopAllTrackedCoroutines();
			RALREVANEngine.SafeDestroy( ref m_pText_Name );
			RALREVANEngine.SafeDestroy( ref m_pVisual_Decal );
			RALREVANEngine.SafeDestroy( ref m_pVisual_ColorStrip );
			TK2D.MTLTK2D.SafeDestroy( ref m_pVisual_Background );
			base.Destroy();
		}

		#endregion

		public void													Close()
		{
			RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_Close( ) ) );
		}

		#region Coroutines

		private IEnumerator Handle_Show( )
		{
			Vector2 vStartScale = Vector2.zero;
			// The end scale is whatever the constructor set from Scale_Root, so the animation
			// grows from zero to the configured size.
			Vector2 vEndScale = m_pRootObject.transform.GetScaleXY();
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_Scale( vStartScale, vEndScale, m_pConfig.Curve_Show, m_pConfig.Time_Show.Float ) ) );
		}
		private IEnumerator Handle_Close( )
		{
			Vector2 vStartScale = m_pRootObject.transform.GetScaleXY();
			Vector2 vEndScale = Vector2.zero;
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_Scale( vStartScale, vEndScale, m_pConfig.Curve_Close, m_pConfig.Time_Show.Float ) ) );
		}

		private IEnumerator Handle_Scale( Vector2 vStartScale, Vector2 vEndScale, string strCurve, float fTime )
		{
			// Progress advances by engine delta time and is shaped by the named curve before
			// interpolating; the do-while sets the scale at least once even if fTime is zero.
			Progressor_0to1 pProg = new Progressor_0to1( fTime );
			do
			{
				pProg.Update( RALREVANEngine.Get.DeltaTime );
				float fProgress = InspectorTuning.Get.GetCurve( strCurve ).Evaluate( pProg.Progress );
				Vector2 vCurrentScale = Util.Math.GetInterpolatedVectorPosition( vStartScale, vEndScale, fProgress );

				m_pRootObject.transform.SetScaleXY( vCurrentScale );

				yield return CoroutineCaches.NextFrame;
			}
			while( !pProg.Finished );
		}

		#endregion

		private GameObject											m_pRootObject								= null;
		private tk2dSlicedSprite									m_pVisual_Background						= null;
		private RALREVANVisual2D											m_pVisual_ColorStrip						= null;
		private RALREVANVisual2D											m_pVisual_Decal								= null;
		private TK2D.RALREVANText										m_pText_Name								= null;

		private JSON_Menus.JSON_View_BoardTile_Corner_Property		m_pConfig									= null;

		/// <summary>
		/// Values serve as local depths of the child visuals: Name 0, Decal 1, ColorStrip 2,
		/// Background 3; COUNT is 4 and LAST aliases Background.
		/// </summary>
		public enum LocalSpriteDepth
		{
			Name,
			Decal,
			ColorStrip,
			Background,

			COUNT,

			LAST = Background
		}
	}
}
