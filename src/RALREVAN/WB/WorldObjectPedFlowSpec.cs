/*
 * Holds a structure's pedestrian-flow graph, split by phase. Points and crossings are its nodes,
 * paths run between them, and it also keeps spawnable points, per-phase sorting orders and
 * collision circles and wall segments. The proto constructor builds points, then crossings, then
 * paths, which resolve their end nodes through the node arrays built just before. It then builds
 * collision shapes, converting texture pixels to local grid units. All phase data lives in one
 * list, slotted at the phase value plus one, with slot 0 for items that carry no phase, and many
 * getters merge the requested phase with slot 0. The DefaultPhase methods edit only the L1 slot
 * and expect it to exist, which both constructors request through GetOrCreatePhaseData.
 */
using RALREVAN.DictionaryList;
using Proto.Structure;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
	public class WorldObjectPedFlowSpec {
		#region Public Types
		/// <summary>
		/// Pairs a sorting order with an ID. Instances are collected per phase by AddSortingOrder
		/// and ordered by SortPhaseSortingOrders.
		/// </summary>
		public class MicroSortingOrderAndMinGridLocation {
			public MicroSortingOrderAndMinGridLocation(float _SortingOrder, int _ID = 0) {
				this.ID = _ID;
				this.SortingOrder = _SortingOrder;
			}

			public float SortingOrder {
				get; private set;
			}
			/// <summary>
			/// Stored as a float although the constructor takes an int, so an ID of 7 reads back as
			/// 7f.
			/// </summary>
			public float ID {
				get; private set;
			}

			/// <summary>
			/// Compares only SortingOrder, by exact float equality, and ignores ID: (2.5, ID 1) and
			/// (2.5, ID 4) are equal. pOther must not be null.
			/// </summary>
			public bool IsEqual(MicroSortingOrderAndMinGridLocation pOther) {
				if(this.SortingOrder != pOther.SortingOrder) {
					return false;
				}

				return true;
			}
		}
		#endregion

		#region Private Types
		/// <summary>
		/// Everything registered for one phase slot. The single lists are indexed by node ID
		/// through Set, so IDs that were never set or were removed hold null. The nested path lists
		/// are indexed by starting node ID, and each inner list holds the paths leaving that node.
		/// </summary>
		private class PhaseData {
			/// <summary>
			/// Filled with Add in registration order rather than by ID, and may hold the same point
			/// more than once.
			/// </summary>
			public List<WorldObjectPedFlowPointSpec> lst_pPointSpecs_ThatCanSpawnPeds = null;
			public List<WorldObjectPedFlowPointSpec> lst_pPointSpecs = null;
			public List<WorldObjectPedFlowCrossingSpec> lst_pCrossingSpecs = null;
			/// <summary>
			/// Outgoing paths of points, bucketed by point ID.
			/// </summary>
			public List<List<WorldObjectPedFlowPathSpec>> lst_lst_pPointPathSpecs = null;
			/// <summary>
			/// Outgoing paths of crossings, bucketed by crossing ID.
			/// </summary>
			public List<List<WorldObjectPedFlowPathSpec>> lst_lst_pCrossingPathSpecs = null;
			public List<MicroSortingOrderAndMinGridLocation> lst_pPersonSortingOrders = null;
		}
		#endregion

		#region Public Methods
		#region Constructors
		/// <summary>
		/// Builds an empty graph with only the L1 slot requested, so the DefaultPhase methods have
		/// phase data to work on. The collision lists stay null.
		/// </summary>
		protected WorldObjectPedFlowSpec() {
			// I don' know why I did this. Maybe once we break the paths down, at least here's something to work with?
			this.GetOrCreatePhaseData(WorldObject.Phase.L1);
		}


		protected WorldObjectPedFlowSpec(Proto.Structure.StructureData protoData) {
			m_lst_pPhaseData = new List<PhaseData>();
			Vector2i vTextureSize4X = new Vector2i(protoData.TextureSize4X.X, protoData.TextureSize4X.Y);

			// Index 0 collects points and index 1 crossings, each by ID. The path constructor
			// reads both to resolve its end nodes, so paths can only be built after both node
			// loops.
			List<WorldObjectPedFlowNodeSpec>[] allNodes = new List<WorldObjectPedFlowNodeSpec>[2];

			int iCount = protoData.Points.Count;
			for(int i = 0; i < iCount; i++) {
				// Create Spec
				WorldObjectPedFlowPointSpec pPointSpec = WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(protoData.Points[i], vTextureSize4X);
				// Every point is entered here whatever its phases.
				LazyInit(ref allNodes[0]).Set(pPointSpec.ID.id, pPointSpec);

				// Register Phase
				if(pPointSpec.Phases.Count > 0) {
					// A point with several phases is registered under each one, so the same spec
					// object is shared between phase slots.
					foreach(WorldObject.Phase ePhase in pPointSpec.Phases) {
						// All phases
						PhaseData pPhaseData = GetOrCreatePhaseData(ePhase);
						LazyInit(ref pPhaseData.lst_pPointSpecs).Set(pPointSpec.ID.id, pPointSpec);

						// Those that can spawn peds
						if(pPointSpec.CanSpawnPed) {
							if(pPhaseData.lst_pPointSpecs_ThatCanSpawnPeds == null) {
								pPhaseData.lst_pPointSpecs_ThatCanSpawnPeds = new List<WorldObjectPedFlowPointSpec>();
							}
							pPhaseData.lst_pPointSpecs_ThatCanSpawnPeds.Add(pPointSpec);
						}
					}
				} else {
					// Points without phases go to slot 0 only and, unlike phased points, are not
					// added to any spawn list here.
					PhaseData pPhaseData = GetOrCreateNoPhaseData();
					LazyInit(ref pPhaseData.lst_pPointSpecs).Set(pPointSpec.ID.id, pPointSpec);
				}
			}

			iCount = protoData.Crossings.Count;
			for(int i = 0; i < iCount; i++) {
				WorldObjectPedFlowCrossingSpec pCrossingSpec = new WorldObjectPedFlowCrossingSpec(protoData.Crossings[i], vTextureSize4X);
				LazyInit(ref allNodes[1]).Set(pCrossingSpec.ID.id, pCrossingSpec);

				if(pCrossingSpec.Phases.Count > 0) {
					foreach(WorldObject.Phase ePhase in pCrossingSpec.Phases) {
						PhaseData pPhaseData = GetOrCreatePhaseData(ePhase);
						LazyInit(ref pPhaseData.lst_pCrossingSpecs).Set(pCrossingSpec.ID.id, pCrossingSpec);
					}
				} else {
					PhaseData pPhaseData = GetOrCreateNoPhaseData();
					LazyInit(ref pPhaseData.lst_pCrossingSpecs).Set(pCrossingSpec.ID.id, pCrossingSpec);
				}
			}

			iCount = protoData.Paths.Count;
			for(int i = 0; i < iCount; i++) {
				WorldObjectPedFlowPathSpec pPathSpec = new WorldObjectPedFlowPathSpec(protoData.Paths[i], allNodes);

				if(pPathSpec.Phases.Count > 0) {
					foreach(WorldObject.Phase ePhase in pPathSpec.Phases) {
						List<List<WorldObjectPedFlowPathSpec>> pLstLstPathSpec;
						PhaseData pPhaseData = GetOrCreatePhaseData(ePhase);
						// Paths are filed by the type of their starting node, then under its ID.
						// For example, a path from crossing 3 goes into the crossing-path bucket
						// for ID 3.
						switch(pPathSpec.StartingNode.ID.type) {
						case WorldObjectPedFlowNodeSpec.Type.Point:
							pLstLstPathSpec = LazyInit(ref pPhaseData.lst_lst_pPointPathSpecs);
							break;
						case WorldObjectPedFlowNodeSpec.Type.Crossing:
							pLstLstPathSpec = LazyInit(ref pPhaseData.lst_lst_pCrossingPathSpecs);
							break;
						default:
							throw new Exception("Unhandled node type " + pPathSpec.StartingNode.ID.type);
						}
						pLstLstPathSpec.TryGetOrInsertAndReturnNew(pPathSpec.StartingNode.ID.id).Add(pPathSpec);
					}
				} else {
					PhaseData pPhaseData = GetOrCreateNoPhaseData();
					List<List<WorldObjectPedFlowPathSpec>> pLstLstPathSpec;
					switch(pPathSpec.StartingNode.ID.type) {
					case WorldObjectPedFlowNodeSpec.Type.Point:
						pLstLstPathSpec = LazyInit(ref pPhaseData.lst_lst_pPointPathSpecs);
						break;
					case WorldObjectPedFlowNodeSpec.Type.Crossing:
						pLstLstPathSpec = LazyInit(ref pPhaseData.lst_lst_pCrossingPathSpecs);
						break;
					default:
						throw new Exception("Unhandled node type " + pPathSpec.StartingNode.ID.type);
					}
					pLstLstPathSpec.TryGetOrInsertAndReturnNew(pPathSpec.StartingNode.ID.id).Add(pPathSpec);
				}
			}

			iCount = protoData.CollisionCircles.Count;
			if(iCount > 0) {
				m_lst_pCollisionCircles = new List<CollisionCircle>(iCount);
				for(int i = 0; i < iCount; i++) {
					Proto.Structure.CollisionCircle pCollisionCircle = protoData.CollisionCircles[i];
					Vector2 vPixelCenter = WorldGridMath.GetLocalGridLocationFromPixelLocation(vTextureSize4X, new Vector2i(pCollisionCircle.PixelCenter.X, pCollisionCircle.PixelCenter.Y));
					Vector2 vPixelOnCircle = WorldGridMath.GetLocalGridLocationFromPixelLocation(vTextureSize4X, new Vector2i(pCollisionCircle.PixelOnCircle.X, pCollisionCircle.PixelOnCircle.Y));
					// The radius is the grid-space distance between the center and the second
					// pixel. Pixels that map to (2, 3) and (5, 7) give a radius of 5.
					float fRadius = (vPixelCenter - vPixelOnCircle).magnitude;
					m_lst_pCollisionCircles.Add(new CollisionCircle(vPixelCenter, fRadius));
				}
			}

			// Wall endpoints are keyed by their string PointID, and a repeated PointID makes Add
			// throw.
			Dictionary<string, Vector2> dicPointPositions = new Dictionary<string, Vector2>();
			iCount = protoData.CollisionWallPoints.Count;
			for(int i = 0; i < iCount; i++) {
				Proto.Structure.CollisionWallPoint pCollisionWallPoint = protoData.CollisionWallPoints[i];
				Vector2 vPoint = WorldGridMath.GetLocalGridLocationFromPixelLocation(vTextureSize4X, new Vector2i(pCollisionWallPoint.PixelPosition.X, pCollisionWallPoint.PixelPosition.Y));
				dicPointPositions.Add(pCollisionWallPoint.PointID, vPoint);
			}

			iCount = protoData.CollisionWalls.Count;
			if(iCount > 0) {
				m_lst_pCollisionSegments = new List<CollisionSegment>(iCount);
				for(int i = 0; i < iCount; i++) {
					Proto.Structure.CollisionWall pCollisionWall = protoData.CollisionWalls[i];
					// Wall ends are numbers looked up by their decimal string form, so a wall end
					// of 12 must match a wall point whose PointID is 12. A missing one throws
					// KeyNotFoundException.
					Vector2 vLeft = dicPointPositions[pCollisionWall.Points.X.ToString()];
					Vector2 vRight = dicPointPositions[pCollisionWall.Points.Y.ToString()];
					bool bBlockFromLeft = pCollisionWall.BlockFromLeft;
					bool bBlockFromRight = pCollisionWall.BlockFromRight;
					m_lst_pCollisionSegments.Add(new CollisionSegment(vLeft, vRight, bBlockFromLeft, bBlockFromRight));
				}
			}

			// Ok, all paths have been created. Now we can finalize it all.
			GetOrCreatePhaseData(WorldObject.Phase.L1);

		}
		#endregion

		/// <summary>
		/// Null when the proto had no circles or the parameterless constructor was used, so callers
		/// must check.
		/// </summary>
		public List<CollisionCircle> CollisionCircles {
			get {
				return m_lst_pCollisionCircles;
			}
		}
		/// <summary>
		/// Null when the proto had no walls or the parameterless constructor was used, so callers
		/// must check.
		/// </summary>
		public List<CollisionSegment> CollisionSegments {
			get {
				return m_lst_pCollisionSegments;
			}
		}

		#region Point Spec Functions
		// This function will add all points for the entered phase, and the blank phase
		public List<WorldObjectPedFlowPointSpec> GetPointsForPhase(WorldObject.Phase ePhase) {
			// Builds a new list holding the phase's points followed by the no-phase points, then
			// drops the empty ID slots. Callers can change the result without touching stored
			// data.
			PhaseData pData = GetPhaseData(ePhase);
			if(pData != null && pData.lst_pPointSpecs != null) {
				List<WorldObjectPedFlowPointSpec> pPointSpecs = new List<WorldObjectPedFlowPointSpec>(pData.lst_pPointSpecs);
				pData = GetNoPhaseData();
				if(pData != null && pData.lst_pPointSpecs != null) {
					pPointSpecs.AddRange(pData.lst_pPointSpecs);
				}
				pPointSpecs.RemoveAll(spec => spec == null);
				return pPointSpecs;
			}
			return new List<WorldObjectPedFlowPointSpec>();
		}
		/// <summary>
		/// Removes a point from the L1 slot only. Its spawn-list entries are blanked, and the paths
		/// leading back into it from each node it has an outgoing path to are dropped. Then its
		/// outgoing bucket and its ID slot are set to null. Incoming paths are found only through
		/// outgoing ones, so this relies on paths being registered in pairs, as the
		/// ForRoadCreateTwoWayPath methods do. Copies of the point in other phase slots stay.
		/// </summary>
		public void RemovePointFromDefaultPhase(int iPointSpecID) {
			PhaseData pPhase = GetPhaseData(WorldObject.Phase.L1);
			WorldObjectPedFlowPointSpec pPoint = pPhase.lst_pPointSpecs.Get(iPointSpecID);
			if(pPoint != null) {
				// Remove from list of peds that can spawn
				List<WorldObjectPedFlowPointSpec> lst_pPointSpecsThatCanSpawnPeds = pPhase.lst_pPointSpecs_ThatCanSpawnPeds;
				if(lst_pPointSpecsThatCanSpawnPeds != null) {
					// The spawn list is filled with Add in the order points were registered, so the
					// point's entries are found by reference and blanked.
					for(int i = 0; i < lst_pPointSpecsThatCanSpawnPeds.Count; i++) {
						if(lst_pPointSpecsThatCanSpawnPeds[i] == pPoint) {
							lst_pPointSpecsThatCanSpawnPeds[i] = null;
						}
					}
				}

				// Remove from all paths
				var lst_lst_pPathSpecs = pPhase.lst_lst_pPointPathSpecs;
				List<WorldObjectPedFlowPathSpec> lst_pSpecs = lst_lst_pPathSpecs.Get(iPointSpecID);
				if(lst_pSpecs != null) {
					foreach(WorldObjectPedFlowPathSpec pSpec in lst_pSpecs) {
						if(pSpec.EndingNode.ID.type == WorldObjectPedFlowNodeSpec.Type.Crossing) {
							// Here the point is the target and the crossing at the far end is the
							// start, so the crossing-to-point path matching this point-to-crossing
							// one is removed.
							this.RemovePathThatEndsAtTargetNode_FromCrossingNodeID_InDefaultPhase(pPoint, pSpec.EndingNode.ID.id);
						} else {
							this.RemovePathThatEndsAtTargetNode_FromPointNodeID_InDefaultPhase(pPoint, pSpec.EndingNode.ID.id);
						}
					}
				}
				// Setting null rather than removing keeps every other ID at its own index.
				pPhase.lst_lst_pPointPathSpecs.Set(iPointSpecID, null);
				pPhase.lst_pPointSpecs.Set(iPointSpecID, null);
			}
		}
		/// <summary>
		/// Reads only the requested slot, not slot 0, and skips entries blanked by
		/// RemovePointFromDefaultPhase. A point added twice appears twice.
		/// </summary>
		public List<WorldObjectPedFlowPointSpec> GetPoints_ThatCanSpawnPeds_ForPhase(WorldObject.Phase ePhaseID) {
			List<WorldObjectPedFlowPointSpec> lst_pPointSpecs = new List<WorldObjectPedFlowPointSpec>();
			PhaseData pPhase = GetPhaseData(ePhaseID);
			if(pPhase != null && pPhase.lst_pPointSpecs_ThatCanSpawnPeds != null) {
				foreach(WorldObjectPedFlowPointSpec pPointSpec in pPhase.lst_pPointSpecs_ThatCanSpawnPeds) {
					if(pPointSpec != null) {
						lst_pPointSpecs.Add(pPointSpec);
					}
				}
			}
			return lst_pPointSpecs;
		}
		/// <summary>
		/// Checks only the requested slot, not slot 0.
		/// </summary>
		public bool CanSpawnPed_ForPhase(WorldObject.Phase ePhaseID) {
			PhaseData pPhase = GetPhaseData(ePhaseID);
			return pPhase != null && pPhase.lst_pPointSpecs_ThatCanSpawnPeds != null && pPhase.lst_pPointSpecs_ThatCanSpawnPeds.Count > 0;
		}
		#endregion

		#region Crossing Spec Functions
		/// <summary>
		/// Same merge as GetPointsForPhase: a fresh list of the phase's crossings followed by the
		/// no-phase ones, with nulls removed.
		/// </summary>
		public List<WorldObjectPedFlowCrossingSpec> GetCrossingsForPhase(WorldObject.Phase ePhaseID) {
			PhaseData pData = GetPhaseData(ePhaseID);
			if(pData != null && pData.lst_pCrossingSpecs != null) {
				List<WorldObjectPedFlowCrossingSpec> pCrossingSpecs = new List<WorldObjectPedFlowCrossingSpec>(pData.lst_pCrossingSpecs);
				pData = GetNoPhaseData();
				if(pData != null && pData.lst_pCrossingSpecs != null) {
					pCrossingSpecs.AddRange(pData.lst_pCrossingSpecs);
				}
				pCrossingSpecs.RemoveAll(spec => spec == null);
				return pCrossingSpecs;
			}
			return new List<WorldObjectPedFlowCrossingSpec>();
		}
		/// <summary>
		/// Mirrors RemovePointFromDefaultPhase for a crossing in the L1 slot, with no spawn list to
		/// update. The reverse of each outgoing path is removed from its end node's bucket before
		/// the crossing's own bucket and slot are set to null.
		/// </summary>
		public void RemoveCrossingFromDefaultPhase(int iCrossingSpecID) {
			PhaseData pPhase = GetPhaseData(WorldObject.Phase.L1);
			WorldObjectPedFlowCrossingSpec pCrossing = pPhase.lst_pCrossingSpecs.Get(iCrossingSpecID);
			if(pCrossing != null) {
				var lst_lst_pPathSpecs = pPhase.lst_lst_pCrossingPathSpecs;
				List<WorldObjectPedFlowPathSpec> lst_pSpecs = lst_lst_pPathSpecs.Get(iCrossingSpecID);
				if(lst_pSpecs != null) {
					foreach(WorldObjectPedFlowPathSpec pSpec in lst_pSpecs) {
						if(pSpec.EndingNode.ID.type == WorldObjectPedFlowNodeSpec.Type.Point) {
							this.RemovePathThatEndsAtTargetNode_FromPointNodeID_InDefaultPhase(pCrossing, pSpec.EndingNode.ID.id);
						} else {
							this.RemovePathThatEndsAtTargetNode_FromCrossingNodeID_InDefaultPhase(pCrossing, pSpec.EndingNode.ID.id);
						}
					}
				}
				pPhase.lst_lst_pCrossingPathSpecs.Set(iCrossingSpecID, null);
				pPhase.lst_pCrossingSpecs.Set(iCrossingSpecID, null);
			}
		}
		#endregion

		#region Path Spec Functions
		/// <summary>
		/// Flattens the buckets into one new list in this order: the phase's point-started paths,
		/// its crossing-started paths, then the same two groups from slot 0. Null buckets left by
		/// removals are skipped.
		/// </summary>
		public List<WorldObjectPedFlowPathSpec> GetPathsForPhase(WorldObject.Phase ePhaseID) {
			List<WorldObjectPedFlowPathSpec> pPathSpecs = new List<WorldObjectPedFlowPathSpec>();
			PhaseData pPhase = GetPhaseData(ePhaseID);
			if(pPhase != null) {
				if(pPhase.lst_lst_pPointPathSpecs != null) {
					foreach(List<WorldObjectPedFlowPathSpec> pLstPathSpecs in pPhase.lst_lst_pPointPathSpecs) {
						if(pLstPathSpecs != null) {
							pPathSpecs.AddRange(pLstPathSpecs);
						}
					}
				}
				if(pPhase.lst_lst_pCrossingPathSpecs != null) {
					foreach(List<WorldObjectPedFlowPathSpec> pLstPathSpecs in pPhase.lst_lst_pCrossingPathSpecs) {
						if(pLstPathSpecs != null) {
							pPathSpecs.AddRange(pLstPathSpecs);
						}
					}
				}

				pPhase = GetNoPhaseData();
				if(pPhase != null) {
					if(pPhase.lst_lst_pPointPathSpecs != null) {
						foreach(List<WorldObjectPedFlowPathSpec> pLstPathSpecs in pPhase.lst_lst_pPointPathSpecs) {
							if(pLstPathSpecs != null) {
								pPathSpecs.AddRange(pLstPathSpecs);
							}
						}
					}
					if(pPhase.lst_lst_pCrossingPathSpecs != null) {
						foreach(List<WorldObjectPedFlowPathSpec> pLstPathSpecs in pPhase.lst_lst_pCrossingPathSpecs) {
							if(pLstPathSpecs != null) {
								pPathSpecs.AddRange(pLstPathSpecs);
							}
						}
					}
				}
			}
			return pPathSpecs;
		}
		#endregion

		#region Getting Things
		public WorldObjectPedFlowPointSpec GetRandomPoint(WorldObject.Phase ePhaseID) {
			List<WorldObjectPedFlowPointSpec> lst_pPointSpecs = this.GetPointsForPhase(ePhaseID);
			// including this for the until the bad points are removed
			lst_pPointSpecs.RemoveAll(spec => spec == null || spec.ID.id > 900);
			if(lst_pPointSpecs.Count > 0) {
				return lst_pPointSpecs.GetRandomMember();
			}
			return null;
		}
		/// <summary>
		/// Returns null when the node has no outgoing paths in either the phase slot or slot 0.
		/// </summary>
		public WorldObjectPedFlowPathSpec GetRandomPathFromNode(WorldObjectPedFlowNodeSpec.NodeID nodeID, WorldObject.Phase ePhaseID) {
			List<WorldObjectPedFlowPathSpec> lst_pPathSpecs = this.GetPathsFromStartingNode(nodeID, ePhaseID);
			if(lst_pPathSpecs.Count > 0) {
				return lst_pPathSpecs.GetRandomMember();
			}
			return null;
		}
		/// <summary>
		/// Looks in the requested slot first and falls back to slot 0 only when that ID is empty
		/// there. Returns null when neither slot has it or the phase slot is missing.
		/// </summary>
		public WorldObjectPedFlowNodeSpec GetNode(WorldObjectPedFlowNodeSpec.NodeID id, WorldObject.Phase ePhaseID) {
			PhaseData pPhase = GetPhaseData(ePhaseID);
			if(pPhase != null) {
				switch(id.type) {
				case WorldObjectPedFlowNodeSpec.Type.Point:
					WorldObjectPedFlowPointSpec pPointSpec = pPhase.lst_pPointSpecs.Get(id.id);
					if(pPointSpec == null) {
						pPhase = GetNoPhaseData();
						if(pPhase != null) {
							pPointSpec = pPhase.lst_pPointSpecs.Get(id.id);
						}

					}
					return pPointSpec;
				case WorldObjectPedFlowNodeSpec.Type.Crossing:
					WorldObjectPedFlowCrossingSpec pCrossingSpec = pPhase.lst_pCrossingSpecs.Get(id.id);
					if(pCrossingSpec == null) {
						pPhase = GetNoPhaseData();
						if(pPhase != null) {
							pCrossingSpec = pPhase.lst_pCrossingSpecs.Get(id.id);
						}
					}
					return pCrossingSpec;
				default:
					throw new Exception("Can only get node of type Point or Crossing, not " + id.type);
				}
			}
			return null;
		}
		/// <summary>
		/// Unlike GetNode and TryGetCrossing, this has no fallback to slot 0, and it expects the
		/// phase slot to exist.
		/// </summary>
		public WorldObjectPedFlowPointSpec GetPoint(int iID, WorldObject.Phase ePhaseID) {
			return GetPhaseData(ePhaseID).lst_pPointSpecs.Get(iID);
		}
		/// <summary>
		/// Checks the phase slot, then slot 0. Both slots must exist, since neither lookup is
		/// null-checked.
		/// </summary>
		public bool TryGetCrossing(int iID, out WorldObjectPedFlowCrossingSpec pCrossingSpec, WorldObject.Phase ePhaseID) {
			pCrossingSpec = GetPhaseData(ePhaseID).lst_pCrossingSpecs.Get(iID);
			if(pCrossingSpec != null) {
				return true;
			}

			pCrossingSpec = GetNoPhaseData().lst_pCrossingSpecs.Get(iID);
			if(pCrossingSpec != null) {
				return true;
			}

			return false;
		}
		/// <summary>
		/// Hands out the stored list itself, so sorting or adding through it changes the phase's
		/// data.
		/// </summary>
		public bool TryGetSortingOrders(WorldObject.Phase ePhase, out List<MicroSortingOrderAndMinGridLocation> lst_pPersonSortingOrders) {
			PhaseData pData = GetPhaseData(ePhase);
			if(pData != null && pData.lst_pPersonSortingOrders != null) {
				lst_pPersonSortingOrders = pData.lst_pPersonSortingOrders;
				return true;
			}
			lst_pPersonSortingOrders = null;
			return false;
		}
		/// <summary>
		/// Concatenates the node's outgoing paths from the phase slot and then from slot 0. A
		/// missing phase slot yields an empty list.
		/// </summary>
		public List<WorldObjectPedFlowPathSpec> GetPathsFromStartingNode(WorldObjectPedFlowNodeSpec.NodeID startingNodeID, WorldObject.Phase ePhaseID) {
			List<WorldObjectPedFlowPathSpec> pPathSpecs = new List<WorldObjectPedFlowPathSpec>();
			PhaseData pPhase = GetPhaseData(ePhaseID);
			if(pPhase != null) {
				switch(startingNodeID.type) {
				case WorldObjectPedFlowNodeSpec.Type.Point:
					List<WorldObjectPedFlowPathSpec> lst_pPathSpec = pPhase.lst_lst_pPointPathSpecs.Get(startingNodeID.id);
					if(lst_pPathSpec != null) {
						pPathSpecs.AddRange(lst_pPathSpec);
					}

					pPhase = GetNoPhaseData();
					if(pPhase != null) {
						lst_pPathSpec = pPhase.lst_lst_pPointPathSpecs.Get(startingNodeID.id);
						if(lst_pPathSpec != null) {
							pPathSpecs.AddRange(lst_pPathSpec);
						}
					}
					break;
				case WorldObjectPedFlowNodeSpec.Type.Crossing:
					List<WorldObjectPedFlowPathSpec> lst_pPathSpec2 = pPhase.lst_lst_pCrossingPathSpecs.Get(startingNodeID.id);
					if(lst_pPathSpec2 != null) {
						pPathSpecs.AddRange(lst_pPathSpec2);
					}

					pPhase = GetNoPhaseData();
					if(pPhase != null) {
						lst_pPathSpec2 = pPhase.lst_lst_pCrossingPathSpecs.Get(startingNodeID.id);
						if(lst_pPathSpec2 != null) {
							pPathSpecs.AddRange(lst_pPathSpec2);
						}
					}
					break;
				default:
					throw new Exception("Can only get node of type Point or Crossing, not " + startingNodeID.type);
				}
			}
			return pPathSpecs;
		}
		#endregion

		#region DESTRUCTIVE Setting up things
		/// <summary>
		/// Works in two modes. With bReturnPathsForVerification false, it returns true as soon as
		/// the crossing has a bucket in the phase slot or slot 0. With it true, the buckets from
		/// both slots are appended to lst_pPathSpecs, which must then be non-null. The result is
		/// whether that list is non-empty afterwards, so entries the caller added beforehand count
		/// too: a list passed in holding 2 paths returns true even for a crossing with none.
		/// </summary>
		public bool DoesCrossingHavePath(int iCrossingID, WorldObject.Phase ePhaseID, List<WorldObjectPedFlowPathSpec> lst_pPathSpecs = null, bool bReturnPathsForVerification = false) {
			PhaseData pPhase = GetPhaseData(ePhaseID);
			if(pPhase != null) {
				List<WorldObjectPedFlowPathSpec> pPathSpecs2 = pPhase.lst_lst_pCrossingPathSpecs.Get(iCrossingID);
				if(pPathSpecs2 != null) {
					if(bReturnPathsForVerification) {
						lst_pPathSpecs.AddRange(pPathSpecs2);
					} else {
						return true;
					}
				}

			}

			pPhase = GetNoPhaseData();
			if(pPhase != null) {
				List<WorldObjectPedFlowPathSpec> pPathSpecs2 = pPhase.lst_lst_pCrossingPathSpecs.Get(iCrossingID);
				if(pPathSpecs2 != null) {
					if(bReturnPathsForVerification) {
						lst_pPathSpecs.AddRange(pPathSpecs2);
					} else {
						return true;
					}
				}
			}
			if(bReturnPathsForVerification && lst_pPathSpecs.Count > 0) {
				return true;
			}

			return false;
		}
		/// <summary>
		/// Writes into the L1 slot by point ID, replacing any point already at that ID. Spawn
		/// registration is a plain Add, so calling twice with true lists the point twice.
		/// </summary>
		public void RegisterPointOnDefaultPhase(WorldObjectPedFlowPointSpec pPoint, bool bCanSpawnPed) {
			PhaseData pPhaseData = GetPhaseData(WorldObject.Phase.L1);
			LazyInit(ref pPhaseData.lst_pPointSpecs).Set(pPoint.ID.id, pPoint);
			if(bCanSpawnPed) {
				LazyInit(ref pPhaseData.lst_pPointSpecs_ThatCanSpawnPeds).Add(pPoint);
			}
		}
		/// <summary>
		/// Appends to the starting node's bucket in L1, creating the bucket on first use. No
		/// duplicate check is made.
		/// </summary>
		public void RegisterPathOnDefaultPhase(WorldObjectPedFlowPathSpec pPathSpec) {
			PhaseData pPhaseData = GetPhaseData(WorldObject.Phase.L1);
			List<WorldObjectPedFlowPathSpec> lst_pPathSpecs;
			switch(pPathSpec.StartingNode.ID.type) {
			case WorldObjectPedFlowNodeSpec.Type.Point:
				lst_pPathSpecs = LazyInit(ref pPhaseData.lst_lst_pPointPathSpecs).TryGetOrInsertAndReturnNew(pPathSpec.StartingNode.ID.id);
				break;
			case WorldObjectPedFlowNodeSpec.Type.Crossing:
				lst_pPathSpecs = LazyInit(ref pPhaseData.lst_lst_pCrossingPathSpecs).TryGetOrInsertAndReturnNew(pPathSpec.StartingNode.ID.id);
				break;
			default:
				throw new Exception("Unhandled node type " + pPathSpec.StartingNode.ID.type);
			}
			lst_pPathSpecs.Add(pPathSpec);
		}
		/// <summary>
		/// Replaces any crossing already registered at that ID in L1.
		/// </summary>
		public void RegisterCrossingSpecOnDefaultPhase(WorldObjectPedFlowCrossingSpec pCrossingSpec) {
			PhaseData pPhaseData = GetPhaseData(WorldObject.Phase.L1);
			LazyInit(ref pPhaseData.lst_pCrossingSpecs).Set(pCrossingSpec.ID.id, pCrossingSpec);
		}
		#region Path Creation
		/// <summary>
		/// Registers two separate path specs, one per direction, with the same weight.
		/// RemovePointFromDefaultPhase and RemoveCrossingFromDefaultPhase depend on this pairing to
		/// find paths leading in.
		/// </summary>
		public void ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(WorldObjectPedFlowNodeSpec pNodeSpec1, WorldObjectPedFlowNodeSpec pNodeSpec2, int iWeight = 1, bool bCrossesRoad = false) {
			// 1 to 2
			this.RegisterPathOnDefaultPhase(new WorldObjectPedFlowPathSpec(pNodeSpec1, pNodeSpec2, iWeight, bCrossesRoad));

			// 2 to 1
			this.RegisterPathOnDefaultPhase(new WorldObjectPedFlowPathSpec(pNodeSpec2, pNodeSpec1, iWeight, bCrossesRoad));
		}
		/// <summary>
		/// Both directions share the same radius and control point.
		/// </summary>
		public void ForRoadCreateTwoWayPathFromNodeSpecs_CircularPath(WorldObjectPedFlowNodeSpec pNodeSpec1, WorldObjectPedFlowNodeSpec pNodeSpec2, float fRadius, Vector2 vGridLocation_ControlPoint, int iWeight = 1, bool bCrossesRoad = false) {
			this.RegisterPathOnDefaultPhase(new WorldObjectPedFlowPathSpec(pNodeSpec1, pNodeSpec2, fRadius, vGridLocation_ControlPoint, iWeight, false));

			this.RegisterPathOnDefaultPhase(new WorldObjectPedFlowPathSpec(pNodeSpec2, pNodeSpec1, fRadius, vGridLocation_ControlPoint, iWeight, false));
		}
		#endregion

		/// <summary>
		/// Keeps the L1 spawn list and the point's own flag in step. The spawn list must already
		/// exist, because it is not lazily created here. Adding true twice lists the point twice,
		/// and List.Remove drops only the first match, so a single call with false leaves one copy
		/// behind.
		/// </summary>
		public void SetPointCanSpawnPedForDefaultPhase(int iPointID, bool bCanSpawnPed) {
			PhaseData pPhaseData = GetPhaseData(WorldObject.Phase.L1);
			var lst_Points = pPhaseData.lst_pPointSpecs;
			// Throws for an id beyond the list. For an id that was cleared, pPointSpec is null and
			// SetCanSpawnPed throws only after the spawn list has been changed.
			WorldObjectPedFlowPointSpec pPointSpec = lst_Points[iPointID];
			if(bCanSpawnPed) {
				pPhaseData.lst_pPointSpecs_ThatCanSpawnPeds.Add(pPointSpec);
			} else {
				pPhaseData.lst_pPointSpecs_ThatCanSpawnPeds.Remove(pPointSpec);
			}
			pPointSpec.SetCanSpawnPed(bCanSpawnPed);
		}
		#endregion

		/// <summary>
		/// Creates the phase slot if needed and appends the order unsorted. The list stays in
		/// insertion order until SortPhaseSortingOrders runs.
		/// </summary>
		public void AddSortingOrder(WorldObject.Phase ePhase, MicroSortingOrderAndMinGridLocation pSortingOrder) {
			PhaseData pPhaseData = GetOrCreatePhaseData(ePhase);
			LazyInit(ref pPhaseData.lst_pPersonSortingOrders).Add(pSortingOrder);
		}
		public void SortPhaseSortingOrders(WorldObject.Phase ePhase) {
			PhaseData pPhaseData = GetPhaseData(ePhase);
			// Sorts the highest SortingOrder first, so 1, 3, 2 becomes 3, 2, 1. The phase slot and
			// its list must exist, which means AddSortingOrder has already run for this phase.
			pPhaseData.lst_pPersonSortingOrders.Sort((x, y) => y.SortingOrder.CompareTo(x.SortingOrder));
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// In the L1 slot, takes the bucket of paths leaving point iStartNodeId and drops every
		/// path whose end node is pTargetNode, compared by reference.
		/// </summary>
		private void RemovePathThatEndsAtTargetNode_FromPointNodeID_InDefaultPhase(WorldObjectPedFlowNodeSpec pTargetNode, int iStartNodeId) {
			var lst_lst_pPointPathSpecs = this.GetPhaseData(WorldObject.Phase.L1).lst_lst_pPointPathSpecs;
			var lst_pPathSpec = lst_lst_pPointPathSpecs.Get(iStartNodeId);

			if(lst_pPathSpec != null) {
				lst_pPathSpec.RemoveAll(pPathSpec => pPathSpec.EndingNode == pTargetNode);
			}
		}
		/// <summary>
		/// Same as the point version, but works on the bucket of paths leaving crossing
		/// iStartNodeId.
		/// </summary>
		private void RemovePathThatEndsAtTargetNode_FromCrossingNodeID_InDefaultPhase(WorldObjectPedFlowNodeSpec pTargetNode, int iStartNodeId) {
			var lst_lst_pCrossingPathSpecs = this.GetPhaseData(WorldObject.Phase.L1).lst_lst_pCrossingPathSpecs;
			var lst_pPathSpec = lst_lst_pCrossingPathSpecs.Get(iStartNodeId);

			if(lst_pPathSpec != null) {
				lst_pPathSpec.RemoveAll(pPathSpec => pPathSpec.EndingNode == pTargetNode);
			}
		}

		#region PhaseData
		/// <summary>
		/// Phase slots sit one above the enum value, so a phase whose value is 2 lives in slot 3.
		/// Slot 0 is kept for items that have no phase.
		/// </summary>
		private PhaseData GetPhaseData(WorldObject.Phase ePhase) {
			return m_lst_pPhaseData.Get((int) ePhase + 1);
		}
		private PhaseData GetNoPhaseData() {
			return m_lst_pPhaseData.Get((int) 0);
		}
		private PhaseData GetOrCreatePhaseData(WorldObject.Phase ePhase) {
			return m_lst_pPhaseData.TryGetOrInsertAndReturnNew((int) ePhase + 1);
		}
		private PhaseData GetOrCreateNoPhaseData() {
			return m_lst_pPhaseData.TryGetOrInsertAndReturnNew((int) 0);
		}
		#endregion
		/// <summary>
		/// Takes the field by ref so that a newly made instance is stored back into it and reused
		/// by later calls.
		/// </summary>
		private static T LazyInit<T>(ref T value) where T : class, new() {
			if(value == null) {
				value = new T();
			}
			return value;
		}
		#endregion

		#region Private Member Fields
		private List<CollisionCircle> m_lst_pCollisionCircles;
		private List<CollisionSegment> m_lst_pCollisionSegments;
		/// <summary>
		/// Slot 0 holds the items with no phase, and slot n+1 holds the phase whose value is n.
		/// </summary>
		private List<PhaseData> m_lst_pPhaseData = new List<PhaseData>();
		#endregion
	}
}
