/*
 * Builds an animated view of the GO corner tile. The constructor positions, layers and scales a
 * root object from the View_BoardTile_Corner_GO config, adds a decal sprite and a sliced
 * background sized from it, then starts a scale-up from zero. Close runs the reverse scale-down,
 * and Destroy stops the tracked animations before releasing the sprites.
 */
using RALREVAN;
using System.Collections;
using UnityEngine;
using TK2D = RALREVAN.TK2D;
using Util = RALREVAN.Util;
using RALREVAN.TK2D;

namespace Dalvatia
{
	public class View_BoardTile_Corner_GO : View
	{
		public View_BoardTile_Corner_GO( string strBoardTileID, int iMinDepth )
		{
			m_pConfig = JSONData.Get.Menus.View_BoardTile_Corner_GO;
			BoardTileSpec pSpec = BoardTileSpecManager.Get.GetBoardTileSpec( strBoardTileID );

			m_pRootObject = TK2D.MTLTK2D.Get.CreateEmptyGameObject( "GO Tile Corner View" );
			m_pRootObject.transform.SetPositionXY( m_pConfig.Pos_Root.V2 );
			m_pRootObject.transform.SetLocalDepth( iMinDepth );
			m_pRootObject.transform.SetScaleXY( m_pConfig.Scale_Root.V2 );

			m_pVisual_Decal = new TK2D.RALREVANSprite( m_pConfig.SpriteConfig_Decal, (int)LocalSpriteDepth.Decal, m_pRootObject.transform, pSpec.DecalTexture );
			// The background takes the decal's width and the shared tile-background height, so the
			// decal texture sets how wide the tile appears.
			float fWidth = (m_pVisual_Decal as TK2D.RALREVANBaseSprite).GetWidth();

			m_pVisual_Background = TK2D.TK2DFactory.Get.CreateSlicedSprite( null, pSpec.BackgroundTexture, null, (int)LocalSpriteDepth.Background, m_pRootObject.transform );
			m_pVisual_Background.anchor = m_pConfig.SpriteConfig_Background.Anchor;
			m_pVisual_Background.SetDimensions( fWidth, JSONData.Get.BoardGame.Height_BoardTileBackground.Float );
			m_pVisual_Background.SetPositionXY( m_pConfig.SpriteConfig_Background.Pos.V2 );

			RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_Show( ) ) );
		}

		#region Overrides

		public override void Destroy()
		{
			// Coroutines are stopped first so no scale step runs against the root object while the
			// visuals are being released.
			StopAllTrackedCoroutines();
			RALREVANEngine.SafeDestroy( ref m_pVisual_Decal );
			TK2D.MTLTK2D.SafeDestroy( ref m_pVisual_Background );
			base.Destroy();
		}

		#endregion

		public void Close()
		{
			RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_Close( ) ) );
		}

		#region Coroutines

		private IEnumerator Handle_Show( )
		{
			Vector2 vStartScale = Vector2.zero;
			// The target is the scale the constructor applied from Scale_Root, so that assignment
			// must happen before this coroutine starts.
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
			// Each frame advances the progressor by engine delta time, maps its 0 to 1 progress
			// through the named curve and interpolates the scale; the do-while applies at least
			// one step even when fTime is zero.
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

		private GameObject m_pRootObject = null;
		private tk2dSlicedSprite m_pVisual_Background = null;
		private RALREVANVisual2D m_pVisual_Decal = null;

		private JSON_Menus.JSON_View_BoardTile_Corner_GO m_pConfig = null;

		/// <summary>
		/// Values serve as the child sprites' local depths under the root: Decal 0, Background 1;
		/// COUNT is 2 and LAST aliases Background.
		/// </summary>
		public enum LocalSpriteDepth
		{
			Decal,
			Background,

			COUNT,

			LAST = Background
		}
	}
}
