/*
 * Rebuilds a road view's edge transitions from the specs of the road views one tile step to its
 * north, east, south and west. By default it then repeats this once for each neighbor found, so
 * their edges facing the changed road update too. Get returns the last-constructed instance.
 */
using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class RoadTransitionManager : GameComponent
    {
        #region MEMBERS
        private static RoadTransitionManager s_instance;
        #endregion

        public RoadTransitionManager()
        {
            s_instance = this;
        }

        public static RoadTransitionManager Get
        {
            get { return s_instance; }
        }

        ~RoadTransitionManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public virtual void UpdateRoadTransitions(RoadView pRoadView, bool bRecurseNeighbors = true)
        {
            // Offsets use this road's own art size, so each lookup assumes a same-size neighbor.
            RoadView pNorthRoadView = GetRoadViewAtRelativeLocation(pRoadView, new Vector2i(0, pRoadView.Spec.DefaultArtSpec.Size.y));
            RoadView pEastRoadView = GetRoadViewAtRelativeLocation(pRoadView, new Vector2i(pRoadView.Spec.DefaultArtSpec.Size.x, 0));
            RoadView pSouthRoadView = GetRoadViewAtRelativeLocation(pRoadView, new Vector2i(0, -pRoadView.Spec.DefaultArtSpec.Size.y));
            RoadView pWestRoadView = GetRoadViewAtRelativeLocation(pRoadView, new Vector2i(-pRoadView.Spec.DefaultArtSpec.Size.x, 0));

            // A side with no neighboring road view passes null to CreateTransitions.
            pRoadView.CreateTransitions(pNorthRoadView == null ? null : pNorthRoadView.Spec, pEastRoadView == null ? null : pEastRoadView.Spec, pSouthRoadView == null ? null : pSouthRoadView.Spec, pWestRoadView == null ? null : pWestRoadView.Spec);

            if (bRecurseNeighbors)
            {            
                // Neighbors are refreshed with recursion off, so the update stops one ring out
                // instead of spreading across the whole network.
                if (pNorthRoadView != null) UpdateRoadTransitions(pNorthRoadView, false);
                if (pEastRoadView != null) UpdateRoadTransitions(pEastRoadView, false);
                if (pSouthRoadView != null) UpdateRoadTransitions(pSouthRoadView, false);
                if (pWestRoadView != null) UpdateRoadTransitions(pWestRoadView, false);
            }
        }

        #region PRIVATE_METHODS

        /// <summary>
        /// Returns null when the cell is empty, holds a non-road object, or the road's view is not
        /// a RoadView.
        /// </summary>
        private RoadView GetRoadViewAtRelativeLocation(RoadView pRoadView, Vector2i vRelativeLocation)
        {
            Vector2i vGridLocation = pRoadView.GridLocation + vRelativeLocation;

            WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vGridLocation);
            if (pWorldObject != null)
            {
                RoadObject pObject = pWorldObject as RoadObject;
                if (pObject != null)
                {
                    return pObject.BaseView as RoadView;
                }
            }

            return null;
        }

        #endregion
    }
}
