/*
 * Game road that remembers its decals and reshapes pedestrian flow for specific road prefixes.
 * RegisterDecal stores each decal and creates it on the view, and UpdateRoadSpec replays every
 * stored decal after the base update. ShouldCreateTwoWayPath withholds some two-way paths across
 * roads for four prefixes. RetroactivelyUpdatePoints removes chosen points per prefix before the
 * base runs. RemovePoint removes each crossing the point's paths end in, unlinks neighbouring
 * walkables from those crossings, and then drops the point.
 */
using RALREVAN;
using RALREVAN.DictionaryList;
using RALREVAN.WB;
using RALREVAN.WB2D;

using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class RoadObject_Game : RoadObject
    {
        /// <summary>
        /// Keeps the arguments of one CreateDecal call so it can be replayed after a spec update.
        /// </summary>
        public class RoadDecal
        {
            public string Asset;
            public Vector2 PixelOffset_4x;
            public Color DecalColor;
            public bool Ground;
        }

        private List<RoadDecal> m_lst_pDecals = new List<RoadDecal>();

        public RoadObject_Game(WorldObjectSpec pSpec)
            : base(pSpec)
        {
        }

        public RoadObject_Game(int iMode, WorldObjectData pData)
            : base(iMode, pData)
        {
        }

        /// <summary>
        /// The decal is recorded and drawn at once. BaseView must be a RoadView_2D; otherwise the
        /// as-cast yields null and CreateDecal throws.
        /// </summary>
        public void RegisterDecal(string strAsset, Vector2 vPixelOffset_4x, Color pColor, bool bGround)
        {
            m_lst_pDecals.Add(new RoadDecal() { Asset = strAsset, PixelOffset_4x = vPixelOffset_4x, DecalColor = pColor, Ground = bGround });

            RoadView_2D pView = BaseView as RoadView_2D;
            pView.CreateDecal(strAsset, vPixelOffset_4x, pColor, bGround);
        }

        public override void UpdateRoadSpec(RoadSpec pRoadSpec_ToUpdateFrom, TrafficPointData pTrafficPointData)
        {
            base.UpdateRoadSpec(pRoadSpec_ToUpdateFrom, pTrafficPointData);

            // Need to recreate decals on road updates.
            RoadView_2D pView = BaseView as RoadView_2D;

            // Stored decals are recreated in registration order.
            foreach (RoadDecal pDecal in m_lst_pDecals)
                pView.CreateDecal(pDecal.Asset, pDecal.PixelOffset_4x, pDecal.DecalColor, pDecal.Ground);
        }

        /// <summary>
        /// This only forgets the stored decals. Decals already created on the view are not touched
        /// here.
        /// </summary>
        public void ClearRegisteredDecals()
        {
            m_lst_pDecals.Clear();
        }

        /// <summary>
        /// Example: "rmdc_nw" crossing a road returns false for North, South and East, while West
        /// goes to the base. "rmdwt" returns false only for North and South.
        /// </summary>
        protected override bool ShouldCreateTwoWayPath(SpecConnections eConnection, bool bCrossesRoad)
        {
            if (bCrossesRoad)
            {
                string strWorldObjectPrefix = Spec.UniqueWorldObjectID_Prefix;

                if (strWorldObjectPrefix == "rmdc_nw"
                        || strWorldObjectPrefix == "rmdc_sw"
                        || strWorldObjectPrefix == "rmdwt"
                        || strWorldObjectPrefix == "rmdet")
                {
                    if (eConnection == SpecConnections.North || eConnection == SpecConnections.South)
                        return false;
                    else if ((strWorldObjectPrefix == "rmdc_nw" || strWorldObjectPrefix == "rmdc_sw") && eConnection == SpecConnections.East)
                        return false;
                }
            }

            return base.ShouldCreateTwoWayPath(eConnection, bCrossesRoad);
        }

        protected override void RetroactivelyUpdatePoints()
        {
            string strWorldObjectPrefix = Spec.UniqueWorldObjectID_Prefix;

            // A null prefix skips all removals and goes straight to the base update.
            if (strWorldObjectPrefix != null)
            {
                switch (strWorldObjectPrefix)
                {
                    case "rmdwt": // straight road T
                        RemovePoint(0);
                        RemovePoint(3);
                        break;
                    case "rmdng":
                    case "rmdwe":
                    case "rmdnw":
                    case "rmdwg":
                    case "rmdet": // promoting to more dense road
                        // Point 2 is removed before point 1 for these prefixes.
                        RemovePoint(2);
                        RemovePoint(1);
                        break;
                    case "rmdc_nw": // promoting to more dense corner
                        RemovePoint(0);
                        break;
                    case "rmdc_ne": // promoting to more dense corner
                        RemovePoint(1);
                        break;
                    case "rmdc_es": // promoting to more dense corner
                        RemovePoint(2);
                        break;
                    case "rmdc_sw": // promoting to more dense corner
                        RemovePoint(3);
                        break;
                }
            }

            base.RetroactivelyUpdatePoints();
        }

        private void SetPointToNotSpawnPed(int iPointID)
        {
            m_pRoadObjectPedFlowSpec.SetPointCanSpawnPedForDefaultPhase(iPointID, false);
        }

        /// <summary>
        /// Only crossings that still have connection data are queued for removal. A crossing
        /// without data stays in the default phase.
        /// </summary>
        private void RemovePoint(int iPointID)
        {
            // These are the active paths that start at this point.
            List<WorldObjectPedFlowPathSpec> lst_pObjs_Path = GetActivePathsFromStartingNode(new WorldObjectPedFlowNodeSpec.NodeID(iPointID, WorldObjectPedFlowNodeSpec.Type.Point));
            List<int> lst_iCrossing_ToBeRemoved = new List<int>();

            foreach(WorldObjectPedFlowPathSpec pPath in lst_pObjs_Path)
            {
                if (pPath.EndingNode is WorldObjectPedFlowCrossingSpec)
                {
                    int iCrossingID = pPath.EndingNode.ID.id;
                    List<WorldObject_Walkable.CrossingData> lst_crossingData = ConnectedCrossings.Get(iCrossingID);
                    if (lst_crossingData != null)
                    {
                        lst_iCrossing_ToBeRemoved.Add(iCrossingID);

                        foreach (var crossingData in lst_crossingData)
                        {
                            // The neighbour is found by grid location. A cell without a walkable
                            // footprint is skipped.
                            var neighbor = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(crossingData.ObjectGridLocation) as WorldObject_Walkable;
                            if (neighbor != null)
                            {
                                // Neighbors drop their links to this crossing so no path leads into
                                // a removed crossing; their links to other objects stay.
                                var lst_neighborData = neighbor.GetCrossingDataForCrossingSpec(crossingData.NeighborCrossingID);
                                if (lst_neighborData != null)
                                {
                                    // Only links back to this crossing from this road's grid
                                    // location are removed. The neighbour's links to other objects
                                    // stay.
                                    lst_neighborData.RemoveAll(data => data.NeighborCrossingID == iCrossingID && data.ObjectGridLocation.Equals(GridLocation));
                                    // An emptied list drops the neighbour's whole entry for that
                                    // crossing spec.
                                    if (lst_neighborData.Count == 0)
                                        neighbor.RemoveCrossingDataForCrossingSpecID(crossingData.NeighborCrossingID);
                                }
                            }
                        }
                    }
                }
            }

            // Crossings are removed only after every path has been examined.
            foreach (int iCrossingID in lst_iCrossing_ToBeRemoved)
            {
                RemoveCrossing(iCrossingID);
            }

            // The point itself leaves the default phase last, after its crossings.
            m_pRoadObjectPedFlowSpec.RemovePointFromDefaultPhase(iPointID);
        }

        private void RemoveCrossing(int iCrossingID)
        {
            // The connection entry and the crossing's place in the default phase are both cleared.
            ConnectedCrossings.Set(iCrossingID, null);
            m_pRoadObjectPedFlowSpec.RemoveCrossingFromDefaultPhase(iCrossingID);
        }
    }
}
