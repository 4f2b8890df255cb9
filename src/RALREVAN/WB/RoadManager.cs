/*
 * Keeps road tiles and their side-connection flags consistent on the grid. A road spec's ID ends
 * in a suffix such as "_N_E" or "_NONE", and connection changes parse that suffix into
 * SpecConnections flags, edit the flags, rebuild the suffix and fetch the spec whose ID is the
 * prefix plus the new suffix. Placing, replacing and destroying roads goes through
 * WorldObjectManager. Each changed road's flags are then handed to RoadFlowManager for traffic
 * data, and crosswalks and RoadTransitionManager visuals are refreshed afterwards. One instance is
 * reachable through Get, which returns whichever instance was constructed last.
 */
using System;
using System.Collections.Generic;
using RALREVAN.Util;
using UnityEngine;

namespace RALREVAN.WB
{
    public class RoadManager : GameComponent
    {
        #region MEMBERS

        /// <summary>
        /// Set by every constructor call, read through Get, and cleared by the finalizer only while
        /// it still points at the instance being collected.
        /// </summary>
        private static RoadManager s_instance;

        #endregion

        public RoadManager()
        {
            s_instance = this;
        }

        public static RoadManager Get
        {
            get { return s_instance; }
        }

        /// <summary>
        /// The finalizer clears Get when this instance is collected, unless a newer instance
        /// has already replaced it.
        /// </summary>
        ~RoadManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Add, Remove and Toggle all route through UpdateConnection and differ only in the flag
        /// edit: OR the side in, mask it out, or XOR it. Both specs are ref parameters and may be
        /// replaced with the specs matching the edited flags. vOffset is the new road's location
        /// minus the old road's location.
        /// </summary>
        public void AddConnection(ref RoadSpec pNewRoadSpec, ref RoadSpec pOldRoadSpec, Vector2i vOffset)
        {
            UpdateConnection(ref pNewRoadSpec, ref pOldRoadSpec, vOffset, AddFlags);
        }

        public void RemoveConnection(ref RoadSpec pNewRoadSpec, ref RoadSpec pOldRoadSpec, Vector2i vOffset)
        {
            UpdateConnection(ref pNewRoadSpec, ref pOldRoadSpec, vOffset, RemoveFlags);
        }

        public void ToggleConnection(ref RoadSpec pNewRoadSpec, ref RoadSpec pOldRoadSpec, Vector2i vOffset)
        {
            UpdateConnection(ref pNewRoadSpec, ref pOldRoadSpec, vOffset, ToggleFlags);
        }

        /// <summary>
        /// Works out which edge of its road tile a map cell lies on. If the road is not yet
        /// connected on that edge, the road object is replaced by one whose spec adds that side.
        /// </summary>
        public void UpdateSpecFromMapConnection(Vector2i vMapLocation)
        {
            RoadObject pOldRoadObject = GetRoadAtLocation(vMapLocation);
            RoadSpec pRoadSpec = pOldRoadObject.Spec;
            Vector2i vGridLocation = pOldRoadObject.GridLocation;
            // This is the cell's position inside the tile, measured from the tile's grid origin.
            Vector2i vOffset =  vMapLocation - vGridLocation;
            SpecConnections eOffsetConnection = SpecConnections.None;

            // Example with RoadSize 4: valid offsets run 0..3. A cell at (1,3) or (2,3) is on the
            // top row away from the corners and gives North. A cell at (0,3) or (3,3) is a corner,
            // which falls through every check and stays None. Rows and columns are tested in the
            // order North, East, South, West.
            int iRoadSizeFromZeroToN = RoadDataManager.Get.RoadSize - 1;
            if (vOffset.y == iRoadSizeFromZeroToN)
            {
                if (vOffset.x != 0 && vOffset.x != iRoadSizeFromZeroToN)
                {
                    eOffsetConnection = SpecConnections.North;
                }
            }
            else if (vOffset.x == iRoadSizeFromZeroToN)
            {
                if (vOffset.y != iRoadSizeFromZeroToN && vOffset.y != 0)
                {
                    eOffsetConnection = SpecConnections.East;
                }
            }
            else if (vOffset.y == 0)
            {
                if (vOffset.x != iRoadSizeFromZeroToN && vOffset.x != 0)
                {
                    eOffsetConnection = SpecConnections.South;
                }
            }
            else if (vOffset.x == 0)
            {
                if (vOffset.y != 0 && vOffset.y != iRoadSizeFromZeroToN)
                {
                    eOffsetConnection = SpecConnections.West;
                }
            }

            SpecConnections eOldConnections = GetConnectionsFromSuffix(pRoadSpec.UniqueWorldObjectID_Suffix);
            // When the tile already has that side, the road is left untouched and nothing is
            // destroyed.
            if (eOldConnections.HasFlags(eOffsetConnection))
            {
                return;
            }

            // The old object is destroyed first. A new object built from the spec with the merged
            // flags is then placed at the same grid origin.
            WorldObjectManager.Get.DestroyWorldObject(pOldRoadObject);

            AddFlags(ref eOldConnections, eOffsetConnection);

            RoadSpec pNewRoadSpec =
                WorldObjectSpecManager.Get.GetRoadSpec(pRoadSpec.UniqueWorldObjectID_Prefix +
                                                       GetSuffixFromConnections(eOldConnections));
            RoadObject pNewRoadObject =
                WorldObjectFactory.Get.CreateWorldObject(pNewRoadSpec) as RoadObject;
            WorldObjectManager.Get.AddWorldObjectAtLocation(pNewRoadObject, vGridLocation, false, true, false);
        }
        
