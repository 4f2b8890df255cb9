/*
 * Extension methods that forward position, rotation, scale, depth and visibility calls on a
 * ScrollableArea to its transform or GameObject, and that expose its content and visible-area
 * lengths. Unlike the Button extensions, none of the scale setters here touches the collider. The
 * collider is sized only through SetColliderSize, which places the box so that it hangs right and
 * down from the area's origin. The length setters only assign the two fields and trigger no other
 * update here.
 */
namespace RALREVAN.TK2D
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Apart from the visibility methods, these calls do not check the area for null.
    /// </summary>
    public static class Extensions_MTLTK2DScrollableArea
    {
        public static void SetPositionX(this ScrollableArea pObject, float fX)
        {
            pObject.transform.SetPositionX(fX);
        }

        public static float GetPositionX(this ScrollableArea pObject)
        {
            return pObject.transform.GetPositionX();
        }

        public static void TranslateX(this ScrollableArea pObject, float fDeltaX)
        {
            pObject.transform.TranslateX(fDeltaX);
        }

        public static void SetPositionY(this ScrollableArea pObject, float fY)
        {
            pObject.transform.SetPositionY(fY);
        }

        public static float GetPositionY(this ScrollableArea pObject)
        {
            return pObject.transform.GetPositionY();
        }

        public static void TranslateY(this ScrollableArea pObject, float fDeltaY)
        {
            pObject.transform.TranslateY(fDeltaY);
        }

        public static void SetPositionXY(this ScrollableArea pObject, Vector2 vPos)
        {
            pObject.transform.SetPositionXY(vPos);
        }

        public static void SetPositionXY(this ScrollableArea pObject, float fX, float fY)
        {
            pObject.transform.SetPositionXY(fX, fY);
        }

        /// <summary>
        /// Returns the local XY position through GetLocalPositionXY, while the setters go through
        /// SetPositionXY.
        /// </summary>
        public static Vector2 GetPositionXY(this ScrollableArea pObject)
        {
            return pObject.transform.GetLocalPositionXY();
        }

        public static void TranslateXY(this ScrollableArea pObject, Vector2 vDelta)
        {
            pObject.transform.TranslateXY(vDelta);
        }

        public static void TranslateXY(this ScrollableArea pObject, float fDeltaX, float fDeltaY)
        {
            pObject.transform.TranslateXY(fDeltaX, fDeltaY);
        }

        /// <summary>
        /// Only builds the enumerator; nothing moves until the caller steps it, for example as a
        /// coroutine.
        /// </summary>
        public static IEnumerator LerpXY(this ScrollableArea pObject, Vector2 vStartPos, Vector2 vEndPos, float fTime)
        {
            return pObject.transform.LerpXY(vStartPos, vEndPos, fTime);
        }

        public static void SetRotation_Degrees(this ScrollableArea pObject, float fRot_Deg)
        {
            pObject.transform.SetRotation_Degrees(fRot_Deg);
        }

        public static float GetRotation_Degrees(this ScrollableArea pObject)
        {
            return pObject.transform.GetRotation_Degrees();
        }

        public static void Rotate_Degrees(this ScrollableArea pObject, float fDelta_Deg)
        {
            pObject.transform.Rotate_Degrees(fDelta_Deg);
        }

        public static void SetRotation_Radians(this ScrollableArea pObject, float fRot_Rad)
        {
            pObject.transform.SetRotation_Radians(fRot_Rad);
        }

        public static float GetRotation_Radians(this ScrollableArea pObject)
        {
            return pObject.transform.GetRotation_Radians();
        }

        public static void Rotate_Radians(this ScrollableArea pObject, float fDelta_Rad)
        {
            pObject.transform.Rotate_Radians(fDelta_Rad);
        }

        /// <summary>
        /// Scaling changes only the transform; the BoxCollider keeps its own size and centre values
        /// and is not rebuilt.
        /// </summary>
        public static void SetScaleX(this ScrollableArea pObject, float fX)
        {
            pObject.transform.SetScaleX(fX);
        }

        public static float GetScaleX(this ScrollableArea pObject)
        {
            return pObject.transform.GetScaleX();
        }

        public static void SetScaleY(this ScrollableArea pObject, float fY)
        {
            pObject.transform.SetScaleY(fY);
        }

        public static float GetScaleY(this ScrollableArea pObject)
        {
            return pObject.transform.GetScaleY();
        }

        public static void SetScaleXY(this ScrollableArea pObject, Vector2 vScale)
        {
            pObject.transform.SetScaleXY(vScale);
        }

        public static void SetScaleXY(this ScrollableArea pObject, float fX, float fY)
        {
            pObject.transform.SetScaleXY(fX, fY);
        }

        public static Vector2 GetScaleXY(this ScrollableArea pObject)
        {
            return pObject.transform.GetScaleXY();
        }

        public static void SetLocalDepth(this ScrollableArea pObject, float fDepth)
        {
            pObject.transform.SetLocalDepth(fDepth);
        }

        public static float GetLocalDepth(this ScrollableArea pObject)
        {
            return pObject.transform.GetLocalDepth();
        }

        public static void SetGlobalDepth(this ScrollableArea pObject, float fDepth)
        {
            pObject.transform.SetGlobalDepth(fDepth);
        }

        public static float GetGlobalDepth(this ScrollableArea pObject)
        {
            return pObject.transform.GetGlobalDepth();
        }

        /// <summary>
        /// Hiding does not release any input, unlike Button.Hide.
        /// </summary>
        public static void Hide(this ScrollableArea pObject)
        {
            if (pObject != null)
            {
                pObject.gameObject.Hide();
            }
        }

        public static void Show(this ScrollableArea pObject)
        {
            if (pObject != null)
            {
                pObject.gameObject.Show();
            }
        }

        public static void ToggleShow(this ScrollableArea pObject)
        {
            if (pObject != null)
            {
                pObject.gameObject.ToggleShow();
            }
        }

        public static void SetShow(this ScrollableArea pObject, bool bShow)
        {
            if (pObject != null)
            {
                pObject.gameObject.SetShow(bShow);
            }
        }

        /// <summary>
        /// A null area counts as not showing, so IsHidden returns true for null.
        /// </summary>
        public static bool IsShowing(this ScrollableArea pObject)
        {
            return ((pObject != null) && pObject.gameObject.IsShowing());
        }

        public static bool IsHidden(this ScrollableArea pObject)
        {
            return !pObject.IsShowing();
        }

        /// <summary>
        /// Stores the length directly, with no clamping or check against VisibleAreaLength.
        /// </summary>
        public static void SetContentLength(this ScrollableArea pObject, float fLength)
        {
            pObject.ContentLength = fLength;
        }

        public static float GetContentLength(this ScrollableArea pObject)
        {
            return pObject.ContentLength;
        }

        public static void SetVisibleAreaLength(this ScrollableArea pObject, float fLength)
        {
            pObject.VisibleAreaLength = fLength;
        }

        public static float GetVisibleAreaLength(this ScrollableArea pObject)
        {
            return pObject.VisibleAreaLength;
        }

        /// <summary>
        /// Places the box with its top-left corner at the area's origin: a size of (200, 300) gives
        /// a centre of (100, -150), covering x from 0 to 200 and y from -300 to 0. The collider's
        /// depth is fixed at 1 and its Z centre at 0.
        /// </summary>
        public static void SetColliderSize(this ScrollableArea pObject, Vector2 vSize)
        {
            pObject.GetComponent<BoxCollider>().center = new Vector3(0.5f * vSize.x, -0.5f * vSize.y, 0f);
            pObject.GetComponent<BoxCollider>().size = new Vector3(vSize.x, vSize.y, 1f);
        }

        /// <summary>
        /// Returns the full Vector3 size, including the Z depth of 1 set by SetColliderSize.
        /// </summary>
        public static Vector3 GetColliderSize(this ScrollableArea pObject)
        {
            return pObject.GetComponent<BoxCollider>().size;
        }
    }
}
