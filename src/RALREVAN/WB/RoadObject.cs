/*
 * Models one road tile as a walkable world object that owns the tile's view, its traffic point
 * data and a pedestrian flow graph built from the road's connection flags and size. Both
 * constructors and UpdateRoadSpec follow the same sequence: create the road view, create or adopt
 * traffic data, then rebuild the ped flow spec. The data constructor and UpdateRoadSpec then also
 * call UpdateCrosswalks. CreatePedFlowSpec picks one of the corner builders or the non-corner
 * builder. Each builder registers sidewalk points first and then looks them up by ID to wire paths
 * and crossing specs, so registration must come before lookup. UpdateCrosswalks visits
 * neighbouring roads and decides which of two views draws a shared crosswalk.
 */
using System.Collections.Generic;
using RALREVAN.Util;
using UnityEngine;
using Math = RALREVAN.Util.Math;

namespace RALREVAN.WB
{
    /// <summary>
    /// Road tile that reports itself as always walkable and keeps its pedestrian graph in
    /// m_pRoadObjectPedFlowSpec. Subclasses can refuse paths through ShouldCreateTwoWayPath and
    /// adjust points after each rebuild through RetroactivelyUpdatePoints.
    /// </summary>
    public class RoadObject : WorldObject_Walkable
    {
        // Point IDs of the extra sidewalk points where a corner curve starts and ends
        private const int c_iPointID_CornerCurve_Vertical = 7;
        /// <summary>
        /// Tags the curve point offset on x when the replaced corner is SW or SE, which happens for
        /// NE-type and NW-type corners.
        /// </summary>
        private const int c_iPointID_CornerCurve_South = 6;
        /// <summary>
        /// Tags the curve point offset on x when the replaced corner is NW or NE, which happens for
        /// SE-type and SW-type corners. These values go through the same ID argument of
        /// CreateWorldObjectPedFlowPointSpec as the (int) SidewalkCorners values of plain corner
        /// points, so they share one key space.
        /// </summary>
        private const int c_iPointID_CornerCurve_North = 4;

        /// <summary>
        /// Traffic point data sized from the road size. It is null until a constructor body assigns
        /// it, which is why SetGridLocationAndFlipStatus checks it before use.
        /// </summary>
        private TrafficPointData m_pTrafficData;

        /// <summary>
        /// Pedestrian flow graph for this tile. CreatePedFlowSpec replaces the whole object on
        /// every rebuild, so a reference taken earlier keeps pointing at the previous graph.
        /// </summary>
        protected WorldObjectPedFlowSpec m_pRoadObjectPedFlowSpec;

        /// <summary>
        /// Builds a new road from a spec. InitializeObject must run first because Spec reads
        /// BaseSpec, and the view, the traffic data and the ped flow spec are all derived from
        /// Spec. Unlike the data constructor, this one does not call UpdateCrosswalks.
        /// </summary>
        public RoadObject(WorldObjectSpec pSpec)
        {
            InitializeObject(pSpec);
            BaseView = WorldObjectFactory.Get.CreateRoadView(Spec);

            // Traffic data here is always freshly sized from the spec; any other data has to be
            // assigned through TrafficPoints afterwards.
            m_pTrafficData = new TrafficPointData(RoadManager.Get.GetRoadSizeFromWorldObjectSpec(Spec));

            // Ped Flow
            CreatePedFlowSpec();
        }

        /// <summary>
        /// Rebuilds a road from saved data. By the time this body runs, the base constructor must
        /// have set BaseSpec, because every following step reads Spec.
        /// </summary>
        public RoadObject(int iMode, WorldObjectData pData) : base(iMode, pData)
        {
            BaseView = WorldObjectFactory.Get.CreateRoadView(Spec);

            // Create new, as we don't save for now
            m_pTrafficData = new TrafficPointData(RoadManager.Get.GetRoadSizeFromWorldObjectSpec(Spec));

            // Ped Flow
            CreatePedFlowSpec();
            // Runs last because it reads this road's view and its neighbours' views, and it may
            // create or remove crosswalks on both.
            UpdateCrosswalks();
        }

        public RoadSpec Spec
        {
            // Direct cast: it throws InvalidCastException when BaseSpec is a non-road spec and
            // yields null when BaseSpec is null.
            get { return (RoadSpec) BaseSpec; }
        }

        public TrafficPointData TrafficPoints
        {
            get { return m_pTrafficData; }
            // Stores the assigned object as is. Unlike SetGridLocationAndFlipStatus, it does not
            // call SetPointLocations, so the assigned data is not repositioned here.
            set { m_pTrafficData = value; }
        }

        public override WorldObjectPedFlowSpec PedFlowSpec
        {
            // Returns the graph built by the most recent CreatePedFlowSpec call.
            get { return m_pRoadObjectPedFlowSpec; }
        }

        public override UniqueWalkableObjectID UniqueWalkableID
        {
            // The same identifier is reported for every road, whatever its spec or connections.
            get { return UniqueWalkableObjectID.RoadObject; }
        }

        public override void Destroy()
        {
            // Crossings tied to this road are torn down while the object is still fully set up,
            // before base.Destroy runs.
            DestroyConnectedCrossings(false);

            base.Destroy();
        }

        public override void SetGridLocationAndFlipStatus(Vector2i vGridLocation, bool bFlipped)
        {
            // Base runs first. The stored traffic points are then repositioned from the new
            // vGridLocation and this object.
            base.SetGridLocationAndFlipStatus(vGridLocation, bFlipped);

            // Update the points we store
            if (m_pTrafficData != null)
            {
                m_pTrafficData.SetPointLocations(vGridLocation, this);
            }
        }

        public override bool IsCurrentlyWalkable()
        {
            // Roads report walkable unconditionally, whatever their spec or neighbours.
            return true;
        }

        /// <summary>
        /// Switches this road to another spec in place. It records the old ID key, changes the
        /// spec, notifies the manager, rebuilds the view, re-places the object, adopts or creates
        /// traffic data, and finally rebuilds ped flow and crosswalks. A null pTrafficPointData
        /// means new default data sized from the new spec.
        /// </summary>
        public virtual void UpdateRoadSpec(RoadSpec pRoadSpec_ToUpdateFrom, TrafficPointData pTrafficPointData)
        {
            // Both values are read before ChangeObjectSpec so the manager is told the identity the
            // object had before the change; reading them afterwards would report the new one.
            string sUniqueWorldObjectIDPrefix = Spec.UniqueWorldObjectID;
            int iOldObjectID_Instance = ObjectID_Instance;

            ChangeObjectSpec(pRoadSpec_ToUpdateFrom);

            // Notify manager
            WorldObjectManager.Get.Notify_WorldObjectUpdatedUniqueWorldObjectID(sUniqueWorldObjectIDPrefix,
                iOldObjectID_Instance, this);

            // Create new view
            BaseView.Destroy();
            // The previous view is destroyed just above, and the replacement is built from the new
            // Spec.
            BaseView = WorldObjectFactory.Get.CreateRoadView(Spec);

            // Force object to refresh
            WorldObjectManager.Get.MoveExistingWorldObjectToNewLocation(this, GridLocation, Flipped);

            // Update traffic
            if (pTrafficPointData == null)
            {
                // No traffic data was supplied, so new data is sized by the new spec's road size.
                m_pTrafficData = new TrafficPointData(RoadManager.Get.GetRoadSizeFromWorldObjectSpec(Spec));
            }
            else
            {
                // Adopted as is, without SetPointLocations. The
                // MoveExistingWorldObjectToNewLocation call above ran while the previous data was
                // still in m_pTrafficData.
                m_pTrafficData = pTrafficPointData;
            }

            // Ped flow
            CreatePedFlowSpec();
            // Crosswalks are refreshed only after the new ped flow spec exists.
            UpdateCrosswalks();

            // Update
            UpdateCachedWorldGridLocations(true);
        }