        /// <summary>
        /// Whether existing connections are merged is the inverse of the
        /// GhostRoadsShowConnectionsToExistingRoads tuning flag.
        /// </summary>
        public void AddRoadsAtLocations(List<RoadSpec> lst_pRoadSpecs, List<Vector2i> lst_vGridLocations)
        {
            AddRoadsAtLocations(lst_pRoadSpecs, lst_vGridLocations,
                !JSONData.Get.Tuning_WB.GhostRoadsShowConnectionsToExistingRoads);
        }

        /// <summary>
        /// Specs and locations are paired by index, so lst_vGridLocations needs at least as many
        /// entries as lst_pRoadSpecs.
        /// </summary>
        public void AddRoadsAtLocations(List<RoadSpec> lst_pRoadSpecs, List<Vector2i> lst_vGridLocations,
                                        bool bUpdateFromExisting)
        {
            List<RoadObject> lstRoadObjects = new List<RoadObject>();
            for (int i = 0; i < lst_pRoadSpecs.Count; i++)
            {
                RoadObject pRoad = AddOrUpdateRoadAtLocationImpl(lst_pRoadSpecs[i], lst_vGridLocations[i],
                                                                 bUpdateFromExisting);
                lstRoadObjects.Add(pRoad);
                EventHandler.Get.Notify_WorldObjectAdded(pRoad);
            }

            // Flow data, transitions and crosswalks are refreshed only after the whole batch is
            // placed, so each road's update can see the other new roads around it. Placement
            // notifications still fire one per road inside the first loop.
            UpdateTrafficData(lstRoadObjects);

            foreach (RoadObject pRoad in lstRoadObjects)
            {
                RoadTransitionManager.Get.UpdateRoadTransitions(pRoad.BaseView as RoadView);
                pRoad.UpdateCrosswalks();
                EventHandler.Get.Notify_WorldObjectChangedState(pRoad, WorldObject.Phase.L1, true);
            }
        }

        /// <summary>
        /// Uses the same tuning-flag default as the batch overload.
        /// </summary>
        public void AddRoadAtLocation(RoadSpec pRoadSpec, Vector2i vGridLocation)
        {
            AddRoadAtLocation(pRoadSpec, vGridLocation, !JSONData.Get.Tuning_WB.GhostRoadsShowConnectionsToExistingRoads);
        }

        /// <summary>
        /// Places or updates a single road, pushes its suffix flags to RoadFlowManager, rebuilds
        /// its crosswalks and then notifies listeners. Unlike the batch path, it does not refresh
        /// road transitions here.
        /// </summary>
        public void AddRoadAtLocation(RoadSpec pRoadSpec, Vector2i vGridLocation, bool bUpdateFromExisting)
        {
            RoadObject pRoad = AddOrUpdateRoadAtLocationImpl(pRoadSpec, vGridLocation, bUpdateFromExisting);

            SpecConnections eRoadSpecConnections = GetConnectionsFromSuffix(pRoad.Spec.UniqueWorldObjectID_Suffix);
            RoadFlowManager.Get.UpdateRoadData(pRoad, eRoadSpecConnections);

            pRoad.UpdateCrosswalks();

            EventHandler.Get.Notify_WorldObjectAdded(pRoad);
        }

        /// <summary>
        /// Swaps in the new spec and hands over the previous TrafficPointData. Crossings are then
        /// rebuilt: those already connected are destroyed, and new ones are connected to the
        /// current neighbors.
        /// </summary>
        public static void UpdateRoadSpec(ref RoadObject pRoadObject, RoadSpec pNewSpec)
        {
            TrafficPointData pOldTrafficPoints = pRoadObject.TrafficPoints;
            pRoadObject.UpdateRoadSpec(pNewSpec, pOldTrafficPoints);

            pRoadObject.DestroyConnectedCrossings(false);
            pRoadObject.ConnectCrossingsToNeighbors(true);
        }

        /// <summary>
        /// Removes the road from traffic flow first. It then clears the matching side on each
        /// neighbor named in its suffix, and finally destroys the object. The size and suffix are
        /// read up front because they are needed after the road has left the flow.
        /// </summary>
        public void DestroyRoad(RoadObject pRoadObject)
        {
            Vector2i vLocation = pRoadObject.GridLocation;
            RoadSize eRoadSize = Get.GetRoadSizeFromWorldObjectSpec(pRoadObject.BaseSpec);
            string strSuffix = pRoadObject.Spec.UniqueWorldObjectID_Suffix;
            RoadFlowManager.Get.RemoveRoadFromFlow(pRoadObject);
            // A "_NONE" road has no neighbor connections to undo. Otherwise, for example, "_N_E"
            // splits into "N" and "E", and each neighbor is fixed in turn.
            if (strSuffix != "_NONE")
            {
                string[] connections = strSuffix.Split(new [] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string strConnection in connections)
                {
                    RemoveNeighborConnection(strConnection, vLocation, eRoadSize);
                }
            }

            WorldObjectManager.Get.DestroyWorldObject(pRoadObject);
        }

