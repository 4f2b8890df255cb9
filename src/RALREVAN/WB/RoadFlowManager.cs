/*
 * Builds and queries a graph of traffic points for road tiles, along which cars are routed.
 * UpdateRoadData resets a small road's points, then for each connected edge links that edge's exit
 * point straight to the matching entry point on a small neighbour. It also links the edge's entry
 * point by a turn, straight or U path to the exit point of each other edge, and adds an
 * intersection where more than two edges meet. The random and proximity queries then walk the
 * roads listed by WorldObjectOrganizer and the points of their TrafficPointData. The static
 * direction-to-points table is shared by all of these, and Get returns the most recently
 * constructed instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public class RoadFlowManager : GameComponent
	{
		#region Data Collections

		/// <summary>
		/// A directed edge of the traffic graph, followed along pPath. UpdateSmallPointConnections
		/// stores each one in the lst_pConnections of its start point.
		/// </summary>
		public class RoadPointConnection
		{
			#region Core Interface
			public RoadPointConnection( RoadPoint pStartPoint, RoadPoint pEndPoint, CarPath pPath, int iWeight = 1 )
			{
				this.pStartPoint = pStartPoint;
				this.pEndPoint = pEndPoint;
				this.pPath = pPath;
				this.iWeight = iWeight;
			}
			#endregion
			
			#region Functionality
			public RoadPoint pStartPoint;
			public RoadPoint pEndPoint;
			public CarPath pPath;
			public int iWeight;
			#endregion
		}

		/// <summary>
		/// One node of the traffic graph. Its location and SmallPointLocation slot are filled in by
		/// code outside this class.
		/// </summary>
		public class RoadPoint
		{
			#region Core Interface
			
			public RoadPoint( TrafficPointData pTrafficData )
			{
				this.pTrafficData = pTrafficData;
			}
			#endregion
			
			#region Functionality
			
			public Vector2 vLocation;
			public SmallPointLocation ePointLocation;
			/// <summary>
			/// Set by RemoveRoadFromFlow. Connections that lead to a destroyed point from other
			/// roads are left in place.
			/// </summary>
			public bool bDestroyed;
			public CarMerge pMerge; 
			
			#region Intersection
			/// <summary>
			/// Reads and writes the TrafficPointData given to the constructor, so points built with
			/// the same data share one intersection.
			/// </summary>
			public Intersection Intersection
			{
				get
				{
					return pTrafficData.Intersection;
				}
				set
				{
					pTrafficData.Intersection = value;
				}
			}
			#endregion           

			public TrafficPointData pTrafficData;
			/// <summary>
			/// Outgoing edges. GetClosestPointWithinObject skips points whose list is empty.
			/// </summary>
			public List<RoadPointConnection> lst_pConnections = new List<RoadPointConnection>();
			
			#endregion
		}
		#endregion

		#region Intialization

		private static RoadFlowManager s_instance = null;

		public RoadFlowManager() 
		{
			// The most recently constructed instance becomes the global one; the finalizer clears
			// it while it is still that instance.
			s_instance = this; 
		} 

		~RoadFlowManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		#endregion
		
		#region Accessors/Data Access
		public static RoadFlowManager Get
		{
			get
			{
				return s_instance;
			}
		}
		#endregion

		#region Pathing
		/// <summary>
		/// Delegates the search to CarPathfinding.CreatePath. GetRandomPath treats a null result
		/// from that call as no route.
		/// </summary>
		public List<RoadPointConnection> GetPathToDestination( RoadPoint pStartPoint, RoadPoint pDestination )
		{         
			RoadObject pStartRoad = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( pStartPoint.vLocation.ToV2I() ) as RoadObject;

			return CarPathfinding.CreatePath( pStartPoint, pDestination );
		}
		#endregion

		/// <summary>
		/// For each edge direction, the first value is the entry slot on the neighbouring small
		/// tile. The tween points are this tile's two slots on that edge: index 0 (RightNode) is
		/// where cars enter, and index 1 (LeftNode) is where they leave. Each eSmallTarget equals
		/// the opposite direction's index-0 slot, for example North's SouthEast, so an exit joins
		/// the neighbour's entry.
		/// </summary>
		private readonly static Dictionary<SpecConnections, RoadConnectionInfo> s_dct_eSpecConnection_to_pRoadConnectionInfo = new Dictionary<SpecConnections, RoadConnectionInfo>
		{
			#region Intialization

			{ SpecConnections.North, new RoadConnectionInfo( SmallPointLocation.SouthEast, SmallPointLocation.NorthWest, SmallPointLocation.NorthEast ) },
			{ SpecConnections.East, new RoadConnectionInfo( SmallPointLocation.WestSouth, SmallPointLocation.EastNorth, SmallPointLocation.EastSouth ) },
			{ SpecConnections.South, new RoadConnectionInfo( SmallPointLocation.NorthWest, SmallPointLocation.SouthEast, SmallPointLocation.SouthWest ) },
			{ SpecConnections.West, new RoadConnectionInfo( SmallPointLocation.EastNorth, SmallPointLocation.WestSouth, SmallPointLocation.WestNorth ) },

			#endregion
		};
		
		#region Pathing

		/// <summary>
		/// Picks a random road connected to the start road and a random edge of it, then tries that
		/// edge's two slots in random order. It returns the first route the pathfinder finds, and
		/// null if the road or both routes are missing.
		/// </summary>
		public List<RoadPointConnection> GetRandomPath( RoadPoint pStartPoint )
		{
			RoadObject pStartRoad = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( pStartPoint.vLocation.ToV2I() ) as RoadObject;         
			RoadObject pRoad = RoadManager.Get.GetRandomConnectedRoad( pStartRoad );
			if ( pRoad == null ) return null;

			var lst_eRoadConnections = RoadManager.Get.GetRoadConnections( pRoad.Spec );
			// The range is inclusive of both ends, as RandomIteration's indexing also relies on,
			// so every edge can be chosen.
			SpecConnections eConnection = lst_eRoadConnections[RALREVAN.Util.Math.GetRandomValueInRange( 0, lst_eRoadConnections.Count - 1 )];
			foreach ( Enum eEndPoint in RandomIteration( s_dct_eSpecConnection_to_pRoadConnectionInfo[eConnection].eTweenPoints ) )
			{
				RoadPoint pEnd = pRoad.TrafficPoints.GetPointAt( eEndPoint );
				var lst_pPath = CarPathfinding.CreatePath( pStartPoint, pEnd );

				if ( lst_pPath != null )
				{
					return lst_pPath;
				}
			}

			return null;
		}

		/// <summary>
		/// A lazy sequence: roads and their edges come in random order, and filtered-out roads or
		/// points are skipped. Each accepted edge offers both of its slots. Work stops as soon as
		/// the caller stops enumerating.
		/// </summary>
		public IEnumerable<RoadPoint> GetRandomPoints( Predicate<RoadObject> checkRoadFunc = null, Predicate<RoadPoint> checkPointFunc = null )
		{
			var lst_pRoads = WorldObjectOrganizer.Get.Roads;
			
			foreach( var pRoad in RandomIteration( lst_pRoads ) )
			{
				if(  checkRoadFunc != null && !checkRoadFunc( pRoad ) ) continue;

				var lst_pRoadConnections = RoadManager.Get.GetRoadConnections( pRoad.Spec );

				foreach( var eConnection in RandomIteration( lst_pRoadConnections ) )
				{
					// The coin decides which of the edge's two slots is yielded first. Without it,
					// GetRandomPoint would always favour index 0.
					bool bHeads = RALREVAN.Util.Math.CoinFlip();

					RoadPoint pPoint = pRoad.TrafficPoints.GetPointAt( s_dct_eSpecConnection_to_pRoadConnectionInfo[eConnection].eTweenPoints[ ( bHeads ) ? 1 : 0 ] );
					if ( checkPointFunc == null || checkPointFunc( pPoint ) ) yield return pPoint;

					pPoint = pRoad.TrafficPoints.GetPointAt( s_dct_eSpecConnection_to_pRoadConnectionInfo[ eConnection ].eTweenPoints[ ( bHeads ) ? 0 : 1 ] );
					if ( checkPointFunc == null || checkPointFunc( pPoint ) ) yield return pPoint;
				}
			}
		}

		/// <summary>
		/// Takes only the first element of GetRandomPoints, so just enough roads are shuffled to
		/// find one match. Returns null when no road and point pass the filters.
		/// </summary>
		public RoadPoint GetRandomPoint( Predicate<RoadObject> checkRoadFunc = null, Predicate<RoadPoint> checkPointFunc = null )
		{
			var pPointEnumerator = GetRandomPoints( checkRoadFunc, checkPointFunc ).GetEnumerator();
			if ( pPointEnumerator.MoveNext() )
			{
				return pPointEnumerator.Current;	
			}
			return null;
		}
		#endregion

		#region Road Manipulation
		/// <summary>
		/// The points and intersections are reset first, so links from an earlier layout don't
		/// survive. Only small roads get links or an intersection here; the virtual hook runs for
		/// every size.
		/// </summary>
		public void UpdateRoadData( RoadObject pNewRoad, SpecConnections eConnections )
		{
			pNewRoad.TrafficPoints.ResetPointsAndIntersections();
			RoadSize eSize = RoadManager.Get.GetRoadSizeFromWorldObjectSpec( pNewRoad.Spec );

			if ( eSize == RoadSize.Small )
			{
				// Counts the edge directions that are present: North|East|South gives 3.
				int iNumConnections = RALREVAN.Util.Math.NumberOfSetBits( (int)eConnections );

				foreach ( SpecConnections eConnection in RoadManager.Get.GetConnectionsForSize( eSize ) )
				{
					if ( eConnections.HasFlags( eConnection ) )
					{
						UpdateSmallPointConnections( eConnection, eConnections, pNewRoad, iNumConnections );   
					}
                }

				if( iNumConnections > 2 )
				{
					if ( DebugOptions.Get.RandomIntersectionTypes )
					{
						// A three-way junction draws 0 or 1 (stop sign or traffic light), while a
						// four-way junction can also draw 2 (stop with north-south through
						// traffic).
						int iMaxIntersectionType = ( iNumConnections > 3 ) ? 2 : 1;
						iMaxIntersectionType = RALREVAN.Util.Math.GetRandomValueInRange( 0, iMaxIntersectionType );
						switch ( iMaxIntersectionType )
						{
							case 0:
								{
									pNewRoad.TrafficPoints.Intersection = new StopIntersection( pNewRoad.Spec.UniqueWorldObjectID_Prefix );
									break;
								}
							case 1:
								{
									pNewRoad.TrafficPoints.Intersection = new TrafficLightIntersection( pNewRoad.Spec.UniqueWorldObjectID_Prefix );
									break;
								}
							case 2:
								{
									pNewRoad.TrafficPoints.Intersection = new StopIntersectionWithThruTraffic( TrafficThruDirection.NorthSouth, pNewRoad.Spec.UniqueWorldObjectID_Prefix );
									break;
								}
						}
					}
					else
					{
						pNewRoad.TrafficPoints.Intersection = new StopIntersection( pNewRoad.Spec.UniqueWorldObjectID_Prefix );
					}
				}
			}

			RetroactivelyRemoveConnections( pNewRoad );
		}

		/// <summary>
		/// Only flags the road's own points. Edges are not removed from any list.
		/// </summary>
		public void RemoveRoadFromFlow( RoadObject pRoad )
		{
			foreach ( RoadPoint pPoint in pRoad.TrafficPoints.RoadPoints )
			{
				pPoint.bDestroyed = true;

			}
		}

		private enum ConnectionPointLocation : int
		{
			Left,
			Right,
			InnerLeft,
			InnerRight,
			IncomingLeft,
			IncomingRight            
		}


		private enum PedFlowConnectionIndex : int
		{
			RightNode,
			LeftNode,
		}

		/// <summary>
		/// One entry of the direction table. The eTweenPoints array holds the slot values that are
		/// passed to TrafficPointData.GetPointAt.
		/// </summary>
		private struct RoadConnectionInfo
		{
			public RoadConnectionInfo ( SmallPointLocation eSmallTarget, params Enum[] eTweenPoints)
			{
				this.eSmallTarget = eSmallTarget;
				this.eTweenPoints = eTweenPoints;
			}
			
			public Enum GetPointAt( ConnectionPointLocation eLocation )
			{
				return eTweenPoints[(int)eLocation];
			}

			public SmallPointLocation eSmallTarget;
			public Enum[] eTweenPoints;
		}
		#endregion
		#region Proximity Checks
		/// <summary>
		/// Buckets roads by straight-line distance from their grid cell to the location, ascending.
		/// Roads at exactly the same float distance share one bucket.
		/// </summary>
		public SortedList<float, List<RoadObject>> GetRoadsNearGridLocation( Vector2 vGridLocation, Predicate<RoadObject> checkRoadFunc = null )
		{
			SortedList<float, List<RoadObject>> dct_pDistanceToRoad = new SortedList<float, List<RoadObject>>();

			foreach( var pRoad in WorldObjectOrganizer.Get.Roads )
			{
				if ( checkRoadFunc != null && !checkRoadFunc( pRoad ) ) continue;

				float fDistance = Vector2.Distance( vGridLocation, pRoad.GridLocation.ToV2() );
				List<RoadObject> lst_pRoadsWithDistance = dct_pDistanceToRoad.TryGetValueOrInsertAndReturnNew<float, List<RoadObject>>( fDistance );
				lst_pRoadsWithDistance.Add( pRoad );
			}

			return dct_pDistanceToRoad;
		}

		/// <summary>
		/// Walks the distance buckets nearest first and keeps the points closest to the location,
		/// together with any points approximately tied with them.
		/// </summary>
		public List<RoadPoint> GetPointsNearGridLocation( Vector2 vGridLocation, Predicate<RoadObject> checkRoadFunc = null, Predicate<RoadPoint> checkPointFunc = null )
		{
			SortedList<float, List<RoadObject>> roadsNearLocation = GetRoadsNearGridLocation( vGridLocation, checkRoadFunc );
			List<RoadPoint> lst_pPointsNearGrid = new List<RoadPoint>();

			float fClosestDistance = float.MaxValue;

			foreach ( KeyValuePair<float, List<RoadObject>> roadsOfDistance in roadsNearLocation )
			{
				foreach ( RoadObject pRoad in roadsOfDistance.Value )
				{
					foreach ( RoadPoint pPoint in pRoad.TrafficPoints.RoadPoints )
					{
						if ( checkPointFunc != null && !checkPointFunc( pPoint ) ) continue;

						float fDistance = Vector2.Distance( pPoint.vLocation, vGridLocation );
						// A strictly closer point restarts the list. A distance within
						// Mathf.Approximately of the best is added as a tie without changing the
						// best.
						if ( fDistance < fClosestDistance )
						{
							lst_pPointsNearGrid.Clear();
							lst_pPointsNearGrid.Add( pPoint );
							fClosestDistance = fDistance;
						}
						else if ( Mathf.Approximately( fClosestDistance, fDistance ) )
						{
							lst_pPointsNearGrid.Add( pPoint );
						}
					}  
				}
                // Only the nearest bucket that yields a point is searched, so points on roads
                // whose cells lie farther away are never compared.
                if( lst_pPointsNearGrid.Count > 0 ) break;
            }
			return lst_pPointsNearGrid;
		}

		/// <summary>
		/// Uses Manhattan distance and considers only points that have an outgoing edge. Ties keep
		/// the earlier point, and the result is null if no point is connected.
		/// </summary>
		public RoadPoint GetClosestPointWithinObject( RoadObject pRoadObject, Vector2 vPosition )
		{
			RoadPoint pClosest = null;
			float fDistance = 0f;

			foreach( var pPoint in pRoadObject.TrafficPoints.RoadPoints )
			{
				if ( pClosest == null && pPoint.lst_pConnections.Count > 0 )
				{
					pClosest = pPoint;
					Vector2 vDiff = pClosest.vLocation - vPosition;
					fDistance = Mathf.Abs( vDiff.x ) + Mathf.Abs( vDiff.y );
				}
				else if ( pPoint.lst_pConnections.Count > 0 )
				{
					Vector2 vDiff = pPoint.vLocation - vPosition;
					float fTestDistance = Mathf.Abs( vDiff.x ) + Mathf.Abs( vDiff.y );
					if ( fTestDistance < fDistance )
					{
						fDistance = fTestDistance;
						pClosest = pPoint;
					}
				}
			}
			return pClosest;
		}

		#endregion
		#region Protected Virtual Methods

		/// <summary>
		/// Called at the end of every UpdateRoadData, after the links are built. It does nothing
		/// here, and overrides can prune what was just added.
		/// </summary>
		protected virtual void RetroactivelyRemoveConnections( RoadObject pRoad )
		{
		}

		#endregion
		#region Protected Methods

		/// <summary>
		/// The direction a car heads on entering through that edge. North entry gives (0,-1),
		/// pointing away from the north edge. Any other value, such as a combined flag, gives zero.
		/// </summary>
		protected Vector2 GetStartDirectionFromConnection( SpecConnections eConnection )
		{
			switch ( eConnection )
			{
				case SpecConnections.North: return new Vector2( 0, -1 );
				case SpecConnections.East: return new Vector2( -1, 0 );
				case SpecConnections.South: return new Vector2( 0, 1 );
				case SpecConnections.West:
				{
					return new Vector2( 1, 0 );
				}
			}

			return Vector2.zero;
		}

		#endregion
		#region Private Methods
		
		/// <summary>
		/// Builds the links for one edge. Its exit point joins the neighbour's entry when the
		/// neighbour is small. Its entry point then joins the exit of every other present edge.
		/// </summary>
		private void UpdateSmallPointConnections( 
			SpecConnections eConnection,
			SpecConnections eAllConnections,
			RoadObject pRoad,
			int iNumConnections )
		{
			RoadConnectionInfo pRoadConnectionInfo = s_dct_eSpecConnection_to_pRoadConnectionInfo[eConnection];
			TrafficPointData pTrafficData = pRoad.TrafficPoints;
            // The exit slot (index 1) of this edge; for North this is NorthEast.
            RoadPoint pFromPoint = pTrafficData.GetPointAt( pRoadConnectionInfo.eTweenPoints[(int)PedFlowConnectionIndex.LeftNode] );
			Vector2i vNeighborLocation = pRoad.GridLocation + RoadManager.Get.GetNeighborRoadOffset( eConnection );
            RoadObject pNeighborRoad = RoadManager.Get.GetRoadAtLocation( vNeighborLocation );

            // With no neighbouring road, the method returns before adding either the straight link
            // or the turns from this edge's entry point.
            if ( pNeighborRoad == null ) return;
				
			RoadPoint pNeighborRoadPoint = null;

			if ( RoadManager.Get.GetRoadSizeFromWorldObjectSpec( pNeighborRoad.Spec ) == RoadSize.Small )
			{
				// Only small neighbours set the target point. For any other size it stays null and
				// no straight link is added below.
				pNeighborRoadPoint = pNeighborRoad.TrafficPoints.GetPointAt( pRoadConnectionInfo.eSmallTarget );
			}

			CarPath pPath = null;
			if ( pNeighborRoadPoint != null )
			{
				pPath = new CarPath_Straight( pFromPoint.vLocation, pNeighborRoadPoint.vLocation );

				pFromPoint.lst_pConnections.Add( new RoadPointConnection( pFromPoint, pNeighborRoadPoint, pPath ) );
			}

			// The entry slot (index 0), from which all turns start; for North this is NorthWest.
			pFromPoint = pTrafficData.GetPointAt( pRoadConnectionInfo.eTweenPoints[(int)PedFlowConnectionIndex.RightNode] );
			
			foreach( var eAllConnection in Enum.GetValues(typeof(SpecConnections)) )
			{
				SpecConnections eTargetConnectionToAdd = ( SpecConnections )eAllConnection;

				// Skips the zero enum value, which every flag set would otherwise match.
				if(  ( int )eTargetConnectionToAdd == 0 ) continue;

				if ( eAllConnections.HasFlags( eTargetConnectionToAdd ) )
				{
					// The same edge is skipped unless it is the only one, so a dead end gets a U
					// path from entry to exit: NorthWest to NorthEast.
					if( iNumConnections > 1 && eTargetConnectionToAdd == eConnection ) continue;

					RoadConnectionInfo pOutgoingConnectionInfo = s_dct_eSpecConnection_to_pRoadConnectionInfo[eTargetConnectionToAdd];
					RoadPoint pNeighborIncomingPoint = pTrafficData.GetPointAt( pOutgoingConnectionInfo.eTweenPoints[(int)PedFlowConnectionIndex.LeftNode] );
					// The turn is flagged as an intersection move only at junctions of three or
					// more edges.
					pPath = CreatePathForConnections( eConnection, pFromPoint, pNeighborIncomingPoint, ( iNumConnections > 2 ) );
					pFromPoint.lst_pConnections.Add( new RoadPointConnection( pFromPoint, pNeighborIncomingPoint, pPath ) );
				}
			}
		}

		/// <summary>
		/// Copies the array into a list so both overloads share one sequence generator.
		/// </summary>
		private IEnumerable<T> RandomIteration<T>( T[] ary_pItems )
		{
			return RandomIteration( new List<T>( ary_pItems ) );	
		}

		/// <summary>
		/// Starts each pick at a random index and scans forward, wrapping round, to the first item
		/// not yet taken. With 3 items and 1 already taken, a draw of 1 yields item 2. It always
		/// ends because an untaken item remains, and an empty list yields nothing.
		/// </summary>
		private IEnumerable<T> RandomIteration<T>( List<T> lst_pItems )
		{
			bool[] ary_bPickedItems = new bool[lst_pItems.Count];
			for( int iNumPickedItems = 0; iNumPickedItems < lst_pItems.Count; iNumPickedItems++ )
			{
				int iIndex = RALREVAN.Util.Math.GetRandomValueInRange( 0, lst_pItems.Count - 1 );
				while( ary_bPickedItems[iIndex] )
				{
					iIndex++;
					if( iIndex == ary_bPickedItems.Length ) iIndex = 0;
				}
				
				yield return lst_pItems[iIndex];
				
				// Marked only when the caller resumes, after taking the item.
				ary_bPickedItems[iIndex] = true;
			}
		}

		/// <summary>
		/// Classifies the move from the two slots, then builds the path geometry. The turn radii
		/// come from the absolute x and y offsets between the points, and the start direction comes
		/// from the entry edge.
		/// </summary>
		private CarPath CreatePathForConnections( SpecConnections eInConnection, RoadPoint pInPoint, RoadPoint pOutPoint, bool bIsIntersection )
		{
			Vector2 vDisplacement = pOutPoint.vLocation - pInPoint.vLocation;

			// Pairs missing from the table below keep this Left default.
			TurnType eTurnType = TurnType.Left;
			
			switch ( pInPoint.ePointLocation )
			{
				case SmallPointLocation.EastNorth:
				{
					switch( pOutPoint.ePointLocation )
					{
						case SmallPointLocation.NorthEast: eTurnType = TurnType.Right; break;
						case SmallPointLocation.WestNorth: eTurnType = TurnType.Straight; break;
						case SmallPointLocation.SouthWest: eTurnType = TurnType.Left; break;
						case SmallPointLocation.EastSouth: eTurnType = TurnType.U; break;
					}
					break;
				}
				case SmallPointLocation.NorthWest:
				{
					switch( pOutPoint.ePointLocation )
					{
						case SmallPointLocation.WestNorth: eTurnType = TurnType.Right; break;
						case SmallPointLocation.SouthWest: eTurnType = TurnType.Straight; break;
						case SmallPointLocation.EastSouth: eTurnType = TurnType.Left; break;
						case SmallPointLocation.NorthEast: eTurnType = TurnType.U; break;
					}
					break;
				}
				case SmallPointLocation.WestSouth:
				{
					switch( pOutPoint.ePointLocation )
					{
						case SmallPointLocation.SouthWest: eTurnType = TurnType.Right; break;
						case SmallPointLocation.EastSouth: eTurnType = TurnType.Straight; break;
						case SmallPointLocation.NorthEast: eTurnType = TurnType.Left; break;
						case SmallPointLocation.WestNorth: eTurnType = TurnType.U; break;
					}
					break;
				}
				case SmallPointLocation.SouthEast:
				{
					switch( pOutPoint.ePointLocation )
					{
						case SmallPointLocation.EastSouth: eTurnType = TurnType.Right; break;
						case SmallPointLocation.NorthEast: eTurnType = TurnType.Straight; break;
						case SmallPointLocation.WestNorth: eTurnType = TurnType.Left; break;
						case SmallPointLocation.SouthWest: eTurnType = TurnType.U; break;
					}
					break;
				}
			}

			// A right turn sweeps -π/2, a left turn +π/2, and a U turn π.
			switch( eTurnType )
			{
				case TurnType.Right:
				{
					return new CarPath_Turn( 
						bIsIntersection,
						Mathf.Abs( vDisplacement.x ),
						Mathf.Abs( vDisplacement.y ),
						( -Mathf.PI /2 ),
						pInPoint.vLocation,
						GetStartDirectionFromConnection(eInConnection) );
				}
				case TurnType.Straight:
				{
					return new CarPath_Straight( pInPoint.vLocation, pOutPoint.vLocation );
				}
				case TurnType.Left:
				{
					return new CarPath_Turn( 
						bIsIntersection,
						Mathf.Abs( vDisplacement.x ),
						Mathf.Abs( vDisplacement.y ),
						( Mathf.PI /2 ),
						pInPoint.vLocation,
						GetStartDirectionFromConnection(eInConnection) );
				}
				case TurnType.U:
				{
					// Each radius is half the Manhattan gap, so slots 1 unit apart give radii of
					// 0.5.
					float fDistance = Mathf.Abs(vDisplacement.x) + Mathf.Abs(vDisplacement.y);
					return new CarPath_Turn( 
						bIsIntersection,
						( 0.5f * fDistance ),
						( 0.5f  * fDistance ),
						( Mathf.PI ),
						pInPoint.vLocation,
						GetStartDirectionFromConnection(eInConnection) );
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the road next to pRoad in direction eConnection, but only if that flag is set in
		/// eConnections. Otherwise it returns null.
		/// </summary>
		private RoadObject GetNeighbor( RoadObject pRoad, SpecConnections eConnections, SpecConnections eConnection )
		{
			if ( eConnections.HasFlags( eConnection ) )
			{
				Vector2i vNeighborLocation = pRoad.GridLocation + RoadManager.Get.GetNeighborRoadOffset( eConnection );
				return RoadManager.Get.GetRoadAtLocation( vNeighborLocation );   
			}

			return null;
		}

		#endregion
	}
}
