/*
 * Extends road traffic flow so that, when connections are removed retroactively for a road, some
 * road specs also lose connections at fixed traffic point indices before the base removal runs.
 * The spec is chosen by its ID prefix. For most listed prefixes, the whole connection lists at two
 * indices are cleared. For "rmdwt", "rmdc_nw" and "rmdc_sw", point 0 loses only its first
 * connection ending at one given location. Roads with unlisted prefixes go straight to the base
 * behaviour.
 */
using RALREVAN.WB;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class RoadFlowManager : RALREVAN.WB.RoadFlowManager
    {
        // *** Singleton ***
        private static RoadFlowManager s_instance;

        public RoadFlowManager()
        {
            // Each new instance replaces the shared one returned by Get.
            s_instance = this;
        }

        static RoadFlowManager() { }

        public static RoadFlowManager Get
        {
            get { return s_instance; }
        }

        ~RoadFlowManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        protected override void RetroactivelyRemoveConnections(RoadObject pRoad)
        {
            // The prefix selects which traffic point indices are pruned. Each listed spec needs
            // more road points than the highest index its case uses: for example at least 8 for
            // "rmdng", which clears point 7, and at least 5 for "rmdc_sw", which clears point 4.
            string strPrefix = pRoad.Spec.UniqueWorldObjectID_Prefix;
            List<RoadFlowManager.RoadPoint> lst_pPoints = pRoad.TrafficPoints.RoadPoints;            
            switch(strPrefix)
            {
                // curves
                case "rmdwt":
                    // The count check skips the search when point 0 has no connections. Only the
                    // link ending at NorthEast is removed; point 0 keeps its other links.
                    if (lst_pPoints[0].lst_pConnections.Count > 0)
                    {
                        RemoveConnection(ref lst_pPoints[0].lst_pConnections, SmallPointLocation.NorthEast);
                    }
                    lst_pPoints[ 6].lst_pConnections.Clear();
                    lst_pPoints[3].lst_pConnections.Clear();
                    break;
                case "rmdng":
                    // Five prefixes ("rmdng", "rmdwe", "rmdnw", "rmdwg", "rmdet") prune
                    // identically, clearing every connection at points 2 and 7.
                    lst_pPoints[2].lst_pConnections.Clear();
                    lst_pPoints[7].lst_pConnections.Clear();
                    break;
                case "rmdwe":
                    lst_pPoints[2].lst_pConnections.Clear();
                    lst_pPoints[7].lst_pConnections.Clear();
                    break;
                case "rmdnw":
                    lst_pPoints[2].lst_pConnections.Clear();
                    lst_pPoints[7].lst_pConnections.Clear();
                    break;
                case "rmdwg":
                    lst_pPoints[2].lst_pConnections.Clear();
                    lst_pPoints[7].lst_pConnections.Clear();
                    break;
                case "rmdet":
                    lst_pPoints[2].lst_pConnections.Clear();
                    lst_pPoints[7].lst_pConnections.Clear();
                    break;
                case "rmdc_nw":
                    // Same pattern as "rmdwt", but the link removed from point 0 is the one ending
                    // at EastSouth, and points 6 and 5 are cleared.
                    if (lst_pPoints[0].lst_pConnections.Count > 0)
                    {
                        RemoveConnection(ref lst_pPoints[0].lst_pConnections, SmallPointLocation.EastSouth);
                    }
                    lst_pPoints[6].lst_pConnections.Clear();
                    lst_pPoints[5].lst_pConnections.Clear();
                    break;
                case "rmdc_ne":
                    // "rmdc_ne" and "rmdc_es" clear two points outright and leave point 0 alone,
                    // except that "rmdc_ne" clears point 0 entirely.
                    lst_pPoints[0].lst_pConnections.Clear();
                    lst_pPoints[7].lst_pConnections.Clear();
                    break;
                case "rmdc_es":
                    lst_pPoints[2].lst_pConnections.Clear();
                    lst_pPoints[1].lst_pConnections.Clear();
                    break;
                case "rmdc_sw":
                    if (lst_pPoints[0].lst_pConnections.Count > 0)
                    {
                        RemoveConnection(ref lst_pPoints[0].lst_pConnections, SmallPointLocation.NorthEast);
                    }
                    lst_pPoints[4].lst_pConnections.Clear();
                    lst_pPoints[3].lst_pConnections.Clear();
                    break;
                default:
                    break;
            }
            // The base removal runs after the prefix-specific pruning, for every road, including
            // roads with unlisted prefixes.
            base.RetroactivelyRemoveConnections(pRoad);
        }

        /// <summary>
        /// Removes at most one connection: the first whose end point location equals
        /// eOutgoingConnection. The loop stops right after Remove, so it never steps over the
        /// shifted list. If nothing matches, the list is unchanged. The list is passed by ref but
        /// is only changed in place, never reassigned.
        /// </summary>
        private void RemoveConnection(ref List<RoadPointConnection> lst_pConnections, SmallPointLocation eOutgoingConnection)
        {
            for (int i = 0; i < lst_pConnections.Count; i++ )
            {
                RoadPointConnection pRoadConnection = lst_pConnections[i];
                if (pRoadConnection.pEndPoint.ePointLocation == eOutgoingConnection)
                {
                    lst_pConnections.Remove(pRoadConnection);
                    break;
                }
            }
        }
    }
}