        /// <summary>
        /// Counts a spec as Small only when it is a RoadSpec and its default art width equals
        /// RoadDataManager's RoadSize. Any other spec yields None.
        /// </summary>
        public RoadSize GetRoadSizeFromWorldObjectSpec(WorldObjectSpec pWorldObjectSpec)
        {
            if (pWorldObjectSpec is RoadSpec)
            {
                if (pWorldObjectSpec.DefaultArtSpec.Size.x == RoadDataManager.Get.RoadSize)
                {
                    return RoadSize.Small;
                }
            }

            return RoadSize.None;
        }

        /// <summary>
        /// Snaps the location to the RoadSize grid before querying the footprint. Returns null when
        /// the cell is empty or the object found is not a RoadObject.
        /// </summary>
        public RoadObject GetRoadAtLocation(Vector2i vGridLocation)
        {
            WorldGridMath.SnapToGrid(ref vGridLocation, new Vector2i(RoadDataManager.Get.RoadSize, RoadDataManager.Get.RoadSize));
            WorldObject pRoad = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vGridLocation);
            if (pRoad != null)
            {
                return pRoad as RoadObject;
            }

            return null;
        }

        /// <summary>
        /// Counts as overlapping only when both specs have the same size class and exactly the same
        /// origin. Partial overlaps are not checked here.
        /// </summary>
        public bool AreRoadsOverlapping(RoadSpec pFirstSpec, Vector2i vFirstGridLocation, RoadSpec pSecondSpec,
                                        Vector2i vSecondGridLocation)
        {
            RoadSize eFirstSize = GetRoadSizeFromWorldObjectSpec(pFirstSpec);
            RoadSize eSecondSize = GetRoadSizeFromWorldObjectSpec(pSecondSpec);

            return eFirstSize == eSecondSize && vFirstGridLocation == vSecondGridLocation;
        }

        /// <summary>
        /// Uses where the player touched an existing road to pick the adjacent tile on that side.
        /// It then either toggles the link to a road already there or places a new road linked to
        /// the existing one. Returns false only when the new road cannot be placed.
        /// </summary>
        public bool AddConnectionToExistingRoad(Vector2 vTouchLocation, RoadObject pExistingRoad, RoadSpec pNewSpec)
        {
            // The touch position relative to the existing road's origin, in grid units.
            Vector2 vHitOffset = vTouchLocation - pExistingRoad.GridLocation.ToV2();
            Vector2i vExistingRoadLocation = pExistingRoad.GridLocation;
            Vector2i vNewRoadLocation = vExistingRoadLocation;

            RoadSpec pExistingRoadSpec = pExistingRoad.Spec;

            if (GetRoadSizeFromWorldObjectSpec(pExistingRoadSpec) == RoadSize.Small)
            {
                // The tile's two diagonals split it into four triangles: below both diagonals is
                // South, right of both is East, left of both is West, and above both is North.
                // Example with size 4: a hit at (3,1) has 1 < 3 but not 1 < 4-3, so the location
                // shifts east by 4. A hit at (2,0.5) satisfies both tests and shifts south.
                if (vHitOffset.y < vHitOffset.x)
                {
                    if (vHitOffset.y < pExistingRoadSpec.DefaultArtSpec.Size.y - vHitOffset.x)
                    {
                        vNewRoadLocation.y -= pExistingRoadSpec.DefaultArtSpec.Size.y;
                    }
                    else
                    {
                        vNewRoadLocation.x += pExistingRoadSpec.DefaultArtSpec.Size.x;
                    }
                }
                else
                {
                    if (vHitOffset.y < pExistingRoadSpec.DefaultArtSpec.Size.y - vHitOffset.x)
                    {
                        vNewRoadLocation.x -= pExistingRoadSpec.DefaultArtSpec.Size.x;
                    }
                    else
                    {
                        vNewRoadLocation.y += pExistingRoadSpec.DefaultArtSpec.Size.y;
                    }
                }
            }

            // An occupied neighbor tile has its link toggled, so touching a connected side
            // disconnects both roads and touching an unconnected side connects them.
            RoadObject pNewRoad = GetRoadAtLocation(vNewRoadLocation);
            if (pNewRoad != null)
            {
                RoadSpec pNewRoadSpec = pNewRoad.Spec;
                // The offset is the neighbor's origin minus the existing road's origin, so both
                // specs get the mutually facing sides edited.
                ToggleConnection(ref pNewRoadSpec, ref pExistingRoadSpec,
                                 pNewRoad.GridLocation - vExistingRoadLocation);

                UpdateRoadSpec(ref pNewRoad, pNewRoadSpec);
                UpdateRoadSpec(ref pExistingRoad, pExistingRoadSpec);

                RoadFlowManager.Get.UpdateRoadData(pNewRoad,
                                                   GetConnectionsFromSuffix(pNewRoadSpec.UniqueWorldObjectID_Suffix));
                RoadFlowManager.Get.UpdateRoadData(pExistingRoad,
                                                   GetConnectionsFromSuffix(pExistingRoadSpec.
                                                                                UniqueWorldObjectID_Suffix));
            }
            else
            {
                // No road is on that side, so a new one is placed from pNewSpec at the location
                // snapped to its snap size.
                RoadSpec pSpec = pNewSpec;
                Vector2i vNewGridLocation = vNewRoadLocation;
                WorldGridMath.SnapToGrid(ref vNewGridLocation, pSpec.DefaultArtSpec.SnapSize);

                // Both rejection checks return before any spec has been edited, so a failed
                // placement leaves the existing road unchanged.
                if (AreRoadsOverlapping(pExistingRoadSpec, vExistingRoadLocation, pSpec, vNewGridLocation))
                {
                    return false;
                }

                if (!CanPlaceAtLocation(vNewGridLocation, false, pNewSpec))
                {
                    return false;
                }

                // Adds the facing sides to both specs, then places the new road with merging on so
                // any flags already at that cell are kept. The existing road's spec and flow data
                // are updated last.
                AddConnection(ref pSpec, ref pExistingRoadSpec, vNewGridLocation - vExistingRoadLocation);

                AddRoadAtLocation(pSpec, vNewGridLocation, true);
                
                UpdateRoadSpec(ref pExistingRoad, pExistingRoadSpec);
                RoadFlowManager.Get.UpdateRoadData(pExistingRoad,
                                                   GetConnectionsFromSuffix(pExistingRoadSpec.
                                                                                UniqueWorldObjectID_Suffix));
            }

            return true;
        }

