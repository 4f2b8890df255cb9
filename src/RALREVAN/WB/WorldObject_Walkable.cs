/*
 * Gives each walkable world object a pedestrian-flow graph. The graph holds points, paths and
 * crossings taken from its flow spec for the current art phase, the world positions of its points
 * cached by point id, and links from its crossings to matching crossings on neighbouring objects.
 * Placing the object refreshes the position cache. Relocating it re-links its crossings, with
 * neighbours linking back, and destroying it strips those back-links from its neighbours. Routing
 * inside the object runs an A* search over points using the cached positions, and the random
 * crossing pickers choose an exit link whose target object is currently walkable.
 */
namespace RALREVAN.WB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DictionaryList;
    using RALREVAN.Util;
    using UnityEngine;

    public abstract partial class WorldObject_Walkable : WorldObject
    {
        /// <summary>
        /// Grid location captured when relocation begins; it is reset to (-1, -1) when relocation
        /// ends or is cancelled.
        /// </summary>
        private Vector2i m_vObjectPreviousLocation = new Vector2i();
        /// <summary>
        /// True between Notify_VacateWorldObjectBegan and Notify_VacateWorldObjectEnded, and
        /// exposed through IsVacatingPersons.
        /// </summary>
        private bool m_bIsVacatingPersons = false;


        /*the following is used for caching*/
        List<Vector2?> m_lst_vCachedWorldGridLocation = new List<Vector2?>();

        /// <summary>
        /// The outer list is indexed by this object's crossing id. Each inner list holds the links
        /// from that crossing to neighbour crossings, and a null slot means the crossing has no
        /// links.
        /// </summary>
        protected List<List<CrossingData>> m_lst_lst_pCrossingData = new List<List<CrossingData>>();


        protected WorldObject_Walkable() { }
        protected WorldObject_Walkable(int iUniqueInstanceID) : base(iUniqueInstanceID) { }
        protected WorldObject_Walkable(int iMode, WorldObjectData pData) : base(iMode, pData) { }


        /// <summary>
        /// Indexed by point id and holding world positions written by
        /// UpdateCachedWorldGridLocations. A*, GetClosestPoint and GetPointSpecsNearGridLocation
        /// read it directly, so it must already hold every active point.
        /// </summary>
        public List<Vector2?> PointSpecCachedWorldLocations { get { return m_lst_vCachedWorldGridLocation; } }

        /// <summary>
        /// Returns the stored link table itself, so changes made through it alter this object's
        /// links.
        /// </summary>
        public List<List<CrossingData>> ConnectedCrossings { get { return m_lst_lst_pCrossingData; } }
        public bool IsVacatingPersons { get { return m_bIsVacatingPersons; } }

        /// <summary>
        /// Used by the random crossing pickers to skip link targets that cannot be entered right
        /// now.
        /// </summary>
        public abstract bool IsCurrentlyWalkable();


        /// <summary>
        /// Default source for every Active accessor below; a subclass may override it to supply a
        /// different spec.
        /// </summary>
        public virtual WorldObjectPedFlowSpec PedFlowSpec { get { return GetArtSpec().WorldObjectPedFlowSpec; } }


        /// <summary>
        /// Mirrors a crossing's authored side across the diagonal when the object is flipped: East
        /// and North swap, and South and West swap, so an East crossing on a flipped object faces
        /// North. Unflipped input is returned unchanged, and any value outside the four cases falls
        /// through to North.
        /// </summary>
        public static Direction_2D_Compass ResolveCrossingDirection(Direction_2D_Compass eCrossingDirection, bool bFlipped)
        {
            if (bFlipped)
            {
                switch (eCrossingDirection)
                {
                    case Direction_2D_Compass.East: return Direction_2D_Compass.North;
                    case Direction_2D_Compass.South: return Direction_2D_Compass.West;
                    case Direction_2D_Compass.West: return Direction_2D_Compass.South;
                    case Direction_2D_Compass.North: return Direction_2D_Compass.East;
                }
            }
            else
                return eCrossingDirection;
            return Direction_2D_Compass.North;
        }

        /// <summary>
        /// Returns the opposite compass side, which is the side a neighbour's crossing must face to
        /// meet a crossing on eDirection; for example East gives West. Values outside the four
        /// cases return North.
        /// </summary>
        public static Direction_2D_Compass GetSiblingDirection(Direction_2D_Compass eDirection)
        {
            switch (eDirection)
            {
                case Direction_2D_Compass.East: return Direction_2D_Compass.West;
                case Direction_2D_Compass.South: return Direction_2D_Compass.North;
                case Direction_2D_Compass.West: return Direction_2D_Compass.East;
                case Direction_2D_Compass.North: return Direction_2D_Compass.South;
            }
            return Direction_2D_Compass.North;
        }


        /// <summary>
        /// Serves the position from the cache when the id has a value. On a miss it rebuilds the
        /// whole cache from all points, reserved ones included, and then indexes the id directly
        /// with no further check.
        /// </summary>
        public Vector2 GetPointLocation(int iPointId)
        {
            Vector2? pResult = m_lst_vCachedWorldGridLocation.Get(iPointId);
            if (pResult.HasValue)
                return pResult.Value;

            UpdateCachedWorldGridLocations(true);
            return m_lst_vCachedWorldGridLocation[iPointId].Value;
        }

        /// <summary>
        /// Counts links, not crossings: a crossing linked to two neighbour crossings adds 2, and
        /// null slots add nothing.
        /// </summary>
        public int GetNumberOfConnectedCrossings()
        {
            int iResult = 0;
            for (int i = 0; i < m_lst_lst_pCrossingData.Count; ++i)
            {
                if (m_lst_lst_pCrossingData[i] != null)
                    iResult += m_lst_lst_pCrossingData[i].Count;
            }
            return iResult;
        }

        /// <summary>
        /// Stores a link from this object's crossing iCrossingID to neighbour crossing
        /// iNeighborCrossingID on the object at vDestinationObjectLocation. If a link with the same
        /// neighbour crossing and object location already exists, only its connection point is
        /// moved, so repeated connects do not pile up duplicates. Otherwise the link is appended,
        /// or a new slot list is created for it.
        /// </summary>
        public void AddOrUpdateConnectedCrossing(int iCrossingID, int iNeighborCrossingID,
            WorldObjectPedFlowConnectionPointSpec pConnectionPointSpec, Vector2i vDestinationObjectLocation)
        {
            CrossingData pCrossingDataToAdd = new CrossingData(iNeighborCrossingID, pConnectionPointSpec, vDestinationObjectLocation);

            List<CrossingData> pDataList = m_lst_lst_pCrossingData.Get(iCrossingID);
            if (pDataList != null)
            {
                bool bUpdated = false;
                for (int i = 0; i < pDataList.Count; ++i)
                {
                    CrossingData pDataToCompare = pDataList[i];
                    // Matches on neighbour crossing and object location only, so a link whose
                    // midpoint moved is updated in place.
                    if (pDataToCompare.NeighborCrossingID == pCrossingDataToAdd.NeighborCrossingID
                        && pDataToCompare.ObjectGridLocation.Equals(pCrossingDataToAdd.ObjectGridLocation))
                    {
                        //update crossing location
                        pDataToCompare.ConnectionPointSpec.UpdateGridLocation(pConnectionPointSpec.GridLocation);
                        bUpdated = true;
                        break;
                    }
                }
                if (!bUpdated)
                    pDataList.Add(pCrossingDataToAdd);
            }
            else
            {
                // For example, the first link for crossing 2 makes slot 2 a one-element list
                // holding that link.
                pDataList = new List<CrossingData>() { pCrossingDataToAdd };
                m_lst_lst_pCrossingData.Set(iCrossingID, pDataList);
            }
        }

        public bool HasConnectedCrossing(int iCrossingID)
        {
            return m_lst_lst_pCrossingData.ContainsKey(iCrossingID);
        }

        /// <summary>
        /// Returns the stored slot list itself, so a caller's removals change this object's links;
        /// DestroyConnectedCrossings relies on that and checks the result for null.
        /// </summary>
        public List<CrossingData> GetCrossingDataForCrossingSpec(int iCrossingID)
        {
            return m_lst_lst_pCrossingData.Get(iCrossingID);
        }

        /* !!only return points to walkable world objects!! */
        public bool TryGetRandomCrossingData(out CrossingData pCrossingData_, Vector2i vGridLocation_Ignore)
        {
            //establish list
            List<CrossingData> lst_pCrossingData = new List<CrossingData>();
            // Flattens every non-null slot into one candidate pool, so each link is equally likely
            // to be tried first no matter which crossing owns it.
            for (int i = 0; i < m_lst_lst_pCrossingData.Count; ++i)
            {
                if (m_lst_lst_pCrossingData[i] != null)
                    lst_pCrossingData.AddRange(m_lst_lst_pCrossingData[i]);
            }

            //search list
            while (lst_pCrossingData.Count > 0)
            {
                // Draws without replacement: the chosen link leaves the pool, so each link is
                // tested at most once and the loop ends after one pass at most.
                int iRandomIndex = Util.Math.GetRandomValueInRange(0, lst_pCrossingData.Count - 1);
                CrossingData pCrossingData = lst_pCrossingData[iRandomIndex];
                lst_pCrossingData.RemoveAt(iRandomIndex);

                //ensure node is not part of the ignore object
                if (!pCrossingData.ObjectGridLocation.Equals(vGridLocation_Ignore))
                {
                    //check if world object at the grid location is currently walkable
                    WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(pCrossingData.ObjectGridLocation);
                    // A link is accepted only when it does not point at vGridLocation_Ignore and
                    // the object found at its location is walkable and currently walkable. If no
                    // link survives, the out value is null and false is returned.
                    WorldObject_Walkable pWorldObject_Walkable = pWorldObject as WorldObject_Walkable;
                    if (pWorldObject_Walkable != null && pWorldObject_Walkable.IsCurrentlyWalkable())
                    {
                        pCrossingData_ = pCrossingData;
                        return true;
                    }
                }
            }

            pCrossingData_ = null;
            return false;
        }


        /// <summary>
        /// Raises the flag before base handling runs, so it is already set during that handling.
        /// </summary>
        public override void Notify_VacateWorldObjectBegan()
        {
            m_bIsVacatingPersons = true;

            List<Person> lst_pPerson = PersonManager.Get.GetPersonsCurrentlyOnWorldObject(this);
            if (lst_pPerson.Count > 0)
            {
            }

            base.Notify_VacateWorldObjectBegan();
        }

        /// <summary>
        /// Clears the flag before base handling runs.
        /// </summary>
        public override void Notify_VacateWorldObjectEnded()
        {
            m_bIsVacatingPersons = false;

            base.Notify_VacateWorldObjectEnded();
        }

        /// <summary>
        /// Refreshes the cache after the base move without clearing it, so every point of the phase
        /// gets its new world position while other entries are kept.
        /// </summary>
        public override void SetGridLocationAndFlipStatus(Vector2i vGridLocation, bool bFlipped)
        {
            base.SetGridLocationAndFlipStatus(vGridLocation, bFlipped);
            UpdateCachedWorldGridLocations(false);
        }



        /// <summary>
        /// Unlinks this object from its neighbours and then empties its own link table. For each
        /// link it finds the object at the link's stored location; with bIgnoreRoads set, a
        /// RoadObject neighbour keeps its links back here. Each slot is nulled once processed and
        /// the table is cleared at the end, so GetNumberOfConnectedCrossings afterwards returns 0.
        /// </summary>
        public virtual void DestroyConnectedCrossings(bool bIgnoreRoads = false)
        {
            for (int i = 0; i < m_lst_lst_pCrossingData.Count; ++i)
            {
                List<CrossingData> lst_pCrossingData = m_lst_lst_pCrossingData[i];
                if (lst_pCrossingData != null)
                {
                    for (int j = 0; j < lst_pCrossingData.Count; ++j)
                    {
                        CrossingData pCrossingData = lst_pCrossingData[j];

                        //check if world object at the grid location is currently walkable
                        WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(pCrossingData.ObjectGridLocation);
                        WorldObject_Walkable pWorldObject_Walkable = pWorldObject as WorldObject_Walkable;
                        if (pWorldObject_Walkable != null)
                        {
                            if (bIgnoreRoads && pWorldObject_Walkable is RoadObject)
                                continue;

                            // Removes only the neighbour's links back to this object, and clears the
                            // slot once it holds no links.
                            List<CrossingData> lst_pNeighborData = pWorldObject_Walkable.GetCrossingDataForCrossingSpec(pCrossingData.NeighborCrossingID);
                            if (lst_pNeighborData != null)
                            {
                                // Slot index i is this object's crossing id, so a back-link
                                // matches when it names crossing i and this object's grid
                                // location.
                                lst_pNeighborData.RemoveAll(pData => pData.NeighborCrossingID == i && pData.ObjectGridLocation.Equals(GridLocation));
                                if (lst_pNeighborData.Count == 0)
                                    pWorldObject_Walkable.RemoveCrossingDataForCrossingSpecID(pCrossingData.NeighborCrossingID);
                            }
                        }
                    }
                    m_lst_lst_pCrossingData[i] = null;
                }
            }

            m_lst_lst_pCrossingData.Clear();
        }

        /// <summary>
        /// Nulls the slot instead of removing it, so the index of every other crossing id stays
        /// unchanged.
        /// </summary>
        public virtual void RemoveCrossingDataForCrossingSpecID(int iCrossingSpecID)
        {
            m_lst_lst_pCrossingData.Set(iCrossingSpecID, null);
        }

        /// <summary>
        /// Works through each active crossing that has an active path. It resolves the crossing's
        /// side using the flip state, takes the neighbours GetNeighbors reports on that side, and
        /// tries to link to each walkable one. bUpdateNeighbors also asks each neighbour to link
        /// back; Notify_Relocated passes true.
        /// </summary>
        public void ConnectCrossingsToNeighbors(bool bUpdateNeighbors = false)
        {
            Dictionary<Direction_2D_Compass, HashSet<WorldObject>> dct_pNeighbors = GetNeighbors();
            List<WorldObjectPedFlowCrossingSpec> lst_pCrossingSpec = GetActiveCrossings();

            for (int i = 0; i < lst_pCrossingSpec.Count; ++i)
            {
                WorldObjectPedFlowCrossingSpec pCrossingSpec = lst_pCrossingSpec[i];

                //ensure a crossing has a path
                if (!DoesActiveCrossingHaveAnActivePath(pCrossingSpec.ID.id))
                    continue;

                // For example, a crossing authored East on a flipped object looks for neighbours
                // on the North side.
                Direction_2D_Compass eCrossingDirection = ResolveCrossingDirection(pCrossingSpec.Direction, Flipped);

                HashSet<WorldObject> pNeighbors;
                if (dct_pNeighbors.TryGetValue(eCrossingDirection, out pNeighbors))
                {
                    foreach (WorldObject pNeighbor in pNeighbors)
                    {
                        if (pNeighbor is WorldObject_Walkable)
                        {
                            WorldObject_Walkable pWorldObject_Neighbor = pNeighbor as WorldObject_Walkable;
                            TryConnectToNeighbor(pWorldObject_Neighbor, pCrossingSpec, bUpdateNeighbors);
                        }
                    }
                }
            }
        }

        /* returns a sorted list of points, with increasing distance into a list of points at that distance */
        public SortedList<float, List<WorldObjectPedFlowPointSpec>> GetPointSpecsNearGridLocation(Vector2 vWorldGridLocation
            , float? fMaxRadius = null)
        {
            // Keys are exact distances, so points share a bucket only when they are equidistant.
            // The SortedList keeps buckets in ascending distance, nearest first.
            SortedList<float, List<WorldObjectPedFlowPointSpec>> pResult = new SortedList<float, List<WorldObjectPedFlowPointSpec>>();
            List<WorldObjectPedFlowPointSpec> lst_pPointSpec = GetActivePoints();
            for (int i = 0; i < lst_pPointSpec.Count; ++i)
            {
                WorldObjectPedFlowPointSpec pPointSpec = lst_pPointSpec[i];
                // Reads the cache directly, so every active point must already have a cached
                // position.
                Vector2 vPointLocation = m_lst_vCachedWorldGridLocation[pPointSpec.ID.id].Value;

                float fDistance = Vector2.Distance(vWorldGridLocation, vPointLocation);

                // A point exactly at fMaxRadius is kept; with no radius, every active point is
                // returned.
                if (fMaxRadius.HasValue && fDistance > fMaxRadius.Value)
                    continue;

                List<WorldObjectPedFlowPointSpec> lst_pPointAtDistance = pResult.TryGetValueOrInsertAndReturnNew(fDistance);
                lst_pPointAtDistance.Add(pPointSpec);
            }
            return pResult;
        }

        /// <summary>
        /// Finds a route between two points of this object over its active paths. Each edge is
        /// scored by the Euclidean distance between cached positions, and the heuristic is the
        /// straight-line distance to the goal. Open points are bucketed by f score in a SortedList,
        /// and each step takes a random member of the lowest bucket, so ties between equal f scores
        /// break randomly. Returns false with a null route when the open set empties before the
        /// goal is reached.
        /// </summary>
        public bool AStarSearch(WorldObjectPedFlowPointSpec pPointSpec_Start, WorldObjectPedFlowPointSpec pPointSpec_Goal
            , out List<WorldObjectPedFlowPointSpec> lst_pPointSpec_Route) //references https://en.wikipedia.org/wiki/A*_search_algorithm
        {
            List<Vector2?> lst_vCachedPointLocations = m_lst_vCachedWorldGridLocation;

            //structure goal
            Vector2 vGoalLocation = lst_vCachedPointLocations[pPointSpec_Goal.ID.id].Value;

            //closed points that have been visited
            HashSet<WorldObjectPedFlowPointSpec> pPointsClosedSet = new HashSet<WorldObjectPedFlowPointSpec>();

            //open points to visit
            HashSet<WorldObjectPedFlowPointSpec> pPointsOpenSet = new HashSet<WorldObjectPedFlowPointSpec>() { pPointSpec_Start };

            //sorted list of open set, ensures we choose closest node to goal (shortest distance from goal) node in the next search iteration
            SortedList<float, HashSet<WorldObjectPedFlowPointSpec>> lst_fFScore_to_PointSpec = new SortedList<float, HashSet<WorldObjectPedFlowPointSpec>>();

            //structure connections between points
            Dictionary<WorldObjectPedFlowPointSpec, WorldObjectPedFlowPointSpec> dct_pPointSpecConnections = new Dictionary<WorldObjectPedFlowPointSpec, WorldObjectPedFlowPointSpec>();

            //this maps current shortest distance from start, used for F(Score)
            Dictionary<WorldObjectPedFlowPointSpec, float> dct_pPointSpec_to_fGScore = new Dictionary<WorldObjectPedFlowPointSpec, float>();

            //this maps estimated total distance through a given point to goal
            Dictionary<WorldObjectPedFlowPointSpec, float> dct_pPointSpec_to_fFScore = new Dictionary<WorldObjectPedFlowPointSpec, float>();


            //initial score is 0
            float fGScore = 0;
            // The start has g 0 and f equal to its straight-line distance to the goal; for
            // example, start (0,0) and goal (3,4) give f = 5.
            dct_pPointSpec_to_fGScore[pPointSpec_Start] = fGScore;

            //calculate F(Score)
            Vector2 vStartLocation = lst_vCachedPointLocations[pPointSpec_Start.ID.id].Value;
            float fH = Vector2.Distance(vStartLocation, m_lst_vCachedWorldGridLocation[pPointSpec_Goal.ID.id].Value);
            float fF = fGScore + fH;
            dct_pPointSpec_to_fFScore[pPointSpec_Start] = fF;
            lst_fFScore_to_PointSpec.Add(fF, new HashSet<WorldObjectPedFlowPointSpec>() { pPointSpec_Start });


            while (pPointsOpenSet.Count > 0)
            {
                //remove from open and into closed set
                HashSet<WorldObjectPedFlowPointSpec> pPointSpecClosest = lst_fFScore_to_PointSpec.Values[0];
                // Values[0] is the bucket with the smallest f score.
                WorldObjectPedFlowPointSpec pPointSpecCurrent = new List<WorldObjectPedFlowPointSpec>(pPointSpecClosest).GetRandomMember();
                
                //check for goal, return route
                if (pPointSpecCurrent == pPointSpec_Goal)
                {                    
                    // Reached only when the goal is the chosen point, so the route runs from start
                    // to goal inclusive.
                    lst_pPointSpec_Route = AStar_ReconstructPath(dct_pPointSpecConnections, pPointSpecCurrent);
                    return true;
                }

                //move points smoothly from open to closed set
                pPointsOpenSet.Remove(pPointSpecCurrent);
                // The point sits in one bucket and is removed from it. A bucket left empty is
                // dropped only after the loop, because removing a key while enumerating the
                // SortedList would break the enumeration; dropping it keeps Values[0] non-empty.
                float? fEmptySet = null;
                foreach (KeyValuePair<float, HashSet<WorldObjectPedFlowPointSpec>> pair in lst_fFScore_to_PointSpec)
                {
                    if (pair.Value.Remove(pPointSpecCurrent))
                    {
                        if (pair.Value.Count == 0)
                            fEmptySet = pair.Key;
                        break;
                    }
                }
                if (fEmptySet.HasValue)
                    lst_fFScore_to_PointSpec.Remove(fEmptySet.Value);
                // Closed points are never re-examined, and neighbours in the closed set are
                // skipped below.
                pPointsClosedSet.Add(pPointSpecCurrent);


                //iterate and connect neighbors
                foreach (WorldObjectPedFlowPathSpec pPathSpec in GetActivePathsFromStartingNode(pPointSpecCurrent.ID))
                {
                    // Only paths that end at a point are followed; paths ending at any other node
                    // kind are ignored.
                    if (pPathSpec.EndingNode is WorldObjectPedFlowPointSpec)
                    {
                        WorldObjectPedFlowPointSpec pPointSpec_Neighbor = pPathSpec.EndingNode as WorldObjectPedFlowPointSpec;

                        //ignore already visited points
                        if (pPointsClosedSet.Contains(pPointSpec_Neighbor))
                            continue;

                        //compute neighbor g score
                        Vector2 vPointSpecCurrentLocation = lst_vCachedPointLocations[pPointSpecCurrent.ID.id].Value;
                        Vector2 vPointSpecNeighborLocation = lst_vCachedPointLocations[pPointSpec_Neighbor.ID.id].Value;
                        // Tentative g is the current point's g plus the straight length of this
                        // one edge; for example, g 2 and an edge from (1,1) to (4,5) give 7.
                        float fNeighborG = dct_pPointSpec_to_fGScore.TryGetValueOrReturnDefault(pPointSpecCurrent)
                            + Vector2.Distance(vPointSpecCurrentLocation, vPointSpecNeighborLocation);

                        // A point not yet in the open set is always taken; an open one is taken
                        // only when this route gives it a smaller g.
                        bool bContainsNeighborPoint = pPointsOpenSet.Contains(pPointSpec_Neighbor);
                        bool bNeighborGScoreNeedsUpdate = fNeighborG < dct_pPointSpec_to_fGScore.TryGetValueOrReturnDefault(pPointSpec_Neighbor);

                        //evaluate neighbor point if possibly next to visit
                        if (!bContainsNeighborPoint || bNeighborGScoreNeedsUpdate)
                        {
                            //populate data structures
                            dct_pPointSpecConnections[pPointSpec_Neighbor] = pPointSpecCurrent;
                            dct_pPointSpec_to_fGScore[pPointSpec_Neighbor] = fNeighborG;

                            //calculate F(Score)
                            fH = Vector2.Distance(vPointSpecNeighborLocation, vGoalLocation);
                            fF = fNeighborG + fH;
                            dct_pPointSpec_to_fFScore[pPointSpec_Neighbor] = fF;

                            //add neighbor point to the open set
                            if (!bContainsNeighborPoint)
                            {
                                // A new point is filed in the bucket for its f score, and the
                                // bucket is created when no point has that exact score yet.
                                pPointsOpenSet.Add(pPointSpec_Neighbor);
                                if (lst_fFScore_to_PointSpec.ContainsKey(fF))
                                    lst_fFScore_to_PointSpec[fF].Add(pPointSpec_Neighbor);
                                else
                                    lst_fFScore_to_PointSpec.Add(fF, new HashSet<WorldObjectPedFlowPointSpec>() { pPointSpec_Neighbor });
                            }
                        }
                    }
                }
            }

            lst_pPointSpec_Route = null;
            return false;
        }





        /// <summary>
        /// Unlinks with bIgnoreRoads set, so neighbouring RoadObject instances keep their links
        /// back here, and then runs base destruction.
        /// </summary>
        public override void Destroy()
        {
            DestroyConnectedCrossings(true);
            base.Destroy();
        }

        /// <summary>
        /// Remembers where the object stood when relocation starts.
        /// </summary>
        public override void Notify_RelocationBegan()
        {
            base.Notify_RelocationBegan();
            m_vObjectPreviousLocation = GridLocation;
        }
        /// <summary>
        /// Resets the remembered location to (-1, -1).
        /// </summary>
        public override void Notify_RelocationCanceled()
        {
            base.Notify_RelocationCanceled();
            m_vObjectPreviousLocation.x = -1;
            m_vObjectPreviousLocation.y = -1;
        }

        /// <summary>
        /// Re-links crossings at the new location with neighbour updates on, so neighbours gain
        /// links back to this object, and then resets the remembered location.
        /// </summary>
        public override void Notify_Relocated()
        {
            base.Notify_Relocated();
            ConnectCrossingsToNeighbors(true);
            m_vObjectPreviousLocation.x = -1;
            m_vObjectPreviousLocation.y = -1;
        }




        /// <summary>
        /// Picks the active point nearest the target by Manhattan distance over cached positions,
        /// keeping the earlier point on ties. For example, target (0,0) with points at (1,3) and
        /// (2,1) picks (2,1), a sum of 3 against 4. Returns null when the phase has no active
        /// points.
        /// </summary>
        public WorldObjectPedFlowPointSpec GetClosestPoint(Vector2 vTargetWorldLocation)
        {
            List<WorldObjectPedFlowPointSpec> lst_pPointSpec = GetActivePoints();
            int iCount = lst_pPointSpec.Count;
            if (iCount > 0)
            {
                WorldObjectPedFlowPointSpec pPointSpec_Closest = lst_pPointSpec[0];
                if (iCount > 1)
                {
                    //list of cached points is not in any particular order
                    List<Vector2?> lst_vCachedPointLocations = m_lst_vCachedWorldGridLocation;

                    //use manhattan shortcut
                    Vector2 vDiff = lst_vCachedPointLocations[pPointSpec_Closest.ID.id].Value - vTargetWorldLocation;
                    float fDistance = System.Math.Abs(vDiff.x) + System.Math.Abs(vDiff.y);

                    for (int i = 1; i < iCount; ++i)
                    {
                        WorldObjectPedFlowPointSpec pPointSpec = lst_pPointSpec[i];
                        vDiff = m_lst_vCachedWorldGridLocation[pPointSpec.ID.id].Value - vTargetWorldLocation;
                        float fDistance_Next = System.Math.Abs(vDiff.x) + System.Math.Abs(vDiff.y);
                        if (fDistance_Next < fDistance)
                        {
                            pPointSpec_Closest = pPointSpec;
                            fDistance = fDistance_Next;
                        }
                    }
                }
                return pPointSpec_Closest;
            }
            return null;
        }

        /// <summary>
        /// Returns the points of the current art phase; by default, those with id above 900 are
        /// removed. UpdateCachedWorldGridLocations passes false, so those points are still cached.
        /// </summary>
        public virtual List<WorldObjectPedFlowPointSpec> GetActivePoints(bool bIgnoreReservedPoints = true)
        {
            List<WorldObjectPedFlowPointSpec> pResult = PedFlowSpec.GetPointsForPhase(GetCurrentArtPhase());
            if (bIgnoreReservedPoints)
                pResult.RemoveAll(spec => { return spec.ID.id > 900; });
            return pResult;
        }

        /// <summary>
        /// This accessor and the ones below forward to PedFlowSpec with GetCurrentArtPhase, so
        /// their results follow the current art phase.
        /// </summary>
        public virtual List<WorldObjectPedFlowCrossingSpec> GetActiveCrossings()
        {
            return PedFlowSpec.GetCrossingsForPhase(GetCurrentArtPhase());
        }

        public virtual bool TryGetActiveCrossing(int iID, out WorldObjectPedFlowCrossingSpec pCrossingSpec)
        {
            return PedFlowSpec.TryGetCrossing(iID, out pCrossingSpec, GetCurrentArtPhase());
        }

        public virtual List<WorldObjectPedFlowPathSpec> GetActivePathsFromStartingNode(WorldObjectPedFlowNodeSpec.NodeID startingNodeID)
        {
            return PedFlowSpec.GetPathsFromStartingNode(startingNodeID, GetCurrentArtPhase());
        }

        public virtual List<WorldObjectPedFlowPathSpec> GetActivePaths()
        {
            return PedFlowSpec.GetPathsForPhase(GetCurrentArtPhase());
        }

        public virtual WorldObjectPedFlowNodeSpec GetActiveNode(WorldObjectPedFlowNodeSpec.NodeID id)
        {
            return PedFlowSpec.GetNode(id, GetCurrentArtPhase());
        }

        public virtual WorldObjectPedFlowPointSpec GetActivePoint(int iId)
        {
            return PedFlowSpec.GetPoint(iId, GetCurrentArtPhase());
        }

        public virtual bool HasActiveNode(WorldObjectPedFlowNodeSpec.NodeID id)
        {
            return PedFlowSpec.GetNode(id, GetCurrentArtPhase()) != null;
        }

        /// <summary>
        /// Checked on both sides of a link, so a crossing with no path is never linked.
        /// </summary>
        public virtual bool DoesActiveCrossingHaveAnActivePath(int iCrossingID)
        {
            return PedFlowSpec.DoesCrossingHavePath(iCrossingID, GetCurrentArtPhase());
        }

        public virtual WorldObjectPedFlowPointSpec GetRandomActivePoint()
        {
            return PedFlowSpec.GetRandomPoint(GetCurrentArtPhase());
        }

        public virtual WorldObjectPedFlowPathSpec GetRandomActivePathFromNode(WorldObjectPedFlowNodeSpec.NodeID id)
        {
            return PedFlowSpec.GetRandomPathFromNode(id, GetCurrentArtPhase());
        }



        /// <summary>
        /// With bResetCache set, the cache is emptied first so only current points remain; without
        /// it, existing entries are overwritten and others are kept. Positions come from
        /// LocalToWorld on each point's grid location.
        /// </summary>
        protected void UpdateCachedWorldGridLocations(bool bResetCache)
        {
            if (bResetCache)
                m_lst_vCachedWorldGridLocation.Clear();

            foreach (WorldObjectPedFlowPointSpec pPointSpec in GetActivePoints(false))
                m_lst_vCachedWorldGridLocation.Set(pPointSpec.ID.id, LocalToWorld(pPointSpec.GridLocation));
        }



        /// <summary>
        /// Gives the offset from the object's grid location to the first cell just past its
        /// footprint on the given side. North and East step past the current size, while South and
        /// West step back by one; for example, a 3 by 2 object gives (0, 2) for North and (3, 0)
        /// for East. Other values give zero.
        /// </summary>
        private Vector2i GetOffsetToFirstNeighborCell(Direction_2D_Compass eDirection)
        {
            switch (eDirection)
            {
                case Direction_2D_Compass.North: return new Vector2i(0, GetCurrentSize().y);
                case Direction_2D_Compass.East: return new Vector2i(GetCurrentSize().x, 0);
                case Direction_2D_Compass.South: return new Vector2i(0, -1);
                case Direction_2D_Compass.West: return new Vector2i(-1, 0);
            }
            return Vector2i.zero;
        }

        /// <summary>
        /// Links pCrossingSpec to every neighbour crossing that faces back at it (the sibling of
        /// its resolved side), has an active path and overlaps it along a shared grid line. The
        /// call back on the neighbour passes false, so a link-back never triggers another one.
        /// </summary>
        private void TryConnectToNeighbor(WorldObject_Walkable pWorldObject_Neighbor, WorldObjectPedFlowCrossingSpec pCrossingSpec, bool bUpdateNeighbor)
        {
            Direction_2D_Compass eCrossingDirection = ResolveCrossingDirection(pCrossingSpec.Direction, Flipped);
            Direction_2D_Compass eSiblingDirection = GetSiblingDirection(eCrossingDirection);

            //try connect to neighbor on proper side
            List<WorldObjectPedFlowCrossingSpec> lst_pNeighborCrossingSpec = pWorldObject_Neighbor.GetActiveCrossings();
            for (int i = 0; i < lst_pNeighborCrossingSpec.Count; ++i)
            {
                WorldObjectPedFlowCrossingSpec pCrossingSpec_Neighbor = lst_pNeighborCrossingSpec[i];
                Direction_2D_Compass eNeighborCrossingDirection = ResolveCrossingDirection(pCrossingSpec_Neighbor.Direction
                    , pWorldObject_Neighbor.Flipped);

                //ensure neighbors are on the same side of their world objects
                if (eNeighborCrossingDirection == eSiblingDirection)
                {                    
                    //ensure neighbor crossing has at least one path
                    //as well as neighbor has overlapping crossing nodes that are nearby
                    Vector2 vMidpoint;
                    if (pWorldObject_Neighbor.DoesActiveCrossingHaveAnActivePath(pCrossingSpec_Neighbor.ID.id) 
                        && TryComputeCrossingMidpoint(this, pCrossingSpec, pWorldObject_Neighbor, pCrossingSpec_Neighbor, out vMidpoint))
                    {
                        //connect self
                        WorldObjectPedFlowConnectionPointSpec pConnectionPointSpec = new WorldObjectPedFlowConnectionPointSpec(vMidpoint);
                        // The neighbour's grid location is stored with the link, so later lookups
                        // can find that object through WorldObjectManager.
                        AddOrUpdateConnectedCrossing(pCrossingSpec.ID.id, pCrossingSpec_Neighbor.ID.id
                            , pConnectionPointSpec, pWorldObject_Neighbor.GridLocation);

                        //HACK this prevents persons going through the border
                        bool bAvoidHack = (pWorldObject_Neighbor is BorderObject && !(this is BorderObject));

                        //connect neighbor
                        if (bUpdateNeighbor || bAvoidHack)
                            pWorldObject_Neighbor.TryConnectToNeighbor(this, pCrossingSpec_Neighbor, false);
                    }
                }
            }
        }

        /// <summary>
        /// Two crossings meet when, in world coordinates, they lie on the same grid line and their
        /// spans along it overlap; the meeting point is the middle of the overlap.
        /// </summary>
        private bool TryComputeCrossingMidpoint(WorldObject_Walkable pWorldObject, WorldObjectPedFlowCrossingSpec pCrossingSpec
            , WorldObject_Walkable pWorldObject_Neighbor, WorldObjectPedFlowCrossingSpec pCrossingSpec_Neighbor, out Vector2 vMidpoint)
        {
            // Allows for small float differences from LocalToWorld when checking that coordinates
            // match.
            const float fTolerance = 0.01f;
            Vector2 vStart = pWorldObject.LocalToWorld(pCrossingSpec.GridLocation1);
            Vector2 vEnd = pWorldObject.LocalToWorld(pCrossingSpec.GridLocation2);
            Vector2 vStart_Neighbor = pWorldObject_Neighbor.LocalToWorld(pCrossingSpec_Neighbor.GridLocation1);
            Vector2 vEnd_Neighbor = pWorldObject_Neighbor.LocalToWorld(pCrossingSpec_Neighbor.GridLocation2);

            float fMidpoint;
            // Vertical case: both crossings run along the same x, so their y spans are compared.
            // For example, (5,2)-(5,6) against (5,4)-(5,8) overlap on 4..6 and meet at (5,5).
            if (Mathf.Abs(vStart.x - vEnd.x) <= fTolerance && Mathf.Abs(vStart_Neighbor.x - vEnd_Neighbor.x) <= fTolerance
                && Mathf.Abs(vStart.x - vStart_Neighbor.x) <= fTolerance
                && TryComputeMidpointBetweenTwoLineSegments(Mathf.Min(vStart.y, vEnd.y), Mathf.Max(vStart.y, vEnd.y)
                    , Mathf.Min(vStart_Neighbor.y, vEnd_Neighbor.y), Mathf.Max(vStart_Neighbor.y, vEnd_Neighbor.y), out fMidpoint))
            {
                vMidpoint = new Vector2(vStart.x, fMidpoint);
                return true;
            }

            // Horizontal case, the same test with x and y swapped. When neither case holds,
            // vMidpoint is zero and false is returned.
            if (Mathf.Abs(vStart.y - vEnd.y) <= fTolerance && Mathf.Abs(vStart_Neighbor.y - vEnd_Neighbor.y) <= fTolerance
                && Mathf.Abs(vStart.y - vStart_Neighbor.y) <= fTolerance
                && TryComputeMidpointBetweenTwoLineSegments(Mathf.Min(vStart.x, vEnd.x), Mathf.Max(vStart.x, vEnd.x)
                    , Mathf.Min(vStart_Neighbor.x, vEnd_Neighbor.x), Mathf.Max(vStart_Neighbor.x, vEnd_Neighbor.x), out fMidpoint))
            {
                vMidpoint = new Vector2(fMidpoint, vStart.y);
                return true;
            }

            vMidpoint = Vector2.zero;
            return false;
        }

        /// <summary>
        /// Overlap uses strict comparisons, so spans that only touch still count and give a
        /// zero-length overlap whose midpoint is the shared end; for example, 0..2 and 2..5 give 2,
        /// while 0..3 and 1..5 overlap on 1..3 and also give 2. Each span must be passed as min
        /// then max.
        /// </summary>
        private bool TryComputeMidpointBetweenTwoLineSegments(float fMin_Line1, float fMax_Line1, float fMin_Line2, float fMax_Line2
            , out float fMidpoint)
        {
            bool bOverlap = !(fMax_Line1 < fMin_Line2 || fMax_Line2 < fMin_Line1);
            if (bOverlap)
            {
                float fMin = Mathf.Max(fMin_Line1, fMin_Line2);
                float fMax = Mathf.Min(fMax_Line1, fMax_Line2);
                float fSize = fMax - fMin;
                fMidpoint = fMin + 0.5f * fSize;
                return true;
            }
            fMidpoint = -1;
            return false;
        }

        /// <summary>
        /// Follows predecessor links from the goal until it reaches a point with none, then
        /// reverses the list. The start is closed before any neighbour is recorded, so it never
        /// gets a predecessor and ends the walk.
        /// </summary>
        List<WorldObjectPedFlowPointSpec> AStar_ReconstructPath(Dictionary<WorldObjectPedFlowPointSpec, WorldObjectPedFlowPointSpec> dct_pPointSpec_to_pPointSpec
            , WorldObjectPedFlowPointSpec pPointSpec_Goal)
        {
            List<WorldObjectPedFlowPointSpec> pRoute = new List<WorldObjectPedFlowPointSpec>();
            pRoute.Add(pPointSpec_Goal);
            WorldObjectPedFlowPointSpec pPointSpec = pPointSpec_Goal;
            while (dct_pPointSpec_to_pPointSpec.ContainsKey(pPointSpec))
            {
                pPointSpec = dct_pPointSpec_to_pPointSpec[pPointSpec];
                pRoute.Add(pPointSpec);
            }
            pRoute.Reverse();
            return pRoute;
        }

        /// <summary>
        /// Starts at a random crossing slot and scans the slots in order, wrapping to 0. It accepts
        /// the first link whose target is not the ignored location and is a currently walkable
        /// object. Unlike TryGetRandomCrossingData, a later link in a slot is reached only when
        /// earlier ones fail, so links are not equally likely.
        /// </summary>
        public bool GetRandomCrossingData(out WorldObject_Walkable.CrossingData pNode, Vector2i vIgnoreObjectLocation)
        {
            int iMaxIndex = m_lst_lst_pCrossingData.Count - 1;
            int iRandomIndex = Util.Math.GetRandomValueInRange(0, iMaxIndex);
            int iCurrentIndex = iRandomIndex;

            List<WorldObject_Walkable.CrossingData> lst_pCrossingData = m_lst_lst_pCrossingData[iCurrentIndex];
            while (true)
            {
                if (lst_pCrossingData != null)
                {
                    foreach (WorldObject_Walkable.CrossingData pCrossingData in lst_pCrossingData)
                    {
                        //ensure node is not part of the ignore object
                        Vector2i vGridLocation = pCrossingData.ObjectGridLocation;
                        if (!vGridLocation.Equals(vIgnoreObjectLocation))
                        {
                            //check if world object at the grid location is currently walkable
                            WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(pCrossingData.ObjectGridLocation);
                            WorldObject_Walkable pWorldObject_Walkable = pWorldObject as WorldObject_Walkable;
                            if (pWorldObject_Walkable != null && pWorldObject_Walkable.IsCurrentlyWalkable())
                            {
                                pNode = pCrossingData;
                                return true;
                            }
                        }
                    }
                }


                //increment index
                ++iCurrentIndex;

                //wrap around
                if (iCurrentIndex > iMaxIndex)
                {
                    iCurrentIndex = 0;
                }

                //if we have returned to the starting index, exit while loop
                if (iCurrentIndex == iRandomIndex)
                {
                    pNode = null;
                    return false;
                }

                lst_pCrossingData = m_lst_lst_pCrossingData[iCurrentIndex];
            }
        }


        /// <summary>
        /// One link from a crossing of this object to crossing NeighborCrossingID on the walkable
        /// object at ObjectGridLocation, the two meeting at the connection point.
        /// </summary>
        public class CrossingData
        {
            private int m_iNeighborCrossingID;
            private Vector2i m_vObjectGridLocation;
            private WorldObjectPedFlowConnectionPointSpec m_pConnectionPointSpec;

            public CrossingData(int iNodeID, WorldObjectPedFlowConnectionPointSpec pCrossingConnectionSpec, Vector2i vObjectGridLocation)
            {
                m_iNeighborCrossingID = iNodeID;
                m_pConnectionPointSpec = pCrossingConnectionSpec;
                m_vObjectGridLocation = vObjectGridLocation;
            }




            public int NeighborCrossingID { get { return m_iNeighborCrossingID; } }
            /// <summary>
            /// Read through the connection point spec, so a move made by
            /// AddOrUpdateConnectedCrossing through UpdateGridLocation shows here.
            /// </summary>
            public Vector2 CrossingLocation { get { return m_pConnectionPointSpec.GridLocation; } }
            public Vector2i ObjectGridLocation { get { return m_vObjectGridLocation; } }
            public WorldObjectPedFlowConnectionPointSpec ConnectionPointSpec { get { return m_pConnectionPointSpec; } }


            /// <summary>
            /// Compares all three fields, including the crossing location, whereas
            /// AddOrUpdateConnectedCrossing matches on neighbour crossing and object location only.
            /// </summary>
            public bool Equals(WorldObject_Walkable.CrossingData pCrossingData)
            {
                if (NeighborCrossingID != pCrossingData.NeighborCrossingID 
                    || ObjectGridLocation != pCrossingData.ObjectGridLocation
                    || CrossingLocation != pCrossingData.CrossingLocation)
                    return false;
                return true;
            }
        }
    }
}
