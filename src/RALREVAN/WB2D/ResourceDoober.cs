/*
 * Supplies the 2D world view's coordinate conversions, root object and minimum sprite depth to the
 * shared resource doober logic.
 */
using RALREVAN.WB;
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class ResourceDoober : RALREVAN.WB.ResourceDoober
    {
        public ResourceDoober(Vector2? vGridLocation_SpawnPos, Vector2? vScreenLocation_SpawnPos, string strResourceCode, long iResourceValue, string strDooberContext, float fHeightOverride = float.MinValue, float fEjectAngleOverride = float.MinValue, float fEjectionDelayOverride = -1)
            : base(vGridLocation_SpawnPos, vScreenLocation_SpawnPos, strResourceCode, iResourceValue, strDooberContext, fHeightOverride, fEjectAngleOverride, fEjectionDelayOverride)
        {
        }

        protected override Vector2 GetScreenPosition(Vector2 vGridLocation, float fGridHeight)
        {
            // The grid height becomes a pixel offset. For screen positions that offset is
            // multiplied by the world scale, while GetWorldPosition adds it unscaled.
            return WorldView.Get.GetScreenPositionFromGridLocation(vGridLocation) + (WorldView.Get.GetPixelOffsetForGridHeightOffset(fGridHeight) * WorldView.Get.GetWorldScale());
        }

        protected override Vector2 GetWorldPosition(Vector2 vGridLocation, float fGridHeight)
        {
            return WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation) + WorldView.Get.GetPixelOffsetForGridHeightOffset(fGridHeight);
        }

        protected override GameObject GetWorldRootObject()
        {
            return WorldView.Get.RootObject;
        }

        protected override int GetMinGlobalDepth()
        {
            // Doober sprites use the resource doober minimum from SpriteDepths as their lowest
            // global depth.
            return SpriteDepths.Get.InGame_ResourceDoober_MinDepth;
        }
    }
}
