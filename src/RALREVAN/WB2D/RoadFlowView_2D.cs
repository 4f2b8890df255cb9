/*
 * Builds and tears down debug overlays for one road tile: text labels at its traffic points, line
 * segments for its connections to neighbours, and, for intersections, car-state labels plus lines
 * showing traffic-light or through-traffic state. Each overlay kind is kept in its own list, or
 * behind a flag for intersection states, and the bulk Show methods do nothing while that overlay
 * already exists, so callers must Hide before showing again. Positions are worked out in grid
 * units local to the tile and turned into world offsets by WorldView before being parented under
 * the given GameObject. Destroy releases every list, and UpdateIntersectionStates rebuilds the
 * intersection overlay by hiding and then showing it.
 */
using System.Collections.Generic;
using UnityEngine;

using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	/// <summary>
	/// Plain class with no base type, so the overlay objects it creates stay alive until the
	/// matching Hide method or Destroy is called.
	/// </summary>
	public class RoadFlowView_2D : IDestroyable
	{
		// Sprite Depth within p2dRoad (p2dRoad uses 1)
		public enum LocalSpriteDepth
		{
			/// <summary>
			/// Point is the depth for text labels and Connection is the depth for line segments;
			/// GetFloatDepth turns these into depth factors of 1.5 and 2.
			/// </summary>
			Point = 0,
			Connection = 1,
			COUNT = 2,
			/// <summary>
			/// LAST has the same value as the highest real member, Connection, and COUNT is the
			/// number of real members.
			/// </summary>
			LAST = 1,
		}

		//================================================
		// Data
		//================================================
		bool m_bShowIntersectionStates;

		// Road Offsets - debug only
		List<RALREVANText> m_lst_pText_RoadPoints = new List<RALREVANText>();
		/// <summary>
		/// Holds both the edge-to-edge segments and the per-neighbour stubs from
		/// ShowRoadConnections; while it is non-empty, ShowRoadConnections draws nothing.
		/// </summary>
		List<LineSegment> m_lst_pConnectionSegments = new List<LineSegment>();

		// Cars in Intersection - debug only
		List<RALREVANText> m_lst_pText_IntersectionCars = new List<RALREVANText>();
		/// <summary>
		/// Lines for traffic-light road and crossing state, or for the through direction;
		/// HideIntersectionStates clears it only when the tile has an intersection.
		/// </summary>
		List<LineSegment> m_lst_pTrafficSegment = new List<LineSegment>();  // for TrafficLightIntersections

		//================================================
		// Methods: Construction / Destruction
		//================================================
		public RoadFlowView_2D() { }

		//================================================
		// Public
		//================================================
		public bool IsShowingIntersectionStates { get { return m_bShowIntersectionStates; } }

		//================================================
		// Road Positions / Connections
		//================================================
		public void ShowRoadPoint(RoadFlowManager.RoadPoint pPoint, Vector2i vGridLocation, GameObject pGameObject_Parent, bool bIsEnd)
		{
			// create text object
			var pText = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Point), pGameObject_Parent.transform, MTLTK2D.Get.CurrentRenderLayer, pPoint.vLocation.ToV2I().ToString());

			// color it green
			if (bIsEnd) pText.SetColor(Color.green);
		
			// position it, using anchor
			var vPositionOffset = pPoint.vLocation - vGridLocation.ToV2();
			// The label sits at the point's offset from the tile's grid location; e.g. point
			// (12.5, 7.25) on tile (12, 7) gives a grid displacement of (0.5, 0.25), which is then
			// converted to a world offset under the parent.
			pText.SetPositionXY(WorldView.Get.GetWorldDisplacementFromGridDisplacement(new Vector2(vPositionOffset.x, vPositionOffset.y)));

			// cache
			m_lst_pText_RoadPoints.Add(pText);
		}
		/// <summary>
		/// Unlike ShowRoadPoint, vPosition is used directly as the displacement under the parent,
		/// with no grid subtraction, so it must already be local to the tile. The label goes into
		/// the road-point list, so HideRoadPositions removes it too.
		/// </summary>
		public void ShowCustomPoint(Vector2 vPosition, Vector2i vGrid, GameObject pParent)
		{
			// create text object
			var pText = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Point), pParent.transform, MTLTK2D.Get.CurrentRenderLayer, vPosition.ToV2I().ToString());

			// position it, using anchor
			pText.SetPositionXY(WorldView.Get.GetWorldDisplacementFromGridDisplacement(vPosition));

			// cache
			m_lst_pText_RoadPoints.Add(pText);
		}
		public void ShowRoadPositions(TrafficPointData pTrafficData, Vector2i vGridLocation, GameObject pGameObject_Parent)
		{
			// ShowRoadPoint and ShowCustomPoint fill this same list, so even a single earlier
			// label makes this whole call draw nothing until HideRoadPositions runs.
			if (m_lst_pText_RoadPoints.Count == 0)		// must hide first to show
			{	
				foreach (var pPoint in pTrafficData.RoadPoints)
				{
					// create text object
					var pText = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Point), pGameObject_Parent.transform, MTLTK2D.Get.CurrentRenderLayer, pPoint.vLocation.ToV2I().ToString());

					// position it, using anchor
					var vPositionOffset = pPoint.vLocation - vGridLocation.ToV2();
					pText.SetPositionXY(WorldView.Get.GetWorldDisplacementFromGridDisplacement(new Vector2(vPositionOffset.x, vPositionOffset.y)));

					// cache
					m_lst_pText_RoadPoints.Add(pText);
				}
			}
		}
		public void HideRoadPositions()
		{
			// destroy debug text for road points
			m_lst_pText_RoadPoints.SafeDestroyAndClear();	// creates garbage
		}

		public void ShowRoadConnections(Dictionary<SpecConnections, RoadObject> dct_eConnection_to_pNeighbor, RoadObject pRoad, GameObject pGameObject_Parent)
		{
			// A null neighbour map draws nothing, and an existing set of segments also blocks
			// drawing until HideRoadConnections clears the list.
			if (m_lst_pConnectionSegments.Count == 0 && dct_eConnection_to_pNeighbor != null)		// must hide first to show
			{
				// figure out which connections the road has
				LineSegment pSegment;
				Vector2 vStartingPosition, vEndingPosition;
				// A straight north-south road gets two segments, one along each side, between the
				// offsets that RoadDataManager returns for the road's prefix; these offsets are
				// already local, so no grid subtraction is applied.
				if (dct_eConnection_to_pNeighbor.ContainsKey(SpecConnections.North) &&
					dct_eConnection_to_pNeighbor.ContainsKey(SpecConnections.South))
				{
					// The east side runs south to north while the west side (below) runs north to
					// south; because the offset passed is 0, direction only matters for which end
					// is start.
					vStartingPosition = RoadDataManager.Get.GetPointLocation_to_Offset(pRoad.Spec.UniqueWorldObjectID_Prefix)[SmallPointLocation.SouthEast];
					vEndingPosition = RoadDataManager.Get.GetPointLocation_to_Offset(pRoad.Spec.UniqueWorldObjectID_Prefix)[SmallPointLocation.NorthEast];
					pSegment = CreateLineSegmentWithOffsetToLocalRight(
						WorldView.Get.GetWorldDisplacementFromGridDisplacement(vStartingPosition), WorldView.Get.GetWorldDisplacementFromGridDisplacement(vEndingPosition),
						JSONData.Get.AssetMap_WB2D.RoadFlowView2D.Path.Path_Connections.Color_Border.ToColor(), JSONData.Get.AssetMap_WB2D.RoadFlowView2D.Path.Path_Connections.Color_Fill.ToColor(),
						0, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x,
						pGameObject_Parent);
					m_lst_pConnectionSegments.Add(pSegment);
					vStartingPosition = RoadDataManager.Get.GetPointLocation_to_Offset(pRoad.Spec.UniqueWorldObjectID_Prefix)[SmallPointLocation.NorthWest];
					vEndingPosition = RoadDataManager.Get.GetPointLocation_to_Offset(pRoad.Spec.UniqueWorldObjectID_Prefix)[SmallPointLocation.SouthWest];
					pSegment = CreateLineSegmentWithOffsetToLocalRight(
						WorldView.Get.GetWorldDisplacementFromGridDisplacement(vStartingPosition), WorldView.Get.GetWorldDisplacementFromGridDisplacement(vEndingPosition),
						JSONData.Get.AssetMap_WB2D.RoadFlowView2D.Path.Path_Connections.Color_Border.ToColor(), JSONData.Get.AssetMap_WB2D.RoadFlowView2D.Path.Path_Connections.Color_Fill.ToColor(),
						0, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x,
						pGameObject_Parent);
					m_lst_pConnectionSegments.Add(pSegment);
				}
				// Same rule for a straight east-west road: both East and West neighbours are
				// required, giving a south-side and a north-side segment.
				if (dct_eConnection_to_pNeighbor.ContainsKey(SpecConnections.East) &&
					dct_eConnection_to_pNeighbor.ContainsKey(SpecConnections.West))
				{
					vStartingPosition = RoadDataManager.Get.GetPointLocation_to_Offset(pRoad.Spec.UniqueWorldObjectID_Prefix)[SmallPointLocation.WestSouth];
					vEndingPosition = RoadDataManager.Get.GetPointLocation_to_Offset(pRoad.Spec.UniqueWorldObjectID_Prefix)[SmallPointLocation.EastSouth];
					pSegment = CreateLineSegmentWithOffsetToLocalRight(
						WorldView.Get.GetWorldDisplacementFromGridDisplacement(vStartingPosition), WorldView.Get.GetWorldDisplacementFromGridDisplacement(vEndingPosition),
						JSONData.Get.AssetMap_WB2D.RoadFlowView2D.Path.Path_Connections.Color_Border.ToColor(), JSONData.Get.AssetMap_WB2D.RoadFlowView2D.Path.Path_Connections.Color_Fill.ToColor(),
						0, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x,
						pGameObject_Parent);
					m_lst_pConnectionSegments.Add(pSegment);
					vStartingPosition = RoadDataManager.Get.GetPointLocation_to_Offset(pRoad.Spec.UniqueWorldObjectID_Prefix)[SmallPointLocation.EastNorth];
					vEndingPosition = RoadDataManager.Get.GetPointLocation_to_Offset(pRoad.Spec.UniqueWorldObjectID_Prefix)[SmallPointLocation.WestNorth];
					pSegment = CreateLineSegmentWithOffsetToLocalRight(
						WorldView.Get.GetWorldDisplacementFromGridDisplacement(vStartingPosition), WorldView.Get.GetWorldDisplacementFromGridDisplacement(vEndingPosition),
						JSONData.Get.AssetMap_WB2D.RoadFlowView2D.Path.Path_Connections.Color_Border.ToColor(), JSONData.Get.AssetMap_WB2D.RoadFlowView2D.Path.Path_Connections.Color_Fill.ToColor(),
						0, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x,
						pGameObject_Parent);
					m_lst_pConnectionSegments.Add(pSegment);
				}

				// Every neighbour, including those already covered by the side segments above,
				// also gets a stub one grid unit long, pointing from a road point toward that
				// neighbour.
				foreach (var kvp in dct_eConnection_to_pNeighbor)
				{
					switch (kvp.Key)
					{
					case SpecConnections.North:
						// Fixed road-point indices are used: 3 for North, 5 for East, 7 for South
						// and 1 for West, so RoadPoints must hold at least eight entries.
						vStartingPosition = pRoad.TrafficPoints.RoadPoints[3].vLocation;
						vEndingPosition = new Vector2(vStartingPosition.x, vStartingPosition.y + 1);
						break;
					case SpecConnections.East:
						vStartingPosition = pRoad.TrafficPoints.RoadPoints[5].vLocation;
						vEndingPosition = new Vector2(vStartingPosition.x + 1, vStartingPosition.y);
						break;
					case SpecConnections.South:
						vStartingPosition = pRoad.TrafficPoints.RoadPoints[7].vLocation;
						vEndingPosition = new Vector2(vStartingPosition.x, vStartingPosition.y - 1);
						break;
					case SpecConnections.West:
						vStartingPosition = pRoad.TrafficPoints.RoadPoints[1].vLocation;
						vEndingPosition = new Vector2(vStartingPosition.x - 1, vStartingPosition.y);
						break;
					default:
						vStartingPosition = Vector2.zero;
						vEndingPosition = Vector2.zero;
						vStartingPosition = Vector2.zero;
						vEndingPosition = Vector2.zero;
						break;
					}

					// draw line, using anchor
					vStartingPosition -= pRoad.GridLocation.ToV2();
					vEndingPosition -= pRoad.GridLocation.ToV2();
					// Stub endpoints start as absolute grid positions, which is why GridLocation
					// is subtracted first; e.g. point (10.5, 20.75) on tile (10, 20) facing North
					// gives a segment from (0.5, 0.75) to (0.5, 1.75).
					pSegment = CreateLineSegmentWithOffsetToLocalRight(
						WorldView.Get.GetWorldDisplacementFromGridDisplacement(vStartingPosition), WorldView.Get.GetWorldDisplacementFromGridDisplacement(vEndingPosition),
						JSONData.Get.AssetMap_WB2D.RoadFlowView2D.Path.Path_Connections.Color_Border.ToColor(), JSONData.Get.AssetMap_WB2D.RoadFlowView2D.Path.Path_Connections.Color_Fill.ToColor(),
						0, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x,
						pGameObject_Parent);

					// cache
					m_lst_pConnectionSegments.Add(pSegment);
				}
			}
		}
		public void HideRoadConnections()
		{
			// destroy debug segments for road connections
			m_lst_pConnectionSegments.SafeDestroyAndClear();	// creates garbage
		}

		//================================================
		// Intersection States
		//================================================
		public void ShowIntersectionStates(TrafficPointData pTrafficData, RoadSpec pSpec, GameObject pGameObject_Parent)
		{
			// The flag is set even when the tile has no intersection, so Update and Hide still
			// treat the overlay as shown.
			if (!m_bShowIntersectionStates)	// must hide first to show
			{
				m_bShowIntersectionStates = true;

				var pIntersection = pTrafficData.Intersection;
				if (pIntersection != null)
				{
					// get cars
					List<Car> lst_pQueuedCars, lst_pWaitingCars, lst_pCarsInIntersection;
					// The three lists are what the intersection reports right now; ShowCarStates
					// colours those cars and labels each group.
					pIntersection.GetCarsInStates(out lst_pQueuedCars, out lst_pWaitingCars, out lst_pCarsInIntersection);

					// show car states with debug text
					ShowCarStates(lst_pQueuedCars, lst_pWaitingCars, lst_pCarsInIntersection, pSpec, pGameObject_Parent);

					// if Intersection, has LinearSegment
					if (pIntersection is TrafficLightIntersection && m_lst_pTrafficSegment.Count == 0)
					{
						// The extra lines are drawn only while no traffic segments remain, so a
						// traffic-light intersection shows light states and a through-traffic stop
						// shows a single direction line.
						ShowTrafficLightStates((pIntersection as TrafficLightIntersection), pGameObject_Parent);
					}
					else if (pIntersection is StopIntersectionWithThruTraffic && m_lst_pTrafficSegment.Count == 0)
					{
						ShowThruDirection((pIntersection as StopIntersectionWithThruTraffic), pGameObject_Parent);
					}
				}
			}
		}
		public void UpdateIntersectionStates(TrafficPointData pTrafficData, RoadSpec pSpec, GameObject pGameObject_Parent)
		{
			if (m_bShowIntersectionStates)	// intersection states are already being shown
			{
				// Hide must run first: it clears the flag, and without that ShowIntersectionStates
				// would return at once and nothing would be redrawn.
				HideIntersectionStates(pTrafficData);
				ShowIntersectionStates(pTrafficData, pSpec, pGameObject_Parent);
			}
		}
		public void HideIntersectionStates(TrafficPointData pTrafficData)
		{
			if (m_bShowIntersectionStates)	// intersection states are being shown
			{
				m_bShowIntersectionStates = false;

				var pIntersection = pTrafficData.Intersection;
				if (pIntersection != null)
				{
					// get cars
					List<Car> lst_pQueuedCars, lst_pWaitingCars, lst_pCarsInIntersection;
					// Cars are fetched again at hide time, so white is restored to the cars in
					// these states now, not necessarily to the ones coloured when the overlay was
					// shown.
					pIntersection.GetCarsInStates(out lst_pQueuedCars, out lst_pWaitingCars, out lst_pCarsInIntersection);

					// hide car states with debug text
					HideCarStates(lst_pQueuedCars, lst_pWaitingCars, lst_pCarsInIntersection);

					// destroy traffic segment for traffic lights
					m_lst_pTrafficSegment.SafeDestroyAndClear();
				}
			}
		}

		//================================================
		// Public: IDestroyable Interface
		//================================================
		public void Destroy()
		{
			// destroy debug text for road points
			HideRoadPositions();
			HideRoadConnections();

			// destroy intersection states
			m_lst_pText_IntersectionCars.SafeDestroyAndClear();		// creates garbage
			// The intersection lists are freed directly rather than through
			// HideIntersectionStates, which needs the traffic data to reach the cars.
			m_lst_pTrafficSegment.SafeDestroyAndClear();	// creates garbage
		}


		
		//================================================
		// Methods
		//================================================
		void ShowCarStates(List<Car> lst_pQueuedCars, List<Car> lst_pWaitingCars, List<Car> lst_pCarsInIntersection, RoadSpec pSpec, GameObject pGameObject_Parent)
		{
			// The builder is shared, so it is cleared with Text.Clear between groups, and each
			// label takes its string with ToString before the builder is reused.
			var pSB = Text.GetSharedStringBuilder();

			// queued cars
			foreach (var pCar in lst_pQueuedCars)
			{
				var pView = pCar.View as CarView_2D;
				// Every car's View must be a CarView_2D; the as-cast is followed by a direct call,
				// so any other view type would fail here.
				pView.SetCarColor(Color.yellow);
				// Each ID is followed by ", ", so the label for cars 4 and 9 reads "4, 9, " and an
				// empty group gives an empty label.
				pSB.Append(pView.CarViewID).Append(", ");
			}
			var pText = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Point), pGameObject_Parent.transform, MTLTK2D.Get.CurrentRenderLayer, pSB.ToString());
			pText.SetColor(Color.yellow);
			// The three labels run down the tile's diagonal by art size: for a 4×4 size, queued
			// (yellow) sits at (3, 3), waiting (red) at (2, 2) and in-intersection (green) at (1,
			// 1).
			pText.SetPositionXY(WorldView.Get.GetWorldDisplacementFromGridDisplacement(pSpec.DefaultArtSpec.Size.ToV2() * 0.75f));
			m_lst_pText_IntersectionCars.Add(pText);

			// waiting cars
			Text.Clear(pSB);
			foreach (var pCar in lst_pWaitingCars)
			{
				var pView = pCar.View as CarView_2D;
				pView.SetCarColor(Color.red);
				pSB.Append(pView.CarViewID).Append(", ");
			}
			pText = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Point), pGameObject_Parent.transform, MTLTK2D.Get.CurrentRenderLayer, pSB.ToString());
			pText.SetColor(Color.red);
			pText.SetPositionXY(WorldView.Get.GetWorldDisplacementFromGridDisplacement(pSpec.DefaultArtSpec.Size.ToV2() * 0.5f));
			m_lst_pText_IntersectionCars.Add(pText);

			// in intersection cars
			Text.Clear(pSB);
			foreach (var pCar in lst_pCarsInIntersection)
			{
				var pView = pCar.View as CarView_2D;
				pView.SetCarColor(Color.green);
				pSB.Append(pView.CarViewID).Append(", ");
			}
			pText = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Point), pGameObject_Parent.transform, MTLTK2D.Get.CurrentRenderLayer, pSB.ToString());
			pText.SetColor(Color.green);
			pText.SetPositionXY(WorldView.Get.GetWorldDisplacementFromGridDisplacement(pSpec.DefaultArtSpec.Size.ToV2() * 0.25f));
			m_lst_pText_IntersectionCars.Add(pText);
		}
		void HideCarStates(List<Car> lst_pQueuedCars, List<Car> lst_pWaitingCars, List<Car> lst_pCarsInIntersection)
		{
			foreach (var pCar in lst_pQueuedCars)
			{
				var pView = pCar.View as CarView_2D;
				pView.SetCarColor(Color.white);
			}
			foreach (var pCar in lst_pWaitingCars)
			{
				var pView = pCar.View as CarView_2D;
				pView.SetCarColor(Color.white);
			}
			foreach (var pCar in lst_pCarsInIntersection)
			{
				var pView = pCar.View as CarView_2D;
				pView.SetCarColor(Color.white);
			}
			// Intersection-car labels are freed here, so they go away only on the path where an
			// intersection exists.
			m_lst_pText_IntersectionCars.SafeDestroyAndClear();
		}
	
		void ShowTrafficLightStates(TrafficLightIntersection pTrafficLight, GameObject pGameObject_Parent)
		{
			// show road traffic (red, yellow)
			var lstRoadTrafficState = pTrafficLight.GetTrafficState();
			// Index 0 is the north-south road and index 1 is east-west; each gets one line through
			// the centre of the tile.
			for (int i = 0; i < lstRoadTrafficState.Length; i++)
			{
				// what position are we going to draw to?
				Vector2 vStartingPosition = Vector2.zero;
				Vector2 vEndingPosition = Vector2.zero;
				if (i == 0)	// N/S
				{
					// With RoadSize 4, the north-south line runs from (2, 0) to (2, 4).
					vStartingPosition = new Vector2(RoadDataManager.Get.RoadSize / 2f, 0);
					vEndingPosition = new Vector2(RoadDataManager.Get.RoadSize / 2f, RoadDataManager.Get.RoadSize);
				}
				else if (i == 1)	// E/W
				{
					vStartingPosition = new Vector2(0, RoadDataManager.Get.RoadSize / 2f);
					vEndingPosition = new Vector2(RoadDataManager.Get.RoadSize, RoadDataManager.Get.RoadSize / 2f);
				}

				// what color should we draw?
				Color color;
				// Only Green and Yellow are drawn; any other state skips the line with continue,
				// so that road shows nothing.
				if (lstRoadTrafficState[i] == TrafficLightState.Green)
				{
					color = Color.green;
				}
				else if (lstRoadTrafficState[i] == TrafficLightState.Yellow)
				{
					color = Color.yellow;
				}
				else continue;
				color.a = 0.5f;

				// draw line, accounting for anchor
				m_lst_pTrafficSegment.Add(CreateLineSegmentWithOffsetToLocalRight(
					WorldView.Get.GetWorldDisplacementFromGridDisplacement(vStartingPosition), WorldView.Get.GetWorldDisplacementFromGridDisplacement(vEndingPosition),
					color, color,
					0, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x,
					pGameObject_Parent));
			}

			// show intersection crossing (green, red)
			var lstCrossingState = pTrafficLight.GetCrossingState();
			for (int i = 0; i < lstCrossingState.Length; i++)
			{
				// what position are we going to draw to?
				Vector2 vStartingPosition1 = Vector2.zero;
				Vector2 vEndingPosition1 = Vector2.zero;
				Vector2 vStartingPosition2 = Vector2.zero;
				Vector2 vEndingPosition2 = Vector2.zero;
				// Tuning is looked up again on each pass; the four distances inset the crossing
				// lines from the tile edges.
				var pTuningData = RoadDataManager.Get.GetRoadTuningData(pTrafficLight.RoadPrefix);
				float fCloseNorth = pTuningData.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_North;
				float fCloseEast = pTuningData.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_East;
				float fCloseSouth = pTuningData.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_South;
				float fCloseWest = pTuningData.GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_West;
				if (i == 0)	// N/S
				{
					// North-south crossing gets two vertical lines: with RoadSize 4, west 0.5 and
					// east 0.75, they sit at x = 0.5 and x = 3.25.
					vStartingPosition1 = new Vector2(fCloseWest, 0);
					vEndingPosition1 = new Vector2(fCloseWest, RoadDataManager.Get.RoadSize);
					vStartingPosition2 = new Vector2(RoadDataManager.Get.RoadSize - fCloseEast, 0);
					vEndingPosition2 = new Vector2(RoadDataManager.Get.RoadSize - fCloseEast, RoadDataManager.Get.RoadSize);
				}
				else if (i == 1)	// E/W
				{
					// East-west crossing gets two horizontal lines, one at the south inset and one
					// at RoadSize minus the north inset.
					vStartingPosition1 = new Vector2(0, fCloseSouth);
					vEndingPosition1 = new Vector2(RoadDataManager.Get.RoadSize, fCloseSouth);
					vStartingPosition2 = new Vector2(0, RoadDataManager.Get.RoadSize - fCloseNorth);
					vEndingPosition2 = new Vector2(RoadDataManager.Get.RoadSize, RoadDataManager.Get.RoadSize - fCloseNorth);
				}

				// what color should we draw?
				Color color;
				if (lstCrossingState[i] == TrafficLightState.Green)
				{
					color = Color.green;
				}
				else if (lstCrossingState[i] == TrafficLightState.Yellow)
				{
					color = Color.yellow;
				}
				else continue;
				// Half alpha lets the road and car sprites under these lines stay visible; both
				// lines of a pair share one colour.
				color.a = 0.5f;

				// draw line, accounting for anchor
				m_lst_pTrafficSegment.Add(CreateLineSegmentWithOffsetToLocalRight(
					WorldView.Get.GetWorldDisplacementFromGridDisplacement(vStartingPosition1), WorldView.Get.GetWorldDisplacementFromGridDisplacement(vEndingPosition1),
					color, color,
					0, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x,
					pGameObject_Parent));
				m_lst_pTrafficSegment.Add(CreateLineSegmentWithOffsetToLocalRight(
					WorldView.Get.GetWorldDisplacementFromGridDisplacement(vStartingPosition2), WorldView.Get.GetWorldDisplacementFromGridDisplacement(vEndingPosition2),
					color, color,
					0, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x,
					pGameObject_Parent));
			}
		}
		void ShowThruDirection(StopIntersectionWithThruTraffic pIntersection, GameObject pGameObject_Parent)
		{
			// A single green line marks which axis carries through traffic, drawn through the tile
			// centre like the traffic-light road lines.
			var eThruDirection = pIntersection.GetThruDirection();

			// what position are we going to draw to?
			Vector2 vStartingPosition = Vector2.zero;
			Vector2 vEndingPosition = Vector2.zero;
			// If the direction is neither NorthSouth nor EastWest, both endpoints stay at zero.
			if (eThruDirection == TrafficThruDirection.NorthSouth)	// N/S
			{
				vStartingPosition = new Vector2(RoadDataManager.Get.RoadSize / 2f, 0);
				vEndingPosition = new Vector2(RoadDataManager.Get.RoadSize / 2f, RoadDataManager.Get.RoadSize);
			}
			else if (eThruDirection == TrafficThruDirection.EastWest)	// E/W
			{
				vStartingPosition = new Vector2(0, RoadDataManager.Get.RoadSize / 2f);
				vEndingPosition = new Vector2(RoadDataManager.Get.RoadSize, RoadDataManager.Get.RoadSize / 2f);
			}

			// what color should we draw?
			Color color = Color.green;
			color.a = 0.5f;

			// draw line, accounting for anchor
			m_lst_pTrafficSegment.Add(CreateLineSegmentWithOffsetToLocalRight(
				WorldView.Get.GetWorldDisplacementFromGridDisplacement(vStartingPosition), WorldView.Get.GetWorldDisplacementFromGridDisplacement(vEndingPosition),
				color, color,
				0, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x,
				pGameObject_Parent));
		}
		float GetFloatDepth(LocalSpriteDepth eDepth)
		{
			// Depth is tuning separation × micro-depths per object × ((depth + 1) / 2 + 1); e.g.
			// separation 0.1 and 10 micro-depths give 1.5 for Point and 2.0 for Connection.
			return JSONData.Get.Tuning_WB.DepthSeparationForDebugPedFlow * Sorting.Get.NumMicroDepthsPerWorldObject *  (((int)eDepth + 1) / 2f + 1f);
		}
		LineSegment CreateLineSegmentWithOffsetToLocalRight(Vector2 vStartingPosition, Vector2 vEndingPosition, Color colorBorder, Color colorFill, float fOffset, float fWidth, GameObject pGameObject_Parent)
		{
			// Start and end must differ: the direction is the start-to-end vector divided by its
			// own length.
			var vFromStartingPostionToEndingPosition = vEndingPosition - vStartingPosition;
			var vDirection = vFromStartingPostionToEndingPosition / vFromStartingPostionToEndingPosition.magnitude;
			// The unit direction is turned a quarter turn (π/2) about Z to get a perpendicular;
			// the inputs are already local to the parent, so no space change is needed.
			Math.RotateVectorAroundZ(ref vDirection, Mathf.PI / 2f);	// already in local space
			// The perpendicular is scaled by fOffset and added to both ends, shifting the segment
			// sideways; every call in this class passes 0, so segments lie exactly on their
			// endpoints.
			var vOffset = vDirection * fOffset;

			// create segment
			return new LineSegment(vStartingPosition + vOffset, vEndingPosition + vOffset, colorBorder, colorFill, fWidth, GetFloatDepth(LocalSpriteDepth.Connection), pGameObject_Parent);
		}
	}
}
