/*
 * Decides whether a grid cell hits a world object. It tests the art footprint first, then the
 * extra per-cell offsets that the object manager lists for the object's spec, art and phase.
 */
using System;
using RALREVAN.Util;
using RALREVAN.WB;
using Math = RALREVAN.Util.Math;

namespace RALREVAN.WB2D
{
    public class WorldGridMath_2D
    {
        public static bool IsGridLocationInTouchableAreaOfWorldObject(Vector2i vGridLocation, Vector2i vGridAreaOrigin, WorldObjectSpec pSpec, WorldObjectArtSpec pArtSpec, bool bFlipped, WorldObject.Phase ePhase)
        {
            Vector2i[] ary_vGridSecondPassTouchDetection = WorldObjectManager.Get.GetTouchDetectionListForObject(pSpec, pArtSpec, ePhase);

            // The footprint test runs first, and the offset scan runs only when it fails, because
            // || short-circuits.
            return WorldGridMath.IsGridLocationWithinGridArea(vGridLocation, vGridAreaOrigin, pArtSpec.Size, bFlipped)
                || IsGridLocationInSecondPassTouchDetectionArea(vGridLocation, vGridAreaOrigin, ary_vGridSecondPassTouchDetection, bFlipped);
        }

        /// <summary>
        /// Each offset is relative to the area origin and is passed through SwapComponents with the
        /// flip flag before the exact-match test. An empty list returns false.
        /// </summary>
        private static bool IsGridLocationInSecondPassTouchDetectionArea(Vector2i vGridLocation, Vector2i vGridAreaOrigin, Vector2i[] ary_vGridSecondPassTouchDetection, bool bFlipped)
        {
            foreach (Vector2i vGridLocationOffset in ary_vGridSecondPassTouchDetection)
            {
                Vector2i vFlippedGridLocationOffset = vGridLocationOffset;
                Math.SwapComponents(ref vFlippedGridLocationOffset, bFlipped);

                if (vGridLocation == vGridAreaOrigin + vFlippedGridLocationOffset)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
