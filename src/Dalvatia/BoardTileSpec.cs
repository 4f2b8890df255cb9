/*
 * Builds BoardTileSpec records from string property maps, one per tile row. BoardTileSpecManager
 * indexes them in three ways: by list order, by tile ID, and, for rows with a house/hotel
 * progression ID, in a tile-to-progression map. BoardManager queries the manager by the current
 * tile ID to test a tile's category. Initialize reads only the "Default" group and appends to
 * existing data, so a second call repeats list entries and throws on the repeated dictionary keys.
 */
using System.Collections.Generic;
using UnityEngine;
using Google.Protobuf;
using RALREVAN;
namespace Dalvatia
{
	/// <summary>
	/// Read-only description of one tile. The color strip texture, color strip color and
	/// progression ID are read with the _Optional helpers, for columns a row may lack, while the
	/// other fields use the plain readers.
	/// </summary>
	public class BoardTileSpec
	{
		public BoardTileSpec(Dictionary<string, string> properties)
		{
			m_strUniqueTileID			= properties.GetString("Tile ID");
			m_strTopEdgeStripeTexture	= properties.GetString("Top Edge Stripe Texture");
			m_strBackgroundTexture		= properties.GetString("Background Texture");
			m_strDecalTexture			= properties.GetString("Decal Texture");
			m_strColorStripTexture		= properties.GetString_Optional("Color Strip Texture");
			m_ColorStripColor			= properties.GetColor_Optional("Color Strip Color");
			m_strGlowTexture			= properties.GetString("Glow Texture");
			m_strCategory				= properties.GetString("Category");
			m_strHHPID					= properties.GetString_Optional("HHP ID");
		}

		public string UniqueTileID
		{
			get { return m_strUniqueTileID; }
		}
		public string TopEdgeStripeTexture
		{
			get { return m_strTopEdgeStripeTexture; }
		}
		public string BackgroundTexture
		{
			get { return m_strBackgroundTexture; }
		}
		public string DecalTexture
		{
			get { return m_strDecalTexture; }
		}
		public string ColorStripTexture
		{
			get { return m_strColorStripTexture; }
		}
		public Color ColorStripColor
		{
			get { return m_ColorStripColor; }
		}
		public string GlowTexture
		{
			get { return m_strGlowTexture; }
		}
		public string Category
		{
			get { return m_strCategory; }
		}
		public string HouseHotelProgressionID
		{
			get { return m_strHHPID; }
		}

		private string m_strUniqueTileID;
		private string m_strTopEdgeStripeTexture;
		private string m_strBackgroundTexture;
		private string m_strDecalTexture;
		private string m_strColorStripTexture;
		private Color m_ColorStripColor;
		private string m_strGlowTexture;
		private string m_strCategory;
		private string m_strHHPID;
	}

	/// <summary>
	/// Lookup service for tile specs, filled by Initialize and read by BoardManager's category
	/// checks.
	/// </summary>
	public class BoardTileSpecManager : RALREVAN.GameComponent
	{
		//////////////////////////////////////////
		// Singleton
		private static BoardTileSpecManager s_instance;
		/// <summary>
		/// Same singleton pattern as BoardManager: the latest instance wins and the finalizer
		/// clears it only if it is still the current instance.
		/// </summary>
		public BoardTileSpecManager()				{ s_instance = this; }
		~BoardTileSpecManager()						{ if (ReferenceEquals(s_instance, this)) s_instance = null; }
		public static BoardTileSpecManager Get		{ get { return s_instance; } }
		//////////////////////////////////////////
		// Account and Stat Saving
		public Dictionary<string, string> TileID_to_HouseHotelProgID
		{
			// Returns the manager's own dictionary, so caller edits change the manager's data.
			get { return m_dct_strTileID_to_strHHPID; }
		}

		//////////////////////////////////////////
		// Game Lifecycle
		public void								Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_BoardTiles)
		{
			// A null input leaves the manager empty, and groups other than "Default" are ignored.
			if (dct_lst_BoardTiles == null)
				return;
			if (dct_lst_BoardTiles.ContainsKey("Default"))
			{
				foreach (var properties in dct_lst_BoardTiles["Default"])
				{
					BoardTileSpec pBoardTileSpec= new BoardTileSpec(properties);
					m_lst_pBoardTileSpecs.Add(pBoardTileSpec);
					// Dictionary.Add throws on a repeated Tile ID, and the list add just above has
					// already happened by then, so each row needs a unique ID.
					m_dct_BoardTileSpecs.Add(pBoardTileSpec.UniqueTileID, pBoardTileSpec);
					// Only tiles with a non-empty progression ID enter the tile-to-progression
					// map.
					if (!string.IsNullOrEmpty(pBoardTileSpec.HouseHotelProgressionID))
						m_dct_strTileID_to_strHHPID.Add(pBoardTileSpec.UniqueTileID, pBoardTileSpec.HouseHotelProgressionID);
				}
			}
		}
		//////////////////////////////////////////
		// Getters
		public List<BoardTileSpec>				AllBoardTileSpecs()
		{
			return m_lst_pBoardTileSpecs;
		}
		public int								GetBoardTileSpecCount()
		{
			return m_lst_pBoardTileSpecs.Count;
		}
		/// <summary>
		/// Returns null for an unknown ID instead of throwing.
		/// </summary>
		public BoardTileSpec					GetBoardTileSpec(string strUniqueTileID)
		{
			BoardTileSpec pTileSpec				= null;
			if (m_dct_BoardTileSpecs.TryGetValue(strUniqueTileID, out pTileSpec))
				return pTileSpec;
			return null;
		}
		/// <summary>
		/// The index follows row order in the "Default" group, which is separate data from the
		/// BoardTiles order.
		/// </summary>
		public BoardTileSpec					GetBoardTileSpec(int iBoardTileIndex)
		{
			return m_lst_pBoardTileSpecs[iBoardTileIndex];
		}

		private List<BoardTileSpec> m_lst_pBoardTileSpecs				= new List<BoardTileSpec>();
		private Dictionary<string, BoardTileSpec> m_dct_BoardTileSpecs	= new Dictionary<string, BoardTileSpec>();
		private Dictionary<string, string> m_dct_strTileID_to_strHHPID	= new Dictionary<string, string>();
	}
}
