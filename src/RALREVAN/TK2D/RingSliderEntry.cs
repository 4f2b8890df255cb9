/*
 * Builds one slider entry: a root object holding a stack of icon sprites chosen by the entry's
 * context, plus an optional dimming overlay. The owning slider positions, scales, dims and
 * reorders it through the setters, and Destroy releases the sprites before the root.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;

namespace RALREVAN.TK2D
{
	public class RingSliderEntry : IDestroyable
	{
		public class JSON_EntryConfig : RALREVAN.Util.JSON_Base
		{
			public class JSON_AssetConfig : RALREVAN.Util.JSON_Base
			{
				public string Asset = null;		// E_AtlasID
				public List<int> Color = null;	// Optional color
			}

			public Dictionary<string, JSON_AssetConfig[]> Assets = null;
			public string Asset_DimmingOverlay = null;
		}

		/// <summary>
		/// Depth slots used inside one entry; COUNT is the depth stride the slider uses between
		/// entries.
		/// </summary>
		public enum LocalSpriteDepth : int
		{
			DimmingOverlay = 0,
			Icon,
			COUNT,
			LAST = Icon,
		}

		private RingSliderEntry.JSON_EntryConfig m_jConfig = null;
		private List<tk2dSprite> m_lst_pSprite_Icons = new List<tk2dSprite>( );
		private int m_iMinLocalDepth = 0;
		private tk2dSprite m_pSprite_DimmingOverlay = null;
		private GameObject m_pRootObject = null;
		private string m_strContext = null;
		public GameObject RootObject { get { return m_pRootObject; } }
		public string Context { get { return m_strContext; } }

		public RingSliderEntry( GameObject pParentObject, int iMinLocalDepth, JSON_EntryConfig jConfig, int iEntryIndex, string strContext )
		{
			m_jConfig = jConfig;
			m_iMinLocalDepth = iMinLocalDepth;
			m_strContext = strContext;
			m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject( "Ring Entry" + iEntryIndex, pParentObject );
			m_pRootObject.transform.SetLocalDepth( m_iMinLocalDepth );

			// The dictionary lookup throws if the context is not a key in Assets. The chosen
			// array's order sets the icons' order, and each later icon gets a third CreateSprite
			// argument 0.01 larger.
			JSON_EntryConfig.JSON_AssetConfig[] ary_jAssetConfigs = jConfig.Assets[ m_strContext ];
			for ( int i = 0; i < ary_jAssetConfigs.Length; ++i ) {
				tk2dSprite pSprite = TK2DFactory.Get.CreateSprite( (string)null, ary_jAssetConfigs[ i ].Asset, 1.0f + ( i * 0.01f ), m_pRootObject.transform );
				if ( ary_jAssetConfigs[ i ].Color != null  ) {
					// Color is an optional list converted with ToColor; icons without one are left
					// unchanged.
					pSprite.SetColor( ary_jAssetConfigs[ i ].Color.ToColor( ) );
				}
				m_lst_pSprite_Icons.Add( pSprite );
			}
		}

		public void SetDimAmount( float f0To1 )
		{
			// The overlay is created on the first positive amount and parented to the first icon,
			// so at least one icon must exist. The amount is used as its alpha, and the overlay is
			// destroyed again at zero or below. Entries without an overlay asset ignore dimming.
			if ( m_jConfig.Asset_DimmingOverlay != null ) {
				if ( f0To1 > 0.0f ) {
					if ( m_pSprite_DimmingOverlay == null ) {
						m_pSprite_DimmingOverlay = TK2DFactory.Get.CreateSprite( (string)null, m_jConfig.Asset_DimmingOverlay, -1.0f, m_lst_pSprite_Icons[ 0 ].transform );
					}
					m_pSprite_DimmingOverlay.SetAlpha( f0To1 );
				} else {
					MTLTK2D.SafeDestroy( ref m_pSprite_DimmingOverlay );
				}
			}
		}

		public void Destroy( )
		{
			// The sprites and the overlay are released before the root that contains them.
			MTLTK2D.SafeDestroyAndClear( m_lst_pSprite_Icons );
			MTLTK2D.SafeDestroy( ref m_pSprite_DimmingOverlay );
			MTLTK2D.SafeDestroy( ref m_pRootObject );
		}

		public void SetScaleXY( float fScale )
		{
			m_pRootObject.transform.SetScaleXY( fScale );
		}

		public void SetPositionXY( Vector2 vPos )
		{
			m_pRootObject.transform.SetPositionXY( vPos );
		}

		public void SetMinLocalDepth( int iMinLocalDepth )
		{
			// The depth is stored as well as applied to the root.
			m_iMinLocalDepth = iMinLocalDepth;
			m_pRootObject.transform.SetLocalDepth( m_iMinLocalDepth );
		}
	}
}