        /// <summary>
        /// Reports whether eSpecConnections exactly equals one of the four corner patterns held by
        /// RoadDataManager. The out value is that same pattern, or SpecConnections.None when
        /// nothing matches. Equality is exact, so a flag set with an extra bit is not a corner.
        /// Checks run NE, SE, SW, NW and stop at the first match.
        /// </summary>
        public bool IsCorner(SpecConnections eSpecConnections, out SpecConnections eSpecConnection_CornerType)
        {
            // Corner?
            if (eSpecConnections == RoadDataManager.Get.SpecConnection_CornerWithNEConnections)
            {
                eSpecConnection_CornerType = RoadDataManager.Get.SpecConnection_CornerWithNEConnections;
                return true;
            }

            if (eSpecConnections == RoadDataManager.Get.SpecConnection_CornerWithSEConnections)
            {
                eSpecConnection_CornerType = RoadDataManager.Get.SpecConnection_CornerWithSEConnections;
                return true;
            }

            if (eSpecConnections == RoadDataManager.Get.SpecConnection_CornerWithSWConnections)
            {
                eSpecConnection_CornerType = RoadDataManager.Get.SpecConnection_CornerWithSWConnections;
                return true;
            }

            if (eSpecConnections == RoadDataManager.Get.SpecConnection_CornerWithNWConnections)
            {
                eSpecConnection_CornerType = RoadDataManager.Get.SpecConnection_CornerWithNWConnections;
                return true;
            }

            eSpecConnection_CornerType = SpecConnections.None;
            return false;
        }

        public override WorldObjectArtSpec GetArtSpec()
        {
            // A road without a spec has no art. Otherwise the spec's default art is used, whatever
            // the connections.
            if (BaseSpec == null)
            {
                return null;
            }

            return BaseSpec.DefaultArtSpec;
        }

        /// <summary>
        /// Walks every connection valid for this road size. For each one this road actually has and
        /// that passes ShouldCreateTwoWayPath, it reconciles the crosswalk with the neighbour on
        /// that side. Sides the road lacks are skipped, so their crosswalks are left as they are.
        /// </summary>
        public void UpdateCrosswalks()
        {
            SpecConnections eConnections = RoadManager.Get.GetSpecConnectionFlags(Spec);
            RoadSize eRoadSize = RoadManager.Get.GetRoadSizeFromWorldObjectSpec(Spec);
            // A small road counts as an intersection when more than two connection bits are set. A
            // T junction (3 bits) or a crossroads (4 bits) qualifies; a straight piece or a bend
            // (2 bits) does not. Larger roads are never treated as intersections here.
            bool bIsSmallIntersection = eRoadSize == RoadSize.Small && Math.NumberOfSetBits((int) eConnections) > 2;

            foreach (SpecConnections eConnection in RoadManager.Get.GetConnectionsForSize(eRoadSize))
            {
                // Only check for this road (avoids duplication)
                if (eConnections.HasFlags(eConnection) && ShouldCreateTwoWayPath(eConnection, true))
                {
                    // Each call may change both this road's view and the neighbour's view.
                    UpdateCrosswalk(eConnection, bIsSmallIntersection);
                }
            }
        }

        /// <summary>
        /// Hook deciding whether a path is built for a connection; the base version always allows
        /// it. It gates crosswalk updates (with bCrossesRoad true) and the sidewalk paths in
        /// CreateTwoWayPathForRoad. UpdateCrosswalk also asks the neighbour's override.
        /// </summary>
        protected virtual bool ShouldCreateTwoWayPath(SpecConnections eConnection, bool bCrossesRoad)
        {
            return true;
        }

        /// <summary>
        /// Hook called at the end of every CreatePedFlowSpec, after all points, paths and crossings
        /// are registered, whatever the road size. The base version does nothing.
        /// </summary>
        protected virtual void RetroactivelyUpdatePoints()
        {
        }

        /// <summary>
        /// Rebuilds the ped flow graph from scratch. Only small roads get points. A corner with a
        /// positive tuned curve distance uses the piecewise linear or arc builder, chosen by
        /// UseLinearPiecewiseCurve; every other small road uses the non-corner builder. Other sizes
        /// end with the empty spec.
        /// </summary>
        private void CreatePedFlowSpec()
        {
            // A new spec object is created each time, so points from a previous build never carry
            // over.
            m_pRoadObjectPedFlowSpec = WorldObjectFactory.Get.CreateWorldObjectPedFlowSpec();

            // All are small for now
            // ReSharper disable once ConvertIfStatementToSwitchStatement
            RoadSize eRoadSize = RoadManager.Get.GetRoadSizeFromWorldObjectSpec(Spec);
            SpecConnections eConnections = RoadManager.Get.GetSpecConnectionFlags(Spec);
            // Only small roads get points; eConnections is read here and passed to whichever
            // builder runs.
            if (eRoadSize == RoadSize.Small)
            {
                SpecConnections eSpecConnection_CornerType = SpecConnections.None;
                // A distance of zero or less disables curved corners. Because of short-circuiting,
                // IsCorner is then not called, and corner roads fall through to the non-corner
                // builder with their four plain corner points.
                bool bHasControlPointDistance =
                    JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve > 0f;
                if (bHasControlPointDistance && IsCorner(eConnections, out eSpecConnection_CornerType))
                {
                    // Tuning chooses between the straight-chamfer variant and the arc variant.
                    // Both register the same points and the same crossing specs.
                    bool bUsePiecewiseLinear = JSONData.Get.Tuning_WB.Roads.Corners.UseLinearPiecewiseCurve;
                    if (bUsePiecewiseLinear)
                    {
                        CreatePedFlowSpec_Corner_PiecewiseLinear(eRoadSize, eConnections, eSpecConnection_CornerType);
                    }
                    else
                    {
                        CreatePedFlowSpec_Corner_PiecewiseArc(eRoadSize, eConnections, eSpecConnection_CornerType);
                    }
                }
                else
                {
                    CreatePedFlowSpec_NonCorner(eRoadSize, eConnections);
                }
            }

            // Runs even for roads that are not small, so an override can be handed a spec with no
            // points registered.
            RetroactivelyUpdatePoints();
        }

