/*
 * Holds the traffic points of one road tile: a Small road gets eight RoadPoints indexed by
 * SmallPointLocation, and other sizes start with none. SetPointLocations places the points from
 * offsets keyed by the road's ID prefix, and this class only reads or clears their connection
 * lists. The queries pick a parking point by direction or the nearest connected point, and
 * ResetPointsAndIntersections empties the connections and destroys the tile's intersection.
 */
using RALREVAN.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
    public class TrafficPointData
    {
        /// <summary>
        /// Indexed by SmallPointLocation ordinal: even slots hold a unit direction and odd slots
        /// are null, so they never match; a direction of (0,-1) selects slot 2.
        /// </summary>
        private static Vector2?[] vDirectionMappedToSmallPointLocation = new Vector2?[ 8 ]
        {
            new Vector2(1,0),
            null,
            new Vector2(0,-1),
            null,
            new Vector2(-1,0),
            null,
            new Vector2(0,1),
            null
        };

        public TrafficPointData( RoadSize eSize )
        {
            // Other sizes leave the list empty, so GetPointAt throws for them and
            // SetPointLocations skips them.
            if (eSize == RoadSize.Small)
            {
                for (int i = 0; i < 8; i++)
                {
                    m_lst_pPoints.Add( new RoadFlowManager.RoadPoint( this ) );
                }
            }
        }

        public List<global::RALREVAN.WB.RoadFlowManager.RoadPoint> RoadPoints { get { return m_lst_pPoints; } }
        public Intersection Intersection { get { return m_pIntersection; } set { m_pIntersection = value; } }

        public RoadFlowManager.RoadPoint GetPointAt( Enum ePointLocation )
        {
            return m_lst_pPoints[Convert.ToInt32( ePointLocation )];
        }

        public SmallPointLocation GetSmallPointLocation( RoadFlowManager.RoadPoint pPoint )
        {
            int i = m_lst_pPoints.IndexOf( pPoint );
            if (m_lst_pPoints.Count == 8)
            {
                return (SmallPointLocation)i;
            }

            // Lists of any other size wrap the index: i becomes i % (N - 1), where N is the number
            // of SmallPointLocation values.
            return (SmallPointLocation)( i % ( ( (SmallPointLocation[])Enum.GetValues( typeof( SmallPointLocation ) ) ).Length - 1 ) );
        }

        public void ResetPointsAndIntersections()
        {
            foreach (RoadFlowManager.RoadPoint pPoint in m_lst_pPoints)
            {
                pPoint.lst_pConnections.Clear();
            }

            RALREVANEngine.SafeDestroy( ref m_pIntersection );
        }

        public void SetPointLocations( Vector2i vGridLocation, RoadObject pRoad )
        {
            if (m_lst_pPoints.Count == 8)
            {
                for (int i = 0; i < 8; i++)
                {
                    // Each point's location is the tile origin plus the offset that the road data
                    // manager returns for this road's ID prefix and the point's slot.
                    m_lst_pPoints[i].vLocation = vGridLocation.ToV2() + RoadDataManager.Get.GetPointLocation_to_Offset( pRoad.Spec.UniqueWorldObjectID_Prefix )[(SmallPointLocation)i];
                    m_lst_pPoints[i].ePointLocation = (SmallPointLocation)i;
                }
            }
        }

        public RoadFlowManager.RoadPoint GetClosestParkingSpot( Vector2 vDirection )
        {
            RoadFlowManager.RoadPoint pPoint = null;
            // The first slot whose direction equals vDirection wins; connections are not checked,
            // and no match returns null.
            for (int i = 0; i < vDirectionMappedToSmallPointLocation.Length; i++)
            {
                if (vDirectionMappedToSmallPointLocation[i].HasValue &&
                    RALREVAN.Util.Math.SafeEquals( vDirectionMappedToSmallPointLocation[i].Value, vDirection ))
                {
                    pPoint = GetPointAt( (SmallPointLocation)i );
                    break;
                }
            }

            return pPoint;
        }

        public RoadFlowManager.RoadPoint GetClosestParkingSpotFromDestination( Vector2 vDestinationLocation )
        {
            RoadFlowManager.RoadPoint pClosestPoint = null;
            // Despite its name, this holds the plain distance from Vector2.Distance; comparing
            // plain distances picks the same point that squared distances would.
            float fShortestDistanceSqrd = float.MaxValue;

            List<RoadFlowManager.RoadPoint> points = RoadPoints;
            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                // Only points with at least one connection are candidates; because the comparison
                // is strict, ties keep the earlier point, and no connected point gives null.
                if (pClosestPoint == null && point.lst_pConnections.Count > 0 )
                {
                    pClosestPoint = point;
                    fShortestDistanceSqrd = Vector2.Distance( vDestinationLocation, pClosestPoint.vLocation );
                }
                else if (point.lst_pConnections.Count > 0)
                {
                    float fDistSqrd = Vector2.Distance( vDestinationLocation, point.vLocation );
                    if (fDistSqrd < fShortestDistanceSqrd)
                    {
                        pClosestPoint = point;
                        fShortestDistanceSqrd = fDistSqrd;
                    }
                }
            }

            return pClosestPoint;
        }

        public bool IsConnectedToRoad()
        {
            foreach (RoadFlowManager.RoadPoint point in RoadPoints)
            {
                if (point != null && point.lst_pConnections.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private List<RoadFlowManager.RoadPoint> m_lst_pPoints = new List<RoadFlowManager.RoadPoint>();
        private Intersection m_pIntersection;
    }
}
