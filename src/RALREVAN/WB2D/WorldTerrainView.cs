// ==================================
//	■ WorldTerrainView.cs
//		WB map terrain view.
//
//		WorldBuilder
// ==================================
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	public class WorldTerrainView : GameComponent
	{
		// -------------------------------------------------------------------------
		// constants and enums
		//
		private const int MAX_VERT_COUNT = 65532;
		private const int BATCH_SIZE_X = 120;
		private const int BATCH_SIZE_Y = 120;

		public enum TerrainType
		{
			Terrain,
			Grid
		}

		public delegate Vector2 del_Vector2FromGridLocation( Vector2 vGridLocation );
		public delegate WorldMapFlag del_WorldMapFlagFromGridLocation( int iX, int iY );

		// -------------------------------------------------------------------------
		// members
		//

		// singleton
		private static WorldTerrainView s_instance = null;

		// children gameobjects
		private UnityEngine.GameObject            m_pParentObject_Terrain = null;
		private UnityEngine.GameObject            m_pParentObject_Grid = null;

		private List<UnityEngine.Material>        m_lst_pMaterials_Terrain = new List<Material>();
		private List<UnityEngine.Material>        m_lst_pMaterials_Grid = new List<Material>();

		private int m_iWorldSizeX;
		private int m_iWorldSizeY;

		// -------------------------------------------------------------------------
		// file io
		//
		private const string MAP_PATH              = "MapSections/";		
		private const string JSON_MAP_FILENAME     = "PrefabMapData";
		private const string JSON_GRID_FILENAME	   = "PrefabGridData";

		// error
		private const string UNKNOWN_ENUM_ERROR = "Error: WorldTerrainView enum ({0}) is unknown";

		// =================== constructor / destructor =====================
		public WorldTerrainView()
		{
			// The last constructed instance becomes the singleton, and the finalizer clears it
			// only while it still points to this instance.
			s_instance = this;
		}

		~WorldTerrainView()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static WorldTerrainView Get
		{
			get
			{
				return s_instance;
			}
		}

		public List<UnityEngine.Material> MapMaterials
		{
			get { return m_lst_pMaterials_Terrain; }
		}

		public List<UnityEngine.Material> GridMaterials
		{
			get { return m_lst_pMaterials_Grid; }
		}

		public void Create( TerrainType eTerrainType )
		{
			switch( eTerrainType )
			{
			case TerrainType.Terrain:
			{
				// Create does nothing while the parent still exists, so call Destroy first to
				// rebuild the layer.
				if( m_pParentObject_Terrain == null )
				{
					m_pParentObject_Terrain = MTLTK2D.Get.CreateEmptyGameObject( "Terrain", WorldView.Get.RootObject );
					CreateGeneralMapPiece( JSON_MAP_FILENAME, 
						                   ref m_pParentObject_Terrain, 
									       ref m_lst_pMaterials_Terrain,
									       SpriteDepths.Get.InGame_Terrain );
				}
				break;
			}

			case TerrainType.Grid:
			{
				if( m_pParentObject_Grid == null )
				{
					m_pParentObject_Grid = MTLTK2D.Get.CreateEmptyGameObject( "Grid", WorldView.Get.RootObject );
					CreateGeneralMapPiece( JSON_GRID_FILENAME, 
						                   ref m_pParentObject_Grid, 
									       ref m_lst_pMaterials_Grid,
						                   SpriteDepths.Get.InGame_Grid );
				}
				break;
			}
			}
		}

		public void Destroy( TerrainType eTerrainType )
		{
			switch( eTerrainType )
			{
			case TerrainType.Terrain:
			{
				RALREVANEngine.SafeDestroy( ref m_pParentObject_Terrain );
				// The materials are cleared together with the parent so that SetAlpha never
				// touches materials of destroyed pieces.
				m_lst_pMaterials_Terrain.Clear();
				break;
			}

			case TerrainType.Grid:
			{
				RALREVANEngine.SafeDestroy( ref m_pParentObject_Grid );
				m_lst_pMaterials_Grid.Clear();
				break;
			}
			}
		}

		public void Show( TerrainType eTerrainType )
		{
			switch( eTerrainType )
			{
			case TerrainType.Terrain:
			{
				// Show and Hide dereference the parent without a check, so Create must have run
				// for this type first.
				m_pParentObject_Terrain.Show();
				break;
			}

			case TerrainType.Grid:
			{
				m_pParentObject_Grid.Show();
				break;
			}
			}
		}

		public void Hide( TerrainType eTerrainType )
		{
			switch( eTerrainType )
			{
			case TerrainType.Terrain:
			{
				m_pParentObject_Terrain.Hide();
				break;
			}

			case TerrainType.Grid:
			{
				m_pParentObject_Grid.Hide();
				break;
			}
			}
		}

		public void SetAlpha( TerrainType eTerrainType, float fAlpha )
		{
			List<Material> lstMaterials = null;
			switch( eTerrainType )
			{
			case TerrainType.Terrain:
			{
				lstMaterials = m_lst_pMaterials_Terrain;
				break;
			}

			case TerrainType.Grid:
			{
				lstMaterials = m_lst_pMaterials_Grid;
				break;
			}
			}

			// lstMaterials is still null for an enum value outside the switch, and an empty list
			// gives no change.
			foreach( Material pMaterial in lstMaterials )
			{
				Color cColor = pMaterial.color;
				cColor.a = fAlpha;

				pMaterial.color = cColor;
			}
		}

		// ======================= public functions =========================
		public void GenerateMapPrefabs()
		{

		}
		// ============= private functions ===============


		private bool CheckIfLargeTerrain( WorldMapFlag eFlagToCheck, int currentX, int currentY, int[] gridSize )
		{
			// Only cells on a multiple of the block size can start a block, and the whole block
			// must end strictly inside the world (a 2x2 block at x=6 needs 8 < SizeX), otherwise
			// this returns false at once.
			if( currentX % gridSize[0] == 0 && currentY % gridSize[1] == 0 &&
				currentX + gridSize[0] < m_iWorldSizeX &&
				currentY + gridSize[1] < m_iWorldSizeY )
			{
				// for every grid cell
				for( int iOffsetX = 0; iOffsetX < gridSize[0]; ++ iOffsetX )
				{
					for( int iOffsetY = 0; iOffsetY < gridSize[1]; ++ iOffsetY )
					{
						// if we find one negative, we don't have enough to make our theoretically
						// massive grid cell.
						WorldMapFlag pFlags = WorldMap.Get.GetFlagsForCell( currentX + iOffsetX, currentY + iOffsetY );
						// A single cell in the block without the flag fails the whole block, so
						// true means every cell in the gridSize[0] by gridSize[1] block has it.
						if( !pFlags.HasFlags( eFlagToCheck ) )
						{
							return false;
						}
					}
				}
			}
			else
			{
				return false;
			}
			return true;
		}

		private string GetTerrainSuffix( int iX, int iY )
		{
			// If we're giving an illegal value, return an empty string
			if( iX >= m_iWorldSizeX || iY >= m_iWorldSizeY )
			{
				return string.Empty;
			}

			// Start with an empty string, this will be the open terrain slot 
			// (no adjacent land tiles) but we still want to use the name prefix of 
			// this terrain as a key
			string terrainTypeSuffix = string.Empty;
			// NE
			WorldMapFlag flagNE = ( (iX+1) >= m_iWorldSizeX ) ? WorldMapFlag.NONE : WorldMap.Get.GetFlagsForCell( iX+1, iY );
			// SE
			WorldMapFlag flagSE = ( (iX+1) >= m_iWorldSizeX || (iY-1) < 0)  ? WorldMapFlag.NONE : WorldMap.Get.GetFlagsForCell( iX+1, iY-1 );
			// SW
			WorldMapFlag flagSW = ( (iY-1) < 0 ) ? WorldMapFlag.NONE : WorldMap.Get.GetFlagsForCell( iX, iY-1 );
			// Our Cell
			WorldMapFlag flagNW = WorldMap.Get.GetFlagsForCell( iX, iY );

			// If a cell is land, add it to the terrain tiles name
			// this is done in CCW order for easy readability (ie, wouldn't have SWNE)
			if( flagNE.HasFlags( WorldMapFlag.Land ) ) { terrainTypeSuffix += "_NE"; }
			// Suffixes are appended in a fixed NE, SE, SW, NW order, so land on NE and NW always
			// gives "_NE_NW" and never "_NW_NE"; asset names must follow this order.
			if( flagSE.HasFlags( WorldMapFlag.Land ) ) { terrainTypeSuffix += "_SE"; }
			if( flagSW.HasFlags( WorldMapFlag.Land ) ) { terrainTypeSuffix += "_SW"; }
			if( flagNW.HasFlags( WorldMapFlag.Land ) ) { terrainTypeSuffix += "_NW"; }

			// If this tile is empty, we still need to see if it is a water tile or 
			// not. If it is, give it the NONE prefix to help differentiate it from 
			// non land tiles in which the defined terrain spaces are unwalkable
			if( terrainTypeSuffix == string.Empty )
			{
				// Reached only when no corner is land: any water corner gives "_NONE", while a
				// tile with neither land nor water keeps the empty suffix.
				if( flagNE.HasFlags( WorldMapFlag.Water ) || flagSE.HasFlags( WorldMapFlag.Water ) ||
					flagSW.HasFlags( WorldMapFlag.Water ) || flagNW.HasFlags( WorldMapFlag.Water ) )
				{
					terrainTypeSuffix = "_NONE";
				}
			}

			return terrainTypeSuffix;
		}

		// Gets the scale of the world.
		private string GetArtScaleSuffix()
		{
			string strSizeFolder = "1x";
			// Exact float comparison: any scale factor other than exactly 2 or 4 falls back to the
			// "1x" art and asset bundle.
			if( JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x == 2.0f )
			{
				strSizeFolder = "2x";
			}
			else if( JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x == 4.0f )
			{
				strSizeFolder = "4x";
			}

			return strSizeFolder;
		}

		private void CreateGeneralMapPiece( string strJsonFileName, 
			                                 ref GameObject parent, 
											 ref List<UnityEngine.Material> lst_Material,
											 int iDepth )
		{
			string strArtScaleSuffix = GetArtScaleSuffix();

			// The world size is cached here because GetTerrainSuffix and CheckIfLargeTerrain read
			// these fields.
			m_iWorldSizeX = WorldMap.Get.SizeX;
			m_iWorldSizeY = WorldMap.Get.SizeY;

			// Rounded up so a partial batch still counts: a 250 wide world gives ceil(250/120) = 3
			// batches.
			int iBatchNumX = Mathf.CeilToInt( m_iWorldSizeX / (float)BATCH_SIZE_X );
			int iBatchNumY = Mathf.CeilToInt( m_iWorldSizeY / (float)BATCH_SIZE_Y );

			// open the json
			StringBuilder sStringBuilder = RALREVAN.Util.Text.GetSharedStringBuilder();
			sStringBuilder.Clear();			

			string strAssetBundle = "map_sections_" + strArtScaleSuffix; // name of asset bundle to open

			// The bundle name comes from the art scale, so the JSON and every piece below are read
			// from the same scale's bundle.
			TextAsset jsonFile = AssetBundles.AssetBundleManager.LoadAsset( strAssetBundle, strJsonFileName ) as TextAsset;
			JSON_PrefabMapData_WB2D jsonData = Util.JSON.DeserializeString<JSON_PrefabMapData_WB2D>( jsonFile.text );
			jsonData.PostReadOrganize();

			List<JSON_PrefabMapData_WB2D.MapInfo> lst_Map = jsonData.MapInformation;
			
			// set root
			parent.transform.localPosition = new Vector3( 0.0f, -WorldView.Get.GetOrigin().y, 0.0f );

			// flip it since we came from PS
			float fRotation = 0;
			parent.transform.rotation = Quaternion.Euler( new Vector3( 0.0f, 0.0f, -fRotation ) );

			List<GameObject> lst_pMapPiece = new List<GameObject>();

			// figure out the range of map pieces we'll be drawing
			Vector2 vScreenSpace = WorldView.Get.GetOrigin();

			Material pAtlasMaterial = MTLTK2D.Get.GetAtlasDataFromAtlasName( JSONData.Get.AssetMap_WB.Terrain.AtlasMaterial.String ).material;		
			foreach( JSON_PrefabMapData_WB2D.MapInfo pInfo in lst_Map )
			{
				sStringBuilder.Clear();
				UnityEngine.Object pTerrainAsset = AssetBundles.AssetBundleManager.LoadAsset( strAssetBundle, pInfo.FileName );
				GameObject pTerrain = UnityEngine.Object.Instantiate( pTerrainAsset ) as GameObject;
			
				// force our material to be consistent
				pTerrain.GetComponentInChildren<Renderer>().material = pAtlasMaterial;

				MeshFilter filter = pTerrain.GetComponentInChildren<MeshFilter>();
				// The material read back through the renderer is stored per piece, and SetAlpha
				// later changes exactly these materials.
				lst_Material.Add( filter.GetComponent<Renderer>().material );

				pTerrain.transform.SetParent( parent.transform );			

				lst_pMapPiece.Add( pTerrain );
			}

			// The negative X scale mirrors the whole parent, which is why each piece below is
			// placed at -origin.x.
			parent.transform.localScale = new Vector3( -1.0f, 1.0f, 1.0f );

			// Size the scale so it fits in the iPad screen.
			foreach( GameObject pTerrain in lst_pMapPiece )
			{
				// Its effect is later replaced, because the else branch of the next check also
				// sets scale and position for this resolution.
				if( Util.Math.SafeEquals( vScreenSpace, new Vector2( 960.0f,  1080.0f ) ) )
				{
					pTerrain.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				}

				// At this exact origin the pieces are set with no Y offset, whatever the JSON's
				// original resolution is.
				if( Util.Math.SafeEquals( vScreenSpace, new Vector2( 1024.0f, 1536.0f ) ) )
				{
					pTerrain.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
					pTerrain.transform.localPosition = new Vector3( -vScreenSpace.x, 0.0f, iDepth );
				}
				else
				{
					float fModifiedYValue = 0.0f;
					// The Y offset is applied only when the origin lies above the JSON's original
					// height and at most 1080.
					if( vScreenSpace.y > jsonData.OriginalResolutionY
						&& vScreenSpace.y <= 1080.0f )
					{
						fModifiedYValue = WorldView.Get.GetOrigin().y;
					}	
	
					pTerrain.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
					pTerrain.transform.localPosition = new Vector3( -vScreenSpace.x, fModifiedYValue, iDepth );
				}
				
			}

			// Sets the layer on the parent and every descendant, so the map pieces are drawn with
			// the "Blurrable" layer.
			ChangeAllChildrenLayers( parent.transform, "Blurrable" );

			// create lists of wb references
			List<string> lst_strUUIDRecreateOnOrderChanged = new List<string>();
			lst_strUUIDRecreateOnOrderChanged.Capacity = iBatchNumX * iBatchNumY;
		}

		private static void ChangeAllChildrenLayers( Transform trans, string name )
		{
			trans.gameObject.layer = LayerMask.NameToLayer(name);
			
			foreach( Transform child in trans )
			{
			    ChangeAllChildrenLayers( child, name );
			}
		}

		private int GenerateGeneralMapPrefab( float fOffsetX, 
			                                  float fOffsetY, 
											  string strFilename, 
											  string strArtScaleFolder, 
											  string strMapPieceFolderPath, 
											  TerrainType _flag )
		{	
			return 0;
		}

		// -------------------------------------------------------------------------
		// misc GC reduction structs
		//		
		private class OmittedPair
		{
			public int x;
			public int y;

			public OmittedPair( int x, int y )
			{
				this.x = x;
				this.y = y;
			}

			public override bool Equals( object obj )
			{
				if( obj == null )
				{
					return false;
				}

				OmittedPair pair = obj as OmittedPair;
				if( pair == null )
				{
					return false;
				}

				return Equals( pair );
			}

			public override int GetHashCode()
			{
				// Equal pairs do not share a hash code, because the hash comes from the base
				// object, so hash based collections do not match pairs by value.
				return base.GetHashCode();
			}

			public bool Equals( OmittedPair pair )
			{
				if( pair == null )
				{
					return false;
				}

				return ( x == pair.x ) && ( y == pair.y );
			}
		}
	}
}
