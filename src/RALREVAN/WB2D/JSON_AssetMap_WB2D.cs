/*
 * Holds the 2D view's asset and color settings as public fields on a JSON_Base-derived class, with
 * no parsing code of its own. The settings cover color lists for pedestrian flow points, paths and
 * crossings, and for road connection paths. They also cover building and decal asset prefixes,
 * building grabber assets, road transition assets, car wheel animation string arrays with an
 * integer rate, and the car glow asset with its animation name. Nested classes mirror the grouping
 * of the settings, so each group of fields sits in its own small type.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.Util;
using SimpleJSON;

namespace RALREVAN.WB2D {
	public class JSON_AssetMap_WB2D : JSON_Base {

		public AssetMap_PedFlowView2D PedFlowView2D;
		public AssetMap_RoadFlowView2D RoadFlowView2D;

		public string BuildingAssetPrefix;
		public string DecalAssetPrefix;

		public JSON_BuildingView2D BuildingView2D;

		/// <summary>
		/// Two string keys lead to a JSON_RoadTransition, which maps road-type strings to asset
		/// strings and carries a Flip flag.
		/// </summary>
		public Dictionary<string, Dictionary<string, JSON_RoadTransition>> RoadTransitions;

		/// <summary>
		/// Two levels of string keys lead to one string array per entry; Car_Wheel_FPS is a single
		/// integer that sits beside this dictionary.
		/// </summary>
		public Dictionary<string, Dictionary<string, string[]>> Car_WheelAnimations;
		public int Car_Wheel_FPS;

		public ScreenString Asset_CarGlow;
		public string CarGlowSpineAnim;

		//********************************************************
		public class AssetMap_PedFlowView2D {

			public AssetMap_PedFlowView2D_Point Point;

			public class AssetMap_PedFlowView2D_Point {

				public List<int> Color_CanSpawnPedestrians;
				public List<int> Color_Default;
			}

			public AssetMap_PedFlowView2D_Path Path;

			public class AssetMap_PedFlowView2D_Path {

				public AssetMap_PedFlowView2D_Path_LineSegmentColors Path_PointToPoint;
				public AssetMap_PedFlowView2D_Path_LineSegmentColors Path_PointToCrossing;
				public AssetMap_PedFlowView2D_Path_LineSegmentColors Path_CrossingToPoint;

				/// <summary>
				/// Each of the three path kinds above carries its own pair of border and fill int
				/// lists of this shape.
				/// </summary>
				public class AssetMap_PedFlowView2D_Path_LineSegmentColors {

					public List<int> Color_Border;
					public List<int> Color_Fill;
				}
			}

			public AssetMap_PedFlowView2D_CrossingSegment CrossingSegment;

			public class AssetMap_PedFlowView2D_CrossingSegment {

				public List<int> Color_Border;
				public List<int> Color_Fill;
			}
		}

		//********************************************************
		public class AssetMap_RoadFlowView2D : JSON_Base {

			/// <summary>
			/// This class has only the one path kind, Path_Connections, using the same border and
			/// fill layout as the pedestrian paths.
			/// </summary>
			public AssetMap_RoadFlowView2D_Path Path;

			public class AssetMap_RoadFlowView2D_Path {

				public AssetMap_RoadFlowView2D_Path_LineSegmentColors Path_Connections;

				public class AssetMap_RoadFlowView2D_Path_LineSegmentColors {

					public List<int> Color_Border;
					public List<int> Color_Fill;
				}
			}
		}

		//********************************************************
		public class JSON_BuildingView2D : JSON_Base {

			public string Asset_Grabber;
			/// <summary>
			/// Overlay assets keyed by string, held beside the single Asset_Grabber asset.
			/// </summary>
			public Dictionary<string, string> Assets_GrabberOverlay;
		}

		//********************************************************
		public class JSON_RoadTransition : JSON_Base {

			public Dictionary<string, string> RoadTypeToAsset;
			public bool Flip;
		}
	}
}