        /// <summary>
        /// Builds a corner graph from the corner point named by the corner type plus its two
        /// neighbouring corner points. The two neighbours are joined by one circular path, with the
        /// named corner as the location argument and the straight distance between the neighbours
        /// as the length argument. The named corner point gets no path here; it is reached only
        /// through the crossing specs built for its two sides.
        /// </summary>
        private void CreatePedFlowSpec_Corner_Circular(RoadSize eRoadSize, SpecConnections eConnections,
            SpecConnections eSpecConnection_CornerType)
        {
            Dictionary<SidewalkCorners, Vector2> dictSidewalkCorner_to_GridLocation =
                RoadDataManager.Get.GetSidewalkCorner_to_GridLocation(Spec.UniqueWorldObjectID_Prefix);

            // Read once per build; the same flag goes into each point's creation and into its
            // registration.
            bool bSpawnsPeds = CanSpawnPedestrians();

            if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithNEConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_NE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE], (int) SidewalkCorners.NE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW], (int) SidewalkCorners.NW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE], (int) SidewalkCorners.SE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE, bSpawnsPeds);

                // Straight-line length between the path's two end points; for example, ends at (1,
                // 3) and (3, 1) give sqrt(8), about 2.83.
                float fGridDistance = Vector2.Distance(pSpec_NW.GridLocation, pSpec_SE.GridLocation);
                Vector2 vCornerLocation = dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE];
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_CircularPath(pSpec_NW, pSpec_SE,
                    fGridDistance, vCornerLocation, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerNorth(eConnections);
                // The two sides of the corner type get the generic crossing specs. Those look up
                // the named corner and its neighbours by their SidewalkCorners IDs, all of which
                // were registered just above.
                CreateCrossingSpecs_NonCornerEast(eConnections);
            }
            else if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithSEConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_SE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE], (int) SidewalkCorners.SE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW], (int) SidewalkCorners.SW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE], (int) SidewalkCorners.NE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE, bSpawnsPeds);

                float fGridDistance = Vector2.Distance(pSpec_SW.GridLocation, pSpec_NE.GridLocation);
                Vector2 vCornerLocation = dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE];
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_CircularPath(pSpec_SW, pSpec_NE,
                    fGridDistance, vCornerLocation, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerSouth(eConnections);
                CreateCrossingSpecs_NonCornerEast(eConnections);
            }
            else if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithSWConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_SW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW], (int) SidewalkCorners.SW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE], (int) SidewalkCorners.SE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW], (int) SidewalkCorners.NW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW, bSpawnsPeds);

                float fGridDistance = Vector2.Distance(pSpec_NW.GridLocation, pSpec_SE.GridLocation);
                Vector2 vCornerLocation = dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW];
                // The path runs from SE to NW while fGridDistance was measured from NW to SE; the
                // distance is the same either way.
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_CircularPath(pSpec_SE, pSpec_NW,
                    fGridDistance, vCornerLocation, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerSouth(eConnections);
                // South and West look up SW, SE and NW, the three points this branch registered.
                CreateCrossingSpecs_NonCornerWest(eConnections);
            }
            else if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithNWConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_NW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW], (int) SidewalkCorners.NW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW], (int) SidewalkCorners.SW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE], (int) SidewalkCorners.NE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE, bSpawnsPeds);

                float fGridDistance = Vector2.Distance(pSpec_NE.GridLocation, pSpec_SW.GridLocation);
                Vector2 vCornerLocation = dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW];
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_CircularPath(pSpec_SW, pSpec_NE,
                    fGridDistance, vCornerLocation, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerNorth(eConnections);
                // North and West look up NW, NE and SW, the three points this branch registered.
                CreateCrossingSpecs_NonCornerWest(eConnections);
            }
        }

        /// <summary>
        /// Uses the same three plain points as the circular builder. The corner diagonally opposite
        /// the corner type is dropped and replaced by two curve points, each offset from it by the
        /// tuned distance along one axis toward an adjoining corner. Three straight two-way paths
        /// chain neighbour, curve point, curve point and the other neighbour into a chamfered bend.
        /// Each curve point also links to a crossing spec that covers one whole edge on the dropped
        /// corner's side.
        /// </summary>
        private void CreatePedFlowSpec_Corner_PiecewiseLinear(RoadSize eRoadSize, SpecConnections eConnections,
            SpecConnections eSpecConnection_CornerType)
        {
            Dictionary<SidewalkCorners, Vector2> dictSidewalkCorner_to_GridLocation =
                RoadDataManager.Get.GetSidewalkCorner_to_GridLocation(Spec.UniqueWorldObjectID_Prefix);

            bool bSpawnsPeds = CanSpawnPedestrians();

            if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithNEConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_NE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE], (int) SidewalkCorners.NE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW], (int) SidewalkCorners.NW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE], (int) SidewalkCorners.SE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE, bSpawnsPeds);

                // Example with tuned distance 0.5 and SW at (1, 1): the vertical curve point lands
                // at (1, 1.5) and the south curve point at (1.5, 1). The route NW, (1, 1.5), (1.5,
                // 1), SE therefore cuts the SW corner diagonally.
                Vector2 vSW = dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW];
                WorldObjectPedFlowPointSpec pSpec_SW_Prime =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vSW + new Vector2(0,
                            JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve),
                        c_iPointID_CornerCurve_Vertical, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW_Prime, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SW_PrimeB =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vSW + new Vector2(
                            JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve, 0),
                        c_iPointID_CornerCurve_South, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW_PrimeB, bSpawnsPeds);

                // Every path in this file is two-way with weight 1. The order neighbour, curve,
                // curve, neighbour keeps the chain continuous.
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NW, pSpec_SW_Prime, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW_Prime,
                    pSpec_SW_PrimeB, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW_PrimeB, pSpec_SE, 1);

                // Crossing graph
                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossEast =
                    new WorldObjectPedFlowCrossingSpec(3,
                        new Vector2(0, Spec.DefaultArtSpec.Size.y), new Vector2(0, 0));
                // Crossing ID 3 spans the full x = 0 edge from (0, height) to (0, 0). This is the
                // same ID and span the generic West builder uses for an unconnected side. It is
                // reached from the vertical curve point.
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossEast);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW_Prime,
                    pCrossingSpec_CrossEast, 1);

                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossNorth =
                    new WorldObjectPedFlowCrossingSpec(1,
                        new Vector2(Spec.DefaultArtSpec.Size.x, 0), new Vector2(0, 0));
                // Crossing ID 1 spans the full y = 0 edge from (width, 0) to (0, 0), reusing the
                // South side's base ID. It is reached from the south curve point.
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossNorth);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW_PrimeB,
                    pCrossingSpec_CrossNorth, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerNorth(eConnections);
                // Only the corner type's own two sides, North and East here, get generic crossing
                // specs. Those look up exactly the three plain points registered above, which is
                // why the dropped SW corner is never needed.
                CreateCrossingSpecs_NonCornerEast(eConnections);
            }
            else if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithSEConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_SE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE], (int) SidewalkCorners.SE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW], (int) SidewalkCorners.SW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE], (int) SidewalkCorners.NE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE, bSpawnsPeds);

                Vector2 vNW = dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW];
                // Mirror of the NE case for the NW corner. With distance 0.5 and NW at (1, 3), the
                // curve points are (1, 2.5) with ID 7 and (1.5, 3) with ID 4.
                WorldObjectPedFlowPointSpec pSpec_NW_Prime =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vNW + new Vector2(0,
                            -JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve),
                        c_iPointID_CornerCurve_Vertical, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW_Prime, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NW_PrimeB =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vNW + new Vector2(
                            JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve, 0),
                        c_iPointID_CornerCurve_North, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW_PrimeB, bSpawnsPeds);

                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW, pSpec_NW_Prime, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NW_Prime,
                    pSpec_NW_PrimeB, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NW_PrimeB, pSpec_NE, 1);

                // Crossing graph
                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossEast =
                    new WorldObjectPedFlowCrossingSpec(3,
                        new Vector2(0, Spec.DefaultArtSpec.Size.y), new Vector2(0, 0));
                // ID 3 again covers the whole x = 0 edge, here linked to the vertical curve point
                // below NW.
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossEast);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NW_Prime,
                    pCrossingSpec_CrossEast, 1);

                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossSouth =
                    new WorldObjectPedFlowCrossingSpec(0,
                        new Vector2(Spec.DefaultArtSpec.Size.x, Spec.DefaultArtSpec.Size.y),
                        new Vector2(0, Spec.DefaultArtSpec.Size.y));
                // ID 0 spans the full top edge at y = height, matching the North side's base ID,
                // and is linked to the north curve point.
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossSouth);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NW_PrimeB,
                    pCrossingSpec_CrossSouth, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerSouth(eConnections);
                // South and East look up SW, SE and NE, the three plain points registered in this
                // branch.
                CreateCrossingSpecs_NonCornerEast(eConnections);
            }
            else if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithSWConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_SW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW], (int) SidewalkCorners.SW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE], (int) SidewalkCorners.SE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW], (int) SidewalkCorners.NW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW, bSpawnsPeds);

                Vector2 vNE = dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE];
                // NE is replaced: the vertical point moves down and the north point moves left.
                // For example, NE at (3, 3) with distance 0.5 gives (3, 2.5) and (2.5, 3).
                WorldObjectPedFlowPointSpec pSpec_NE_Prime =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vNE + new Vector2(0,
                            -JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve),
                        c_iPointID_CornerCurve_Vertical, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE_Prime, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NE_PrimeB =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vNE + new Vector2(
                            -JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve, 0),
                        c_iPointID_CornerCurve_North, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE_PrimeB, bSpawnsPeds);

                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SE, pSpec_NE_Prime, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NE_Prime,
                    pSpec_NE_PrimeB, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NE_PrimeB, pSpec_NW, 1);

                // Crossing graph
                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossWest =
                    new WorldObjectPedFlowCrossingSpec(2,
                        new Vector2(Spec.DefaultArtSpec.Size.x, 0), new Vector2(Spec.DefaultArtSpec.Size.x,
                            Spec.DefaultArtSpec.Size.y));
                // ID 2 covers the whole x = width edge, the East side's base ID, and is reached
                // from the vertical curve point.
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossWest);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NE_Prime,
                    pCrossingSpec_CrossWest, 1);

                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossSouth =
                    new WorldObjectPedFlowCrossingSpec(0,
                        new Vector2(Spec.DefaultArtSpec.Size.x, Spec.DefaultArtSpec.Size.y),
                        new Vector2(0, Spec.DefaultArtSpec.Size.y));
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossSouth);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NE_PrimeB,
                    pCrossingSpec_CrossSouth, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerSouth(eConnections);
                // South and West look up SW, SE and NW, all registered in this branch.
                CreateCrossingSpecs_NonCornerWest(eConnections);
            }
            else if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithNWConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_NW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW], (int) SidewalkCorners.NW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW], (int) SidewalkCorners.SW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE], (int) SidewalkCorners.NE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE, bSpawnsPeds);

                Vector2 vSE = dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE];
                // SE is replaced: the vertical point moves up and the south point moves left. For
                // example, SE at (3, 1) with distance 0.5 gives (3, 1.5) with ID 7 and (2.5, 1)
                // with ID 6.
                WorldObjectPedFlowPointSpec pSpec_SE_Prime =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vSE + new Vector2(0,
                            JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve),
                        c_iPointID_CornerCurve_Vertical, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE_Prime, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SE_PrimeB =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vSE + new Vector2(
                            -JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve, 0),
                        c_iPointID_CornerCurve_South, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE_PrimeB, bSpawnsPeds);

                // The chain runs SW, south curve point, vertical curve point, NE. It still starts
                // and ends on the two neighbours of the dropped corner.
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW, pSpec_SE_PrimeB, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SE_PrimeB,
                    pSpec_SE_Prime, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SE_Prime, pSpec_NE, 1);

                // Crossing graph
                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossWest =
                    new WorldObjectPedFlowCrossingSpec(2,
                        new Vector2(Spec.DefaultArtSpec.Size.x, 0), new Vector2(Spec.DefaultArtSpec.Size.x,
                            Spec.DefaultArtSpec.Size.y));
                // ID 2 on the east edge hangs off the vertical point, and ID 1 on the south edge
                // hangs off the south point.
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossWest);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SE_Prime,
                    pCrossingSpec_CrossWest, 1);

                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossNorth =
                    new WorldObjectPedFlowCrossingSpec(1,
                        new Vector2(Spec.DefaultArtSpec.Size.x, 0), new Vector2(0, 0));
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossNorth);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SE_PrimeB,
                    pCrossingSpec_CrossNorth, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerNorth(eConnections);
                CreateCrossingSpecs_NonCornerWest(eConnections);
            }
        }

        /// <summary>
        /// Registers the same points, crossing specs and side calls as the piecewise linear
        /// builder; only the middle link between the two curve points becomes a circular path. Its
        /// length argument is the straight distance between the curve points. Its location argument
        /// is the corner named by the corner type, which sits diagonally opposite the dropped
        /// corner.
        /// </summary>
        private void CreatePedFlowSpec_Corner_PiecewiseArc(RoadSize eRoadSize, SpecConnections eConnections,
            SpecConnections eSpecConnection_CornerType)
        {
            Dictionary<SidewalkCorners, Vector2> dictSidewalkCorner_to_GridLocation =
                RoadDataManager.Get.GetSidewalkCorner_to_GridLocation(Spec.UniqueWorldObjectID_Prefix);

            bool bSpawnsPeds = CanSpawnPedestrians();

            if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithNEConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_NE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE], (int) SidewalkCorners.NE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW], (int) SidewalkCorners.NW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE], (int) SidewalkCorners.SE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE, bSpawnsPeds);

                Vector2 vSW = dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW];
                WorldObjectPedFlowPointSpec pSpec_SW_Prime =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vSW + new Vector2(0,
                            JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve),
                        c_iPointID_CornerCurve_Vertical, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW_Prime, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SW_PrimeB =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vSW + new Vector2(
                            JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve, 0),
                        c_iPointID_CornerCurve_South, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW_PrimeB, bSpawnsPeds);

                // The first leg is a straight path from NW down to the vertical curve point,
                // exactly as in the linear builder.
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NW, pSpec_SW_Prime, 1);
                // The curve points differ by the tuned distance d on each axis, so this gap is d
                // times sqrt(2); for example, 0.5 gives about 0.707.
                float fOuterRoadGridDistance = Vector2.Distance(pSpec_SW_Prime.GridLocation, pSpec_SW_PrimeB.GridLocation);
                // NE, diagonally across the tile from the dropped SW corner, is passed as the
                // circle location.
                Vector2 vOuterCornerLocation = dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE];
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_CircularPath(pSpec_SW_Prime,
                    pSpec_SW_PrimeB, fOuterRoadGridDistance, vOuterCornerLocation, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW_PrimeB, pSpec_SE, 1);

                // Crossing graph
                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossEast =
                    new WorldObjectPedFlowCrossingSpec(3,
                        new Vector2(0, Spec.DefaultArtSpec.Size.y), new Vector2(0, 0));
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossEast);
                // Crossing specs 3 and 1 and their links match the linear builder's NE case.
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW_Prime,
                    pCrossingSpec_CrossEast, 1);

                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossNorth =
                    new WorldObjectPedFlowCrossingSpec(1,
                        new Vector2(Spec.DefaultArtSpec.Size.x, 0), new Vector2(0, 0));
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossNorth);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW_PrimeB,
                    pCrossingSpec_CrossNorth, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerNorth(eConnections);
                CreateCrossingSpecs_NonCornerEast(eConnections);
            }
            else if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithSEConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_SE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE], (int) SidewalkCorners.SE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW], (int) SidewalkCorners.SW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE], (int) SidewalkCorners.NE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE, bSpawnsPeds);

                Vector2 vNW = dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW];
                WorldObjectPedFlowPointSpec pSpec_NW_Prime =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vNW + new Vector2(0,
                            -JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve),
                        c_iPointID_CornerCurve_Vertical, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW_Prime, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NW_PrimeB =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vNW + new Vector2(
                            JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve, 0),
                        c_iPointID_CornerCurve_North, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW_PrimeB, bSpawnsPeds);

                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW, pSpec_NW_Prime, 1);
                // Same d times sqrt(2) gap as in the NE case; the circle location is SE, opposite
                // the dropped NW corner.
                float fOuterRoadGridDistance = Vector2.Distance(pSpec_NW_Prime.GridLocation, pSpec_NW_PrimeB.GridLocation);
                Vector2 vOuterCornerLocation = dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE];
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_CircularPath(pSpec_NW_Prime,
                    pSpec_NW_PrimeB, fOuterRoadGridDistance, vOuterCornerLocation, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NW_PrimeB, pSpec_NE, 1);

                // Crossing graph
                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossEast =
                    new WorldObjectPedFlowCrossingSpec(3,
                        new Vector2(0, Spec.DefaultArtSpec.Size.y), new Vector2(0, 0));
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossEast);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NW_Prime,
                    pCrossingSpec_CrossEast, 1);

                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossSouth =
                    new WorldObjectPedFlowCrossingSpec(0,
                        new Vector2(Spec.DefaultArtSpec.Size.x, Spec.DefaultArtSpec.Size.y),
                        new Vector2(0, Spec.DefaultArtSpec.Size.y));
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossSouth);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NW_PrimeB,
                    pCrossingSpec_CrossSouth, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerSouth(eConnections);
                CreateCrossingSpecs_NonCornerEast(eConnections);
            }
            else if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithSWConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_SW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW], (int) SidewalkCorners.SW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE], (int) SidewalkCorners.SE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW], (int) SidewalkCorners.NW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW, bSpawnsPeds);

                Vector2 vNE = dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE];
                WorldObjectPedFlowPointSpec pSpec_NE_Prime =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vNE + new Vector2(0,
                            -JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve),
                        c_iPointID_CornerCurve_Vertical, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE_Prime, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NE_PrimeB =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vNE + new Vector2(
                            -JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve, 0),
                        c_iPointID_CornerCurve_North, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE_PrimeB, bSpawnsPeds);

                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SE, pSpec_NE_Prime, 1);
                // The circle location is SW, diagonally opposite the dropped NE corner.
                float fOuterRoadGridDistance = Vector2.Distance(pSpec_NE_Prime.GridLocation, pSpec_NE_PrimeB.GridLocation);
                Vector2 vOuterCornerLocation = dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW];
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_CircularPath(pSpec_NE_Prime,
                    pSpec_NE_PrimeB, fOuterRoadGridDistance, vOuterCornerLocation, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NE_PrimeB, pSpec_NW, 1);

                // Crossing graph
                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossWest =
                    new WorldObjectPedFlowCrossingSpec(2,
                        new Vector2(Spec.DefaultArtSpec.Size.x, 0), new Vector2(Spec.DefaultArtSpec.Size.x,
                            Spec.DefaultArtSpec.Size.y));
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossWest);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NE_Prime,
                    pCrossingSpec_CrossWest, 1);

                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossSouth =
                    new WorldObjectPedFlowCrossingSpec(0,
                        new Vector2(Spec.DefaultArtSpec.Size.x, Spec.DefaultArtSpec.Size.y),
                        new Vector2(0, Spec.DefaultArtSpec.Size.y));
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossSouth);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_NE_PrimeB,
                    pCrossingSpec_CrossSouth, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerSouth(eConnections);
                CreateCrossingSpecs_NonCornerWest(eConnections);
            }
            else if (eSpecConnection_CornerType == RoadDataManager.Get.SpecConnection_CornerWithNWConnections)
            {
                WorldObjectPedFlowPointSpec pSpec_NW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW], (int) SidewalkCorners.NW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SW =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.SW], (int) SidewalkCorners.SW, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SW, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_NE =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        dictSidewalkCorner_to_GridLocation[SidewalkCorners.NE], (int) SidewalkCorners.NE, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_NE, bSpawnsPeds);

                Vector2 vSE = dictSidewalkCorner_to_GridLocation[SidewalkCorners.SE];
                WorldObjectPedFlowPointSpec pSpec_SE_Prime =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vSE + new Vector2(0,
                            JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve),
                        c_iPointID_CornerCurve_Vertical, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE_Prime, bSpawnsPeds);

                WorldObjectPedFlowPointSpec pSpec_SE_PrimeB =
                    WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(
                        vSE + new Vector2(
                            -JSONData.Get.Tuning_WB.Roads.Corners.GridDistanceFromCornerControlPointToStartOfCurve, 0),
                        c_iPointID_CornerCurve_South, bSpawnsPeds);
                m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pSpec_SE_PrimeB, bSpawnsPeds);

                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SW, pSpec_SE_PrimeB, 1);
                // Measured from the south curve point to the vertical one, in the path's
                // direction; the circle location is NW, opposite the dropped SE corner.
                float fOuterRoadGridDistance = Vector2.Distance(pSpec_SE_PrimeB.GridLocation, pSpec_SE_Prime.GridLocation);
                Vector2 vOuterCornerLocation = dictSidewalkCorner_to_GridLocation[SidewalkCorners.NW];
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_CircularPath(pSpec_SE_PrimeB,
                    pSpec_SE_Prime, fOuterRoadGridDistance, vOuterCornerLocation, 1);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SE_Prime, pSpec_NE, 1);

                // Crossing graph
                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossWest =
                    new WorldObjectPedFlowCrossingSpec(2,
                        new Vector2(Spec.DefaultArtSpec.Size.x, 0), new Vector2(Spec.DefaultArtSpec.Size.x,
                            Spec.DefaultArtSpec.Size.y));
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossWest);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SE_Prime,
                    pCrossingSpec_CrossWest, 1);

                WorldObjectPedFlowCrossingSpec pCrossingSpec_CrossNorth =
                    new WorldObjectPedFlowCrossingSpec(1,
                        new Vector2(Spec.DefaultArtSpec.Size.x, 0), new Vector2(0, 0));
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec_CrossNorth);
                m_pRoadObjectPedFlowSpec.ForRoadCreateTwoWayPathFromNodeSpecs_LinearPath(pSpec_SE_PrimeB,
                    pCrossingSpec_CrossNorth, 1);

                // Crossing spec?
                CreateCrossingSpecs_NonCornerNorth(eConnections);
                CreateCrossingSpecs_NonCornerWest(eConnections);
            }
        }

        /// <summary>
        /// Registers all four plain corner points first, because every later step looks them up by
        /// ID. Then, for each connection valid for the size, an unconnected side gets a sidewalk
        /// path along it, and a connected side of a small intersection gets a path flagged as
        /// crossing the road. A connected side of a straight piece or a bend gets no path. Finally
        /// all four sides get crossing specs.
        /// </summary>
        private void CreatePedFlowSpec_NonCorner(RoadSize eRoadSize, SpecConnections eConnections)
        {
            CreatePointSpecForSidewalkCorner(SidewalkCorners.SE);
            CreatePointSpecForSidewalkCorner(SidewalkCorners.SW);
            CreatePointSpecForSidewalkCorner(SidewalkCorners.NW);
            CreatePointSpecForSidewalkCorner(SidewalkCorners.NE);

            // Same test as in UpdateCrosswalks: the road is small and more than two connection
            // bits are set.
            bool bIsSmallIntersection = eRoadSize == RoadSize.Small && Math.NumberOfSetBits((int)eConnections) > 2;
            foreach (SpecConnections eConnection in RoadManager.Get.GetConnectionsForSize(eRoadSize))
            {
                // No road on this side, so the two sidewalk points along it are joined by a path
                // that does not cross a road.
                if (eConnections.HasFlags(eConnection) == false)
                {
                    CreateTwoWayPathForRoad(eConnection, false);
                }
                else if (bIsSmallIntersection)
                {
                    // Connected side of an intersection, such as each of the three arms of a small
                    // T junction: the path between its sidewalk points is marked as crossing the
                    // road.
                    CreateTwoWayPathForRoad(eConnection, true);
                }
            }

            // Crossing spec?
            CreateCrossingSpecs_NonCornerNorth(eConnections);
            // All four sides always get crossing specs. Each side's own flag decides between one
            // full-edge crossing and two sidewalk-width crossings.
            CreateCrossingSpecs_NonCornerWest(eConnections);
            CreateCrossingSpecs_NonCornerSouth(eConnections);
            CreateCrossingSpecs_NonCornerEast(eConnections);
        }

        /// <summary>
        /// North side: the edge at y = height, base crossing ID 0, linked to the NW and NE points.
        /// The four positions run edge, inner end of the first sidewalk, inner end of the other
        /// sidewalk, other edge, inset by the tuned North sidewalk width.
        /// </summary>
        private void CreateCrossingSpecs_NonCornerNorth(SpecConnections eSpecConnections)
        {
            RoadSize eRoadSize = RoadManager.Get.GetRoadSizeFromWorldObjectSpec(Spec);
            // Sidewalk width comes from the tuning data for this spec's prefix, with one value per
            // side.
            float fSidewalkWidthInGridUnits = RoadDataManager.Get.GetRoadTuningData(Spec.UniqueWorldObjectID_Prefix)
                .GridWidthOfSidewalk_North;
            bool bHasConnection = eSpecConnections.HasFlags(SpecConnections.North);
            // Example for a tile 4 wide with sidewalk width 1: the positions are (0, h), (1, h),
            // (3, h) and (4, h).
            CreateCrossingSpecsFor2LaneRoad(bHasConnection, 0,
                new Vector2(0, Spec.DefaultArtSpec.Size.y),
                new Vector2(fSidewalkWidthInGridUnits, Spec.DefaultArtSpec.Size.y),
                new Vector2(Spec.DefaultArtSpec.Size.x - fSidewalkWidthInGridUnits, Spec.DefaultArtSpec.Size.y),
                new Vector2(Spec.DefaultArtSpec.Size.x, Spec.DefaultArtSpec.Size.y),
                m_pRoadObjectPedFlowSpec.GetPoint((int) SidewalkCorners.NW, Phase.L1),
                m_pRoadObjectPedFlowSpec.GetPoint((int) SidewalkCorners.NE, Phase.L1));
        }

        /// <summary>
        /// East side: the edge at x = width, base ID 2, NE then SE. Positions run from the top
        /// corner downward, inset by the East sidewalk width.
        /// </summary>
        private void CreateCrossingSpecs_NonCornerEast(SpecConnections eSpecConnections)
        {
            RoadSize eRoadSize = RoadManager.Get.GetRoadSizeFromWorldObjectSpec(Spec);
            float fSidewalkWidthInGridUnits = RoadDataManager.Get.GetRoadTuningData(Spec.UniqueWorldObjectID_Prefix)
                .GridWidthOfSidewalk_East;
            bool bHasConnection = eSpecConnections.HasFlags(SpecConnections.East);
            CreateCrossingSpecsFor2LaneRoad(bHasConnection, 2,
                new Vector2(Spec.DefaultArtSpec.Size.x, Spec.DefaultArtSpec.Size.y),
                new Vector2(Spec.DefaultArtSpec.Size.x, Spec.DefaultArtSpec.Size.y - fSidewalkWidthInGridUnits),
                new Vector2(Spec.DefaultArtSpec.Size.x, fSidewalkWidthInGridUnits),
                new Vector2(Spec.DefaultArtSpec.Size.x, 0),
                m_pRoadObjectPedFlowSpec.GetPoint((int) SidewalkCorners.NE, Phase.L1),
                m_pRoadObjectPedFlowSpec.GetPoint((int) SidewalkCorners.SE, Phase.L1));
        }

        /// <summary>
        /// South side: the edge at y = 0, base ID 1, SW then SE, inset from both ends by the South
        /// sidewalk width.
        /// </summary>
        private void CreateCrossingSpecs_NonCornerSouth(SpecConnections eSpecConnections)
        {
            RoadSize eRoadSize = RoadManager.Get.GetRoadSizeFromWorldObjectSpec(Spec);
            float fSidewalkWidthInGridUnits = RoadDataManager.Get.GetRoadTuningData(Spec.UniqueWorldObjectID_Prefix)
                .GridWidthOfSidewalk_South;
            bool bHasConnection = eSpecConnections.HasFlags(SpecConnections.South);
            CreateCrossingSpecsFor2LaneRoad(bHasConnection, 1,
                new Vector2(0, 0),
                new Vector2(fSidewalkWidthInGridUnits, 0),
                new Vector2(Spec.DefaultArtSpec.Size.x - fSidewalkWidthInGridUnits, 0),
                new Vector2(Spec.DefaultArtSpec.Size.x, 0),
                m_pRoadObjectPedFlowSpec.GetPoint((int) SidewalkCorners.SW, Phase.L1),
                m_pRoadObjectPedFlowSpec.GetPoint((int) SidewalkCorners.SE, Phase.L1));
        }

        /// <summary>
        /// West side: the edge at x = 0, base ID 3, NW then SW. Positions run downward, inset by
        /// the West sidewalk width.
        /// </summary>
        private void CreateCrossingSpecs_NonCornerWest(SpecConnections eSpecConnections)
        {
            RoadSize eRoadSize = RoadManager.Get.GetRoadSizeFromWorldObjectSpec(Spec);
            float fSidewalkWidthInGridUnits = RoadDataManager.Get.GetRoadTuningData(Spec.UniqueWorldObjectID_Prefix)
                .GridWidthOfSidewalk_West;
            bool bHasConnection = eSpecConnections.HasFlags(SpecConnections.West);
            CreateCrossingSpecsFor2LaneRoad(bHasConnection, 3,
                new Vector2(0, Spec.DefaultArtSpec.Size.y),
                new Vector2(0, Spec.DefaultArtSpec.Size.y - fSidewalkWidthInGridUnits),
                new Vector2(0, fSidewalkWidthInGridUnits),
                new Vector2(0, 0),
                m_pRoadObjectPedFlowSpec.GetPoint((int) SidewalkCorners.NW, Phase.L1),
                m_pRoadObjectPedFlowSpec.GetPoint((int) SidewalkCorners.SW, Phase.L1));
        }

        /// <summary>
        /// Forwards unchanged to the generic builder. Edge1 and Sidewalk1 bound the first crossing,
        /// Sidewalk2 and Edge2 bound the second, and Edge1 with Edge2 bounds the single crossing of
        /// an unconnected side.
        /// </summary>
        private void CreateCrossingSpecsFor2LaneRoad(bool bHasConnection, int iBaseID, Vector2 vGridLocation_Edge1,
            Vector2 vGridLocation_Sidewalk1, Vector2 vGridLocation_Sidewalk2, Vector2 vGridLocation_Edge2,
            WorldObjectPedFlowPointSpec pPointSpec_Edge1, WorldObjectPedFlowPointSpec pPointSpec_Edge2)
        {
            CreateCrossingSpecsForQuadrantSide_Generic(bHasConnection, iBaseID, vGridLocation_Edge1,
                vGridLocation_Sidewalk1, vGridLocation_Sidewalk2, vGridLocation_Edge2, pPointSpec_Edge1,
                pPointSpec_Edge2);
        }

        /// <summary>
        /// Registers the crossing specs for one side and links each to a corner point with a pair
        /// of one-way paths of weight 1, not marked as crossing a road. A connected side gets two
        /// crossings, IDs iBaseID and iBaseID + 4, one over each sidewalk. An unconnected side gets
        /// a single crossing with ID iBaseID spanning the whole edge, shared by both corner points.
        /// </summary>
        private void CreateCrossingSpecsForQuadrantSide_Generic(bool bHasConnection, int iBaseID,
            Vector2 vGridLocation_Point1a, Vector2 vGridLocation_Point1b,
            Vector2 vGridLocation_Point2a, Vector2 vGridLocation_Point2b,
            WorldObjectPedFlowPointSpec pPointSpec1, WorldObjectPedFlowPointSpec pPointSpec2)
        {
            if (bHasConnection)
            {
                // The first crossing runs from Point1a to Point1b and serves pPointSpec1.
                int iKey = iBaseID;
                WorldObjectPedFlowCrossingSpec pCrossingSpec =
                    new WorldObjectPedFlowCrossingSpec(iKey, vGridLocation_Point1a, vGridLocation_Point1b);
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec);
                WorldObjectPedFlowPathSpec pPathSpec0 =
                    new WorldObjectPedFlowPathSpec(pPointSpec1, pCrossingSpec, 1, false);
                WorldObjectPedFlowPathSpec pPathSpec1 = new WorldObjectPedFlowPathSpec(pCrossingSpec, pPointSpec1, 1,
                    false);
                m_pRoadObjectPedFlowSpec.RegisterPathOnDefaultPhase(pPathSpec0);
                m_pRoadObjectPedFlowSpec.RegisterPathOnDefaultPhase(pPathSpec1);

                // The offset of 4 keeps the second crossing on a side clear of the base IDs 0 to 3
                // of the four sides; for example, North gives 0 and 4, and West gives 3 and 7.
                int iKey2 = iBaseID + 4;
                WorldObjectPedFlowCrossingSpec pCrossingSpec2 =
                    new WorldObjectPedFlowCrossingSpec(iKey2, vGridLocation_Point2a, vGridLocation_Point2b);
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec2);
                WorldObjectPedFlowPathSpec pPathSpec2 = new WorldObjectPedFlowPathSpec(pPointSpec2, pCrossingSpec2, 1,
                    false);
                WorldObjectPedFlowPathSpec pPathSpec3 = new WorldObjectPedFlowPathSpec(pCrossingSpec2, pPointSpec2, 1,
                    false);
                m_pRoadObjectPedFlowSpec.RegisterPathOnDefaultPhase(pPathSpec2);
                m_pRoadObjectPedFlowSpec.RegisterPathOnDefaultPhase(pPathSpec3);
            }
            else
            {
                int iKey = iBaseID;
                // Without a connection the crossing runs edge to edge, from Point1a to Point2b;
                // for example, (0, h) to (4, h) on the North side of a 4-wide tile.
                WorldObjectPedFlowCrossingSpec pCrossingSpec =
                    new WorldObjectPedFlowCrossingSpec(iKey, vGridLocation_Point1a, vGridLocation_Point2b);
                m_pRoadObjectPedFlowSpec.RegisterCrossingSpecOnDefaultPhase(pCrossingSpec);

                WorldObjectPedFlowPathSpec pPathSpec0 =
                    new WorldObjectPedFlowPathSpec(pPointSpec1, pCrossingSpec, 1, false);
                WorldObjectPedFlowPathSpec pPathSpec1 = new WorldObjectPedFlowPathSpec(pCrossingSpec, pPointSpec1, 1,
                    false);
                m_pRoadObjectPedFlowSpec.RegisterPathOnDefaultPhase(pPathSpec0);
                m_pRoadObjectPedFlowSpec.RegisterPathOnDefaultPhase(pPathSpec1);

                // This one crossing is linked to both corner points, in both directions.
                WorldObjectPedFlowPathSpec pPathSpec2 = new WorldObjectPedFlowPathSpec(pPointSpec2, pCrossingSpec, 1,
                    false);
                WorldObjectPedFlowPathSpec pPathSpec3 = new WorldObjectPedFlowPathSpec(pCrossingSpec, pPointSpec2, 1,
                    false);
                m_pRoadObjectPedFlowSpec.RegisterPathOnDefaultPhase(pPathSpec2);
                m_pRoadObjectPedFlowSpec.RegisterPathOnDefaultPhase(pPathSpec3);
            }
        }

        /// <summary>
        /// Adds a pair of one-way paths of weight 1 between the two sidewalk points that
        /// RoadDataManager lists for eConnection, storing bCrossesRoad on both. It does nothing
        /// when ShouldCreateTwoWayPath refuses the connection.
        /// </summary>
        private void CreateTwoWayPathForRoad(SpecConnections eConnection, bool bCrossesRoad)
        {
            if (!ShouldCreateTwoWayPath(eConnection, bCrossesRoad))
            {
                return;
            }

            // Point spec already created in caller
            int[] aySidewalkConnections =
                RoadDataManager.Get.GetSpecConnections_to_PedFlowConnectionInfo(Spec.UniqueWorldObjectID_Prefix)[
                    eConnection].ary_iSidewalkPointIDs;

            // The connection must be a key of the per-prefix table, or the indexer throws
            // KeyNotFoundException, and its array must hold at least two IDs. Both points are
            // looked up here, so they must already be registered.
            WorldObjectPedFlowPointSpec pSpec1 =
                m_pRoadObjectPedFlowSpec.GetPoint(aySidewalkConnections[0], Phase.L1);
            WorldObjectPedFlowPointSpec pSpec2 =
                m_pRoadObjectPedFlowSpec.GetPoint(aySidewalkConnections[1], Phase.L1);

            // Two separate one-way paths are registered, first from pSpec1 to pSpec2 and then
            // back.
            m_pRoadObjectPedFlowSpec.RegisterPathOnDefaultPhase(
                new WorldObjectPedFlowPathSpec(pSpec1, pSpec2, 1, bCrossesRoad));

            m_pRoadObjectPedFlowSpec.RegisterPathOnDefaultPhase(
                new WorldObjectPedFlowPathSpec(pSpec2, pSpec1, 1, bCrossesRoad));
        }

        /// <summary>
        /// Reconciles the crosswalk between this road and the neighbour on the eConnection side.
        /// When both specs allow crosswalks and the neighbour is an intersection that accepts the
        /// path, the neighbour draws it. The exception is when this road is also an intersection
        /// and the side is North or East: then this road draws it and the neighbour's copy is
        /// removed. If the neighbour is not such an intersection, this road draws it only when it
        /// is an intersection itself. When either spec forbids crosswalks, the neighbour's
        /// crosswalk is removed.
        /// </summary>
        private void UpdateCrosswalk(SpecConnections eConnection, bool bIntersection)
        {
            // The neighbour is found one offset away from this road's grid cell. With no road
            // there, the method returns and changes nothing on either side.
            RoadObject pNeighborRoad = RoadManager.Get.GetRoadAtLocation(m_vGridLocation +
                                                                        RoadManager.Get.GetNeighborRoadOffset(
                                                                            eConnection));
            if (pNeighborRoad == null)
            {
                return;
            }

            // Both views are cast directly, so each must be a RoadView or the cast throws
            // InvalidCastException.
            RoadView pTheseRoadView = (RoadView) BaseView;
            RoadView pNeighborRoadView = (RoadView) pNeighborRoad.BaseView;

            // Turns the single connection flag into the flag two bit positions away, which is then
            // used as the connection on the neighbour's side. With flags 1, 2, 4 and 8, the values
            // 1 and 2 shift left to 4 and 8, while 4 and 8 shift right to 1 and 2.
            int iDirection = (int) eConnection;
            if ((int) eConnection > 2)
            {
                iDirection >>= 2;
            }
            else
            {
                iDirection <<= 2;
            }

            SpecConnections eConnector = (SpecConnections) iDirection;

            // Both roads must allow crosswalks. If either forbids them, only the neighbour's
            // crosswalk on eConnector is removed and this road's view is left untouched.
            if (Spec.ShouldSpawnCrosswalks && pNeighborRoad.Spec.ShouldSpawnCrosswalks)
            {
                // Counts the neighbour's connection bits regardless of its size, unlike
                // bIntersection, which also requires this road to be small.
                bool bIsMergingWithSmallIntersection =
                    Math.NumberOfSetBits((int) RoadManager.Get.GetSpecConnectionFlags(pNeighborRoad.Spec)) > 2;
                // The neighbour's own ShouldCreateTwoWayPath override has the final say for its
                // side.
                if (bIsMergingWithSmallIntersection &&
                    pNeighborRoad.ShouldCreateTwoWayPath(eConnector, true))
                {
                    if (bIntersection == false)
                    {
                        // Here
                        pNeighborRoadView.CreateCrosswalk(eConnector, false);
                    }
                    else
                    {
                        // Mine
                        if (eConnection == SpecConnections.North || eConnection == SpecConnections.East)
                        {
                            // When two intersections meet on this road's North or East side, this
                            // road draws the crosswalk, flagged as an intersection crossing, and
                            // the neighbour's matching crosswalk is removed so only one remains on
                            // that pair of sides.
                            pTheseRoadView.CreateCrosswalk(eConnection, true);
                            pNeighborRoadView.RemoveCrosswalk(eConnector);
                        }
                        else
                        {
                            // Here
                            pNeighborRoadView.CreateCrosswalk(eConnector, true);
                        }
                    }
                }
                else
                {
                    // Mine
                    if (bIntersection)
                    {
                        // The neighbour is not an accepting intersection. This road draws the
                        // crosswalk only when it is itself an intersection, passing false for the
                        // flag; otherwise nothing changes.
                        pTheseRoadView.CreateCrosswalk(eConnection, false);
                    }
                }
            }
            else
            {
                // Remove from other
                pNeighborRoadView.RemoveCrosswalk(eConnector);
            }
        }

        /// <summary>
        /// Registers one plain sidewalk point at the tuned location for eSidewalkCorner, using the
        /// corner's enum value as its ID. The location table is per spec prefix, and its indexer
        /// throws KeyNotFoundException if the corner is absent.
        /// </summary>
        private void CreatePointSpecForSidewalkCorner(SidewalkCorners eSidewalkCorner)
        {
            Dictionary<SidewalkCorners, Vector2> dictSidewalkCorner_to_GridLocation =
                RoadDataManager.Get.GetSidewalkCorner_to_GridLocation(Spec.UniqueWorldObjectID_Prefix);

            bool bSpawnsPeds = CanSpawnPedestrians();
            WorldObjectPedFlowPointSpec pPointSpec =
                WorldObjectFactory.Get.CreateWorldObjectPedFlowPointSpec(dictSidewalkCorner_to_GridLocation[eSidewalkCorner],
                    (int) eSidewalkCorner, bSpawnsPeds);
            m_pRoadObjectPedFlowSpec.RegisterPointOnDefaultPhase(pPointSpec, bSpawnsPeds);
        }

        /// <summary>
        /// Per-prefix tuning flag, passed to every point creation and registration during a build.
        /// </summary>
        private bool CanSpawnPedestrians()
        {
            return RoadDataManager.Get.GetRoadTuningData(Spec.UniqueWorldObjectID_Prefix).CanSpawnPedestrians;
        }

        /// <summary>
        /// Pairs a starting grid cell with a compass direction toward a sibling; it is a plain
        /// value type with no behaviour.
        /// </summary>
        private struct WorldObjectNeighborInfo
        {
            public Vector2i vInitialGridCell;
            public Direction_2D_Compass eSiblingDirection;

            public WorldObjectNeighborInfo(Vector2i vInitialGridCell, Direction_2D_Compass eSiblingDirection)
            {
                this.vInitialGridCell = vInitialGridCell;
                this.eSiblingDirection = eSiblingDirection;
            }
        }
    }
}
