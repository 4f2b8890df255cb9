/*
 * Adds game-specific placement and connection rules, keyed by spec ID prefix, on top of the base
 * road manager. CanPlaceAtLocation defers to the base check first. It then rejects placement on a
 * tile that already holds a road with one of seven listed prefixes. GetRoadConnections takes the
 * base connection list for a spec and drops one side for certain prefixes: East for "rmdc_nw",
 * North for "rmdwt" and "rmdc_sw", and South for six others.
 */
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    public class RoadManager : RALREVAN.WB.RoadManager
    {
        // *** Singleton ***
        private static RoadManager s_instance;

        public RoadManager()
        {
            // Each construction makes this the instance returned by Get.
            s_instance = this;
        }

        static RoadManager() { }

        public static RoadManager Get
        {
            get { return s_instance; }
        }

        ~RoadManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public override bool CanPlaceAtLocation(Vector2i vGridLocation, bool bAllowExistingRoads, RoadSpec pSelectedSpec)
        {
            // A base rejection returns at once, so the prefix check below can only narrow what the
            // base allows, never widen it.
            bool bCanPlaceRoad = base.CanPlaceAtLocation(vGridLocation, bAllowExistingRoads, pSelectedSpec);
            if (bCanPlaceRoad == false)
            {
                return false;
            }
            // An empty tile, or a tile whose object is not a RoadObject, gives null here, and
            // placement is allowed.
            RoadObject pExistingRoadAtGridLocation = RALREVAN.WB2D.WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vGridLocation) as RoadObject;
            if (pExistingRoadAtGridLocation != null)
            {
                string strSpecPrefix = pExistingRoadAtGridLocation.Spec.UniqueWorldObjectID_Prefix;
                // Only these seven prefixes block placement. Existing "rmdwt", "rmdc_nw" and
                // "rmdc_sw" roads, and every other road the base accepts, can be placed over.
                switch(strSpecPrefix)
                {
                    case "rmdng":
                    case "rmdwe":
                    case "rmdet":
                    case "rmdnw":
                    case "rmdwg":
                    case "rmdc_ne":
                    case "rmdc_es":
                        // prevent width changes when you click on it again
                        return false;
                }
            }

            return true;
        }

        public override List<SpecConnections> GetRoadConnections(RoadSpec pSpec)
        {
            // The list from the base call is modified directly and then returned. A spec can match
            // at most one of the prefix checks below, so at most one side is removed.
            List<SpecConnections> oRoadConnections = base.GetRoadConnections(pSpec);
            string strSpecWorldObjectPrefix = pSpec.UniqueWorldObjectID_Prefix;
            if (strSpecWorldObjectPrefix == "rmdc_nw")
            {
                if (oRoadConnections.Contains(SpecConnections.East))
                {
                    oRoadConnections.Remove(SpecConnections.East);
                }
            }
            if (strSpecWorldObjectPrefix == "rmdwt" || strSpecWorldObjectPrefix == "rmdc_sw")
            {
                // curves cannot connect to north because north connects to round about
                if (oRoadConnections.Contains(SpecConnections.North))
                {
                    oRoadConnections.Remove(SpecConnections.North);
                }
            }
            // Six prefixes lose South. Five of them are the prefixes whose flow points 2 and 7 are
            // cleared in the road flow manager; the sixth is "rmdc_ne".
            if (strSpecWorldObjectPrefix == "rmdng" || strSpecWorldObjectPrefix == "rmdnw" || strSpecWorldObjectPrefix == "rmdet" || strSpecWorldObjectPrefix == "rmdwg" || strSpecWorldObjectPrefix == "rmdwe" || strSpecWorldObjectPrefix == "rmdc_ne")
            {
                // three way intersections cannot connect to the south because the south is a round about
                if (oRoadConnections.Contains(SpecConnections.South))
                {
                    oRoadConnections.Remove(SpecConnections.South);
                }
            }

            return oRoadConnections;
        }

        public override int GetRoadsGameStateContext()
        {
            return 19;
        }
    }
}