        /// <summary>
        /// Reads the per-side neighbor offset from RoadDataManager's table. A side missing from the
        /// table throws KeyNotFoundException.
        /// </summary>
        public Vector2i GetNeighborRoadOffset(SpecConnections eConnection)
        {
            return RoadDataManager.Get.SpecConnection_to_ConnectionInfo[eConnection].vNeighborOffset;
        }

        /// <summary>
        /// Enum.GetValues returns members sorted by underlying value. Small roads therefore get
        /// every member after the lowest one, up to and including West. Other sizes yield nothing.
        /// </summary>
        public IEnumerable<SpecConnections> GetConnectionsForSize(RoadSize eRoadSize)
        {
            SpecConnections[] eAllConnections = (SpecConnections[])Enum.GetValues(typeof(SpecConnections));
            int iMaxConnectionIndex = Array.IndexOf(eAllConnections, SpecConnections.West);
            if (eRoadSize == RoadSize.Small)
            {
                for (int iConnectionIndex = 1; iConnectionIndex <= iMaxConnectionIndex; iConnectionIndex++)
                {
                    yield return eAllConnections[iConnectionIndex];
                }
            }
        }
        
        public void UpdateTrafficData(List<RoadObject> lst_pRoads)
        {
            foreach (RoadObject pRoad in lst_pRoads)
            {
                RoadFlowManager.Get.UpdateRoadData(pRoad,
                                                   GetConnectionsFromSuffix(pRoad.Spec.UniqueWorldObjectID_Suffix));
            }
        }

        /// <summary>
        /// Tests four consecutive bits starting at North's bit, shifting left each pass, and lists
        /// the set ones in bit order. Non-Small specs leave iMaxFlags at 0 and return an empty
        /// list. For example, if North were 1, bits 1, 2, 4 and 8 are checked.
        /// </summary>
        public virtual List<SpecConnections> GetRoadConnections(RoadSpec pSpec)
        {
            var lstConnections = new List<SpecConnections>();

            Int32 iConnections = Convert.ToInt32(GetConnectionsFromSuffix(pSpec.UniqueWorldObjectID_Suffix));
            Int32 iNextFlag = 0;
            UInt32 iMaxFlags = 0;

            RoadSize eSize = GetRoadSizeFromWorldObjectSpec(pSpec);
            if (eSize == RoadSize.Small)
            {
                iNextFlag = Convert.ToInt32(SpecConnections.North);
                iMaxFlags = 4;
            }

            for (UInt32 iFlag = 0; iFlag < iMaxFlags; iFlag++)
            {
                if ((iConnections & iNextFlag) != 0)
                {
                    lstConnections.Add((SpecConnections)iNextFlag);
                }

                iNextFlag = iNextFlag << 1;
            }

            return lstConnections;
        }

        /// <summary>
        /// Walks from road to road along connected sides for a random number of steps drawn with
        /// GetRandomValueInRange(2, 5). It does not step straight back to the road it just left.
        /// Returns null only when the starting road has no connections.
        /// </summary>
        public RoadObject GetRandomConnectedRoad(RoadObject pRoad)
        {
            if (GetConnectionsFromSuffix(pRoad.Spec.UniqueWorldObjectID_Suffix) == SpecConnections.None)
            {
                return null;
            }

            int iNumTries = RALREVAN.Util.Math.GetRandomValueInRange(2, 5);
            RoadObject pOldRoad = pRoad;
            for (int i = 0; i < iNumTries; i++)
            {
                // The walk tracks pOldRoad so a step cannot undo the previous one. On the first
                // step pOldRoad is the start road itself, so only empty or self-matching sides are
                // rejected.
                List<SpecConnections> lstConnections = GetRoadConnections(pRoad.Spec);

                int iRandomRoad = RALREVAN.Util.Math.GetRandomValueInRange(0, lstConnections.Count - 1);

                RoadObject pNewRoad;
                // A side is rejected when it leads nowhere or back to the previous road. The
                // rejected side is removed and another is tried at the same index, which steps
                // back one if it fell off the end. When every side is rejected, the walk ends
                // early at the current road.
                while ((pNewRoad = GetRoadAtLocation(
                    pRoad.GridLocation + RoadDataManager.Get.SpecConnection_to_ConnectionInfo[lstConnections[iRandomRoad]].vNeighborOffset)) == pOldRoad || pNewRoad == null)
                {
                    lstConnections.Remove(lstConnections[iRandomRoad]);

                    if (lstConnections.Count == 0)
                    {
                        return pRoad;
                    }

                    if (iRandomRoad == lstConnections.Count)
                    {
                        iRandomRoad--;
                    }
                }

                pOldRoad = pRoad;
                pRoad = pNewRoad;
            }

            return pRoad;
        }

