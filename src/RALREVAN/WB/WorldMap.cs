/*
 * Turns a grid of cell strings into per-tile data: flag bits, zone IDs, structure and surface
 * names, named locations, a zone adjacency graph and the block origins of each lockable zone.
 * Initialize must run first, since it fills every array and table the query methods read.
 * WorldMapInitializer reads the structure and surface names to build the world.
 * Cleanup_PostWorldLoad then drops those three string grids, so their getters only work before it.
 * WorldMapExpansionManager uses the adjacency graph to find zones bordering unlocked ones.
 */
using RALREVAN;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace RALREVAN.WB
{
	public class WorldMap : GameComponent
	{
		#region Construction

		/// <summary>
		/// Each new instance replaces the static one returned by Get, so the most recently
		/// constructed map is the one other classes query.
		/// </summary>
		public WorldMap ()
		{
			s_instance = this;
		}

		#endregion
		#region Public Methods and Accessors

		public static WorldMap Get { get { return s_instance; } }

		/// <summary>
		/// The reference is cleared only while it still points here, so collecting an older map
		/// never unsets a newer one.
		/// </summary>
		~WorldMap ()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public int SizeX			{ get { return m_iSizeX; } }
		public int SizeY			{ get { return m_iSizeY; } }
		/// <summary>
		/// Valid tile indices run from 0 to SizeX - 1 and from 0 to SizeY - 1.
		/// </summary>
		public int MaxX				{ get { return m_iSizeX - 1; } }
		public int MaxY				{ get { return m_iSizeY - 1; } }

		public void Initialize (List<List<string>> lst_map)
		{
			//
			// PARSE
			//

			m_iSizeX = lst_map[0].Count - 1;
			// Row 0 and column 0 of the input are headers and are never parsed, hence the -1: 4
			// rows of 6 strings give a 5 x 3 map. Row 0's length sets the width used for every
			// row.
			m_iSizeY = lst_map.Count - 1;

			// All grids are indexed [x, y], with y = 0 as the bottom row.
			m_aryFlags = new byte[m_iSizeX, m_iSizeY];
			m_aryZoneID = new byte[m_iSizeX, m_iSizeY];
			m_aryStructures = new string[m_iSizeX, m_iSizeY];
			m_arySurfaces = new string[m_iSizeX, m_iSizeY];
			m_aryFixedSurfaces = new string[m_iSizeX, m_iSizeY];

			m_dct_strLocation_to_vLocation = new Dictionary<string, Vector2i> ();

			int iBlockSize = JSONData.Get.AssetMap_WB.Expansion.ExpansionBlockSize;
			Dictionary<int, int> dct_iZoneID_to_iBlockCount = new Dictionary<int, int> (RALREVAN.Util.ValueComparers.s_IntCompare);

			// Rows are read from the last list row upward, so with SizeY = 3 list row 3 becomes
			// iLoopY 0 and list row 1 becomes iLoopY 2. Scanning bottom-to-top and left-to-right
			// means a cell's left and lower neighbours are filled before it, which the adjacency
			// step relies on.
			for (int y = m_iSizeY; y > 0; --y)
			{
				int iLoopY = m_iSizeY - y;
				List<string> lst_row = lst_map[y];
				// Carries the previous cell's zone along a row and restarts at -1 for each row.
				int iPrev = -1;

				for (int x = 1; x <= m_iSizeX; ++x)
				{
					int iLoopX = x - 1;

					// get string

					string strCell = string.Empty;
					// Rows shorter than the header row, and null cells, read as an empty cell.
					if (x < lst_row.Count)
						strCell = lst_row[x] ?? string.Empty;

					// parse string

					string[] ary_strCellData = strCell.Split ('-');
					int iZoneID;
					// A cell is "base:options-zone". Without a '-' part the cell inherits the zone
					// of the cell to its left. For a row's first cell that is -1, which the byte
					// cast turns into 255 in an unchecked context. The text 999 also becomes 255.
					// A non-numeric zone part makes int.Parse throw FormatException.
					if (ary_strCellData.Length >= 2)
					{
						iZoneID = int.Parse (ary_strCellData[1]);
						if (iZoneID == 999)
						{
							iZoneID = 255;
						}
					}
					else
					{
						iZoneID = iPrev;
					}
					byte iLoopZoneID = (byte)iZoneID;

					// save zone ID

					m_aryZoneID[iLoopX, iLoopY] = iLoopZoneID;

					// add block structure location to list for given zone ID

                    switch (iLoopZoneID)
                    {
                        // Zones 0 and 255 never get block locations, so
                        // GetBlockLocationsForLockableZoneID finds nothing stored for them.
                        case 0: break;
                        case 255: break;
                        default:
                        {
                            List<Vector2i> lst_vBlockLocations = m_dct_iLockableZoneID_to_lst_vBlockLocations.TryGetValueOrInsertAndReturnNew (iLoopZoneID);
                            Vector2i vLocation = new Vector2i (iLoopX, iLoopY);

                            // The first cell met in scan order becomes the zone's origin. A later
                            // cell is kept only when its offset from the origin is a multiple of
                            // the block size on both axes: with size 4 and origin (8,2), (12,2)
                            // and (8,6) are added but (9,2) is not.
                            if (lst_vBlockLocations.Count == 0)
                            {
                                lst_vBlockLocations.Add (vLocation);
                            }
                            else
                            {
                                Vector2i vRelativeLocation = vLocation - lst_vBlockLocations[0];
                                if (vRelativeLocation.x % iBlockSize == 0 && vRelativeLocation.y % iBlockSize == 0)
                                {
                                    lst_vBlockLocations.Add (vLocation);
                                }
                            }
                        } break;
                    }

					// count tiles per zone ID

					dct_iZoneID_to_iBlockCount.TryGetValueOrInsertAndReturnNew (iLoopZoneID);
					++dct_iZoneID_to_iBlockCount[iLoopZoneID];

					// fill out zone graph

					iPrev = iLoopZoneID;

					// Only left and lower neighbours are compared, but each edge is stored both
					// ways, so every pair of touching zones, including 0 and 255, lists each
					// other. The sets drop repeats.
					if (iLoopX > 0)
					{
						byte iLeftZoneID = m_aryZoneID[iLoopX - 1, iLoopY];
						if (iLeftZoneID != iLoopZoneID)
						{
							m_dct_iZoneID_to_set_iAdjacentZoneIDs.TryGetValueOrInsertAndReturnNew (iLoopZoneID).Add (iLeftZoneID);
							m_dct_iZoneID_to_set_iAdjacentZoneIDs.TryGetValueOrInsertAndReturnNew (iLeftZoneID).Add (iLoopZoneID);
						}
					}

					if (iLoopY > 0)
					{
						byte iDownZoneID = m_aryZoneID[iLoopX, iLoopY - 1];
						if (iDownZoneID != iLoopZoneID)
						{
							m_dct_iZoneID_to_set_iAdjacentZoneIDs.TryGetValueOrInsertAndReturnNew (iLoopZoneID).Add (iDownZoneID);
							m_dct_iZoneID_to_set_iAdjacentZoneIDs.TryGetValueOrInsertAndReturnNew (iDownZoneID).Add (iLoopZoneID);
						}
					}

					// parse options

					string[] ary_strCellOptions = ary_strCellData[0].Split (':');
					// Options after ':' are comma-separated; unrecognized ones are ignored.
					if (ary_strCellOptions.Length >= 2)
					{
						string[] ary_strOptions = ary_strCellOptions[1].Split (',');

						foreach (string strOpt in ary_strOptions)
						{
							if (strOpt == "r")																			//......................	building can't be placed or get done action
							{
								m_aryFlags[iLoopX, iLoopY] |= (byte)WorldMapFlag.ConnectedRoad;
							}
							else if (strOpt == "c")																		//...............................	building can't be placed or get done action, but does count for linking
							{
								m_aryFlags[iLoopX, iLoopY] |= (byte)WorldMapFlag.ConnectedNotRoad;
							}
							else if (strOpt.StartsWith ("loc="))															//....................................	identify special location
							{
								string strLoc = strOpt.Substring (4, strOpt.Length - 4);
								// Add throws ArgumentException if two cells use the same loc=
								// name.
								m_dct_strLocation_to_vLocation.Add (strLoc, new Vector2i (iLoopX, iLoopY));
							}
							else if (strOpt.StartsWith ("surf="))
							{
								string strSurface = strOpt.Substring (5, strOpt.Length - 5);
								m_arySurfaces[iLoopX, iLoopY] = strSurface;
							}
							else if (strOpt.StartsWith ("fsurf="))
							{
								string strSurface = strOpt.Substring (6, strOpt.Length - 6);
								m_aryFixedSurfaces[iLoopX, iLoopY] = strSurface;
							}
							else if (strOpt.StartsWith ("struc="))
							{
								string strStructure = strOpt.Substring (6, strOpt.Length - 6);
								m_aryStructures[iLoopX, iLoopY] = strStructure;
							}
						}
					}

					// handle default tile options

					switch (ary_strCellOptions[0])
					{
						// The base is handled after the options, so a base structure name
						// overwrites a struc= value in the same cell. Its flags are OR-ed onto any
						// r or c flag.
						case "L":																						//..............................	land
						{
							m_aryFlags[iLoopX, iLoopY] |= (byte)WorldMapFlag.Land;
							m_aryFlags[iLoopX, iLoopY] |= (byte)WorldMapFlag.Buildable;
						}
						break;
						case "W":																						//.............................	ocean
						{
							m_aryFlags[iLoopX, iLoopY] |= (byte)WorldMapFlag.Water;
						}
						break;
						// An empty base gives no Land or Buildable flag. Any other unknown
						// text is taken as a structure name on buildable land.
						default:
						{
							string strBuilding = ary_strCellOptions[0];
							if (string.IsNullOrEmpty (strBuilding) == false)
							{
								m_aryFlags[iLoopX, iLoopY] |= (byte)WorldMapFlag.Land;
								m_aryFlags[iLoopX, iLoopY] |= (byte)WorldMapFlag.Buildable;
								m_aryStructures[iLoopX, iLoopY] = strBuilding;
							}
						}
						break;
					}

				} // for x

			} // for map y
		}

		/// <summary> Only keep necessary map data optimized for in-game querying. </summary>
		public void Cleanup_PostWorldLoad ()
		{
			// Afterwards GetStructure, GetSurface and GetFixedSurface index null arrays and throw;
			// flags, zone IDs, locations and zone tables remain.
			m_aryStructures = null;
			m_arySurfaces = null;
			m_aryFixedSurfaces = null;
		}

		public Vector2i GetSpecialGridLocation (string strLocation)
		{
			// Throws KeyNotFoundException when no cell declared that loc= name.
			return m_dct_strLocation_to_vLocation[strLocation];
		}

		public bool IsTileOnMap (Vector2i vGridLocation)
		{
			if ( vGridLocation.x < 0 || vGridLocation.x >= m_iSizeX ||
				 vGridLocation.y < 0 || vGridLocation.y >= m_iSizeY )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Checks every cell of the rectangle: size (2,3) at (0,0) checks x 0..1 and y 0..2. A zero
		/// or negative size runs no iteration and returns true.
		/// </summary>
		public bool IsTileRectOnMap (Vector2i vGridLocation, Vector2i vSize)
		{
			for (int x = vGridLocation.x; x < vGridLocation.x + vSize.x; ++x)
			{
				for (int y = vGridLocation.y; y < vGridLocation.y + vSize.y; ++y)
				{
					if ( x < 0 || x >= m_iSizeX ||
						 y < 0 || y >= m_iSizeY )
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Fails on the first cell that is off the map or lacks Buildable. In Initialize, only "L"
		/// cells and cells with a structure base get that flag.
		/// </summary>
		public bool IsTileRectBuildable (Vector2i vGridLocation, Vector2i vSize)
		{
			for (int x = vGridLocation.x; x < vGridLocation.x + vSize.x; ++x)
			{
				for (int y = vGridLocation.y; y < vGridLocation.y + vSize.y; ++y)
				{
					if ( x < 0 || x >= m_iSizeX ||
						 y < 0 || y >= m_iSizeY )
					{
						return false;
					}

					if ( (m_aryFlags[x, y] & (byte)WorldMapFlag.Buildable) == 0 )
					{
						return false;
					}
				}
			}

			return true;
		}

		public bool IsTileBuildable (Vector2i vGridLocation)
		{
			if ( vGridLocation.x < 0 || vGridLocation.x >= m_iSizeX ||
				vGridLocation.y < 0 || vGridLocation.y >= m_iSizeY )
			{
				return false;
			}

			if ( (m_aryFlags[vGridLocation.x, vGridLocation.y] & (byte)WorldMapFlag.Buildable) == 0 )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// These getters do no bounds check; an index outside the map throws
		/// IndexOutOfRangeException.
		/// </summary>
		public WorldMapFlag GetFlagsForCell (int iX, int iY)
		{
			return (WorldMapFlag)m_aryFlags[iX, iY];
		}

		public string GetStructure (Vector2i vGridLocation)
		{
			return m_aryStructures[vGridLocation.x, vGridLocation.y];
		}

		public string GetSurface (Vector2i vGridLocation)
		{
			return m_arySurfaces[vGridLocation.x, vGridLocation.y];
		}

		public string GetFixedSurface (Vector2i vGridLocation)
		{
			return m_aryFixedSurfaces[vGridLocation.x, vGridLocation.y];
		}

		public int GetZoneID (Vector2i vGridLocation)
		{
			return m_aryZoneID[vGridLocation.x, vGridLocation.y];
		}

        /// <summary> For lockable zones, the first location will be bottom-left and always the world structure origin. </summary>
        public List<Vector2i> GetBlockLocationsForLockableZoneID (int iZoneID)
        {
            // The ID is cast to byte, so 256 looks up zone 0 in an unchecked context.
            return m_dct_iLockableZoneID_to_lst_vBlockLocations.TryGetValueOrReturnDefault ((byte)iZoneID);
        }

        public HashSet<byte> GetNeighborZonesForZoneID (int iZoneID)
		{
			return m_dct_iZoneID_to_set_iAdjacentZoneIDs.TryGetValueOrReturnDefault ((byte)iZoneID);
		}

		/// <summary> Provide grid point bottom-left + size to query every zone ID touched. </summary>
		public HashSet<int> GetZoneIDsOfArea (Vector2i vGridLocation, Vector2i vGridSize)
		{
			//
			// 1. Gather up all zoneIDs.
			//

			HashSet<int> set_iZoneIDs = new HashSet<int> ();

			// Bounds are inclusive: location (2,3) with size (2,2) covers x 2..3 and y 3..4. Cells
			// off the map make GetZoneID throw.
			int iMaxX = vGridLocation.x + vGridSize.x - 1;
			int iMaxY = vGridLocation.y + vGridSize.y - 1;

			for (int x = vGridLocation.x; x <= iMaxX; ++x)
			{
				for (int y = vGridLocation.y; y <= iMaxY; ++y)
				{
					set_iZoneIDs.Add (GetZoneID (new Vector2i (x, y)));
				}
			}

			//
			// 2. Return result.
			//

			return set_iZoneIDs;
		}

		public Vector2i GetPointOnEdgeOfMap (Vector2i vStartPoint, Vector2 vDirection)
		{
			Vector2 vHitPoint;

			// The rectangle runs to (SizeX, SizeY), one unit past the last tile index, so a hit on
			// the top or right edge can carry a coordinate that IsTileOnMap rejects.
			Vector2 vBottomLeft = new Vector2 (0f, 0f);
			Vector2 vTopLeft = new Vector2 (0f, (float)m_iSizeY);
			Vector2 vTopRight = new Vector2 ((float)m_iSizeX, (float)m_iSizeY);
			Vector2 vBottomRight = new Vector2 ((float)m_iSizeX, 0f);

			// Edges are tried bottom, top, left, then right, and the first hit wins. When none is
			// hit, (0,0) is returned, which is also a valid tile.
			if ( RALREVAN.Util.Math.GetRayToLineSegmentIntersection (vStartPoint.ToV2 (), vDirection, vBottomLeft, vBottomRight, out vHitPoint) )
				return vHitPoint.ToV2I ();
			if ( RALREVAN.Util.Math.GetRayToLineSegmentIntersection (vStartPoint.ToV2 (), vDirection, vTopLeft, vTopRight, out vHitPoint) )
				return vHitPoint.ToV2I ();
			if ( RALREVAN.Util.Math.GetRayToLineSegmentIntersection (vStartPoint.ToV2 (), vDirection, vTopLeft, vBottomLeft, out vHitPoint) )
				return vHitPoint.ToV2I ();
			if ( RALREVAN.Util.Math.GetRayToLineSegmentIntersection (vStartPoint.ToV2 (), vDirection, vTopRight, vBottomRight, out vHitPoint) )
				return vHitPoint.ToV2I ();

	        return Vector2i.zero;
		}
        #endregion

        static WorldMap s_instance;

        int m_iSizeX;
        int m_iSizeY;
        byte[,] m_aryFlags;							              // set in Initialize

        byte[,] m_aryZoneID;						              // set in Initialize

        string[,] m_aryStructures;					              // set in Initialize	cleared in Cleanup_PostWorldLoad						immutable
        string[,] m_arySurfaces;					              // set in Initialize	cleared in Cleanup_PostWorldLoad						immutable
        string[,] m_aryFixedSurfaces;				              // set in Initialize	cleared in Cleanup_PostWorldLoad						immutable

        Dictionary<string, Vector2i> m_dct_strLocation_to_vLocation;    // set in Initialize

        /// <summary>
        /// Keys are lockable zone IDs; each list starts with the zone's origin cell. Initialize
        /// adds to it without clearing.
        /// </summary>
        Dictionary<byte, List<Vector2i>> m_dct_iLockableZoneID_to_lst_vBlockLocations = new Dictionary<byte, List<Vector2i>> (RALREVAN.Util.ValueComparers.s_ByteCompare);	        // for reference when unlocking zone
        /// <summary>
        /// Symmetric: if zone A lists B, then B lists A.
        /// </summary>
        Dictionary<byte, HashSet<byte>> m_dct_iZoneID_to_set_iAdjacentZoneIDs = new Dictionary<byte, HashSet<byte>> (RALREVAN.Util.ValueComparers.s_ByteCompare);
	}
}
