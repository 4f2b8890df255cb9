/*
 * Plans walking routes for a person with two best-first grid searches that share one set of static
 * working state. TryCreateWalkableObjectPath hops between whole walkable objects through their
 * connected crossings and, for roads, through connected roads. TryCreatePedestrianPath follows
 * pedestrian flow paths from node to node and passes into neighbour objects at connected
 * crossings. Both score a candidate as its Manhattan distance to the goal times ten plus a running
 * sum of per-object weights, keep candidates in an open list whose lowest score is popped from the
 * end, and allow one entry per location. Steps live in struct pools linked by predecessor index,
 * so the path is rebuilt backwards from the goal before ResetPathfinding recycles the slots, and
 * Initialize must run first to load the weight tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using RALREVAN.Util;

namespace RALREVAN.WB
{
    public static class PersonPathfinding
    {
        /// <summary>
        /// Flag passed to ResetPathfinding and TryToRecycleStep to choose the object step pool
        /// (true) or the node step pool (false, as NODE_PATH).
        /// </summary>
        private const bool OBJECT_PATH = true;
        private const bool NODE_PATH = !OBJECT_PATH;
        /// <summary>
        /// Scales the Manhattan distance before the integer step weights are added. A goal 2 cells
        /// across and 1 down scores 30, so one grid cell counts as 10 weight units.
        /// </summary>
        private const float DISTANCE_MULTIPLIER = 10.0f;
        /// <summary>
        /// Starting capacities for the pools and lists. These are reused across searches because
        /// ResetPathfinding clears them rather than replacing them.
        /// </summary>
        private const int INITIAL_NODE_SEARCH_STEPS = 5000;
        private const int INITIAL_OBJECT_SEARCH_STEPS = 5000;
        private const int INITIAL_OPENSTEP_CAPACITY = 500;
        private const int INITIAL_LOCATIONDATA_CAPACITY = 5000;
        private const int INITIAL_USEDSTEP_CAPACITY = 5000;

        /// <summary>
        /// Outcome of ResolveLocationWeight: the location already has an equal or better score, the
        /// location was seen with a worse score and its step should be overwritten, or the location
        /// is new.
        /// </summary>
        private enum LocationResolution
        {
            NotCloser,
            UpdateStep,
            AddNewStep
        }

        /// <summary>
        /// Open list entry holding a candidate's score and the pool index of its step; the list
        /// keeps these sorted so the smallest score is last.
        /// </summary>
        private struct OpenStepData
        {
            #region Class Variables

            private float m_fDistance;
            private int m_iStepIndex;
            #endregion Class Variables

            #region Constructor
            public OpenStepData(float fDistance, int iStepIndex)
            {
                this.m_fDistance = fDistance;
                this.m_iStepIndex = iStepIndex;

            }
            #endregion Constructor

            #region Properties
            public float Distance
            {
                get { return m_fDistance; }
                set { m_fDistance = value; }
            }

            public int StepIndex
            {
                get { return m_iStepIndex; }
            }
            #endregion Properties

            /// <summary>
            /// True when this entry's score is at least the other's. AddNewOpenStep inserts in
            /// front of the first such entry, which keeps the list in descending order and places a
            /// new entry ahead of existing equal scores, so the older one is popped first.
            /// </summary>
            public bool InsertTest(OpenStepData tOtherStepData)
            {
                if (m_fDistance >= tOtherStepData.Distance)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// One record per location reached during a search, with the best score seen there and the
        /// pool index of the step that owns it. ResolveLocationWeight scans these so a location is
        /// never queued twice, and they stay until ResetPathfinding.
        /// </summary>
        private struct LocationData
        {
            #region Class Variables
            private Vector2 m_vLocation;
            private float m_fDistance;
            private int m_iStepIndex;
            #endregion Class Variables

            #region Constructor
            public LocationData(Vector2 vLocation, float fDistance, int iStepIndex)
            {
                this.m_vLocation = vLocation;
                this.m_fDistance = fDistance;
                this.m_iStepIndex = iStepIndex;

            }
            #endregion Constructor
            #region Properties
            public float Distance
            {
                get { return m_fDistance; }
                set { m_fDistance = value; }
            }

            public Vector2 Location
            {
                get { return m_vLocation; }
            }

            public int StepIndex
            {
                get { return m_iStepIndex; }
            }
            #endregion Properties
        }

        /// <summary>
        /// Pedestrian search node: where the person stands, the node spec and walkable object it
        /// belongs to, and the flow path taken to get there (null for the first step). It also
        /// holds the predecessor's pool index (-1 for the first step) and the running weight total.
        /// </summary>
        private struct NodeSearchStep : PoolInterface<NodeSearchStep>
        {

            #region Class Variables

            private WorldObjectPedFlowNodeSpec m_pNodeSpec;
            private Vector2 m_vWorldLocation;
            private WorldObject_Walkable m_pWorldObject_Walkable;
            private WorldObjectPedFlowPathSpec m_pPathSpec;
            private int m_iPreviousStepIndex;
            /// <summary>
            /// Sum of the per-object weights from the first step to this one; TryToCreateNodeStep
            /// adds it to the scaled distance to form the score.
            /// </summary>
            private int m_iHueristicWeight;
            private int m_iPoolIndex;
            #endregion Class Variables

            #region Constructor

            public NodeSearchStep(WorldObjectPedFlowNodeSpec pNodeSpec, Vector2 vWorldLocation, WorldObject_Walkable pWorldObject_Walkable, WorldObjectPedFlowPathSpec pPathSpec, int iPreviousStepIndex, int iHWeight)
            {
                m_pNodeSpec = pNodeSpec;
                m_vWorldLocation = vWorldLocation;
                m_pWorldObject_Walkable = pWorldObject_Walkable;
                m_pPathSpec = pPathSpec;
                m_iPreviousStepIndex = iPreviousStepIndex;
                m_iHueristicWeight = iHWeight;
                this.m_iPoolIndex = -1;
            }
            #endregion Constructor
            #region Properties
            public WorldObjectPedFlowNodeSpec NodeSpec
            {
                get
                {
                    return this.m_pNodeSpec;
                }
            }

            public Vector2 WorldLocation
            {
                get
                {
                    return this.m_vWorldLocation;
                }
            }

            public WorldObject_Walkable WorldObject_Walkable
            {
                get { return this.m_pWorldObject_Walkable; }
            }

            public WorldObjectPedFlowPathSpec PathSpec
            {
                get { return this.m_pPathSpec; }
            }

            public int PreviousStepIndex
            {
                get { return this.m_iPreviousStepIndex; }
            }

            public int HWeight
            {
                get { return this.m_iHueristicWeight; }
            }

            public int PoolIndex
            {
                get { return this.m_iPoolIndex; }

                set { this.m_iPoolIndex = value; }
            }
            #endregion Properties

            /// <summary>
            /// Lists the step's node ID and, when a path led here, the IDs of every node on that
            /// path.
            /// </summary>
            public override string ToString()
            {
                if (PathSpec == null)
                {
                    return string.Format("Search step @ node \"{0}\"", NodeSpec.ID);
                }

                StringBuilder builder = Text.GetSharedStringBuilder();
                builder.Append("Search step @ node \"").Append(NodeSpec.ID).Append("\" Paths : ");

                WorldObjectPedFlowNodeSpec[] aryNodes = PathSpec.Nodes;
                for (int i = 0, iLen = aryNodes.Length; i < iLen; i++)
                {
                    builder.Append(aryNodes[i].ID + " , ");
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Object search node: a walkable object, the pool index of the step it was reached from
        /// (-1 for the start) and the running weight total.
        /// </summary>
        private struct ObjectSearchStep : PoolInterface<ObjectSearchStep>
        {
            #region Class Variables
            private WorldObject_Walkable m_pWorldObject_Walkable;
            private int m_iPreviousStepIndex;
            private int m_iHueristicWeight;
            private int m_iPoolIndex;
            #endregion
            #region Constructor

            public ObjectSearchStep(WorldObject_Walkable pWorldObject_Walkable, int iPreviousStepIndex, int iHWeight)
            {
                m_pWorldObject_Walkable = pWorldObject_Walkable;
                m_iPreviousStepIndex = iPreviousStepIndex;
                m_iHueristicWeight = iHWeight;
                this.m_iPoolIndex = -1;
            }
            #endregion Constructor
            #region Properties
            public WorldObject_Walkable WorldObject_Walkable
            {
                get { return this.m_pWorldObject_Walkable; }
            }

            public int PreviousStepIndex
            {
                get { return this.m_iPreviousStepIndex; }
            }

            public int HWeight
            {
                get { return this.m_iHueristicWeight; }
            }

            public int PoolIndex
            {
                get { return this.m_iPoolIndex; }

                set { this.m_iPoolIndex = value; }
            }
            #endregion Properties

            /// <summary>
            /// Reads the predecessor from the object pool, so the text is only meaningful while the
            /// search that created the step is live, before ResetPathfinding recycles the slots.
            /// </summary>
            public override string ToString()
            {
                Vector2i curLoc = m_pWorldObject_Walkable.GridLocation;
                if (m_iPreviousStepIndex != -1)
                {
                    Vector2i prevLoc = PersonPathfinding.s_pool_tObjectSearchSteps.GetStructValues(m_iPreviousStepIndex).WorldObject_Walkable.GridLocation;
                    return string.Format("Object at ({0}, {1}) connected to Object at ({2}, {3})", curLoc.x, curLoc.y, prevLoc.x, prevLoc.y);
                }
                return string.Format("Initial step, object at ({0}, {1})", curLoc.x, curLoc.y);
            }
        }

        /// <summary>
        /// One entry of a finished pedestrian route handed back to callers. It holds the world
        /// position to walk to, the node spec and object it belongs to, and whether the path
        /// segment it came from is marked as crossing a road.
        /// </summary>
        public struct PathStep
        {
            private Vector2 m_vDestination;
            private WorldObjectPedFlowNodeSpec m_pNodeSpec;
            private bool m_bCrossesRoad;
            private WorldObject_Walkable m_pWorldObject;

            public PathStep(Vector2 vEndingLocation, WorldObject_Walkable pWorldOject, WorldObjectPedFlowNodeSpec pNodeSpec, bool bCrossesRoad)
            {
                this.m_vDestination = vEndingLocation;
                this.m_pNodeSpec = pNodeSpec;
                this.m_bCrossesRoad = bCrossesRoad;
                this.m_pWorldObject = pWorldOject;
            }

            public Vector2 Destination
            {
                get { return this.m_vDestination; }
            }

            public WorldObjectPedFlowNodeSpec NodeSpec
            {
                get { return this.m_pNodeSpec; }
            }

            public bool CrossesRoad
            {
                get { return this.m_bCrossesRoad; }
            }

            public WorldObject_Walkable WorldObject_Walkable
            {
                get { return this.m_pWorldObject; }
            }
        }

        #region Class Variables
        /// <summary>
        /// Per-search state shared by the helper methods. Each public search overwrites it and
        /// ResetPathfinding clears the lists and distances, so only one search can be in progress
        /// at a time.
        /// </summary>
        private static PersonAI s_pAI;
        private static Vector2 s_vStartLocation;
        private static Vector2 s_vDestination;
        /// <summary>
        /// Closest point to the destination found so far in a pedestrian search, with the closest
        /// object as its counterpart in an object search. Both are judged by
        /// s_fCurrentClosestDistance and returned to callers when no path is found.
        /// </summary>
        private static Vector2 s_vClosestLocation;
        private static WorldObject_Walkable s_pClosestObjectToDestination;
        private static float s_fCurrentClosestDistance;
        /// <summary>
        /// Weight tables indexed by a walkable object's UniqueWalkableID cast to int; they stay
        /// null until Initialize runs.
        /// </summary>
        private static int[] s_ary_iPedestrianPathWeights;
        private static int[] s_ary_iObjectPathWeights;

        /// <summary>
        /// Steps of both searches are stored here and referenced by index, so a step's
        /// PreviousStepIndex chain stays valid only until its slot is recycled.
        /// </summary>
        private static StructPool<NodeSearchStep> s_pool_tNodeSearchSteps = new StructPool<NodeSearchStep>(INITIAL_NODE_SEARCH_STEPS);
        private static StructPool<ObjectSearchStep> s_pool_tObjectSearchSteps = new StructPool<ObjectSearchStep>(INITIAL_OBJECT_SEARCH_STEPS);
        /// <summary>
        /// Candidates still to expand, sorted by descending score; AddNewOpenStep inserts them and
        /// GetNextStepIndex takes them off the end.
        /// </summary>
        private static List<OpenStepData> s_lst_tOpenStepData = new List<OpenStepData>(INITIAL_OPENSTEP_CAPACITY);
        private static List<LocationData> s_lst_tLocationData = new List<LocationData>(INITIAL_LOCATIONDATA_CAPACITY);
        /// <summary>
        /// Pool indices of steps already popped from the open list, plus each search's first step.
        /// ResetPathfinding recycles these together with whatever remains open, which between them
        /// covers every step still registered.
        /// </summary>
        private static List<int> s_lst_iUsedStepIndecies = new List<int>(INITIAL_USEDSTEP_CAPACITY);

        #endregion Class Variables

        #region Help Methods

        /// <summary>
        /// Linear scan of s_lst_tLocationData for a location equal to vLocation. A match with a
        /// lower new score updates the stored score and returns the existing step index through
        /// iStepIndex. A match with an equal or higher score returns NotCloser. No match returns
        /// AddNewStep with iStepIndex left at -1. Example: with 40 stored at (2,3), a new 35 gives
        /// UpdateStep and a new 40 gives NotCloser. The open list entry for an updated step is not
        /// touched.
        /// </summary>
        private static LocationResolution ResolveLocationWeight(Vector2 vLocation, float fDistance, bool bObjectPath, out int iStepIndex)
        {
            iStepIndex = -1;
            int iLocationDataCount = s_lst_tLocationData.Count;

            for (int i = 0; i < iLocationDataCount; i++)
            {
                LocationData tData = s_lst_tLocationData[i];
                if (Math.SafeEquals(vLocation, tData.Location))
                {
                    // Location already in list of open steps. Check if new data is better.
                    if (fDistance < tData.Distance)
                    {
                        // LocationData is a struct, so the changed copy must be written back into
                        // the list.
                        tData.Distance = fDistance;
                        s_lst_tLocationData[i] = tData;
                        iStepIndex = tData.StepIndex;
                        return LocationResolution.UpdateStep;
                    }
                    else
                    {
                        return LocationResolution.NotCloser;
                    }


                }
            }

            return LocationResolution.AddNewStep;
        }

        /// <summary>
        /// Adds a new open step to the list using a insertion sort and and linear search that pushes 
        /// the most promising steps to the end of the list where they will first be checked
        /// </summary>
        private static void AddNewOpenStep(float fDistance, int iStepIndex)
        {

            OpenStepData tNewStepData = new OpenStepData(fDistance, iStepIndex);
            int iOpenListLength = s_lst_tOpenStepData.Count;

            // Try to insert it into the proper spot in the linear search list
            for (int i = 0; i < iOpenListLength; i++)
            {
                // Example: scores [50, 30, 20] plus a new 30 stops at index 1 and gives [50,
                // 30new, 30, 20]. A new 10 matches nothing and is appended at the end.
                if (tNewStepData.InsertTest(s_lst_tOpenStepData[i]))
                {
                    s_lst_tOpenStepData.Insert(i, tNewStepData);
                    return;
                }
            }

            s_lst_tOpenStepData.Add(tNewStepData);
        }

        #endregion Help Methods

        #region Public Methods

        /// <summary>
        /// Loads both weight tables from tuning data. This must run before any search, because the
        /// step builders index these arrays directly.
        /// </summary>
        public static void Initialize()
        {
            s_ary_iPedestrianPathWeights = JSONData.Get.Tuning_WB.AI.GetNodePathWeights();
            s_ary_iObjectPathWeights = JSONData.Get.Tuning_WB.AI.GetObjectPathWeights();
        }

        /// <summary>
        /// Convenience wrapper that appends one PathStep built from the same arguments.
        /// </summary>
        public static void AddPath(List<PathStep> lst_pathsList, Vector2 vEndingLocation, WorldObject_Walkable pWorldOject, WorldObjectPedFlowNodeSpec pNodeSpec, bool bCrossesRoad)
        {
            lst_pathsList.Add(new PathStep(vEndingLocation, pWorldOject, pNodeSpec, bCrossesRoad));
        }

        /// <summary>
        /// Finds a path from the current walkable object to the destination. If one can't be found it returns false and
        /// provides the nearest object to destination that it was able to route to by modifying the pClosestObjectToDest.
        /// </summary>
        public static bool TryCreateWalkableObjectPath(PersonAI pAI, WorldObject_Walkable pCurrentWalkable, WorldObject_Walkable pDestination, List<WorldObject_Walkable> lst_pWalkableObjects, out WorldObject_Walkable pClosestObjectToDest)
        {
            // The output list is cleared first, so callers get an empty list on failure.
            lst_pWalkableObjects.Clear();
            s_fCurrentClosestDistance = 0;
            s_pAI = pAI;
            ObjectSearchStep tEndStep;

            Vector2i vDest = pDestination.GridLocation;
            s_vDestination = new Vector2(vDest.x, vDest.y);
            s_pClosestObjectToDestination = pCurrentWalkable;
            Vector2i vStart = pCurrentWalkable.GridLocation;
            s_vStartLocation = new Vector2(vStart.x, vStart.y);
            Vector2i vDistance = pDestination.GridLocation - pCurrentWalkable.GridLocation;
            // The start object's own distance seeds the closest-so-far test, so
            // pClosestObjectToDest stays the start unless some neighbour is strictly nearer.
            // Example: 3 cells across and 2 down gives 50.
            s_fCurrentClosestDistance = (Mathf.Abs(vDistance.x) + Mathf.Abs(vDistance.y)) * DISTANCE_MULTIPLIER;


            ObjectSearchStep tFirstStep = new ObjectSearchStep(pCurrentWalkable, -1, 0);
            // The first step is registered and recorded as used here, since it never passes
            // through GetNextStepIndex. Its PoolIndex is set before expansion so its children link
            // back to it.
            tFirstStep.PoolIndex = s_pool_tObjectSearchSteps.RegisterStruct(tFirstStep);
            s_lst_iUsedStepIndecies.Add(tFirstStep.PoolIndex);
            AddObjectConnectionsToOpenList(tFirstStep);
            // If the open list is empty right away, tEndStep stays the start. When start and
            // destination are the same object the loop is skipped, giving a one-element path.
            tEndStep = tFirstStep;

            // Each pass pops the lowest-scoring candidate. The search ends when that candidate is
            // the destination or nothing is left to expand.
            while (s_lst_tOpenStepData.Count > 0 && tEndStep.WorldObject_Walkable != pDestination)
            {
                tEndStep = s_pool_tObjectSearchSteps.GetStructValues(GetNextStepIndex());

                if (tEndStep.WorldObject_Walkable == pDestination)
                {
                    break;
                }

                AddObjectConnectionsToOpenList(tEndStep);
            }

            // Set on both outcomes. On failure this is the object with the smallest scaled
            // Manhattan distance among all neighbours considered, or the start object if none was
            // nearer.
            pClosestObjectToDest = s_pClosestObjectToDestination;

            // This covers both an exhausted open list and one left empty by the first expansion;
            // in the second case tEndStep is still the first step.
            if (tEndStep.WorldObject_Walkable != pDestination)
            {
                ResetPathfinding(OBJECT_PATH);
                return false;
            }

            // Reconstruct path
            while (tEndStep.PreviousStepIndex != -1)
            {
                // Follows predecessor links from the destination toward the start. The first step
                // stops the loop because its PreviousStepIndex is -1, so the start object is
                // appended separately below.
                lst_pWalkableObjects.Add(tEndStep.WorldObject_Walkable);
                tEndStep = s_pool_tObjectSearchSteps.GetStructValues(tEndStep.PreviousStepIndex);
            }
            lst_pWalkableObjects.Add(pCurrentWalkable);

            // The list was built goal-first; reversing it gives start-to-destination order.
            lst_pWalkableObjects.Reverse();

            // Recycling happens only after reconstruction, because the walk above reads pooled
            // steps by index.
            ResetPathfinding(OBJECT_PATH);
            return true;
        }

        /// <summary>
        /// Finds a path from the current world object and the end location. If one can't be found returns false
        /// and provides the closest point to the destination that pathfinding was able to route to by modifying
        /// vClosestPointToDest.
        /// </summary>
        public static bool TryCreatePedestrianPath(PersonAI pAI, WorldObject_Walkable pStartingWorldObject, WorldObjectPedFlowNodeSpec pStartNodeSpec, Vector2 vEndLocation, List<PathStep> lst_pPaths, out Vector2 vClosestPointToDest)
        {
            lst_pPaths.Clear();
            s_pAI = pAI;
            s_vDestination = vEndLocation;

            Vector2 vStartLocation = Vector2.zero;

            // The start location depends on the kind of node the person is at; only point and
            // crossing specs are handled.
            if (pStartNodeSpec is WorldObjectPedFlowPointSpec)
            {
                WorldObjectPedFlowPointSpec pNode = pStartNodeSpec as WorldObjectPedFlowPointSpec;
                vStartLocation = pStartingWorldObject.LocalToWorld(pNode.GridLocation);
            }
            else if (pStartNodeSpec is WorldObjectPedFlowCrossingSpec)
            {
                WorldObjectPedFlowCrossingSpec pNode = pStartNodeSpec as WorldObjectPedFlowCrossingSpec;
                // A crossing's position is taken as the midpoint of its two grid locations,
                // converted to world space by the starting object.
                Vector2 vCrossingLocation = pStartingWorldObject.LocalToWorld((pNode.GridLocation1 + pNode.GridLocation2) * 0.5f);

                // If the person is on the defined crosswalk, make a path from the crossing location without
                // creating another step.
                if (!pStartingWorldObject.DoesActiveCrossingHaveAnActivePath(pNode.ID.id))
                {
                    // When the crossing has no active path on this object, the search starts
                    // instead from the object's point nearest the crossing midpoint, and that
                    // point replaces the start node spec.
                    WorldObjectPedFlowPointSpec pClosestNode = pStartingWorldObject.GetClosestPoint(vCrossingLocation);
                    pStartNodeSpec = pClosestNode;
                    vStartLocation = pStartingWorldObject.LocalToWorld(pClosestNode.GridLocation);
                }
                else
                {
                    vStartLocation = vCrossingLocation;
                }
            }
            else
            {
                // Any other node type runs no search and reports a zero closest point.
                vClosestPointToDest = Vector2.zero;
                return false;
            }

            // Already at the goal: a single step with no road crossing is returned before any
            // shared state is written, so no reset is needed.
            if (Math.SafeEquals(vStartLocation, vEndLocation))
            {
                lst_pPaths.Add(new PathStep(vEndLocation, pStartingWorldObject, pStartNodeSpec, false));
                vClosestPointToDest = vEndLocation;
                return true;
            }

            // Both are seeded with the start, so if no node gets nearer, the start is reported as
            // closest.
            s_vClosestLocation = s_vStartLocation = vStartLocation;

            // Determine the starting distance
            Vector2 vStart2D = vEndLocation - vStartLocation;
            // Example: start (0,0) and end (3,4) seed the closest distance at 70.
            s_fCurrentClosestDistance = (Mathf.Abs(vStart2D.x) + Mathf.Abs(vStart2D.y)) * DISTANCE_MULTIPLIER;

            // The first step has no path spec and predecessor -1. As in the object search, it is
            // marked used directly before expansion.
            NodeSearchStep tFirstStep = new NodeSearchStep(pStartNodeSpec, vStartLocation, pStartingWorldObject, null, -1, 0);
            tFirstStep.PoolIndex = s_pool_tNodeSearchSteps.RegisterStruct(tFirstStep);
            s_lst_iUsedStepIndecies.Add(tFirstStep.PoolIndex);
            AddPedFlowPathConnectionsToOpenList(tFirstStep);

            // tFirstStep is reused as the current step. After the loop it holds the last popped
            // step, or the first step if the first expansion queued nothing; the first step cannot
            // match the goal, because that case returned earlier.
            while (s_lst_tOpenStepData.Count > 0)
            {
                tFirstStep = s_pool_tNodeSearchSteps.GetStructValues(GetNextStepIndex());

                if (Math.SafeEquals(tFirstStep.WorldLocation, vEndLocation))
                {
                    break;
                }

                AddPedFlowPathConnectionsToOpenList(tFirstStep);
            }

            vClosestPointToDest = s_vClosestLocation;

            if (!Math.SafeEquals(tFirstStep.WorldLocation, vEndLocation))
            {
                ResetPathfinding(NODE_PATH);
                return false;
            }

            PathStep pPathStep;

            // Reconstruct path from step with lowest F + H score
            while (tFirstStep.PreviousStepIndex != -1)
            {
                // The loop stops at the first step, whose PathSpec is null, so every step read
                // here was made by TryToCreateNodeStep and carries the path that led to it.
                WorldObjectPedFlowNodeSpec[] aryNodes = tFirstStep.PathSpec.Nodes;

                // Only the path's interior nodes are emitted here, skipping its first and last
                // entries; the step's own location is added after them. Interior nodes that are
                // not point specs keep a zero destination.
                for (int i = 1; i < aryNodes.Length - 1; i++)
                {
                    WorldObjectPedFlowNodeSpec pNode = aryNodes[i];
                    Vector2 vLoc = Vector2.zero;

                    if (pNode is WorldObjectPedFlowPointSpec)
                    {
                        WorldObjectPedFlowPointSpec pPointSpec = pNode as WorldObjectPedFlowPointSpec;
                        vLoc = tFirstStep.WorldObject_Walkable.LocalToWorld(pPointSpec.GridLocation);
                    }

                    pPathStep = new PathStep(vLoc, tFirstStep.WorldObject_Walkable, pNode, tFirstStep.PathSpec.CrossesRoad);
                    lst_pPaths.Add(pPathStep);
                }

                // Uses the step's stored location, which may be a crossing location or a slightly
                // offset point rather than the node's own position.
                pPathStep = new PathStep(tFirstStep.WorldLocation, tFirstStep.WorldObject_Walkable, tFirstStep.NodeSpec, tFirstStep.PathSpec.CrossesRoad);
                lst_pPaths.Add(pPathStep);
                tFirstStep = s_pool_tNodeSearchSteps.GetStructValues(tFirstStep.PreviousStepIndex);
            }

            // Reset runs after reconstruction because the backward walk reads the pool. The
            // finished list is then reversed.
            ResetPathfinding(NODE_PATH);
            lst_pPaths.Reverse();

            return true;
        }


        #endregion Public Methods

        #region Main Pathfinding Methods

        /// <summary>
        /// Pops the last open entry, which has the smallest score, and records its index as used so
        /// ResetPathfinding will recycle it. Callers must check that the open list is not empty,
        /// since indexing at -1 throws.
        /// </summary>
        private static int GetNextStepIndex()
        {
            int iLastStepIndex = s_lst_tOpenStepData.Count - 1;
            OpenStepData tStepData = s_lst_tOpenStepData[iLastStepIndex];
            s_lst_tOpenStepData.RemoveAt(iLastStepIndex);
            int iStepIndex = tStepData.StepIndex;

            s_lst_iUsedStepIndecies.Add(iStepIndex);

            return iStepIndex;
        }

        /// <summary>
        /// Expands an object step. Each walkable object found at the grid location of one of its
        /// connected crossings becomes a candidate through TryToCreateStepForNeighborObject, and so
        /// does each road that RoadManager reports as connected when the step is a road. If none of
        /// them is added or improved, the step is offered to TryToRecycleStep.
        /// </summary>
        private static void AddObjectConnectionsToOpenList(ObjectSearchStep pCurrentSearchStep)
        {

            // Determine if the current object has any other connections
            bool bAllStepsFailed = true;
            for (int i = 0; i < pCurrentSearchStep.WorldObject_Walkable.ConnectedCrossings.Count; i++)
            {

                // ConnectedCrossings may hold null lists, which are skipped. Other entries list
                // the crossing data leading to neighbour objects.
                List<WorldObject_Walkable.CrossingData> lst_pCrossingDatas = pCurrentSearchStep.WorldObject_Walkable.ConnectedCrossings[i];
                if (lst_pCrossingDatas == null)
                {
                    continue;
                }

                for (int j = 0; j < lst_pCrossingDatas.Count; j++)
                {

                    WorldObject_Walkable.CrossingData tData = lst_pCrossingDatas[j];
                    // The neighbour is looked up by footprint at the stored grid location;
                    // anything there that is not walkable is ignored.
                    WorldObject pObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(tData.ObjectGridLocation);
                    WorldObject_Walkable pWalkable = pObject as WorldObject_Walkable;

                    if (pWalkable == null)
                    {
                        continue;
                    }

                    if (TryToCreateStepForNeighborObject(pWalkable, pCurrentSearchStep))
                    {
                        bAllStepsFailed = false;
                    }

                }
            }

            // Determine if the object is a road object with crosswalks. 
            if (pCurrentSearchStep.WorldObject_Walkable is RoadObject)
            {
                RoadObject pRoadObject = pCurrentSearchStep.WorldObject_Walkable as RoadObject;

                // Determine if the road has crosswalks connected at all
                foreach (RoadObject pRoad in RoadManager.Get.GetAllConnectedRoads(pRoadObject).Values)
                {
                    // Connected roads are candidates even without a crossing entry.
                    if (TryToCreateStepForNeighborObject(pRoad, pCurrentSearchStep))
                    {
                        bAllStepsFailed = false;
                    }
                }
            }

            if (bAllStepsFailed)
            {
                TryToRecycleStep(pCurrentSearchStep.PoolIndex, OBJECT_PATH);
            }
        }

        /// <summary>
        /// Scores one neighbour object and queues or improves its step. Returns false when the
        /// neighbour sits at the search's start location or already has an equal or better score.
        /// Returns true when a step was added or an existing one was rewritten.
        /// </summary>
        private static bool TryToCreateStepForNeighborObject(WorldObject_Walkable pWorldObject, ObjectSearchStep pCurrentStep)
        {
            Vector2 vWorldLocation = pWorldObject.GridLocation.ToV2();

            if (Math.SafeEquals(vWorldLocation, s_vStartLocation))
            {
                return false;
            }
            int iHWeight = 1;

            // If the object we are trying to enter is our home, keep the base weight
            BuildingObject pBuilding = pWorldObject as BuildingObject;
            // The weight is 1 only for a building this person can enter as home; every other
            // object takes its entry in the object weight table.
            if ((pBuilding == null) || !s_pAI.CanEnterHome(pBuilding))
            {
                iHWeight = s_ary_iObjectPathWeights[(int)pWorldObject.UniqueWalkableID];
            }

            // Determine the H distance
            Vector2 v2Distance = s_vDestination - vWorldLocation;

            // Update the closest distance if it is called for
            float fManhattanDistance = (Mathf.Abs(v2Distance.x) + Mathf.Abs(v2Distance.y)) * DISTANCE_MULTIPLIER;
            // Strict comparison, so among equally near objects the first one found is kept.
            if (fManhattanDistance < s_fCurrentClosestDistance)
            {
                s_fCurrentClosestDistance = fManhattanDistance;
                s_pClosestObjectToDestination = pWorldObject;
            }

            int iStepWeight = pCurrentStep.HWeight + iHWeight;
            // Score is the scaled distance plus the running weight. Example: parent weight 3 and
            // table weight 2, with the neighbour 2 across and 1 down from the goal, gives 30 + 5 =
            // 35.
            float fDistance = fManhattanDistance + (iStepWeight);

            int iIndex;
            LocationResolution eResolution = ResolveLocationWeight(vWorldLocation, fDistance, OBJECT_PATH, out iIndex);

            // Don't add to the open list if we don't have to
            if (eResolution == LocationResolution.NotCloser)
            {
                return false;
            }

            // The new step records the current step's pool index as its predecessor, so an
            // UpdateStep re-parents the location onto whichever step reached it more cheaply.
            ObjectSearchStep tNewStep = new ObjectSearchStep(pWorldObject, pCurrentStep.PoolIndex, iStepWeight);

            if (eResolution == LocationResolution.AddNewStep)
            {
                // A new location gets a pool slot, an open list entry and a location record that
                // share the same score and index; the capacity checks run only under DEBUG_PATH.
                int iStepIndex = s_pool_tObjectSearchSteps.RegisterStruct(tNewStep);
                AddNewOpenStep(fDistance, iStepIndex);
                s_lst_tLocationData.Add(new LocationData(vWorldLocation, fDistance, iStepIndex));
                CheckOpenStepCapacity();
                CheckLocationDataCapacity();
            }
            else if (eResolution == LocationResolution.UpdateStep)
            {
                // Update the step in the pool for retrieval later
                tNewStep.PoolIndex = iIndex;
                // The rewritten step keeps the existing slot index, so the open list entry and the
                // location record still point to it.
                s_pool_tObjectSearchSteps.UpdatePoolStruct(iIndex, tNewStep);
            }


            return true;
        }

        /// <summary>
        /// Returns every step of the finished search to the pool chosen by bObjectPath, then clears
        /// the open list, the location records and the closest-distance state. It must be called
        /// with the same flag as the search that registered the steps, because the two pools are
        /// separate.
        /// </summary>
        private static void ResetPathfinding(bool bObjectPath)
        {
            int iUsedStepCount = s_lst_iUsedStepIndecies.Count;

            for (int i = 0; i < iUsedStepCount; i++)
            {
                if (bObjectPath)
                {
                    s_pool_tObjectSearchSteps.RecycleStruct(s_lst_iUsedStepIndecies[i]);
                }
                else
                {
                    s_pool_tNodeSearchSteps.RecycleStruct(s_lst_iUsedStepIndecies[i]);
                }
            }
            s_lst_iUsedStepIndecies.Clear();

            // Steps still waiting in the open list were never popped, so they are not in the used
            // list and are recycled here instead.
            iUsedStepCount = s_lst_tOpenStepData.Count;
            for (int i = 0; i < iUsedStepCount; i++)
            {
                if (bObjectPath)
                {
                    s_pool_tObjectSearchSteps.RecycleStruct(s_lst_tOpenStepData[i].StepIndex);
                }
                else
                {
                    s_pool_tNodeSearchSteps.RecycleStruct(s_lst_tOpenStepData[i].StepIndex);
                }
            }
            s_lst_tOpenStepData.Clear();
            s_lst_tLocationData.Clear();
            // s_vDestination and s_pAI are left as they are; each search sets them before use.
            s_vStartLocation.x = s_vStartLocation.y = s_vClosestLocation.x = s_vClosestLocation.y = 0;
            s_fCurrentClosestDistance = 0;
        }


        #endregion Methods

        #region Help Methods
        /// <summary>
        /// Gathers candidate flow paths for a node step, then hands each one to
        /// TryToCreateNewStepsFromNode. At a crossing node, paths come from each neighbour object
        /// joined at that crossing, starting at the neighbour's matching crossing node. At any
        /// other node, paths start from that node on the current object. If no candidate is added
        /// or improved, the step is offered for recycling.
        /// </summary>
        private static void AddPedFlowPathConnectionsToOpenList(NodeSearchStep pCurrentSearchStep)
        {
            // A new list is made for each expansion; NewPathData keeps each path paired with the
            // object that owns it.
            List<NewPathData> lst_pNewSteps = new List<NewPathData>();
            int iNewStepCount;

            WorldObject_Walkable pWalkableObject = null;
            WorldObjectPedFlowNodeSpec pNodeSpec = pCurrentSearchStep.NodeSpec;

            // If the step isn't at a crossing spec then add paths from the current location
            if (pNodeSpec is WorldObjectPedFlowCrossingSpec)
            {
                WorldObjectPedFlowCrossingSpec pCrossingSpec = pNodeSpec as WorldObjectPedFlowCrossingSpec;

                // Look for paths from other path specs
                if (pCurrentSearchStep.WorldObject_Walkable.HasConnectedCrossing(pCrossingSpec.ID.id))
                {
                    // Each crossing data entry gives a neighbour object's grid location and the ID
                    // of the crossing on that neighbour that this crossing meets.
                    List<WorldObject_Walkable.CrossingData> lst_pCrossings
                        = pCurrentSearchStep.WorldObject_Walkable.GetCrossingDataForCrossingSpec(pCrossingSpec.ID.id);

                    for (int i = 0; i < lst_pCrossings.Count; i++)
                    {
                        WorldObject_Walkable.CrossingData tData = lst_pCrossings[i];
                        pWalkableObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(tData.ObjectGridLocation) as WorldObject_Walkable;
                        if (pWalkableObject == null)
                        {
                            continue;
                        }

                        // Crossing specs will only have one connection
                        List<WorldObjectPedFlowPathSpec> lst_pPaths = pWalkableObject.GetActivePathsFromStartingNode(new WorldObjectPedFlowNodeSpec.NodeID(tData.NeighborCrossingID, WorldObjectPedFlowNodeSpec.Type.Crossing));
                        iNewStepCount = lst_pPaths.Count;
                        for (int j = 0; j < iNewStepCount; j++)
                        {
                            lst_pNewSteps.Add(new NewPathData(pWalkableObject, lst_pPaths[j]));
                        }
                    }
                }
                else
                {
                    // A crossing with no connection ends the expansion without the recycle check.
                    // The step is still freed later by ResetPathfinding, which finds it in the
                    // used list.
                    return;
                }
            }
            else
            {
                pWalkableObject = pCurrentSearchStep.WorldObject_Walkable;

                List<WorldObjectPedFlowPathSpec> lst_pPaths = pWalkableObject.GetActivePathsFromStartingNode(pNodeSpec.ID);
                iNewStepCount = lst_pPaths.Count;

                for (int i = 0; i < iNewStepCount; i++)
                {
                    // Add the current walkable because even if there isn't a path from the neighbor
                    // we won't find it from the current one.
                    lst_pNewSteps.Add(new NewPathData(pWalkableObject, lst_pPaths[i]));
                }
            }

            // Determine if we should recycle this step
            bool bAllStepsFailed = true;
            iNewStepCount = lst_pNewSteps.Count;

            for (int i = 0; i < iNewStepCount; i++)
            {
                NewPathData tData = lst_pNewSteps[i];

                if (TryToCreateNewStepsFromNode(tData.pPathSpec, tData.pWalkableObject, pCurrentSearchStep))
                {
                    bAllStepsFailed = false;
                }
            }

            if (bAllStepsFailed)
            {
                TryToRecycleStep(pCurrentSearchStep.PoolIndex, NODE_PATH);
            }
        }

        /// <summary>
        /// Turns one flow path into candidate steps at its ending node. A point ending yields one
        /// world location on the path's object. A connected crossing ending yields one candidate at
        /// each crossing location listed for it. An unconnected crossing or any other node type
        /// yields none. Returns true if any candidate was added or improved.
        /// </summary>
        private static bool TryToCreateNewStepsFromNode(WorldObjectPedFlowPathSpec pPath, WorldObject_Walkable pPathObject, NodeSearchStep tCurrentStep)
        {
            WorldObjectPedFlowNodeSpec tPotentialNode = pPath.EndingNode;
            Vector2 vNextLocation;
            bool bHadActiveStep = false;

            if (tPotentialNode is WorldObjectPedFlowPointSpec)
            {
                WorldObjectPedFlowPointSpec pNode = tPotentialNode as WorldObjectPedFlowPointSpec;
                vNextLocation = pPathObject.LocalToWorld(pNode.GridLocation);

                // If the next node is the same as the current the pathfinding algorithm will break. 
                // For now just offset it so that way we get similar results without 
                // rewiriting how the algorithm works
                if (Math.SafeEquals(vNextLocation, tCurrentStep.WorldLocation))
                {
                    vNextLocation = vNextLocation + new Vector2(0.01f, 0.1f);
                }

                if (TryToCreateNodeStep(vNextLocation, pPath, pPathObject, tCurrentStep))
                {
                    bHadActiveStep = true;
                }

            }
            else if (tPotentialNode is WorldObjectPedFlowCrossingSpec)
            {
                WorldObjectPedFlowCrossingSpec pNode = tPotentialNode as WorldObjectPedFlowCrossingSpec;

                // Determine if this crossing is connected. If it isn't then don't add any more steps
                if (pPathObject.HasConnectedCrossing(pNode.ID.id))
                {
                    List<WorldObject_Walkable.CrossingData> lst_pData = pPathObject.GetCrossingDataForCrossingSpec(pNode.ID.id);
                    int iCrossingCount = lst_pData.Count;

                    for (int i = 0; i < iCrossingCount; i++)
                    {
                        // Each step created here shares the same path and crossing node spec but
                        // has its own world location, so each one is checked against the location
                        // records separately.
                        vNextLocation = lst_pData[i].CrossingLocation;
                        if (TryToCreateNodeStep(vNextLocation, pPath, pPathObject, tCurrentStep))
                        {
                            bHadActiveStep = true;
                        }
                    }
                }
            }

            return bHadActiveStep;
        }

        /// <summary>
        /// Scores one candidate location reached by pPath on pPathObject. It mirrors
        /// TryToCreateStepForNeighborObject, but uses the pedestrian weight table and tracks the
        /// closest point instead of the closest object. The new step's node spec is the path's
        /// ending node, which tells the next expansion whether it stands on a crossing or a point.
        /// </summary>
        private static bool TryToCreateNodeStep(Vector2 vNextLocation, WorldObjectPedFlowPathSpec pPath, WorldObject_Walkable pPathObject, NodeSearchStep tCurrentStep)
        {
            // The start location is never queued. The first step has no location record, so
            // without this check the start could be added again as a new step.
            if (Math.SafeEquals(vNextLocation, s_vStartLocation))
            {
                return false;
            }

            WorldObjectPedFlowNodeSpec tNodeSpec = pPath.EndingNode;
            int iHWeight = 1;

            // If the object is the home for this person, keep the base weight.
            BuildingObject pBuilding = pPathObject as BuildingObject;
            // As in the object search, weight 1 applies only to a building this person can enter
            // as home.
            if ((pBuilding == null) || !s_pAI.CanEnterHome(pBuilding))
            {
                iHWeight = s_ary_iPedestrianPathWeights[(int)pPathObject.UniqueWalkableID];
            }

            // Determine the H distance
            Vector2 v2Distance = s_vDestination - vNextLocation;
            float fManhattanDistance = (Mathf.Abs(v2Distance.x) + Mathf.Abs(v2Distance.y)) * DISTANCE_MULTIPLIER;

            // Update the closest distance if it is called for
            if (fManhattanDistance < s_fCurrentClosestDistance)
            {
                // Strictly nearer only, so the first of several equally near points is the one
                // reported.
                s_vClosestLocation = vNextLocation;
                s_fCurrentClosestDistance = fManhattanDistance;
            }

            int iStepWeight = tCurrentStep.HWeight + iHWeight;

            float fDistance = fManhattanDistance + iStepWeight;

            int iIndex;
            LocationResolution eResolution = ResolveLocationWeight(vNextLocation, fDistance, NODE_PATH, out iIndex);

            // Don't add to the open list if we don't have to
            if (eResolution == LocationResolution.NotCloser)
            {
                return false;
            }

            // pPath is kept on the step so that reconstruction can emit its interior nodes.
            NodeSearchStep tNewStep = new NodeSearchStep(tNodeSpec, vNextLocation, pPathObject, pPath, tCurrentStep.PoolIndex, iStepWeight);

            if (eResolution == LocationResolution.AddNewStep)
            {
                int iStepIndex = s_pool_tNodeSearchSteps.RegisterStruct(tNewStep);
                AddNewOpenStep(fDistance, iStepIndex);
                s_lst_tLocationData.Add(new LocationData(vNextLocation, fDistance, iStepIndex));
            }
            else if (eResolution == LocationResolution.UpdateStep)
            {
                // Update the step in the pool for retrieval later
                tNewStep.PoolIndex = iIndex;
                s_pool_tNodeSearchSteps.UpdatePoolStruct(iIndex, tNewStep);
            }

            return true;
        }

        /// <summary>
        /// Frees a step that produced no candidates, unless a location record still names its
        /// index. Records persist until ResetPathfinding, and every step made by the neighbour and
        /// node builders has one, so within a search only the first step can be freed here. The
        /// index is removed from the used list first so ResetPathfinding does not recycle it a
        /// second time.
        /// </summary>
        private static void TryToRecycleStep(int iStepIndex, bool bObjectPath)
        {
            int iPositionCount = s_lst_tLocationData.Count;
            for (int i = 0; i < iPositionCount; i++)
            {
                if (s_lst_tLocationData[i].StepIndex == iStepIndex)
                {
                    return;
                }
            }

            s_lst_iUsedStepIndecies.Remove(iStepIndex);

            if (bObjectPath)
            {
                s_pool_tObjectSearchSteps.RecycleStruct(iStepIndex);
            }
            else
            {
                s_pool_tNodeSearchSteps.RecycleStruct(iStepIndex);
            }
        }
        #endregion Help Methods

        #region Debug Methods

        /// <summary>
        /// Walks a step's predecessor chain back to the first step. Like every DEBUG_PATH method,
        /// calls to it are dropped unless that symbol is defined.
        /// </summary>
        [Conditional("DEBUG_PATH")]
        private static void VerifyObjectPathIntact(ObjectSearchStep tSearchStep)
        {
            int iMaxDepth = s_lst_iUsedStepIndecies.Count;
            int iCount = 0;

            while (tSearchStep.PreviousStepIndex != -1)
            {
                ++iCount;
                tSearchStep = s_pool_tObjectSearchSteps.GetStructValues(tSearchStep.PreviousStepIndex);
            }

        }

        [Conditional("DEBUG_PATH")]
        private static void VerifyNodePathIntact(NodeSearchStep tSearchStep)
        {
            int iMaxDepth = s_lst_iUsedStepIndecies.Count;
            int iCount = 0;

            while (tSearchStep.PreviousStepIndex != -1)
            {
                ++iCount;
                tSearchStep = s_pool_tNodeSearchSteps.GetStructValues(tSearchStep.PreviousStepIndex);
            }

        }

        [Conditional("DEBUG_PATH")]
        private static void TestOpenList(int iStepIndex)
        {
            int iOpenStepDataLength = s_lst_tOpenStepData.Count;

            for (int i = 0; i < iOpenStepDataLength; i++)
            {
            }
        }

        /// <summary>
        /// Called after each new object step; the call is dropped entirely when DEBUG_PATH is not
        /// defined.
        /// </summary>
        [Conditional("DEBUG_PATH")]
        private static void CheckOpenStepCapacity()
        {
        }

        [Conditional("DEBUG_PATH")]
        private static void CheckLocationDataCapacity()
        {
        }

        [Conditional("DEBUG_PATH")]
        private static void CheckUsedStepCapacity()
        {
        }
        #endregion Debug Methods
        /// <summary>
        /// Pairs a flow path with the walkable object that owns it, so paths gathered from the
        /// current object and from neighbours across a crossing go through one loop.
        /// </summary>
        private struct NewPathData
        {
            public WorldObject_Walkable pWalkableObject;
            public WorldObjectPedFlowPathSpec pPathSpec;

            public NewPathData(WorldObject_Walkable pWalkableObject, WorldObjectPedFlowPathSpec pPathSpec)
            {
                this.pWalkableObject = pWalkableObject;
                this.pPathSpec = pPathSpec;
            }
        }
    }
}
