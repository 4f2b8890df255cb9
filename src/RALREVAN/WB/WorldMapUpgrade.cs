/*
 * Loads world map overlays for each version from CSV grids and answers per-cell queries against
 * whichever version is currently selected. Initialize reads each CSV named in the JSON upgrade
 * list. WorldMapUpgradeData.Initialize parses that CSV into flag, structure, surface and
 * fixed-surface grids. It then trims each grid to the bounding box of the cells that carried data
 * and records the box's corner as an offset. SetCurrentUpgradeData picks one parsed set by its
 * integer version, and the instance query methods forward to that set, where each lookup subtracts
 * the matching offset before indexing.
 */
using System;
using Math = System.Math;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.WB
{
	//==================================
	//==================================
	public class WorldMapUpgrade : GameComponent
	{
		//==============================
		// Structs
		//==============================

		public class WorldMapUpgradeData
		{
			/// <summary>
			/// Bounding box of the cells that received data in one grid. A value of -1 in any field
			/// means no cell has been registered yet, which cannot clash with a real coordinate
			/// because map coordinates count up from zero.
			/// </summary>
			private class MapBounds
			{
				public int MinX = -1;
				public int MaxX = -1;
				public int MaxY = -1;
				public int MinY = -1;
			}


			//==============================
			// "Header" Read Only Values
			//==============================
			public int m_iSizeX;
			/// <summary>
			/// Both sizes are one less than the CSV column and row counts, because the first row
			/// and first column are skipped. They keep the full, untrimmed size after Initialize
			/// shrinks the arrays.
			/// </summary>
			public int m_iSizeY;

			//==============================
			// "Body" Read Only Arrays
			//==============================
			public byte[,] m_aryFlags;
			/// <summary>
			/// These grids, like the flag grid above, are indexed [x, y]. After Initialize each one
			/// covers only its own trimmed bounding box, and a grid that received no data at all
			/// becomes null.
			/// </summary>
			public string[,] m_aryStructures;
			public string[,] m_arySurfaces;
			public string[,] m_aryFixedSurfaces;

			//==============================
			// Local Map Data Information
			//==============================
			private Vector2i m_vDataOffset_Flags = Vector2i.zero;
			/// <summary>
			/// Each offset is the minimum x and y of its grid's bounding box, so trimmed index plus
			/// offset gives the map coordinate. An offset stays zero when its grid ends up null.
			/// </summary>
			private Vector2i m_vDataOffset_Structures = Vector2i.zero;
			private Vector2i m_vDataOffset_Surfaces = Vector2i.zero;
			private Vector2i m_vDataOffset_FixedSurfaces = Vector2i.zero;

			//==============================
			//==============================
			public void Initialize( List<List<string>> lst_map )
			{
				// Requires at least one row. The width comes from the first row alone, so later
				// rows that are shorter are padded with empty cells below and longer ones are cut
				// off. For example, 5 rows of 9 entries give an 8 x 4 grid.
				m_iSizeX = lst_map[0].Count - 1;
				m_iSizeY = lst_map.Count - 1;
				// Arrays start at the full grid size because bounds are only known after the scan;
				// the trim at the end replaces them.
				m_aryFlags = new byte[m_iSizeX, m_iSizeY];
				m_aryStructures = new string[m_iSizeX, m_iSizeY];
				m_arySurfaces = new string[m_iSizeX, m_iSizeY];
				m_aryFixedSurfaces = new string[m_iSizeX, m_iSizeY];

				// A cell reads as element:marker,marker. Only the text before the first '-' is
				// used, and within it the part before ':' is the map element while the part after
				// is a comma list of markers.
				char[] cELEMENT_DELIMITER = new char[] { '-' };
				char[] cKEY_VAL_DELIMITER = new char[] { ':' };
				char[] cVALUE_DELIMITER = new char[] { ',' };

				// Each grid keeps its own box, so each can be trimmed to a different region.
				MapBounds flagBounds = new MapBounds();
				MapBounds structureBounds = new MapBounds();
				MapBounds surfaceBounds = new MapBounds();
				MapBounds fixedSurfaceBounds = new MapBounds();

				// Need to invert list of lists
				for ( int iY1 = m_iSizeY; iY1 > 0; iY1-- )
				{
					// Now map array Y location will be a count up from zero.
					int iMapY = m_iSizeY - iY1;

					// Rows are read from the last CSV row back to row 1, so the last row becomes
					// map y 0. With SizeY 3, rows 3, 2 and 1 map to y 0, 1 and 2, and row 0 is
					// never read.
					List<string> lst_mapRow = lst_map[iY1];
					for ( int iX1 = 1; iX1 <= m_iSizeX; iX1++ )
					{
						// Make map x location based on a count up from zero.
						int iMapX = iX1 - 1;

						string strElement;
						// A missing or null entry becomes an empty element, which sets no flags
						// and registers no bounds.
						if ( iX1 < lst_mapRow.Count )
						{
							strElement = lst_mapRow[iX1] ?? string.Empty;
						}
						else
						{
							strElement = string.Empty;
						}

						// Split up the element into it's meta data and the data.
						string[] strElementParts = strElement.Split( cELEMENT_DELIMITER );

						//==============================
						// MetaData
						//==============================
						string[] strMetaData = strElementParts[0].Split( cKEY_VAL_DELIMITER );

						// Markers apply only when a ':' is present. Flags are OR-ed, so "r" and
						// "c" add to whatever the map element below also sets.
						if ( strMetaData.Length >= 2 )
						{
							string[] strValues = strMetaData[1].Split( cVALUE_DELIMITER );
							foreach ( string str in strValues )
							{
								if ( str == "r" )
								{
									// Road, the same flag that the world map sets for "r"
									m_aryFlags[iMapX, iMapY] |= (byte)WorldMapFlag.ConnectedRoad;
									RegisterLocationWithData( ref flagBounds, iMapX, iMapY );
								}
								else if ( str == "c" )
								{
									// Constructible
									m_aryFlags[iMapX, iMapY] |= (byte)WorldMapFlag.Buildable;
									RegisterLocationWithData( ref flagBounds, iMapX, iMapY );
								}
								else if ( str.StartsWith( "loc=" ) )
								{
									// Structure Anchor
								}
								else if ( str.StartsWith( "surf=" ) )
								{
									// Surface
									string strSurfaceName = str.Substring( 5, str.Length - 5 );
									// Names are written into the full-size grid here and only
									// moved to trimmed positions after the whole scan.
									m_arySurfaces[iMapX, iMapY] = strSurfaceName;
									RegisterLocationWithData( ref surfaceBounds, iMapX, iMapY );
								}
								else if ( str.StartsWith( "fsurf=" ) )
								{
									// Fixed Surface
									string strSurfaceName = str.Substring( 6, str.Length - 6 );
									// The prefix checks run in order; "fsurf=" never matches the
									// earlier "surf=" test because it starts with 'f'.
									m_aryFixedSurfaces[iMapX, iMapY] = strSurfaceName;
									RegisterLocationWithData( ref fixedSurfaceBounds, iMapX, iMapY );
								}
								else if ( str.StartsWith( "struc=" ) )
								{
									// Structure
									string strStructureName = str.Substring( 6, str.Length - 6 );
									// Markers are handled before the map element. A non-blank
									// element other than L, W or empty therefore overwrites this
									// structure name for the same cell.
									m_aryStructures[iMapX, iMapY] = strStructureName;
									RegisterLocationWithData( ref structureBounds, iMapX, iMapY );
								}
							}
						}

						//==============================
						// Actual Map Data
						//==============================
						string strMapElement = strMetaData[0];
						// "L" and "empty" both mark the cell as land and buildable, while "W"
						// marks water only.
						switch ( strMapElement )
						{
							case "L":
							{
								// Higher Elevation
								m_aryFlags[iMapX, iMapY] |= (byte)WorldMapFlag.Land;
								// Structure Allowed
								m_aryFlags[iMapX, iMapY] |= (byte)WorldMapFlag.Buildable;
								RegisterLocationWithData( ref flagBounds, iMapX, iMapY );
							}
							break;
							case "W":
							{
								// Water
								m_aryFlags[iMapX, iMapY] |= (byte)WorldMapFlag.Water;
								RegisterLocationWithData( ref flagBounds, iMapX, iMapY );
							}
							break;
							case "empty":
							{
								m_aryFlags[iMapX, iMapY] |= (byte)WorldMapFlag.Land;
								m_aryFlags[iMapX, iMapY] |= (byte)WorldMapFlag.Buildable;
								RegisterLocationWithData( ref flagBounds, iMapX, iMapY );
							}
							break;
							default:
							{
								// A blank element sets no flags. A cell holding only markers such
								// as surf= can therefore lie outside the flag bounds.
								if ( !string.IsNullOrEmpty( strMapElement ) )
								{
									m_aryFlags[iMapX, iMapY] |= (byte)WorldMapFlag.Land;
									m_aryFlags[iMapX, iMapY] |= (byte)WorldMapFlag.Buildable;
									RegisterLocationWithData( ref flagBounds, iMapX, iMapY );

									// This is a structure at that location.
									m_aryStructures[iMapX, iMapY] = strMapElement;
									RegisterLocationWithData( ref structureBounds, iMapX, iMapY );
								}
							}
							break;
						}
					}
				}

				//==============================
				// Trim Our Maps
				//==============================
				if ( flagBounds.MinX == -1 )
				{
					// No cell carried flags, so GetFlagsForCell returns NONE for every coordinate.
					m_aryFlags = null;
				}
				else
				{
					// This is the offset of our trimmed map.
					m_vDataOffset_Flags.x = flagBounds.MinX;
					m_vDataOffset_Flags.y = flagBounds.MinY;

					// Example: flags registered across x 2..5 and y 1..3 give offset (2,1) and a 4
					// x 3 grid, with old cell [2,1] moving to [0,0]. Cells inside the box that had
					// no data keep 0.
					int iTrimmedSizeX = flagBounds.MaxX - flagBounds.MinX + 1;
					int iTrimmedSizeY = flagBounds.MaxY - flagBounds.MinY + 1;

					byte[,] aryOldFlags = m_aryFlags;
					m_aryFlags = new byte[iTrimmedSizeX, iTrimmedSizeY];

					// The actual trim itself.
					for ( int iX = 0; iX < iTrimmedSizeX; iX++ )
					{
						for ( int iY = 0; iY < iTrimmedSizeY; iY++ )
						{
							m_aryFlags[iX, iY] = aryOldFlags[(iX + m_vDataOffset_Flags.x), (iY + m_vDataOffset_Flags.y)];
						}
					}
					aryOldFlags = null;
				}

				if ( structureBounds.MinX == -1 )
				{
					m_aryStructures = null;
				}
				else
				{
					// This is the offset of our trimmed map.
					m_vDataOffset_Structures.x = structureBounds.MinX;
					m_vDataOffset_Structures.y = structureBounds.MinY;

					int iTrimmedSizeX = structureBounds.MaxX - structureBounds.MinX + 1;
					int iTrimmedSizeY = structureBounds.MaxY - structureBounds.MinY + 1;

					string[,] aryOldFlags = m_aryStructures;
					m_aryStructures = new string[iTrimmedSizeX, iTrimmedSizeY];

					// The actual trim itself.
					for ( int iX = 0; iX < iTrimmedSizeX; iX++ )
					{
						for ( int iY = 0; iY < iTrimmedSizeY; iY++ )
						{
							m_aryStructures[iX, iY] = aryOldFlags[(iX + m_vDataOffset_Structures.x), (iY + m_vDataOffset_Structures.y)];
						}
					}
					aryOldFlags = null;
				}

				if ( surfaceBounds.MinX == -1 )
				{
					m_arySurfaces = null;
				}
				else
				{
					// This is the offset of our trimmed map.
					m_vDataOffset_Surfaces.x = surfaceBounds.MinX;
					m_vDataOffset_Surfaces.y = surfaceBounds.MinY;

					int iTrimmedSizeX = surfaceBounds.MaxX - surfaceBounds.MinX + 1;
					int iTrimmedSizeY = surfaceBounds.MaxY - surfaceBounds.MinY + 1;

					string[,] aryOldFlags = m_arySurfaces;
					m_arySurfaces = new string[iTrimmedSizeX, iTrimmedSizeY];

					// The actual trim itself.
					for ( int iX = 0; iX < iTrimmedSizeX; iX++ )
					{
						for ( int iY = 0; iY < iTrimmedSizeY; iY++ )
						{
							m_arySurfaces[iX, iY] = aryOldFlags[(iX + m_vDataOffset_Surfaces.x), (iY + m_vDataOffset_Surfaces.y)];
						}
					}
					aryOldFlags = null;
				}

				if ( fixedSurfaceBounds.MinX == -1 )
				{
					m_aryFixedSurfaces = null;
				}
				else
				{
					// This is the offset of our trimmed map.
					m_vDataOffset_FixedSurfaces.x = fixedSurfaceBounds.MinX;
					m_vDataOffset_FixedSurfaces.y = fixedSurfaceBounds.MinY;

					int iTrimmedSizeX = fixedSurfaceBounds.MaxX - fixedSurfaceBounds.MinX + 1;
					int iTrimmedSizeY = fixedSurfaceBounds.MaxY - fixedSurfaceBounds.MinY + 1;
					string[,] aryOldFlags = m_aryFixedSurfaces;
					m_aryFixedSurfaces = new string[iTrimmedSizeX, iTrimmedSizeY];

					// The actual trim itself.
					for ( int iX = 0; iX < iTrimmedSizeX; iX++ )
					{
						for ( int iY = 0; iY < iTrimmedSizeY; iY++ )
						{
							m_aryFixedSurfaces[iX, iY] = aryOldFlags[(iX + m_vDataOffset_FixedSurfaces.x), (iY + m_vDataOffset_FixedSurfaces.y)];
						}
					}
					aryOldFlags = null;
				}
			}

			/// <summary>
			/// Takes map coordinates and subtracts the flag offset. It returns NONE when the grid
			/// is null or the point falls outside the trimmed box. With offset (2,1), map point
			/// (3,2) reads trimmed index [1,1].
			/// </summary>
			public WorldMapFlag GetFlagsForCell( int iX, int iY )
			{
				if ( m_aryFlags == null )
				{
					return WorldMapFlag.NONE;
				}

				// We must offset by the map data / trim.
				iX -= m_vDataOffset_Flags.x;
				iY -= m_vDataOffset_Flags.y;

				if ( 0 <= iX && iX < m_aryFlags.GetLength( 0 ) &&
					0 <= iY && iY < m_aryFlags.GetLength( 1 ) )
				{
					return (WorldMapFlag)m_aryFlags[iX, iY];
				}

				return WorldMapFlag.NONE;
			}

			/// <summary>
			/// Uses the same lookup scheme against the structure grid. Each grid has its own
			/// offset, so one map point can land on different indices in different grids.
			/// </summary>
			public string GetStructure( Vector2i vGridLocation )
			{
				if ( m_aryStructures == null )
				{
					return null;
				}

				// We must offset by the map data / trim.
				int iX = vGridLocation.x - m_vDataOffset_Structures.x;
				int iY = vGridLocation.y - m_vDataOffset_Structures.y;

				if ( 0 <= iX && iX < m_aryStructures.GetLength( 0 ) &&
					0 <= iY && iY < m_aryStructures.GetLength( 1 ) )
				{
					return m_aryStructures[iX, iY];
				}

				return null;
			}

			public string GetSurface( Vector2i vGridLocation )
			{
				if ( m_arySurfaces == null )
				{
					return null;
				}

				// We must offset by the map data / trim.
				int iX = vGridLocation.x - m_vDataOffset_Surfaces.x;
				int iY = vGridLocation.y - m_vDataOffset_Surfaces.y;

				if ( 0 <= iX && iX < m_arySurfaces.GetLength( 0 ) &&
					0 <= iY && iY < m_arySurfaces.GetLength( 1 ) )
				{
					return m_arySurfaces[iX, iY];
				}

				return null;
			}

			public string GetFixedSurface( Vector2i vGridLocation )
			{
				if ( m_aryFixedSurfaces == null )
				{
					return null;
				}

				// We must offset by the map data / trim.
				int iX = vGridLocation.x - m_vDataOffset_FixedSurfaces.x;
				int iY = vGridLocation.y - m_vDataOffset_FixedSurfaces.y;

				if ( 0 <= iX && iX < m_aryFixedSurfaces.GetLength( 0 ) &&
					0 <= iY && iY < m_aryFixedSurfaces.GetLength( 1 ) )
				{
					return m_aryFixedSurfaces[iX, iY];
				}

				return null;
			}

			public bool DoesCellHaveData( Vector2i vGridLocation )
			{
				// Looks only at flags. A cell that holds just a surface, a fixed surface, or a
				// struc= marker with a blank element reports false.
				return GetFlagsForCell( vGridLocation.x, vGridLocation.y ) > 0;
			}

			private void RegisterLocationWithData( ref MapBounds bounds, int iMapX, int iMapY )
			{
				// The first registration sets both min and max to the point, and each later one
				// only widens the box.
				bounds.MinX = ( bounds.MinX != -1 ) ? Math.Min( bounds.MinX, iMapX ) : iMapX;
				bounds.MaxX = ( bounds.MaxX != -1 ) ? Math.Max( bounds.MaxX, iMapX ) : iMapX;
				bounds.MinY = ( bounds.MinY != -1 ) ? Math.Min( bounds.MinY, iMapY ) : iMapY;
				bounds.MaxY = ( bounds.MaxY != -1 ) ? Math.Max( bounds.MaxY, iMapY ) : iMapY;
			}
		}


		//==============================
		// Singleton
		//==============================
		private static WorldMapUpgrade s_instance;

		// Current data set.
		WorldMapUpgradeData m_pCurrentMapUpgradeData;

		// We key by version (as that will drive the gameplay)
		Dictionary<int, WorldMapUpgradeData> m_dct_iVersion_to_pUpgradeData = new Dictionary<int, WorldMapUpgradeData>( ValueComparers.s_IntCompare );

		//==============================
		//==============================
		public WorldMapUpgrade()
		{
			// Each construction replaces the shared instance. The finalizer clears it only while
			// it still points at this object, so collecting an older instance leaves a newer one
			// in place.
			s_instance = this;
		}

		//==============================
		//==============================
		public static WorldMapUpgrade Get
		{
			get
			{
				return s_instance;
			}
		}

		//==============================
		//==============================
		~WorldMapUpgrade()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//==============================
		//==============================
		public void Initialize()
		{
			// Each key must parse as an int, since int.Parse throws otherwise. Dictionary.Add
			// throws on a repeated version, so a second Initialize on the same instance fails on
			// its first key, and keys such as "1" and "01" collide.
			foreach ( var kvp in JSONData.Get.WorldMapUpgrade_WB.WorldMapUpgrades )
			{
				// Create our new data set.
				WorldMapUpgradeData pNew = new WorldMapUpgradeData();
				pNew.Initialize( InputFileManager.Get.GetCSVDataByRow( kvp.Value.CSVFile ) );

				// The key is an int; so we can parse in easily and assign it to the entry.
				m_dct_iVersion_to_pUpgradeData.Add( int.Parse( kvp.Key ), pNew );
			}
		}

		//==============================
		//==============================
		public void SetCurrentUpgradeData( int iVersion )
		{
			// The forwarding methods below dereference this set without a null check. They
			// therefore need a prior call whose version was loaded by Initialize.
			m_pCurrentMapUpgradeData = m_dct_iVersion_to_pUpgradeData.TryGetValueOrReturnDefault( iVersion );
		}

		//==============================
		//==============================
		public int GetSizeX()
		{
			// Returns the untrimmed width, not the size of any trimmed grid.
			return m_pCurrentMapUpgradeData.m_iSizeX;
		}

		//==============================
		//==============================
		public int GetSizeY()
		{
			return m_pCurrentMapUpgradeData.m_iSizeY;
		}

		//==============================
		//==============================
		public WorldMapFlag GetFlagsForCell( int iX, int iY )
		{
			// Coordinates here are map coordinates; the trim offset is applied inside the data
			// set.
			return m_pCurrentMapUpgradeData.GetFlagsForCell( iX, iY );
		}

		//==============================
		//==============================
		public string GetStructure( Vector2i vGridLocation )
		{
			return m_pCurrentMapUpgradeData.GetStructure( vGridLocation );
		}

		//==============================
		//==============================
		public string GetSurface( Vector2i vGridLocation )
		{
			return m_pCurrentMapUpgradeData.GetSurface( vGridLocation );
		}

		//==============================
		//==============================
		public string GetFixedSurface( Vector2i vGridLocation )
		{
			return m_pCurrentMapUpgradeData.GetFixedSurface( vGridLocation );
		}

		//==============================
		//==============================
		public bool DoesCellHaveData( Vector2i vGridLocation )
		{
			return m_pCurrentMapUpgradeData.DoesCellHaveData( vGridLocation );
		}
	}
}