        /// <summary>
        /// Maps each connected side to the road found at that side's neighbor offset. The value is
        /// null when the suffix claims a side but no road is there. A road with no connections
        /// gives an empty dictionary.
        /// </summary>
        public Dictionary<SpecConnections, RoadObject> GetAllConnectedRoads(RoadObject pRoad)
        {
            Dictionary<SpecConnections, RoadObject> dicRoads = new Dictionary<SpecConnections, RoadObject>();
            
            if (GetConnectionsFromSuffix(pRoad.Spec.UniqueWorldObjectID_Suffix) != SpecConnections.None)
            {
                List<SpecConnections> lstConnections = GetRoadConnections(pRoad.Spec);

                foreach (SpecConnections eConnection in lstConnections)
                {
                    RoadObject pNewRoad = GetRoadAtLocation(pRoad.GridLocation + RoadDataManager.Get.SpecConnection_to_ConnectionInfo[eConnection].vNeighborOffset);

                    dicRoads.Add(eConnection, pNewRoad);
                }
            }
            
            return dicRoads;
        }

        public SpecConnections GetSpecConnectionFlags(RoadSpec pSpec)
        {
            return GetConnectionsFromSuffix(pSpec.UniqueWorldObjectID_Suffix);
        }

        /// <summary>
        /// Picks the side from the grid offset between the two objects. West and South compare
        /// against the neighbor's size and East against the source's size. Any offset matching none
        /// of these is treated as North.
        /// </summary>
        public SpecConnections GetNeighborConnection(WorldObject pSourceObject, WorldObject pNeighbor)
        {
            var vOffset = pNeighbor.GridLocation - pSourceObject.GridLocation;

            SpecConnections eConnection;
            if (vOffset.x == -pNeighbor.BaseSpec.DefaultArtSpec.Size.x)
            {
                eConnection = SpecConnections.West;
            }
            else if (vOffset.x == pSourceObject.BaseSpec.DefaultArtSpec.Size.x)
            {
                eConnection = SpecConnections.East;
            }
            else if (vOffset.y == -pNeighbor.BaseSpec.DefaultArtSpec.Size.y)
            {
                eConnection = SpecConnections.South;
            }
            else
            {
                eConnection = SpecConnections.North;
            }

            // For a Small neighbor, the flag is shifted by two bits: right when its value exceeds
            // 2, left otherwise. For example 8 becomes 2 and 1 becomes 4. Other neighbors give
            // None.
            if (GetRoadSizeFromWorldObjectSpec(pNeighbor.BaseSpec) == RoadSize.Small)
            {
                int iConnection = (int)eConnection;
                return iConnection > 2 ? (SpecConnections)(iConnection >> 2) : (SpecConnections)(iConnection << 2);
            }

            return SpecConnections.None;
        }

        /// <summary>
        /// Checks run in order: the tile rect must be buildable, then every zone it covers must be
        /// unlocked, and then free space means success. An occupied area is accepted only when
        /// bAllowExistingRoads is set, the spec is Small, and a road sits at the snapped location.
        /// </summary>
        public virtual bool CanPlaceAtLocation(Vector2i vGridLocation, bool bAllowExistingRoads, RoadSpec pSelectedSpec)
        {
            if (!WorldMap.Get.IsTileRectBuildable(vGridLocation, pSelectedSpec.DefaultArtSpec.Size))
            {
                return false;
            }

            if (!WorldMapExpansionManager.Get.AreZoneIDsUnlocked(WorldMap.Get.GetZoneIDsOfArea(vGridLocation, pSelectedSpec.DefaultArtSpec.Size)))
            {
                return false;
            }

            if (RALREVAN.WB2D.WorldObjectManager.Get.IsSpaceOpen(vGridLocation, pSelectedSpec.DefaultArtSpec.Size, null))
            {
                return true;
            }

            if (!bAllowExistingRoads)
            {
                return false;
            }

            WorldGridMath.SnapToGrid(ref vGridLocation, pSelectedSpec.DefaultArtSpec.SnapSize);
            
            if (GetRoadSizeFromWorldObjectSpec(pSelectedSpec) == RoadSize.Small)
            {
                RoadObject pExistingRoad = RALREVAN.WB2D.WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vGridLocation) as RoadObject;
                return pExistingRoad != null;
            }            

