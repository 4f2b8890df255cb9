/*
 * Reads road definitions from a table of named row lists, registers one world object spec for each
 * pairing of road prefix and exit-direction combination, and precomputes geometry for each prefix
 * that pedestrian and vehicle routing read later. Initialize is the single entry point. It builds
 * RoadTuningData for each prefix from per-side values with shared fallbacks and hands property
 * bags to WorldObjectSpecManager. It then reads the road size back from that manager and derives
 * sidewalk corners, crossing points, lane entry offsets and neighbor offsets from it. Until
 * Initialize has run, the lookup getters return null or throw. GetTurnType classifies a move
 * between two lane points using the fixed side mapping built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace RALREVAN.WB {
	public class RoadDataManager : GameComponent {
		/// <summary>
		/// Where pedestrians leave a road tile through one side: the two sidewalk corners on that
		/// side and the matching crossing points on the tile's outer edge.
		/// </summary>
		public class PedFlowConnectionInfo {
			/// <summary>
			/// Two entries, the right corner first and the left corner second, stored as the
			/// integer values of SidewalkCorners.
			/// </summary>
			public int[]	ary_iSidewalkPointIDs;

			public Vector2								vOutgoingCrossingLocationsRight;
			public Vector2								vOutgoingCrossingLocationsLeft;

			public PedFlowConnectionInfo(SidewalkCorners eCornerRight, SidewalkCorners eCornerLeft, Vector2 vOutgoingCrossingLocationsRight, Vector2 vOutgoingCrossingLocationsLeft) {
				ary_iSidewalkPointIDs = new int[] { (int)eCornerRight, (int)eCornerLeft };

				this.vOutgoingCrossingLocationsRight = vOutgoingCrossingLocationsRight;
				this.vOutgoingCrossingLocationsLeft = vOutgoingCrossingLocationsLeft;
			}
		}

		/// <summary>
		/// Grid offset from a road tile to its neighbor across one side, set in Initialize to one
		/// road size along a single axis.
		/// </summary>
		public struct ConnectionInfo {
			public Vector2i			vNeighborOffset;

			public ConnectionInfo(int iXNeighborOffset, int iYNeighborOffset) {
				vNeighborOffset = new Vector2i(iXNeighborOffset, iYNeighborOffset);
			}
		}

		/// <summary>
		/// Tuning for one road prefix, in grid units and kept per side. Initialize fills every
		/// float from the row's own per-side key, or from the shared default when that key is
		/// absent or empty.
		/// </summary>
		public class RoadTuningData {
			public float			GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_North;
			public float			GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_East;
			public float			GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_South;
			public float			GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_West;

			public float			GridWidthOfSidewalk_North;
			public float			GridWidthOfSidewalk_East;
			public float			GridWidthOfSidewalk_South;
			public float			GridWidthOfSidewalk_West;
			
			public float			GridDistanceFromEdgeToLaneTraffic_North;	// Distance from edge of Grid square (that is enclosed by Roads) to center of lane of traffic; NOT distance from center (midpoint) of road, because we need to calc traffic dir and turn types for each lane of traffic.
			public float			GridDistanceFromEdgeToLaneTraffic_East;
			public float			GridDistanceFromEdgeToLaneTraffic_South;
			public float			GridDistanceFromEdgeToLaneTraffic_West;
			
			/// <summary>
			/// These three flags are read with GetBool from the prefix's Default row.
			/// </summary>
			public bool				Editable;
			public bool				CanSpawnVehicles;
			public bool				CanSpawnPedestrians;
		}

		/// <summary>
		/// Raw string properties of one road prefix, kept only while Initialize copies them into
		/// the spec property bags.
		/// </summary>
		private class RoadType {
			public string		ArtPrefix;
			/// <summary>
			/// Holds exit keys in the underscore form (such as "N_E") that use the reflected art
			/// name instead of the plain one.
			/// </summary>
			public HashSet<string>
								FlippedDirections;
			public string		Material;
			public string		ShouldSpawnCrosswalks;
			public string		LevelUnlocked;
			public string		PurchaseCost;

			public RoadType(string strArtPrefix, string[] ary_strFlippedDirections, string strMaterial, string strShouldSpawnCrosswalks, string strLevelUnlocked, string stringPurchaseCost) {
				ArtPrefix = strArtPrefix;
				FlippedDirections = new HashSet<string>(ary_strFlippedDirections);
				Material = strMaterial;
				ShouldSpawnCrosswalks = strShouldSpawnCrosswalks;
				LevelUnlocked = strLevelUnlocked;
				PurchaseCost = stringPurchaseCost;
			}
		}

		/// <summary>
		/// Set by each constructor call, so Get returns whichever instance was built last.
		/// </summary>
		private static RoadDataManager				s_instance;

		/// <summary>
		/// Created in the constructor and never cleared, so a second Initialize adds to or
		/// overwrites prefixes from the first call rather than replacing the set.
		/// </summary>
		private Dictionary<string, RoadTuningData>	m_dct_strRoadPrefix_to_pRoadTuningData;
		private Dictionary<string, Dictionary<SpecConnections, PedFlowConnectionInfo>>
													m_dct_strRoadPrefix_to_eSpecConnection_to_pPedFlowConnectionInfo;
		private Dictionary<string, Dictionary<SidewalkCorners, Vector2>>
													m_dct_strRoadPrefix_to_eSidewalkCorner_to_vGridLocation;

		private Dictionary<SpecConnections, ConnectionInfo>
													m_dct_eSpecConnection_to_pConnectionInfo;
		/// <summary>
		/// Lane entry and exit points for each prefix, keyed by the side and half of the tile edge
		/// they lie on.
		/// </summary>
		private Dictionary<string, Dictionary<SmallPointLocation, Vector2>>
													m_dct_strRoadPrefix_to_iPointLocation_to_vOffset;
		/// <summary>
		/// Taken from WorldObjectSpecManager after the specs are registered, not from any prefix's
		/// own Size value, so every prefix's geometry uses this one size.
		/// </summary>
		private int									m_iRoadSize;

		private Dictionary<SmallPointLocation, Direction_2D_Compass>
													m_dct_ePointLocation_to_eDefaultDirection;
		private Dictionary<SmallPointLocation, Direction_2D_Compass>
													m_dct_ePointLocation_to_eLocationDirection;

		public RoadDataManager() {
			m_dct_strRoadPrefix_to_pRoadTuningData = new Dictionary<string, RoadTuningData>();
			// On each side the two points get opposite directions, both perpendicular to that
			// side; for example WestSouth maps to East and WestNorth to West.
			m_dct_ePointLocation_to_eDefaultDirection = new Dictionary<SmallPointLocation, Direction_2D_Compass>() {
				{ SmallPointLocation.WestSouth ,	Direction_2D_Compass.East },
				{ SmallPointLocation.WestNorth ,	Direction_2D_Compass.West },
				{ SmallPointLocation.NorthWest ,	Direction_2D_Compass.South },
				{ SmallPointLocation.NorthEast ,	Direction_2D_Compass.North },
				{ SmallPointLocation.EastNorth ,	Direction_2D_Compass.West },
				{ SmallPointLocation.EastSouth ,	Direction_2D_Compass.East },
				{ SmallPointLocation.SouthEast ,	Direction_2D_Compass.North },
				{ SmallPointLocation.SouthWest ,	Direction_2D_Compass.South }
			};
			// Maps each point to the side of the tile it sits on, which is the first word of its
			// name; GetTurnType compares these sides.
			m_dct_ePointLocation_to_eLocationDirection = new Dictionary<SmallPointLocation, Direction_2D_Compass>() {
				{ SmallPointLocation.WestSouth ,	Direction_2D_Compass.West },
				{ SmallPointLocation.WestNorth ,	Direction_2D_Compass.West },
				{ SmallPointLocation.NorthWest ,	Direction_2D_Compass.North },
				{ SmallPointLocation.NorthEast ,	Direction_2D_Compass.North },
				{ SmallPointLocation.EastNorth ,	Direction_2D_Compass.East },
				{ SmallPointLocation.EastSouth ,	Direction_2D_Compass.East },
				{ SmallPointLocation.SouthEast ,	Direction_2D_Compass.South },
				{ SmallPointLocation.SouthWest ,	Direction_2D_Compass.South }
			};

			s_instance = this;
		}

		static RoadDataManager() {
		}

		/// <summary>
		/// Returns the most recently constructed instance, or null once the finalizer has cleared
		/// it.
		/// </summary>
		public static RoadDataManager Get {
			get {
				return s_instance;
			}
		}

		/// <summary>
		/// Clears the static handle when this object is collected, unless a newer instance has
		/// already replaced it.
		/// </summary>
		~RoadDataManager() {
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		/// <summary>
		/// Null until Initialize has run.
		/// </summary>
		public Dictionary<SpecConnections, ConnectionInfo> SpecConnection_to_ConnectionInfo {
			get {
				return m_dct_eSpecConnection_to_pConnectionInfo;
			}
		}

		public int RoadSize {
			get {
				return m_iRoadSize;
			}
		}

		/// <summary>
		/// These four properties combine two side flags with bitwise OR to name a corner tile's
		/// pair of connections.
		/// </summary>
		public SpecConnections SpecConnection_CornerWithNEConnections {
			get {
				return SpecConnections.North | SpecConnections.East;
			}
		}

		public SpecConnections SpecConnection_CornerWithNWConnections {
			get {
				return SpecConnections.North | SpecConnections.West;
			}
		}
		
		public SpecConnections SpecConnection_CornerWithSEConnections {
			get {
				return SpecConnections.East | SpecConnections.South;
			}
		}
		
		public SpecConnections SpecConnection_CornerWithSWConnections {
			get {
				return SpecConnections.South | SpecConnections.West;
			}
		}

		public Dictionary<SmallPointLocation, Direction_2D_Compass> PointLocation_to_DefaultDirection {
			get {
				return m_dct_ePointLocation_to_eDefaultDirection;
			}
		}

		public Dictionary<SmallPointLocation, Direction_2D_Compass> PointLocation_to_LocationDirection {
			get {
				return m_dct_ePointLocation_to_eLocationDirection;
			}
		}

		/// <summary>
		/// Order matters here. Rows are parsed first and specs registered, and only after that is
		/// the road size read back, because every geometry table below depends on it. The
		/// GameSaver, RoadManager and WorldObjectSpecManager handles must already be set. When
		/// dct_lst_Roads is null, no specs are added and the geometry tables cover only prefixes
		/// kept from an earlier call.
		/// </summary>
		public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Roads) {
			Dictionary<string, RoadType>	dct_strRoadPrefix_to_property_artPrefix = new Dictionary<string, RoadType>();
			Dictionary<string, int>			dct_strRoadPrefix_to_property_size = new Dictionary<string, int>();

			if (dct_lst_Roads != null) {
				// These defaults stay float.MaxValue when no "Default Values" rows exist, and any
				// prefix that omits a per-side key then inherits that value.
				float			GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_Default = float.MaxValue;
				float			GridWidthOfSidewalk_Default = float.MaxValue;
				float			GridDistanceFromEdgeToLaneTraffic_Default = float.MaxValue;

				if (dct_lst_Roads.ContainsKey("Default Values")) {
					// Each row overwrites all three defaults, so with several rows the last one
					// wins.
					foreach (Dictionary<string, string> properties in dct_lst_Roads["Default Values"]) {
						GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_Default = properties.GetFloat("Grid Distance From Edge Of Road Object To Pedestrian Traffic");

						GridWidthOfSidewalk_Default = properties.GetFloat("Grid Width Of Sidewalk");

						GridDistanceFromEdgeToLaneTraffic_Default = properties.GetFloat("Grid Distance From Edge To Lane Traffic");
					}
				}

				if (dct_lst_Roads.ContainsKey("Default")) {
					// Each row defines one road prefix. A repeated "Road Prefix" replaces the
					// earlier row's type, size and tuning.
					foreach (Dictionary<string, string> properties in dct_lst_Roads["Default"]) {
						string strRoadPrefix = properties.GetString("Road Prefix");

						dct_strRoadPrefix_to_property_artPrefix[strRoadPrefix] = new RoadType(
										properties.GetString("Art Prefix"), 
										properties.GetStringArray_Optional("Flipped Directions"),
										properties.GetString("Material"),
										properties.GetString("Should Spawn Crosswalks"),
										properties.GetString_Optional("Level Unlocked"),
										properties.GetString_Optional("Purchase Cost")
									);

						// Read with GetInt; it becomes the spec's Size X, Size Y, Snap Size X and
						// Snap Size Y as a string.
						dct_strRoadPrefix_to_property_size[strRoadPrefix] = properties.GetInt("Size");

						{	// Create road tuning data
							RoadTuningData		roadTuningData = new RoadTuningData();
							
							// Each call yields the per-side value if the row gives one; for
							// example, a missing "(North)" key with a default of 1.5 makes the
							// North value 1.5.
							roadTuningData.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_North = GetRoadTuningDataMember(properties, "Grid Distance From Edge Of Road Object To Pedestrian Traffic (North)", GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_Default);
							roadTuningData.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_East = GetRoadTuningDataMember(properties, "Grid Distance From Edge Of Road Object To Pedestrian Traffic (East)", GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_Default);
							roadTuningData.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_South = GetRoadTuningDataMember(properties, "Grid Distance From Edge Of Road Object To Pedestrian Traffic (South)", GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_Default);
							roadTuningData.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_West = GetRoadTuningDataMember(properties, "Grid Distance From Edge Of Road Object To Pedestrian Traffic (West)", GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_Default);
							roadTuningData.GridWidthOfSidewalk_North = GetRoadTuningDataMember(properties, "Grid Width Of Sidewalk (North)", GridWidthOfSidewalk_Default);
							roadTuningData.GridWidthOfSidewalk_East = GetRoadTuningDataMember(properties, "Grid Width Of Sidewalk (East)", GridWidthOfSidewalk_Default);
							roadTuningData.GridWidthOfSidewalk_South = GetRoadTuningDataMember(properties, "Grid Width Of Sidewalk (South)", GridWidthOfSidewalk_Default);
							roadTuningData.GridWidthOfSidewalk_West = GetRoadTuningDataMember(properties, "Grid Width Of Sidewalk (West)", GridWidthOfSidewalk_Default);
							roadTuningData.GridDistanceFromEdgeToLaneTraffic_North = GetRoadTuningDataMember(properties, "Grid Distance From Edge To Lane Traffic (North)", GridDistanceFromEdgeToLaneTraffic_Default);
							roadTuningData.GridDistanceFromEdgeToLaneTraffic_East = GetRoadTuningDataMember(properties, "Grid Distance From Edge To Lane Traffic (East)", GridDistanceFromEdgeToLaneTraffic_Default);
							roadTuningData.GridDistanceFromEdgeToLaneTraffic_South = GetRoadTuningDataMember(properties, "Grid Distance From Edge To Lane Traffic (South)", GridDistanceFromEdgeToLaneTraffic_Default);
							roadTuningData.GridDistanceFromEdgeToLaneTraffic_West = GetRoadTuningDataMember(properties, "Grid Distance From Edge To Lane Traffic (West)", GridDistanceFromEdgeToLaneTraffic_Default);
							roadTuningData.Editable = properties.GetBool("Editable");
							roadTuningData.CanSpawnVehicles = properties.GetBool("Can Spawn Vehicles");
							roadTuningData.CanSpawnPedestrians = properties.GetBool("Can Spawn Pedestrians");

							m_dct_strRoadPrefix_to_pRoadTuningData[strRoadPrefix] = roadTuningData;
						}
					}
				}
			}

			// Convert roads to world object specs
			Dictionary<string, string>		dct_strExitDirection_to_strExitDirection = new Dictionary<string, string>() {
				{ "NONE", "NONE" },
				{ "N", "N" },
				{ "N_S", "NS" },
				{ "E", "E" },
				{ "S", "S" },
				{ "W", "W" },
				{ "S_W", "SW" },
				{ "E_S", "ES" },
				{ "E_S_W", "ESW" },
				{ "E_W", "EW" },
				{ "N_E", "NE" },
				{ "N_E_S", "NES" },
				{ "N_E_S_W", "NESW" },
				{ "N_E_W", "NEW" },
				{ "N_S_W", "NSW" },
				{ "N_W", "NW" }
			};

			// Swaps N with E and S with W, a reflection across the diagonal; for example "E_S"
			// becomes "NW" and "N_E_S" becomes "NEW". The plain table above only drops the
			// underscores, and both tables share the same sixteen keys.
			Dictionary<string, string>		dct_strExitDirection_to_strReflectedExitDirection = new Dictionary<string, string>() {
				{ "NONE", "NONE" },
				{ "N", "E" },
				{ "N_S", "EW" },
				{ "E", "N" },
				{ "S", "W" },
				{ "W", "S" },
				{ "S_W", "SW" },
				{ "E_S", "NW" },
				{ "E_S_W", "NSW" },
				{ "E_W", "NS" },
				{ "N_E", "NE" },
				{ "N_E_S", "NEW" },
				{ "N_E_S_W", "NESW" },
				{ "N_E_W", "NES" },
				{ "N_S_W", "ESW" },
				{ "N_W", "ES" }
			};

			// Produces sixteen specs per prefix, one for each exit key, so a prefix "R" yields IDs
			// such as "R_N_S" and "R_NONE".
			foreach (KeyValuePair<string, RoadType> kvp_strRoadPrefix_to_property_artPrefix in dct_strRoadPrefix_to_property_artPrefix) {
				foreach (KeyValuePair<string, string> kvp_strExitDirection_to_strExitDirection in dct_strExitDirection_to_strExitDirection) {
					Dictionary<string, string>		properties = new Dictionary<string, string>();

					properties["Unique World Object ID"] = kvp_strRoadPrefix_to_property_artPrefix.Key + "_" + kvp_strExitDirection_to_strExitDirection.Key;
					properties["Unique World Object ID Prefix"] = kvp_strRoadPrefix_to_property_artPrefix.Key;
					// Safe to index because the type and size dictionaries are filled for the same
					// prefixes in the same loop.
					string strSize = dct_strRoadPrefix_to_property_size[kvp_strRoadPrefix_to_property_artPrefix.Key].ToString();
					properties["Size X"] = strSize;
					properties["Size Y"] = strSize;
					properties["Snap Size X"] = strSize;
					properties["Snap Size Y"] = strSize;
					// For art prefix "A" and key "N_S", the art asset is "A_NS" normally, or
					// "A_EW" when "N_S" is listed in Flipped Directions; the flag is also passed
					// to the spec manager.
					bool bFlipDirection = kvp_strRoadPrefix_to_property_artPrefix.Value.FlippedDirections.Contains(kvp_strExitDirection_to_strExitDirection.Key);
					string strExitDirection = bFlipDirection ? dct_strExitDirection_to_strReflectedExitDirection[kvp_strExitDirection_to_strExitDirection.Key] : kvp_strExitDirection_to_strExitDirection.Value;
					properties["Art Asset"] = kvp_strRoadPrefix_to_property_artPrefix.Value.ArtPrefix + "_" + strExitDirection;
					properties["Material"] = kvp_strRoadPrefix_to_property_artPrefix.Value.Material;
					properties["Should Spawn Crosswalks"] = kvp_strRoadPrefix_to_property_artPrefix.Value.ShouldSpawnCrosswalks;
					properties["Level Unlocked"] = kvp_strRoadPrefix_to_property_artPrefix.Value.LevelUnlocked;
					properties["Purchase Cost"] = kvp_strRoadPrefix_to_property_artPrefix.Value.PurchaseCost;
					// Every spec gets the same save context, derived from the road manager's roads
					// context.
					properties["Save Context"] = GameSaver.Get.GetGameStateContextString(RoadManager.Get.GetRoadsGameStateContext());
				
					WorldObjectSpecManager.Get.AddRoadSpecForProperties(properties, bFlipDirection);
				}
			}

			// Must come after the spec loop, since it asks the manager that has just received the
			// road specs.
			m_iRoadSize = WorldObjectSpecManager.Get.GetRoadSize();

			// Create Sidewalk turn types
			m_dct_strRoadPrefix_to_eSpecConnection_to_pPedFlowConnectionInfo = new Dictionary<string, Dictionary<SpecConnections, PedFlowConnectionInfo>>();
			// Each side lists its right and left corners plus crossing points on the tile's outer
			// edge, inset by the pedestrian distance. With road size 4 and East and West distances
			// of 1, North crosses at (3,4) on the right and (1,4) on the left.
			foreach (KeyValuePair<string, RoadTuningData> kvp_kvp_strRoadPrefix_to_pRoadTuningData in m_dct_strRoadPrefix_to_pRoadTuningData) {
				m_dct_strRoadPrefix_to_eSpecConnection_to_pPedFlowConnectionInfo[kvp_kvp_strRoadPrefix_to_pRoadTuningData.Key]
					= new Dictionary<SpecConnections, PedFlowConnectionInfo> {
						{ SpecConnections.North, new PedFlowConnectionInfo(
									SidewalkCorners.NE, 
									SidewalkCorners.NW, 
									new Vector2((float)(m_iRoadSize - kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_East), (float)m_iRoadSize), 
									new Vector2((float)(kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_West), (float)m_iRoadSize))
						},
						{ SpecConnections.East, new PedFlowConnectionInfo(
									SidewalkCorners.SE,
									SidewalkCorners.NE, 
									new Vector2((float)m_iRoadSize, (float)kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_South), 
									new Vector2((float)m_iRoadSize, (float)(m_iRoadSize - kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_North)))
						},
						{ SpecConnections.South, new PedFlowConnectionInfo(
									SidewalkCorners.SW, 
									SidewalkCorners.SE, 
									new Vector2((float)kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_West, 0f), 
									new Vector2((float)(m_iRoadSize - kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_East), 0f))
						},
						{ SpecConnections.West, new PedFlowConnectionInfo(
									SidewalkCorners.NW, 
									SidewalkCorners.SW, 
									new Vector2(0f, (float)(m_iRoadSize - kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_North)), 
									new Vector2(0f, (float)kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_South))
						}
					};
			}

			// Create sidewalk corners
			m_dct_strRoadPrefix_to_eSidewalkCorner_to_vGridLocation = new Dictionary<string, Dictionary<SidewalkCorners, Vector2>>();
			// Corners are inset from each edge by that side's pedestrian distance. With size 4 and
			// distances North 1, East 1, South 0.5 and West 0.5, NE is (3,3) and SW is (0.5,0.5).
			foreach (KeyValuePair<string, RoadTuningData> kvp_kvp_strRoadPrefix_to_pRoadTuningData in m_dct_strRoadPrefix_to_pRoadTuningData) {
				m_dct_strRoadPrefix_to_eSidewalkCorner_to_vGridLocation[kvp_kvp_strRoadPrefix_to_pRoadTuningData.Key]
					= new Dictionary<SidewalkCorners, Vector2> {
						{ SidewalkCorners.SE, new Vector2((float)(m_iRoadSize - kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_East), (float)kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_South) },
						{ SidewalkCorners.SW, new Vector2((float)kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_West, (float)kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_South) },
						{ SidewalkCorners.NW, new Vector2((float)kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_West, (float)(m_iRoadSize - kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_North)) },
						{ SidewalkCorners.NE, new Vector2((float)(m_iRoadSize - kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_East), (float)(m_iRoadSize - kvp_kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_North)) }
					};
			}

			// Each lane point sits half a unit inside its own edge and at the lane distance from
			// the neighboring edge. With size 4 and an East lane distance of 1.5, NorthEast is
			// (2.5,3.5) and SouthEast is (2.5,0.5).
			m_dct_strRoadPrefix_to_iPointLocation_to_vOffset = new Dictionary<string, Dictionary<SmallPointLocation, Vector2>>();
			foreach (KeyValuePair<string, RoadTuningData> kvp_strRoadPrefix_to_pRoadTuningData in m_dct_strRoadPrefix_to_pRoadTuningData) {
				m_dct_strRoadPrefix_to_iPointLocation_to_vOffset[kvp_strRoadPrefix_to_pRoadTuningData.Key]
					= new Dictionary<SmallPointLocation, Vector2> {
						{ SmallPointLocation.NorthEast, new Vector2((float)(m_iRoadSize - kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeToLaneTraffic_East), (float)m_iRoadSize - 0.5f) },
						{ SmallPointLocation.EastSouth, new Vector2((float)m_iRoadSize - 0.5f, (float)kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeToLaneTraffic_South) },
						{ SmallPointLocation.SouthWest, new Vector2((float)kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeToLaneTraffic_West, 0.5f) },
						{ SmallPointLocation.WestNorth, new Vector2(0.5f, (float)(m_iRoadSize - kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeToLaneTraffic_North)) },
						{ SmallPointLocation.NorthWest, new Vector2((float)kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeToLaneTraffic_West, (float)m_iRoadSize - 0.5f) },
						{ SmallPointLocation.EastNorth, new Vector2((float)m_iRoadSize - 0.5f, (float)(m_iRoadSize - kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeToLaneTraffic_North)) },
						{ SmallPointLocation.SouthEast, new Vector2((float)(m_iRoadSize - kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeToLaneTraffic_East), 0.5f) },
						{ SmallPointLocation.WestSouth, new Vector2(0.5f, (float)kvp_strRoadPrefix_to_pRoadTuningData.Value.GridDistanceFromEdgeToLaneTraffic_South) }
					};
			}

			// With road size 4, North maps to (0,4) and West to (-4,0).
			m_dct_eSpecConnection_to_pConnectionInfo = new Dictionary<SpecConnections, ConnectionInfo> {
				{ SpecConnections.North, new ConnectionInfo(0, m_iRoadSize) },
				{ SpecConnections.East, new ConnectionInfo(m_iRoadSize, 0) },
				{ SpecConnections.South, new ConnectionInfo(0, -m_iRoadSize) },
				{ SpecConnections.West, new ConnectionInfo(-m_iRoadSize, 0) },
			};
		}

		/// <summary>
		/// Throws KeyNotFoundException for a prefix that no Default row defined; the three getters
		/// below behave the same way after Initialize.
		/// </summary>
		public RoadTuningData GetRoadTuningData(string strRoadPrefix) {
			return m_dct_strRoadPrefix_to_pRoadTuningData[strRoadPrefix];
		}

		public Dictionary<SpecConnections, PedFlowConnectionInfo> GetSpecConnections_to_PedFlowConnectionInfo(string strRoadPrefix) {
			return m_dct_strRoadPrefix_to_eSpecConnection_to_pPedFlowConnectionInfo[strRoadPrefix];
		}

		public Dictionary<SmallPointLocation, Vector2> GetPointLocation_to_Offset(string strRoadPrefix) {
			return m_dct_strRoadPrefix_to_iPointLocation_to_vOffset[strRoadPrefix];
		}

		public Dictionary<SidewalkCorners, Vector2> GetSidewalkCorner_to_GridLocation(string strRoadPrefix) {
			return m_dct_strRoadPrefix_to_eSidewalkCorner_to_vGridLocation[strRoadPrefix];
		}

		/// <summary>
		/// Only the side each point lies on matters, not which half of the edge it is on, so any
		/// two points on the same side give the same result.
		/// </summary>
		public TurnType GetTurnType(SmallPointLocation eIncomingPoint, SmallPointLocation eOutgoingPoint) {
			Direction_2D_Compass		eIncomingDirection = m_dct_ePointLocation_to_eLocationDirection[eIncomingPoint];
			Direction_2D_Compass		eOutgoingDirection = m_dct_ePointLocation_to_eLocationDirection[eOutgoingPoint];

			// Sides whose integer values fall in the same pair under integer division by 2 count
			// as straight, regardless of which exact side each is.
			if ((int)eIncomingDirection / 2 == (int)eOutgoingDirection / 2) {
				return TurnType.Straight;
			} else if (eIncomingDirection == Direction_2D_Compass.North || eIncomingDirection == Direction_2D_Compass.West) {
				// The parity of the outgoing side picks the turn, and the mapping is reversed when
				// the incoming side is not North or West.
				if ((int)eOutgoingDirection % 2 == 0) {
					return TurnType.Left;
				} else {
					return TurnType.Right;
				}
			} else {
				if ((int)eOutgoingDirection % 2 == 0) {
					return TurnType.Right;
				} else {
					return TurnType.Left;
				}
			}
		}

		/// <summary>
		/// An absent or empty value falls back to the default. Anything else goes to float.Parse,
		/// which uses the invariant culture and throws on text it cannot parse.
		/// </summary>
		private float GetRoadTuningDataMember(Dictionary<string, string> properties, string strKey, float fDefaultIfUnspecified) {
			// The value is trimmed of nothing before the check, so only an absent key or an exact
			// empty string falls back to the default.
			string		strProperty = properties.GetString_Optional(strKey);

			if (string.IsNullOrEmpty(strProperty)) {
				return fDefaultIfUnspecified;
			} else {
				return float.Parse(strProperty, CultureInfo.InvariantCulture);
			}
		}
	}
}
