/*
 * Abstract base for a road tile's visuals: it keeps the spec and grid location for subclasses,
 * which must build the visuals and add or remove crosswalks, while transitions to the four
 * neighbours default to doing nothing.
 */
using UnityEngine;

namespace RALREVAN.WB
{
    public abstract class RoadView
    {
        /// <summary>
        /// Roads take the lowest of the sorting levels of a tile: level 0 of the two.
        /// </summary>
        private enum SortingDepth { RoadMacro, RoadMicro }

        public static float GetRoadDepth()
        {
            return GameUtility.GetMicroDepthFromRelativeDepth( (int)SortingDepth.RoadMacro, (int)SortingDepth.RoadMicro );
        }

        public RoadSpec Spec => m_pSpec;
        public Vector2i GridLocation => m_vGridLocation;

        /// <summary>
        /// Static, so one setting is shared by every road view.
        /// </summary>
        public static bool SuppressVisuals { get; set; }

        public abstract void CreateVisuals();

        public virtual void CreateTransitions( RoadSpec pNeighbor_N, RoadSpec pNeighbor_E,
            RoadSpec pNeighbor_S, RoadSpec pNeighbor_W )
        {
        }

        public abstract void CreateCrosswalk( SpecConnections eConnection, bool bOffset );
        public abstract void RemoveCrosswalk( SpecConnections eConnection );

        protected RoadSpec m_pSpec;
        protected Vector2i m_vGridLocation;
    }
}