            return false;
        }

        /// <summary>
        /// RoadFlowManager returns roads keyed by distance in ascending SortedList order. For each
        /// road in the nearest group, only the first, smallest-distance entry of its own point list
        /// is compared with the running minimum. The search stops after the first distance group
        /// that yields a point, and both outputs are null when none is found.
        /// </summary>
        public void GetClosestRoadAndPedFlowPoint(out RoadObject pClosestRoadObject, out WorldObjectPedFlowPointSpec pPedFlowPoint, Vector2 vGridLocation)
        {
            SortedList<float, List<RoadObject>> roads = RoadFlowManager.Get.GetRoadsNearGridLocation(vGridLocation, null);
            WorldObjectPedFlowPointSpec pSpec = null;
            RoadObject pRoad = null;
            float fMinDistance = float.MaxValue;
            foreach (var rd in roads)
            {
                // Find the road with the ped flow point with the shortest distance to the grid location.
                foreach (RoadObject road in rd.Value)
                {
                    SortedList<float, List<WorldObjectPedFlowPointSpec>> lstPoints = road.GetPointSpecsNearGridLocation(vGridLocation, null);
                    foreach (var spec in lstPoints)
                    {
                        if (spec.Key < fMinDistance)
                        {
                            fMinDistance = spec.Key;
                            pRoad = road;
                            foreach (WorldObjectPedFlowPointSpec point in spec.Value)
                            {
                                pSpec = point;
                                break;
                            }
                        }
                        break;
                    }
                }

                if (pSpec != null)
                {
                    break; // We found a point in a road!
                }
            }

            pClosestRoadObject = pRoad;
            pPedFlowPoint = pSpec;
        }

        /// <summary>
        /// The save-game context that road objects are stored under. It can be overridden.
        /// </summary>
        public virtual int GetRoadsGameStateContext()
        {
            return RALREVAN.WB.SaveGameContexts_WB.Get.WorldObjects_Default;
        }

        /// <summary>
        /// Matches AddFlags, RemoveFlags and ToggleFlags, so UpdateConnection can apply any of the
        /// three edits in place.
        /// </summary>
        private delegate void ModifyFlagsFunc(ref SpecConnections eConnections, SpecConnections eFlags);

        /// <summary>
        /// For same-size roads, checks that they share an edge and then edits the facing sides of
        /// both specs. When the sizes differ, it only checks AreDifferentSizeRoadsTouching.
        /// </summary>
        private void UpdateConnection(ref RoadSpec pNewRoadSpec, ref RoadSpec pOldRoadSpec, Vector2i vOffset,
                                      ModifyFlagsFunc modifyFlagsFunc)
        {
            RoadSize eNewRoadSize = GetRoadSizeFromWorldObjectSpec(pNewRoadSpec);
            RoadSize eOldRoadSize = GetRoadSizeFromWorldObjectSpec(pOldRoadSpec);

            if (eNewRoadSize == eOldRoadSize)
            {
                // Example with width 4: offset (4,0) or (0,-4) gives a Manhattan distance of 4 and
                // counts as touching. The diagonal (4,4) gives 8 and is ignored.
                if (!AreSameSizeRoadsTouching(pNewRoadSpec.DefaultArtSpec.Size.x, vOffset))
                {
                    return;
                }

                UpdateSameSizeSpecs(ref pNewRoadSpec, ref pOldRoadSpec, vOffset, eNewRoadSize, modifyFlagsFunc);
            }
            else if (eNewRoadSize == RoadSize.Small)
            {
                if (!AreDifferentSizeRoadsTouching(vOffset))
                {
                    return;
                }
            }
            else if (eOldRoadSize == RoadSize.Small)
            {
                // Flip the addition.
                vOffset *= -1;

                if (!AreDifferentSizeRoadsTouching(vOffset))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// With no road at the location, creates and places one from pRoadSpec and connects its
        /// crossings. Otherwise it reuses the existing object, swaps its spec and refreshes flow
        /// data for every road neighbor.
        /// </summary>
        private RoadObject AddOrUpdateRoadAtLocationImpl(RoadSpec pRoadSpec, Vector2i vGridLocation,
                                                         bool bUpdateFromExisting)
        {
            RoadObject pExistingRoadObject = GetRoadAtLocation(vGridLocation);
            
            if (pExistingRoadObject == null)
            {
                // Create the road
                RoadObject pRoadObject = WorldObjectFactory.Get.CreateWorldObject(pRoadSpec) as RoadObject;
                WorldObjectManager.Get.AddWorldObjectAtLocation(pRoadObject, vGridLocation, false, false, false);
                pRoadObject.ConnectCrossingsToNeighbors(true);
                return pRoadObject;
            }

            // Merging keeps the union of old and new sides. For example, an existing "_N" road
            // given an "_E" spec becomes the prefix plus "_N_E".
            if (bUpdateFromExisting)
            {
                SpecConnections eOldConnections = GetConnectionsFromSuffix(pExistingRoadObject.Spec.UniqueWorldObjectID_Suffix);
                SpecConnections eNewConnections = GetConnectionsFromSuffix(pRoadSpec.UniqueWorldObjectID_Suffix); 
                string strNewSuffix = GetSuffixFromConnections(eOldConnections | eNewConnections);

                pRoadSpec = WorldObjectSpecManager.Get.GetRoadSpec(pRoadSpec.UniqueWorldObjectID_Prefix + strNewSuffix);
            }

            UpdateRoadSpec(ref pExistingRoadObject, pRoadSpec);

            foreach (var pairNeighbors in pExistingRoadObject.GetNeighbors())
            {
                foreach (WorldObject wobNeighbor in pairNeighbors.Value)
                {
                    if (wobNeighbor is RoadObject)
                    {
                        RoadObject pRoadNeighbor = wobNeighbor as RoadObject;
                        RoadFlowManager.Get.UpdateRoadData(pRoadNeighbor, GetConnectionsFromSuffix(pRoadNeighbor.Spec.UniqueWorldObjectID_Suffix));
                    }
                }
            }
            
            return pExistingRoadObject;
        }

        /// <summary>
        /// Splits the suffix on '_' and ORs in the flag for each "N", "E", "S" or "W" token.
        /// Unknown tokens and "NONE" add nothing. For example, "_N_W" yields North | West, and
        /// "_NONE" yields None.
        /// </summary>
        private SpecConnections GetConnectionsFromSuffix(String strSuffix)
        {
            SpecConnections eConnections = SpecConnections.None;

            string[] connections = strSuffix.Split(new [] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string strConnection in connections)
            {
                switch (strConnection)
                {
                    case "N":
                        eConnections |= SpecConnections.North;
                        break;
                    case "E":
                        eConnections |= SpecConnections.East;
                        break;
                    case "S":
                        eConnections |= SpecConnections.South;
                        break;
                    case "W":
                        eConnections |= SpecConnections.West;
                        break;
                    case "NONE":
                        break;
                }
            }

            return eConnections;
        }

        /// <summary>
        /// Appends sides in the fixed order N, E, S, W, so a given flag set always maps to one
        /// suffix and therefore one spec ID. No flags gives "_NONE".
        /// </summary>
        private string GetSuffixFromConnections(SpecConnections eConnections)
        {
            var builder = RALREVAN.Util.Text.GetSharedStringBuilder();

            if (eConnections.HasFlags(SpecConnections.North))
            {
                builder.Append("_N");
            }

            if (eConnections.HasFlags(SpecConnections.East))
            {
                builder.Append("_E");
            }

            if (eConnections.HasFlags(SpecConnections.South))
            {
                builder.Append("_S");
            }

            if (eConnections.HasFlags(SpecConnections.West))
            {
                builder.Append("_W");
            }

            string strResult = builder.ToString();
            if (String.IsNullOrEmpty(strResult))
            {
                strResult = "_NONE";
            }
            
            return strResult;
        }

        /// <summary>
        /// Clears, on the neighbor in the given direction, the side that faced the road being
        /// destroyed. It then refreshes that neighbor's spec, flow data and transitions. Unknown
        /// direction letters and empty cells are ignored.
        /// </summary>
        private void RemoveNeighborConnection(String strSuffix, Vector2i vGridLocation, RoadSize eSize)
        {
            Vector2i vNeighborLocation;
            switch (strSuffix)
            {
                case "N":
                    vNeighborLocation = new Vector2i(vGridLocation.x, vGridLocation.y + RoadDataManager.Get.RoadSize);
                    break;
                case "E":
                    vNeighborLocation = new Vector2i(vGridLocation.x + RoadDataManager.Get.RoadSize, vGridLocation.y);
                    break;
                case "S":
                    vNeighborLocation = new Vector2i(vGridLocation.x, vGridLocation.y - RoadDataManager.Get.RoadSize);
                    break;
                case "W":
                    vNeighborLocation = new Vector2i(vGridLocation.x - RoadDataManager.Get.RoadSize, vGridLocation.y);
                    break;
                default:
                    return;
            }

            RoadObject pNeighborRoadObject = GetRoadAtLocation(vNeighborLocation);
            if (pNeighborRoadObject == null)
            {
                return;
            }

            // Uses the neighbor's real origin rather than the probed cell, so the offset below is
            // measured between tile origins.
            vNeighborLocation = pNeighborRoadObject.GridLocation;

            // The offset runs from the neighbor to the removed road. For example, (4,0) means the
            // removed road lay east of the neighbor, so "_E" is dropped. (-4,0) fails the first
            // two tests and gives "_W" because -4 < 0.
            var vOffset = vGridLocation - vNeighborLocation;
            var eNeighborSize = GetRoadSizeFromWorldObjectSpec(pNeighborRoadObject.Spec);
            var eRoadSize = eSize;
            string strToRemove = null;
            if (eRoadSize == RoadSize.Small && eNeighborSize == RoadSize.Small)
            {
                if (vOffset.x > 0)
                {
                    strToRemove = "_E";
                }
                else if (vOffset.y > 0)
                {
                    strToRemove = "_N";
                }
                else if (vOffset.x < vOffset.y)
                {
                    strToRemove = "_W";
                }
                else
                {
                    strToRemove = "_S";
                }
            }

            // The token is removed from the full unique ID.
            string strUniqueSuffix = pNeighborRoadObject.Spec.UniqueWorldObjectID;

            strUniqueSuffix = strUniqueSuffix.Replace(strToRemove, String.Empty);

            // If only the prefix remains, "_NONE" is appended. For example, "<prefix>_E" becomes
            // "<prefix>" and then "<prefix>_NONE".
            if (strUniqueSuffix.Length == pNeighborRoadObject.Spec.UniqueWorldObjectID_Prefix.Length)
            {
                strUniqueSuffix = strUniqueSuffix + "_NONE";
            }

            RoadSpec pNewSpec = WorldObjectSpecManager.Get.GetRoadSpec(strUniqueSuffix);

            UpdateRoadSpec(ref pNeighborRoadObject, pNewSpec);

            RoadFlowManager.Get.UpdateRoadData(pNeighborRoadObject,
                                               GetConnectionsFromSuffix(pNewSpec.UniqueWorldObjectID_Suffix));

            // Recursion is off, so only the neighbor's own transitions are rebuilt.
            RoadTransitionManager.Get.UpdateRoadTransitions(pNeighborRoadObject.BaseView as RoadView, false);
        }

        private void AddFlags(ref SpecConnections eConnections, SpecConnections eFlags)
        {
            eConnections |= eFlags;
        }

        private void RemoveFlags(ref SpecConnections eConnections, SpecConnections eFlags)
        {
            eConnections &= ~eFlags;
        }

        private void ToggleFlags(ref SpecConnections eConnections, SpecConnections eFlags)
        {
            eConnections ^= eFlags;
        }

        /// <summary>
        /// Edits the side of each spec that faces the other road, then replaces both specs by ID
        /// lookup. Only the first nonzero axis is used, testing x before y. Example: offset (4,0)
        /// means the new road is east, so the new spec gets West and the old spec gets East.
        /// </summary>
        private void UpdateSameSizeSpecs(ref RoadSpec pNewRoadSpec, ref RoadSpec pOldRoadSpec, Vector2i vOffset,
                                         RoadSize eSize, ModifyFlagsFunc modifyFlagsFunc)
        {
            SpecConnections eOldConnections = GetConnectionsFromSuffix(pOldRoadSpec.UniqueWorldObjectID_Suffix);
            SpecConnections eNewConnections = GetConnectionsFromSuffix(pNewRoadSpec.UniqueWorldObjectID_Suffix);

            if (vOffset.x > 0) // East
            {
                if (eSize == RoadSize.Small)
                {
                    modifyFlagsFunc(ref eNewConnections, SpecConnections.West);
                    modifyFlagsFunc(ref eOldConnections, SpecConnections.East);
                }
            }
            else if (vOffset.x < 0) // West
            {
                if (eSize == RoadSize.Small)
                {
                    modifyFlagsFunc(ref eNewConnections, SpecConnections.East);
                    modifyFlagsFunc(ref eOldConnections, SpecConnections.West);
                }
            }
            else if (vOffset.y > 0) // North
            {
                if (eSize == RoadSize.Small)
                {
                    modifyFlagsFunc(ref eNewConnections, SpecConnections.South);
                    modifyFlagsFunc(ref eOldConnections, SpecConnections.North);
                }
            }
            else if (vOffset.y < 0) // South
            {
                if (eSize == RoadSize.Small)
                {
                    modifyFlagsFunc(ref eNewConnections, SpecConnections.North);
                    modifyFlagsFunc(ref eOldConnections, SpecConnections.South);
                }
            }

            string strOldSuffix = GetSuffixFromConnections(eOldConnections);
            string strNewSuffix = GetSuffixFromConnections(eNewConnections);

            pNewRoadSpec = WorldObjectSpecManager.Get.GetRoadSpec(pNewRoadSpec.UniqueWorldObjectID_Prefix + strNewSuffix);
            pOldRoadSpec = WorldObjectSpecManager.Get.GetRoadSpec(pOldRoadSpec.UniqueWorldObjectID_Prefix + strOldSuffix);
        }

        /// <summary>
        /// Same-size tiles share an edge when the Manhattan distance between their origins equals
        /// one tile width.
        /// </summary>
        private bool AreSameSizeRoadsTouching(Int32 iRoadSize, Vector2i vOffset)
        {
            return Mathf.Abs(vOffset.x) + Mathf.Abs(vOffset.y) == iRoadSize;
        }

        private bool AreDifferentSizeRoadsTouching(Vector2i vOffset)
        {
            return false;
        }

        /// <summary>
        /// Yields the road found on each side in GetConnectionsForSize order. The same road is
        /// skipped only when it repeats on consecutive sides, so it is not a full duplicate filter.
        /// </summary>
        private IEnumerable<RoadObject> GetNeighbors(RoadObject pRoad)
        {
            RoadObject pPreviousNeighbor = null;
            foreach (SpecConnections eConnection in GetConnectionsForSize(GetRoadSizeFromWorldObjectSpec(pRoad.Spec)))
            {
                RoadObject pNeighbor = GetRoadAtLocation(pRoad.GridLocation + RoadDataManager.Get.SpecConnection_to_ConnectionInfo[eConnection].vNeighborOffset);
                if (pNeighbor != null && pNeighbor != pPreviousNeighbor)
                {
                    yield return pNeighbor;
                    pPreviousNeighbor = pNeighbor;
                }
            }
        }
    }
}
