using RALREVAN.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
    /// <summary>
    /// Converts between pixel space and grid space at 4x texture scale; Initialize must run before
    /// any pixel conversion.
    /// </summary>
    public class WorldGridMath
    {
        private static Vector2 s_vGridSpacing_4x;
        private static float s_fGridSpacingXTimesYTimes2_4x;

        //we use this threshold when comparing grid locations, to do certain checks like whether two grid locations are on the same top-left edge
        //we will use this value to round down to the nearest 0.25
        static float s_fTolerance = 0.25f;

        static public void Initialize()
        {
            s_vGridSpacing_4x = JSONData.Get.ScreenPositions_WB.World.SpacingX_GridBlock.V2;
            // Y is negated here, so screen-down is handled in the cross terms below and the
            // product stored next is negative when both spacings are positive.
            s_vGridSpacing_4x.y *= -1;
            s_vGridSpacing_4x *= (4f / JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x);
            s_fGridSpacingXTimesYTimes2_4x = 2 * s_vGridSpacing_4x.x * s_vGridSpacing_4x.y;
        }

        /// <summary>
        /// A null dictionary gives the fixed offset (1.75, 1.75). A missing key gives zero.
        /// </summary>
        static public Vector2 GetGridDisplacementFromAccessoryLocation(Dictionary<string, WorldObjectAccessorySpec> dct_accessorySpecs, string strAccessoryType, bool bFlipped)
        {
            //dct_accessorySpecs could be null, if coming from TileMaps
            if (dct_accessorySpecs != null)
            {
                var pSpec = dct_accessorySpecs.TryGetValueOrReturnDefault(strAccessoryType);
                if (pSpec == null)
                {
                    return new Vector2(0.0f, 0.0f);
                }

                return pSpec.GetGridLocation(bFlipped);
            }
            else
            {
                return new Vector2(1.75f, 1.75f);
            }
        }

        /// <summary>
        /// Pixel coordinates are taken from the texture centre with y flipped. Integer division by
        /// 2 drops the half pixel on odd sizes. The result is the inverse of an isometric
        /// projection: the two cross terms sum for grid x and differ for grid y.
        /// </summary>
        static public Vector2 GetLocalGridLocationFromPixelLocation(Vector2i vTextureSize_4x, Vector2i vPixelLocation_4x)
        {
            float fOffsetX = vPixelLocation_4x.x - vTextureSize_4x.x / 2;
            float fOffsetY = vTextureSize_4x.y - vPixelLocation_4x.y - vTextureSize_4x.y / 2;

            float fCrossX = s_vGridSpacing_4x.x * fOffsetY;
            float fCrossY = s_vGridSpacing_4x.y * fOffsetX;

            float fGridLocationX = (fCrossX + fCrossY) / s_fGridSpacingXTimesYTimes2_4x;
            float fGridLocationY = (fCrossX - fCrossY) / s_fGridSpacingXTimesYTimes2_4x;

            return new Vector2(fGridLocationX, fGridLocationY);
        }

        /// <summary>
        /// Treats the points as lying along one grid axis when the other axis differs by at most
        /// 0.25. The side comes from whether the first point sits on that axis's zero line. If
        /// neither axis lines up, min and max are 0 and the direction is North.
        /// </summary>
        static public void GetLocalGridMinAndMaxFromGridLocations(Vector2 vGridLocation1, Vector2 vGridLocation2, out float fMinCross, out float fMaxCross, out Direction_2D_Compass eDirection)
        {
            float fXDiff = Mathf.Abs(vGridLocation1.x - vGridLocation2.x);
            float fYDiff = Mathf.Abs(vGridLocation1.y - vGridLocation2.y);

            if (fXDiff <= s_fTolerance)
            {
                //Along the y cross road (North/South), the min and max is the difference between the locations, adding all cross at x
                if (vGridLocation1.y > vGridLocation2.y)
                {
                    fMinCross = vGridLocation2.y;
                    fMaxCross = vGridLocation1.y;
                }
                else
                {
                    fMinCross = vGridLocation1.y;
                    fMaxCross = vGridLocation2.y;
                }

                eDirection = (Mathf.Abs(vGridLocation1.x) <= s_fTolerance ? Direction_2D_Compass.West : Direction_2D_Compass.East);
            }
            else if (fYDiff <= s_fTolerance)
            {
                //Along the x cross road (NE/SW), the min and max is the difference between the locations, adding all cross at y
                if (vGridLocation1.x > vGridLocation2.x)
                {
                    fMinCross = vGridLocation2.x;
                    fMaxCross = vGridLocation1.x;
                }
                else
                {
                    fMinCross = vGridLocation1.x;
                    fMaxCross = vGridLocation2.x;
                }

                eDirection = (Mathf.Abs(vGridLocation1.y) <= s_fTolerance ? Direction_2D_Compass.South : Direction_2D_Compass.North);
            }
            else
            {
                fMinCross = 0.0f;
                fMaxCross = 0.0f;

                eDirection = Direction_2D_Compass.North;
            }
        }

        /// <summary>
        /// For example, anchor (2,3) with size (3,2) gives (3.5, 4).
        /// </summary>
        public static Vector2 GetCenterGridLocation(Vector2i vAnchorGridLocation, Vector2i vSize)
        {
            return new Vector2(vAnchorGridLocation.x + 0.5f * vSize.x, vAnchorGridLocation.y + 0.5f * vSize.y);
        }

        /// <summary>
        /// The int cast truncates toward zero, so negatives move up: -3 with snap 2 gives -2, and 5
        /// gives 4. A zero snap size makes the cast of infinity or NaN unusable.
        /// </summary>
        static public void SnapToGrid(ref Vector2i vGridLocation, Vector2i vSnapSize)
        {
            //Snap to the nearest vSnapSize values
            //Make sure that when the floor is calculated, it is not to a higher value than the intended value
            vGridLocation.x = ((int)(vGridLocation.x / (float)vSnapSize.x)) * vSnapSize.x;
            vGridLocation.y = ((int)(vGridLocation.y / (float)vSnapSize.y)) * vSnapSize.y;
        }

        /// <summary>
        /// Inclusive on both ends, so origin (0,0) with size (2,3) covers x 0..1 and y 0..2. When
        /// flipped, size.x and size.y are swapped first.
        /// </summary>
        public static bool IsGridLocationWithinGridArea(Vector2i vGridLocation, Vector2i vGridAreaOrigin, Vector2i vGridAreaSize, bool bFlipped)
        {
            RALREVAN.Util.Math.SwapComponents(ref vGridAreaSize, bFlipped);

            if (vGridAreaOrigin.x <= vGridLocation.x &&
                vGridAreaOrigin.y <= vGridLocation.y &&
                vGridLocation.x <= vGridAreaOrigin.x + vGridAreaSize.x - 1 &&
                vGridLocation.y <= vGridAreaOrigin.y + vGridAreaSize.y - 1)
            {
                return true;
            }

            return false;
        }
    }
}
