/*
 * Lays out a row of entries along one axis around a fractional current index, and lets the user
 * drag that index with an invisible touch button. The constructor builds one RingSliderEntry per
 * entry config, loads three curves and places everything through UpdateEntries. Every change to
 * m_fEntryIndex is followed by UpdateEntries, which maps each entry's distance from the index
 * through the curves to position, scale, dimming and depth. Drags move the index and report page
 * changes, and once the touch is released, Update eases the index back to a whole page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;

namespace RALREVAN.TK2D
{
	public class RingSlider : IDestroyable
	{
		public class JSON_Config : RALREVAN.Util.JSON_Base
		{
			public RingSliderEntry.JSON_EntryConfig[] Entries = null;
			public ScreenVector2 TranslationFactor = null;
			public ScreenVector2 Pos = null;
			public ScreenVector2 Size_TouchableArea = null;
			public ScreenVector2 Size_TouchableArea_Large = null;
			public float TouchMoveSpeed = 0.0f;
			public string CurveID_Scale = null;
			public string CurveID_Dimming = null;
			public string CurveID_Translation = null;
		}

		/// <summary>
		/// Local depth layout for the slider root; entries start at FrontIcon_MinDepth (1) and are
		/// pushed further back by their distance in UpdateEntries.
		/// </summary>
		public enum LocalSpriteDepth : int
		{
			Button = 0,
			FrontIcon_MinDepth,
			BackIcon_MaxDepth = 20,
			COUNT,
			LAST = BackIcon_MaxDepth,
			MAX_VISIBLE_ENTRIES_PER_SIDE = 10,
		}

		private RingSlider.JSON_Config m_jConfig = null;
		private RingSliderEntry.JSON_EntryConfig[] m_ary_jEntryConfigs = null;
		private List<RingSliderEntry> m_lst_pEntries = new List<RingSliderEntry>( );
		private AnimationCurve m_pCurve_Translation = null;
		private AnimationCurve m_pCurve_Scale = null;
		private AnimationCurve m_pCurve_Dimming = null;
		private Vector2 m_vAxis = Vector2.zero;
		private GameObject m_pRootObject = null;
		private Button m_pButton = null;
		/// <summary>
		/// Fractional current position, clamped between 0 and entry count minus one while dragging;
		/// its rounded value is the current page.
		/// </summary>
		private float m_fEntryIndex = 0;
		/// <summary>
		/// Last touch position of a drag, null when no drag is in progress, so the first move after
		/// touch down only records a position.
		/// </summary>
		private Vector2? m_vPreviousTouchLocation = null;
		private bool m_bButtonDown = false;
		private Action<int> m_onExitPage = null;
		private Action<int> m_onEnterPage = null;
		public float EntryIndex { get { return m_fEntryIndex; } }

		public RingSlider( GameObject pGameObject_Parent, int iMinLocalDepth, JSON_Config jConfig, Action<int> onExitPage, Action<int> onEnterPage, int iPageIndex = 0, RingSliderEntry.JSON_EntryConfig[] ary_pOverrideEntries = null, string[] ary_strContexts = null ) {
			m_jConfig = jConfig;
			m_onExitPage = onExitPage;
			m_onEnterPage = onEnterPage;
			// Override entries replace the config's entries. Contexts are matched to entries by
			// index and fall back to "Default" when the array is missing or too short, and each
			// context must be a key in that entry's Assets.
			m_ary_jEntryConfigs = ary_pOverrideEntries ?? m_jConfig.Entries;

			// Create root object
			m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject( "RingSlider Root", pGameObject_Parent );
			m_pRootObject.transform.SetLocalDepth( iMinLocalDepth );
			for ( int i = 0; i < m_ary_jEntryConfigs.Length; ++i ) {
				RingSliderEntry.JSON_EntryConfig jEntryConfig = m_ary_jEntryConfigs[ i ];
				RingSliderEntry pEntry = new RingSliderEntry( m_pRootObject, (int)LocalSpriteDepth.FrontIcon_MinDepth, jEntryConfig, i, ( ary_strContexts != null && ary_strContexts.Length > i ) ? ary_strContexts[ i ] : "Default" );
				m_lst_pEntries.Add( pEntry );
			}
			if ( m_jConfig.Pos != null ) {
				m_pRootObject.transform.SetPositionXY( m_jConfig.Pos.V2 );
			}

			m_pCurve_Translation = InspectorTuning.Get.GetCurve( m_jConfig.CurveID_Translation );
			m_pCurve_Scale = InspectorTuning.Get.GetCurve( m_jConfig.CurveID_Scale );
			m_pCurve_Dimming = InspectorTuning.Get.GetCurve( m_jConfig.CurveID_Dimming );
			// Only the direction of TranslationFactor is used to project drags; its length still
			// scales entry positions in UpdateEntries.
			m_vAxis = m_jConfig.TranslationFactor.V2.normalized;

			m_pButton = TK2DFactory.Get.CreateButton( null, "WhiteSquare_MiddleCenter", "WhiteSquare_MiddleCenter", null, null, 0.0f, OnTouchDown, OnTouchMove, null, OnTouchUp, null, m_pRootObject.transform, false );
			m_pButton.SetScaleForSize( m_jConfig.Size_TouchableArea.V2 );
			// The touch area is fully transparent, so only its size matters.
			m_pButton.SetAlpha( 0.0f );

			m_fEntryIndex = iPageIndex;
			UpdateEntries( );
		}

		public void Destroy( )
		{
			m_vPreviousTouchLocation = null;
			m_bButtonDown = false;

			RALREVANEngine.SafeDestroyAndClear( m_lst_pEntries );
			MTLTK2D.SafeDestroy( ref m_pButton );
			MTLTK2D.SafeDestroy( ref m_pRootObject );
		}

		public void Update( float fDeltaTime )
		{
			if ( !m_bButtonDown ) {
				// While the finger is up, a fractional index is eased toward the nearest whole
				// page; this snapping never calls the page callbacks.
				float fTargetIndex = Mathf.Round( m_fEntryIndex );
				if ( m_fEntryIndex != fTargetIndex ) {
					RALREVAN.Util.Math.SeekThisByTo( ref m_fEntryIndex, fDeltaTime, fTargetIndex );
					UpdateEntries( );
				}
			}
		}

		public void UpdateContext( int iEntryIndex, string strNewContext )
		{
			RingSliderEntry pRingSliderEntry = m_lst_pEntries[ iEntryIndex ];
			// The old entry is destroyed and rebuilt with the same config and index but the new
			// context; UpdateEntries then gives the new entry its position, scale, dimming and
			// depth.
			RALREVANEngine.SafeDestroy( ref pRingSliderEntry );
			pRingSliderEntry = null;
			pRingSliderEntry = new RingSliderEntry( m_pRootObject, (int)LocalSpriteDepth.FrontIcon_MinDepth, m_ary_jEntryConfigs[ iEntryIndex ], iEntryIndex, strNewContext );
			m_lst_pEntries[ iEntryIndex ] = pRingSliderEntry;

			UpdateEntries( );
		}

		public string GetContext( int iEntryIndex )
		{
			return m_lst_pEntries[ iEntryIndex ].Context;
		}

		private void OnTouchDown( tk2dUIItem pItem )
		{
			m_vPreviousTouchLocation = pItem.GetMostRecentLocalTouchPosition( null );
			m_bButtonDown = true;
			// The touch area grows to the large size while held and shrinks back on touch up.
			m_pButton.SetScaleForSize( m_jConfig.Size_TouchableArea_Large.V2 );
		}

		private void OnTouchMove( tk2dUIItem pItem )
		{
			Vector2 vNewLocation = pItem.GetMostRecentLocalTouchPosition( null );
			if ( m_vPreviousTouchLocation.HasValue ) {
				float fOld = m_fEntryIndex;
				Vector2 vDifference = vNewLocation - m_vPreviousTouchLocation.Value;
				// The drag is projected onto the axis and scaled, and dragging along the axis
				// lowers the index. For example, a TouchMoveSpeed of 0.01 and a 50-unit drag along
				// the axis take the index from 2.0 to 1.5.
				m_fEntryIndex -= Vector2.Dot( vDifference, m_vAxis ) * m_jConfig.TouchMoveSpeed;
				m_fEntryIndex = Mathf.Clamp( m_fEntryIndex, 0.0f, m_lst_pEntries.Count - 1.0f );
				UpdateEntries( );

				// Page callbacks fire only when the rounded index changes, with exit called before
				// enter. A fast move that skips pages reports only the old and new pages, so going
				// from 1.4 to 3.2 reports exit 1 and enter 3.
				if ( Mathf.RoundToInt( fOld ) != Mathf.RoundToInt( m_fEntryIndex ) ) {
					m_onExitPage( Mathf.RoundToInt( fOld ) );
					m_onEnterPage( Mathf.RoundToInt( m_fEntryIndex ) );
				}
			}
			m_vPreviousTouchLocation = vNewLocation;
		}

		private void OnTouchUp( tk2dUIItem pItem )
		{
			// The guard means a touch up without a matching touch down leaves the touch area size
			// unchanged.
			if ( m_bButtonDown ) {
				m_vPreviousTouchLocation = null;
				m_bButtonDown = false;
				m_pButton.SetScaleForSize( m_jConfig.Size_TouchableArea.V2 );
			}
		}

		private void UpdateEntries( )
		{
			for ( int i = 0; i < m_lst_pEntries.Count; ++i ) {
				RingSliderEntry pEntry = m_lst_pEntries[ i ];

				// The signed distance of entry i from the current index is split into a side
				// (Mathf.Sign gives +1 for zero) and an absolute distance used for every curve
				// lookup, so the two sides mirror each other. For example, with the index at 1.5,
				// entry 0 gets distance 1.5 on side -1 and is placed at minus TranslationFactor
				// times the translation curve at 1.5.
				float fEntryIndex = i - m_fEntryIndex;
				float fFactor = Mathf.Sign( fEntryIndex );
				fEntryIndex *= fFactor;

				pEntry.SetPositionXY( ( m_jConfig.TranslationFactor.V2 * m_pCurve_Translation.Evaluate( fEntryIndex ) ) * fFactor );
				pEntry.SetScaleXY( m_pCurve_Scale.Evaluate( fEntryIndex ) );
				pEntry.SetDimAmount( m_pCurve_Dimming.Evaluate( fEntryIndex ) );
				// Each whole step of distance moves the entry's minimum depth by the entry depth
				// count (2), so distance 3 gives 1 + 2 * 3 = 7.
				pEntry.SetMinLocalDepth( (int)LocalSpriteDepth.FrontIcon_MinDepth + (int)RingSliderEntry.LocalSpriteDepth.COUNT * Mathf.RoundToInt( fEntryIndex ) );
			}
		}
	}
}
