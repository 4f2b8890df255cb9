/*
 * Subclasses WorldObjectPedFlowPointSpec without adding members; both constructors pass their
 * arguments unchanged to the matching base constructors.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;

namespace Game
{
    public class WorldObjectPedFlowPointSpec_Game : WorldObjectPedFlowPointSpec
    {
        /// <summary>
        /// Builds the spec from a Proto.Structure.Point and texture size, leaving all handling to
        /// the base.
        /// </summary>
        public WorldObjectPedFlowPointSpec_Game(Proto.Structure.Point pProtoPoint, RALREVAN.Vector2i vTextureSize_4x)
            : base(pProtoPoint, vTextureSize_4x)
        {
        }

        /// <summary>
        /// Builds the spec directly from grid location, point ID, spawn flag and elevation.
        /// </summary>
        public WorldObjectPedFlowPointSpec_Game( Vector2 vGridLocation, int iPointID, bool bCanSpawnPed, float fElevation)
        : base(vGridLocation, iPointID, bCanSpawnPed, fElevation)
        {
        }
    }
}
