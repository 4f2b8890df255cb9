/*
 * Keeps one FloatingText per string ID, creating it on first request and returning the same object
 * afterwards. Each new text gets a depth from a counter that steps by 4 and wraps. Update ticks
 * every text. For one pass after a world-scale notification, or after a parented text is created,
 * it also applies the stored world scale to texts that report being in the world.
 */
using System.Collections.Generic;

using UnityEngine;

namespace RALREVAN.TK2D
{
	public class FloatingTextManager : GameComponent
	{
		#region CONSTRUCTORS
		public FloatingTextManager() : base() { s_instance = this; }
		static FloatingTextManager() { }
		~FloatingTextManager() { if( ReferenceEquals( s_instance, this ) ) { s_instance = null; } }
		#endregion

		#region STATIC
		static FloatingTextManager s_instance;
		public static FloatingTextManager Get { get { return s_instance; } }
		public const int MAX_LOCAL_DEPTH = 39;
		#endregion

		#region FIELDS
		int m_iCurrentDepth;
		bool m_bUpdateTextInWorld;
		float m_fScaleForTextInWorld;
		Dictionary< string, FloatingText > m_dct_strID_to_pText = new Dictionary< string, FloatingText >();
		#endregion

		#region NESTED CLASSES
		#endregion

		#region INIT
		#endregion

		#region FILES
		#endregion

		#region MANIPULATORS
		public FloatingText GetText( string strID, 
									 string strContext = null,
									 GameObject pParentObject = null, 
									 int iMin_Depth = 0, 
									 string strResourceCode = null )
		{
			FloatingText pText = m_dct_strID_to_pText.TryGetValueOrReturnDefault( strID );

			if( pText == null )
			{
				if( pParentObject != null )
				{
					m_bUpdateTextInWorld = true;
				}

				// Depth example: with iMin_Depth 100 and the counter at 8, the text gets depth 108
				// and the counter moves to 12.
				pText = new FloatingText( strContext, GetNextDepth() + iMin_Depth, pParentObject, strResourceCode );

				m_dct_strID_to_pText.Add( strID, pText );
			}

			// A zero-time Update right away applies any pending world scale, including to the text
			// just created.
			Update( 0 );

			return pText;
		}

		public bool DoesTextExist( string strID )
		{
			if( strID == null )
			{
				return false;
			}

			return m_dct_strID_to_pText.ContainsKey( strID );
		}
		public void DestroyText( string strID )
		{
			if( strID != null )
			{
				FloatingText pText = m_dct_strID_to_pText.TryGetValueOrReturnDefault( strID );

				if( pText != null )
				{
					pText.Destroy();
					m_dct_strID_to_pText.Remove( strID );
				}
			}
		}

		public override void Update( float fDeltaTime )
		{
			foreach( FloatingText pText in m_dct_strID_to_pText.Values )
			{
				pText.Update( fDeltaTime );

				if( m_bUpdateTextInWorld && pText.IsInWorld() )
				{
					pText.SetScale( m_fScaleForTextInWorld );
				}
			}
			// The flag is consumed after one full pass, so the scale is reapplied only after the
			// next notification or parented creation.
			if( m_bUpdateTextInWorld )
			{
				m_bUpdateTextInWorld = false;
			}
		}
		public void Notify_UpdateTextInWorld( float fWorldScale )
		{
			m_bUpdateTextInWorld = true;
			m_fScaleForTextInWorld = fWorldScale;
		}
		public void DestroyAllText()
		{
			RALREVANEngine.SafeDestroyAndClear( m_dct_strID_to_pText );
		}
		
		
		// Private methods
		/// <summary>
		/// Multiplies by 4, so that we have room in between depths that clients can use.
		/// Correctly wraps at MAX_LOCAL_DEPTH.
		/// </summary>
		int GetNextDepth()
		{
			// Worked wrap: with the counter at 36, this returns 36 and the counter becomes 40,
			// which is at least 39, so it resets to 0; base depths cycle through 0, 4, up to 36.
			int iDepth = m_iCurrentDepth;
			m_iCurrentDepth += 4;
			if( m_iCurrentDepth >= MAX_LOCAL_DEPTH )
			{
				m_iCurrentDepth = 0;
			}
			return iDepth;
		}
		#endregion
	}
}
