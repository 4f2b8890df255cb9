// ==================================
//	■ WorldTextView.cs
//		WB world text view.
//
//		WorldBuilder
// ==================================
using System.Collections.Generic;

using UnityEngine;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D
{
	/// <summary>
	/// Keeps world text labels keyed by string ID, each parented under the world view's root object
	/// and placed by turning a grid location into a world position. Creating a label for an ID that
	/// is already in use first destroys the old label, so each ID maps to at most one label.
	/// </summary>
	public class WorldTextView : GameComponent
	{
		// ================================= Singleton ====================================

		private static WorldTextView s_instance = null;

		// =================== constructor / destructor =====================
		public WorldTextView()
		{
			s_instance = this;
		}

		~WorldTextView()
		{
			// Clears the singleton only while it still points to this instance, so a newer
			// instance stays registered.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static WorldTextView Get
		{
			get
			{
				return s_instance;
			}
		}

		// =================================== Fields =====================================
		
		// -------------------------------------------------------------------------
		// members
		//
		Dictionary< string, RALREVANText > m_dct_strID_to_pText = new Dictionary<string, RALREVANText>();

		// ======================= public functions =========================
		public void CreateTextAtWorldLocation( string strID, RALREVANText.JSON_TextConfig jConfig, Vector2 vGridLocation )
		{
			// Must run before Add, because Dictionary.Add throws when the ID is already a key.
			DestroyText( strID );

			RALREVANText pText = new RALREVANText( jConfig, 
				SpriteDepths.Get.InGame_WorldText, 
			    WorldView.Get.RootObject.transform, 
			    MTLTK2D.Get.CurrentRenderLayer );

			pText.SetPositionXY( WorldView.Get.GetWorldPositionFromGridLocation( vGridLocation ) );

			m_dct_strID_to_pText.Add( strID, pText );
		}

		public void DestroyText( string strID )
		{
			RALREVANText pText = m_dct_strID_to_pText.TryGetValueOrReturnDefault( strID );
			RALREVANEngine.SafeDestroy( ref pText );

			// Remove just returns false for an unknown ID, so destroying a missing label does not
			// throw here.
			m_dct_strID_to_pText.Remove( strID );
		}
	}
}
