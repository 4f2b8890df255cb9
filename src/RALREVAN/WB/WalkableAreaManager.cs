/*
 * Chooses random spawn points, paths and destinations for pedestrians on walkable world objects.
 * Candidate objects come from WorldObjectOrganizer lists and are mostly filtered to those with
 * active points. A random object is then picked, and TryGetRandomPedestrianDestination turns one
 * of its active points into a world position. The Try methods report failure through their return
 * value and set their out values to null or Vector2.zero, so callers must check the result first.
 * Distances between objects are Manhattan distances measured from each object's grid location.
 */
using RALREVAN.Util;
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public class WalkableAreaManager : GameComponent
	{
		private static WalkableAreaManager s_instance;

		#region Lifecycle
		public WalkableAreaManager()
		{
			s_instance = this;
		}
		public static WalkableAreaManager Get
		{
			get { return s_instance; }
		}
		~WalkableAreaManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		#endregion

		#region Get Paths And Points
		public bool TryGetRandomPedSpawnPointInWorldObject(WorldObject_Walkable pWalkable, out WorldObjectPedFlowPointSpec pPoint)
		{
			//can't spawn a ped at a starting node
			List<WorldObjectPedFlowPointSpec> lPoints = pWalkable.PedFlowSpec.GetPoints_ThatCanSpawnPeds_ForPhase(pWalkable.GetCurrentArtPhase());
			if (lPoints.Count > 0)
			{
				// Picks one spawn-capable point for the object's current art phase; the random
				// index is bounded by the first and last valid index of the list.
				pPoint = lPoints[RALREVAN.Util.Math.GetRandomValueInRange(0, lPoints.Count - 1)];
				return true;
			}
			else
			{
				pPoint = null;
				return false;
			}
		}
		public bool TryGetRandomPedSpawnPoint(out WorldObject_Walkable pWalkable, out WorldObjectPedFlowPointSpec pPoint)
		{
			pWalkable = WorldObjectOrganizer.Get.GetRandomWalkableObject_CanSpawnPed();
			// On failure both outputs are null, even if a walkable object was found but had no
			// spawn points.
			if (pWalkable != null && TryGetRandomPedSpawnPointInWorldObject(pWalkable, out pPoint))
			{
				return true;
			}
			else
			{
				pWalkable = null;
				pPoint = null;
				return false;
			}
		}

		public bool TryGetRandomPedPath(WorldObject_Walkable pWalkable, WorldObjectPedFlowNodeSpec pCurrentNode, out WorldObjectPedFlowPathSpec pNewPath)
		{
			//we need to ensure the returned path does not end in a crossing node
			do
			{
				// Redraws until the path ends at a node that is not a crossing; a null path ends
				// the loop and the method returns false.
				pNewPath = pWalkable.GetRandomActivePathFromNode(pCurrentNode.ID);
			} while (pNewPath != null && pNewPath.EndingNode is WorldObjectPedFlowCrossingSpec);
			if (pNewPath == null)
			{
				return false;
			}
			return true;
		}

		public bool TryGetRandomDestination(WorldObject_Walkable pWalkable, ref Vector2 vDestination)
		{
			// With no crossings the method returns false and vDestination keeps the value passed
			// in.
			if (pWalkable.ConnectedCrossings.Count == 0)
			{
				return false;
			}

			// Sets a hop budget between 5 and 10, and each step through a crossing uses one. With
			// a budget of 5 the walk stops after the fifth hop.
			int iRemainingJumps = RALREVAN.Util.Math.GetRandomValueInRange(5, 10);

			WorldObject_Walkable.CrossingData lRandomCrossing;
			Vector2i vLastLocation = new Vector2i(); //do not want to go back the way they came necessarily. can end up ping ponging back and forth indefinitely.
			// Each loop step moves to the walkable object at the chosen crossing; the loop also
			// ends when no crossing can be chosen.
			while (pWalkable.GetRandomCrossingData(out lRandomCrossing, vLastLocation))
			{
				vLastLocation = pWalkable.GridLocation;
				pWalkable = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(lRandomCrossing.ObjectGridLocation) as WorldObject_Walkable;
				iRemainingJumps--;
				// Stops if the crossing does not lead to a walkable object, since the
				// cast gives null.
				if (iRemainingJumps == 0 || pWalkable == null || pWalkable.ConnectedCrossings.Count == 0)
				{
					break;
				}
			}

			// Resolves the object again from the grid location held in lRandomCrossing; after a
			// break this is the object the walk last reached.
			pWalkable = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(lRandomCrossing.ObjectGridLocation) as WorldObject_Walkable;

			if (pWalkable == null)
			{
				return false;
			}
			// The destination is a random active point of that object, converted from local grid
			// to world coordinates.
			vDestination = pWalkable.LocalToWorld(pWalkable.GetRandomActivePoint().GridLocation);

			return true;
		}

		public bool TryGetRandomDestination(out Vector2 vDestination, out WorldObject_Walkable pDestinationWalkable, out WorldObjectPedFlowPointSpec pSelectedPoint)
		{
			List<WorldObject_Walkable> lWalkableObjects = WorldObjectOrganizer.Get.WalkableWorldObjects;
			List<WorldObject_Walkable> lWalkableWithActivePoints = new List<WorldObject_Walkable>(lWalkableObjects.Count);
			foreach (WorldObject_Walkable lWalkable in lWalkableObjects)
			{
				// Border objects are never chosen as destinations here, unlike in
				// TryGetDestinationWithinDistance.
				if (lWalkable is BorderObject)
				{
					continue;
				}

				if (lWalkable.GetActivePoints().Count > 0)
				{
					lWalkableWithActivePoints.Add(lWalkable);
				}
			}

			if (lWalkableWithActivePoints.Count == 0)
			{
				vDestination = Vector2.zero;
				pDestinationWalkable = null;
				pSelectedPoint = null;
				return false;
			}

			//random walkable object
			pDestinationWalkable = lWalkableWithActivePoints.GetRandomMember();

			//random point
			return TryGetRandomPedestrianDestination(pDestinationWalkable, out pSelectedPoint, out vDestination);
		}

		public bool GetRandomRoad(out Vector2 vDestination, out WorldObject_Walkable pDestinationWalkable, out WorldObjectPedFlowPointSpec pSelectedPoint)
		{
			// No emptiness check or active-point filter is applied to roads before one is picked.
			List<RoadObject> lRoads = WorldObjectOrganizer.Get.Roads;
			//random walkable road object
			pDestinationWalkable = lRoads.GetRandomMember();

			//random point
			return TryGetRandomPedestrianDestination(pDestinationWalkable, out pSelectedPoint, out vDestination);
		}

		public bool TryGetDestinationWithinDistance(out Vector2 vDestination, out WorldObject_Walkable pDestinationObject, out WorldObjectPedFlowPointSpec pSelectedPoint, Vector2 vPosition, float fMaxDistance)
		{
			List<WorldObject_Walkable> lWalkableObjects = WorldObjectOrganizer.Get.WalkableWorldObjects;
			List<WorldObject_Walkable> lWalkableWithActivePoints = new List<WorldObject_Walkable>(lWalkableObjects.Count);
			foreach (WorldObject_Walkable lWalkable in lWalkableObjects)
			{
				Vector2 vDist = (lWalkable.GridLocation.ToV2() - vPosition);
				// This is the Manhattan distance from the object's grid location. For example, an
				// object at (3,4) and a position of (0,0) give 7, so the object is kept only when
				// fMaxDistance is above 7.
				float fDist = UnityEngine.Mathf.Abs(vDist.x) + UnityEngine.Mathf.Abs(vDist.y);
				if (fDist < fMaxDistance && lWalkable.GetActivePoints().Count > 0)
				{
					lWalkableWithActivePoints.Add(lWalkable);
				}
			}

			if (lWalkableWithActivePoints.Count == 0)
			{
				vDestination = Vector2.zero;
				pDestinationObject = null;
				pSelectedPoint = null;
				return false;
			}

			//random walkable object
			pDestinationObject = lWalkableWithActivePoints.GetRandomMember();

			//random point
			return TryGetRandomPedestrianDestination(pDestinationObject, out pSelectedPoint, out vDestination);
		}

		public bool TryGetClosestWalkableObjectAndPoint(Vector2 vCurrentPosition, out WorldObject_Walkable pClosestGridObject, out WorldObjectPedFlowNodeSpec pClosestPointSpec)
		{
			pClosestGridObject = null;
			// Holds the smallest Manhattan distance found so far, and becomes 0 once the position
			// lies inside an object.
			float fEstimatedClosestDistSquared = float.MaxValue;

			List<WorldObject_Walkable> lWalkableObjects = WorldObjectOrganizer.Get.WalkableWorldObjects;

			foreach (WorldObject_Walkable lWalkable in lWalkableObjects)
			{
				if (lWalkable.GetActivePoints().Count <= 0)
				{
					continue;
				}

				Rect lWorldObjectRect = new Rect(lWalkable.GridLocation.ToV2(), lWalkable.GetCurrentSize().ToV2());
				// An object whose footprint rect, built from its grid location and current size,
				// contains the position wins at once and ends the search.
				if (lWorldObjectRect.Contains(vCurrentPosition))
				{
					fEstimatedClosestDistSquared = 0;
					pClosestGridObject = lWalkable;
					break;
				}
				Vector2 vDist = (lWalkable.GridLocation.ToV2() - vCurrentPosition);
				float fDist = UnityEngine.Mathf.Abs(vDist.x) + UnityEngine.Mathf.Abs(vDist.y);
				// The strict comparison keeps the earlier object on ties.
				if (fDist < fEstimatedClosestDistSquared)
				{
					fEstimatedClosestDistSquared = fDist;
					pClosestGridObject = lWalkable;
				}
			}
			if (pClosestGridObject != null)
			{
				pClosestPointSpec = pClosestGridObject.GetClosestPoint(vCurrentPosition);
			}
			else
			{
				pClosestPointSpec = null;
			}

			// Succeeds only when an object was found and that object returned a closest point.
			return pClosestPointSpec != null;
		}

		public bool TryGetRandomPedestrianDestination(WorldObject_Walkable pWalkableObject, out WorldObjectPedFlowPointSpec pSelectedPoint, out Vector2 vDestination)
		{
			// When the object has no active point, the method returns false with Vector2.zero and
			// a null pSelectedPoint.
			pSelectedPoint = pWalkableObject.GetRandomActivePoint();
			if (pSelectedPoint == null)
			{
				vDestination = Vector2.zero;
				return false;
			}

			//get real position of point
			vDestination = pWalkableObject.GetPointLocation(pSelectedPoint.ID.id);

			return true;
		}
		#endregion
	}
}
