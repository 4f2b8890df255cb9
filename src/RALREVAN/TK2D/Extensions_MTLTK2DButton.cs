/*
 * Extension methods that let a tk2d-based Button be moved, rotated, scaled, coloured, shown or
 * hidden as one unit, mostly by forwarding to extension methods on its transform or GameObject.
 * The button is treated as a root object holding a Normal and a Pressed sprite object, an optional
 * Dragging sprite object and an optional Text, and the Sliced flag picks whether those sprites are
 * read as tk2dSlicedSprite or as plain tk2d sprites. Any call that changes scale, dimensions or
 * touch extents ends in RefreshBoxCollider, because the collider's size and centre are derived
 * from the Normal sprite's size plus the four TouchExtent values. SetDimensions also re-places the
 * text through RecenterText before the collider is rebuilt.
 */
namespace RALREVAN.TK2D
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Every method takes the button as its first argument; apart from the colour, alpha and
    /// visibility methods, none of them checks it for null.
    /// </summary>
    public static class Extensions_MTLTK2DButton
    {
        public static void SetPositionX(this RALREVAN.TK2D.Button pObject, float fX)
        {
            pObject.transform.SetPositionX(fX);
        }

        public static float GetPositionX(this RALREVAN.TK2D.Button pObject)
        {
            return pObject.transform.GetPositionX();
        }

        public static void TranslateX(this RALREVAN.TK2D.Button pObject, float fDeltaX)
        {
            pObject.transform.TranslateX(fDeltaX);
        }

        public static void SetPositionY(this RALREVAN.TK2D.Button pObject, float fY)
        {
            pObject.transform.SetPositionY(fY);
        }

        public static float GetPositionY(this RALREVAN.TK2D.Button pObject)
        {
            return pObject.transform.GetPositionY();
        }

        public static void TranslateY(this RALREVAN.TK2D.Button pObject, float fDeltaY)
        {
            pObject.transform.TranslateY(fDeltaY);
        }

        public static void SetPositionXY(this RALREVAN.TK2D.Button pObject, Vector2 vPos)
        {
            pObject.transform.SetPositionXY(vPos);
        }

        public static void SetPositionXY(this RALREVAN.TK2D.Button pObject, float fX, float fY)
        {
            pObject.transform.SetPositionXY(fX, fY);
        }

        /// <summary>
        /// Returns the transform's local XY position by way of GetLocalPositionXY.
        /// </summary>
        public static Vector2 GetPositionXY(this RALREVAN.TK2D.Button pObject)
        {
            return pObject.transform.GetLocalPositionXY();
        }

        public static void TranslateXY(this RALREVAN.TK2D.Button pObject, Vector2 vDelta)
        {
            pObject.transform.TranslateXY(vDelta);
        }

        public static void TranslateXY(this RALREVAN.TK2D.Button pObject, float fDeltaX, float fDeltaY)
        {
            pObject.transform.TranslateXY(fDeltaX, fDeltaY);
        }

        /// <summary>
        /// Returns the transform's LerpXY enumerator without running it, so the caller has to step
        /// it, for example as a coroutine, before anything moves.
        /// </summary>
        public static IEnumerator LerpXY(this RALREVAN.TK2D.Button pObject, Vector2 vStartPos, Vector2 vEndPos, float fTime)
        {
            return pObject.transform.LerpXY(vStartPos, vEndPos, fTime);
        }

        public static void SetRotation_Degrees(this RALREVAN.TK2D.Button pObject, float fRot_Deg)
        {
            pObject.transform.SetRotation_Degrees(fRot_Deg);
        }

        public static float GetRotation_Degrees(this RALREVAN.TK2D.Button pObject)
        {
            return pObject.transform.GetRotation_Degrees();
        }

        public static void Rotate_Degrees(this RALREVAN.TK2D.Button pObject, float fDelta_Deg)
        {
            pObject.transform.Rotate_Degrees(fDelta_Deg);
        }

        public static void SetRotation_Radians(this RALREVAN.TK2D.Button pObject, float fRot_Rad)
        {
            pObject.transform.SetRotation_Radians(fRot_Rad);
        }

        public static float GetRotation_Radians(this RALREVAN.TK2D.Button pObject)
        {
            return pObject.transform.GetRotation_Radians();
        }

        public static void Rotate_Radians(this RALREVAN.TK2D.Button pObject, float fDelta_Rad)
        {
            pObject.transform.Rotate_Radians(fDelta_Rad);
        }

        /// <summary>
        /// Each scale setter follows the new scale with RefreshBoxCollider.
        /// </summary>
        public static void SetScaleX(this RALREVAN.TK2D.Button pObject, float fX)
        {
            pObject.transform.SetScaleX(fX);
            RefreshBoxCollider(pObject);
        }

        public static float GetScaleX(this RALREVAN.TK2D.Button pObject)
        {
            return pObject.transform.GetScaleX();
        }

        public static void SetScaleY(this RALREVAN.TK2D.Button pObject, float fY)
        {
            pObject.transform.SetScaleY(fY);
            RefreshBoxCollider(pObject);
        }

        public static float GetScaleY(this RALREVAN.TK2D.Button pObject)
        {
            return pObject.transform.GetScaleY();
        }

        public static void SetScaleXY(this RALREVAN.TK2D.Button pObject, Vector2 vScale)
        {
            pObject.transform.SetScaleXY(vScale);
            RefreshBoxCollider(pObject);
        }

        public static void SetScaleXY(this RALREVAN.TK2D.Button pObject, float fX, float fY)
        {
            pObject.transform.SetScaleXY(fX, fY);
            RefreshBoxCollider(pObject);
        }

        public static void SetScaleXY(this RALREVAN.TK2D.Button pObject, float fXY)
        {
            // Uniform scale: both axes get the same factor, and the collider refresh happens
            // inside the two-value overload.
            SetScaleXY(pObject, fXY, fXY);
        }

        public static Vector2 GetScaleXY(this RALREVAN.TK2D.Button pObject)
        {
            return pObject.transform.GetScaleXY();
        }

        public static void SetScaleForSize(this RALREVAN.TK2D.Button pObject, float fX, float fY)
        {
            // The base size comes from the Normal sprite only: a sliced sprite's dimensions field,
            // or the untrimmed bounds of a plain sprite. Pressed and Dragging are assumed to share
            // that size.
            Vector3 untrimmedBounds;
            if (pObject.Sliced)
            {
                untrimmedBounds = pObject.Normal.GetComponent<tk2dSlicedSprite>().dimensions;
            }
            else
            {
                untrimmedBounds = pObject.Normal.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size;
            }
            // Scale is target size divided by base size; a 50x20 base asked for 100x40 gives scale
            // (2, 2). Z scale is forced to 1, and a zero base size gives an infinite float scale.
            pObject.transform.localScale = new Vector3(fX / untrimmedBounds.x, fY / untrimmedBounds.y, (float)1f);
            RefreshBoxCollider(pObject);
        }

        public static void SetScaleForSize(this RALREVAN.TK2D.Button pObject, Vector2 vSize)
        {
            SetScaleForSize(pObject, vSize.x, vSize.y);
        }

        public static void SetScaleXForWidth(this RALREVAN.TK2D.Button pObject, float fWidth)
        {
            Vector3 untrimmedBounds;
            if (pObject.Sliced)
            {
                untrimmedBounds = pObject.Normal.GetComponent<tk2dSlicedSprite>().dimensions;
            }
            else
            {
                untrimmedBounds = pObject.Normal.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size;
            }
            // Only the X scale changes; the current Y scale is kept and Z is still reset to 1. A
            // 40-wide base asked for width 120 gives X scale 3.
            pObject.transform.localScale = new Vector3(fWidth / untrimmedBounds.x, pObject.transform.localScale.y, (float)1f);
            RefreshBoxCollider(pObject);
        }

        public static void SetScaleYForHeight(this RALREVAN.TK2D.Button pObject, float fHeight)
        {
            Vector3 untrimmedBounds;
            if (pObject.Sliced)
            {
                untrimmedBounds = pObject.Normal.GetComponent<tk2dSlicedSprite>().dimensions;
            }
            else
            {
                untrimmedBounds = pObject.Normal.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size;
            }
            // Mirror of SetScaleXForWidth: the current X scale is kept and the Y scale becomes
            // height divided by the base height.
            pObject.transform.localScale = new Vector3(pObject.transform.localScale.x, fHeight / untrimmedBounds.y, (float)1f);
            RefreshBoxCollider(pObject);
        }

        /// <summary>
        /// Rebuilds the BoxCollider on the button's own GameObject so that it covers the Normal
        /// sprite grown by the four touch extents. Size grows by left+right and top+bottom, and the
        /// centre moves by half of (right-left) and half of (top-bottom), so each extent pushes
        /// only its own edge.
        /// </summary>
        public static void RefreshBoxCollider(this RALREVAN.TK2D.Button pObject)
        {
            float touchExtent_Left = pObject.TouchExtent_Left;
            float touchExtent_Top = pObject.TouchExtent_Top;
            float touchExtent_Right = pObject.TouchExtent_Right;
            float touchExtent_Bottom = pObject.TouchExtent_Bottom;
            BoxCollider boxCollider = pObject.GetComponent<BoxCollider>();
            if (pObject.Sliced)
            {
                tk2dSlicedSprite normal = pObject.Normal.GetComponent<tk2dSlicedSprite>();
                tk2dSlicedSprite pressed = pObject.Pressed.GetComponent<tk2dSlicedSprite>();
                // For sliced sprites, the anchor tells where the sprite sits relative to the
                // pivot. anchorOffset holds the pivot-to-centre offset as a fraction of the size,
                // and stays zero for any anchor not listed.
                Vector2 anchorOffset = new Vector2();
                // Horizontal part: a left anchor puts the sprite's centre half a width to the
                // right of the pivot, and a right anchor puts it half a width to the left.
                switch (normal.anchor)
                {
                    case tk2dBaseSprite.Anchor.LowerLeft:
                    case tk2dBaseSprite.Anchor.MiddleLeft:
                    case tk2dBaseSprite.Anchor.UpperLeft:
                        {
                            anchorOffset.x = 0.5f;
                            break;
                        }
                    case tk2dBaseSprite.Anchor.LowerCenter:
                    case tk2dBaseSprite.Anchor.MiddleCenter:
                    case tk2dBaseSprite.Anchor.UpperCenter:
                        {
                            anchorOffset.x = 0f;
                            break;
                        }
                    case tk2dBaseSprite.Anchor.LowerRight:
                    case tk2dBaseSprite.Anchor.MiddleRight:
                    case tk2dBaseSprite.Anchor.UpperRight:
                        {
                            anchorOffset.x = -0.5f;
                            break;
                        }
                }
                // Vertical part: a lower anchor puts the centre half a height above the pivot, and
                // an upper anchor puts it half a height below.
                switch (normal.anchor)
                {
                    case tk2dBaseSprite.Anchor.LowerLeft:
                    case tk2dBaseSprite.Anchor.LowerCenter:
                    case tk2dBaseSprite.Anchor.LowerRight:
                        {
                            anchorOffset.y = 0.5f;
                            break;
                        }
                    case tk2dBaseSprite.Anchor.MiddleLeft:
                    case tk2dBaseSprite.Anchor.MiddleCenter:
                    case tk2dBaseSprite.Anchor.MiddleRight:
                        {
                            anchorOffset.y = 0f;
                            break;
                        }
                    case tk2dBaseSprite.Anchor.UpperLeft:
                    case tk2dBaseSprite.Anchor.UpperCenter:
                    case tk2dBaseSprite.Anchor.UpperRight:
                        {
                            anchorOffset.y = -0.5f;
                            break;
                        }
                }
                // The width comes from the Normal sprite's dimensions and the height from the
                // Pressed sprite's. The collider's existing Z size is kept.
                boxCollider.size = new Vector3(normal.dimensions.x + (touchExtent_Left + touchExtent_Right), pressed.dimensions.y + (touchExtent_Top + touchExtent_Bottom), boxCollider.size.z);
                // Worked example: LowerLeft anchor, dimensions (100, 40), left extent 10, right
                // extent 20, top and bottom 0. The centre is (0.5*100 + 0.5*10, 0.5*40) = (55, 20)
                // and the size is (130, 40), so the collider runs from x -10 to 120, which is 10
                // past the left edge and 20 past the right.
                boxCollider.center = new Vector3(anchorOffset.x * pObject.Normal.GetComponent<tk2dSlicedSprite>().dimensions.x + (0.5f * (touchExtent_Right - touchExtent_Left)), anchorOffset.y * pObject.Normal.GetComponent<tk2dSlicedSprite>().dimensions.y + (0.5f * (touchExtent_Top - touchExtent_Bottom)), boxCollider.center.z);
            }
            else
            {
                // For plain sprites, the untrimmed bounds already carry the anchor-dependent
                // centre, so no anchor switch is needed. Note that this path reads a tk2dSprite,
                // while the scale methods read tk2dBaseSprite.
                Bounds untrimmedBounds = pObject.Normal.GetComponent<tk2dSprite>().GetUntrimmedBounds();
                boxCollider.size = new Vector3(untrimmedBounds.size.x + (touchExtent_Left + touchExtent_Right), untrimmedBounds.size.y + (touchExtent_Top + touchExtent_Bottom), boxCollider.size.z);
                boxCollider.center = new Vector3(untrimmedBounds.center.x + (0.5f * (touchExtent_Right - touchExtent_Left)), untrimmedBounds.center.y + (0.5f * (touchExtent_Top - touchExtent_Bottom)), boxCollider.center.z);
            }
        }

        /// <summary>
        /// Width, height and size are read from the Normal sprite alone, through the sprite type
        /// that the Sliced flag selects.
        /// </summary>
        public static float GetWidth(this RALREVAN.TK2D.Button pObject)
        {
            if (pObject.Sliced)
            {
                return pObject.Normal.GetComponent<tk2dSlicedSprite>().GetWidth();
            }
            return pObject.Normal.GetComponent<tk2dSprite>().GetWidth();
        }

        public static float GetHeight(this RALREVAN.TK2D.Button pObject)
        {
            if (pObject.Sliced)
            {
                return pObject.Normal.GetComponent<tk2dSlicedSprite>().GetHeight();
            }
            return pObject.Normal.GetComponent<tk2dSprite>().GetHeight();
        }

        public static Vector2 GetSize(this RALREVAN.TK2D.Button pObject)
        {
            if (pObject.Sliced)
            {
                return pObject.Normal.GetComponent<tk2dSlicedSprite>().GetSize();
            }
            return pObject.Normal.GetComponent<tk2dSprite>().GetSize();
        }

        /// <summary>
        /// Only sliced buttons can be resized; for a non-sliced button this method does nothing.
        /// Normal, Pressed and the optional Dragging sprite all get the same dimensions.
        /// </summary>
        public static void SetDimensions(this RALREVAN.TK2D.Button pObject, Vector2 vDimensions)
        {
            if (pObject.Sliced)
            {
                pObject.Normal.GetComponent<tk2dSlicedSprite>().SetDimensions(vDimensions);
                pObject.Pressed.GetComponent<tk2dSlicedSprite>().SetDimensions(vDimensions);
                if (pObject.Dragging != null)
                {
                    pObject.Dragging.GetComponent<tk2dSlicedSprite>().SetDimensions(vDimensions);
                }
                // The new dimensions must be set before these two calls, because both RecenterText
                // and RefreshBoxCollider read the Normal sprite's dimensions.
                RecenterText(pObject);
                RefreshBoxCollider(pObject);
            }
        }

        public static void SetDimensions(this RALREVAN.TK2D.Button pObject, float fX, float fY)
        {
            SetDimensions(pObject, new Vector2(fX, fY));
        }

        /// <summary>
        /// Text offset for a plain sprite: the centre of the current sprite definition's untrimmed
        /// bounds, with Y negated and both axes floored. A centre of (12.7, 5.2) becomes (12, -6),
        /// since the floor of -5.2 is -6.
        /// </summary>
        private static Vector2 GetOffsetForSprite(tk2dSprite pSprite)
        {
            Vector2 v = (Vector2)pSprite.CurrentSprite.GetUntrimmedBounds().center;
            v.y *= -1f;
            v.x = Mathf.Floor(v.x);
            v.y = Mathf.Floor(v.y);
            return v;
        }

        private static Vector2 GetOffsetForSlicedSprite(tk2dSlicedSprite pSprite)
        {
            Vector2 dimensions = pSprite.dimensions;
            // Starts from half the dimensions, floored to whole units; (101, 40) gives (50, 20).
            dimensions = (Vector2)(dimensions / 2f);
            dimensions.x = Mathf.Floor(dimensions.x);
            dimensions.y = Mathf.Floor(dimensions.y);
            // X: left anchors keep the positive half-width, centre anchors use 0, and right
            // anchors use the negative half-width.
            switch (pSprite.anchor)
            {
                case tk2dBaseSprite.Anchor.LowerLeft:
                case tk2dBaseSprite.Anchor.MiddleLeft:
                case tk2dBaseSprite.Anchor.UpperLeft:
                    {
                        break;
                    }
                case tk2dBaseSprite.Anchor.LowerCenter:
                case tk2dBaseSprite.Anchor.MiddleCenter:
                case tk2dBaseSprite.Anchor.UpperCenter:
                    {
                        dimensions.x = 0f;
                        break;
                    }
                case tk2dBaseSprite.Anchor.LowerRight:
                case tk2dBaseSprite.Anchor.MiddleRight:
                case tk2dBaseSprite.Anchor.UpperRight:
                    {
                        dimensions.x *= -1f;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            // Y: lower anchors use the negative half-height, middle anchors use 0, and upper
            // anchors keep the positive half-height. A MiddleLeft sprite of (101, 40) therefore
            // gives (50, 0).
            switch (pSprite.anchor)
            {
                case tk2dBaseSprite.Anchor.LowerLeft:
                case tk2dBaseSprite.Anchor.LowerCenter:
                case tk2dBaseSprite.Anchor.LowerRight:
                    {
                        dimensions.y *= -1f;
                        break;
                    }
                case tk2dBaseSprite.Anchor.MiddleLeft:
                case tk2dBaseSprite.Anchor.MiddleCenter:
                case tk2dBaseSprite.Anchor.MiddleRight:
                    {
                        dimensions.y = 0f;
                        break;
                    }
                case tk2dBaseSprite.Anchor.UpperLeft:
                case tk2dBaseSprite.Anchor.UpperCenter:
                case tk2dBaseSprite.Anchor.UpperRight:
                    {
                        break;
                    }
            }
            return dimensions;
        }

        /// <summary>
        /// Moves the Text, when there is one, to an offset computed from the Normal sprite. Buttons
        /// without text are left unchanged.
        /// </summary>
        public static void RecenterText(this RALREVAN.TK2D.Button pButton)
        {
            if (pButton.Text != null)
            {
                if (pButton.Sliced)
                {
                    pButton.Text.SetPositionXY(GetOffsetForSlicedSprite(pButton.Normal.GetComponent<tk2dSlicedSprite>()));
                }
                else
                {
                    pButton.Text.SetPositionXY(GetOffsetForSprite(pButton.Normal.GetComponent<tk2dSprite>()));
                }
            }
        }

        public static void SetLocalDepth(this RALREVAN.TK2D.Button pObject, float fDepth)
        {
            pObject.transform.SetLocalDepth(fDepth);
        }

        public static float GetLocalDepth(this RALREVAN.TK2D.Button pObject)
        {
            return pObject.transform.GetLocalDepth();
        }

        public static void SetGlobalDepth(this RALREVAN.TK2D.Button pObject, float fDepth)
        {
            pObject.transform.SetGlobalDepth(fDepth);
        }

        public static float GetGlobalDepth(this RALREVAN.TK2D.Button pObject)
        {
            return pObject.transform.GetGlobalDepth();
        }

        /// <summary>
        /// Moves the root and every part that is present onto the given layer, including the sprite
        /// returned by GetDynamicDraggableSprite. Parts that are null are skipped.
        /// </summary>
        public static void SetLayer(this RALREVAN.TK2D.Button pObject, int iLayer)
        {
            pObject.gameObject.layer = iLayer;
            if (pObject.Normal != null)
            {
                pObject.Normal.layer = iLayer;
            }
            if (pObject.Pressed != null)
            {
                pObject.Pressed.layer = iLayer;
            }
            if (pObject.Dragging != null)
            {
                pObject.Dragging.layer = iLayer;
            }
            if (pObject.Text != null)
            {
                pObject.Text.gameObject.layer = iLayer;
            }
            if (pObject.GetDynamicDraggableSprite() != null)
            {
                pObject.GetDynamicDraggableSprite().gameObject.layer = iLayer;
            }
        }

        /// <summary>
        /// Colours Normal, Pressed and, when present, Dragging. The Text is left alone. The cast
        /// makes the call go through tk2dBaseSprite.SetColor.
        /// </summary>
        public static void SetColor(this RALREVAN.TK2D.Button pObject, Color color)
        {
            if (pObject != null)
            {
                if (pObject.Sliced)
                {
                    ((tk2dBaseSprite)pObject.Normal.GetComponent<tk2dSlicedSprite>()).SetColor(color);
                    ((tk2dBaseSprite)pObject.Pressed.GetComponent<tk2dSlicedSprite>()).SetColor(color);
                    if (pObject.Dragging != null)
                    {
                        ((tk2dBaseSprite)pObject.Dragging.GetComponent<tk2dSlicedSprite>()).SetColor(color);
                    }
                }
                else
                {
                    ((tk2dBaseSprite)pObject.Normal.GetComponent<tk2dSprite>()).SetColor(color);
                    ((tk2dBaseSprite)pObject.Pressed.GetComponent<tk2dSprite>()).SetColor(color);
                    if (pObject.Dragging != null)
                    {
                        ((tk2dBaseSprite)pObject.Dragging.GetComponent<tk2dSprite>()).SetColor(color);
                    }
                }
            }
        }

        /// <summary>
        /// These per-state setters each touch a single sprite, so Normal and Pressed can be given
        /// different colours.
        /// </summary>
        public static void SetNormalColor(this RALREVAN.TK2D.Button pObject, Color color)
        {
            if (pObject != null)
            {
                if (pObject.Sliced)
                {
                    ((tk2dBaseSprite)pObject.Normal.GetComponent<tk2dSlicedSprite>()).SetColor(color);
                }
                else
                {
                    ((tk2dBaseSprite)pObject.Normal.GetComponent<tk2dSprite>()).SetColor(color);
                }
            }
        }

        public static void SetPressedColor(this RALREVAN.TK2D.Button pObject, Color color)
        {
            if (pObject != null)
            {
                if (pObject.Sliced)
                {
                    ((tk2dBaseSprite)pObject.Pressed.GetComponent<tk2dSlicedSprite>()).SetColor(color);
                }
                else
                {
                    ((tk2dBaseSprite)pObject.Pressed.GetComponent<tk2dSprite>()).SetColor(color);
                }
            }
        }

        public static void SetDraggingColor(this RALREVAN.TK2D.Button pObject, Color color)
        {
            // Does nothing unless both the button and its Dragging object exist.
            if (pObject != null && pObject.Dragging != null)
            {
                if (pObject.Sliced)
                {
                    ((tk2dBaseSprite)pObject.Dragging.GetComponent<tk2dSlicedSprite>()).SetColor(color);
                }
                else
                {
                    ((tk2dBaseSprite)pObject.Dragging.GetComponent<tk2dSprite>()).SetColor(color);
                }
            }
        }

        /// <summary>
        /// Sets alpha on the sprites only; SetAlphaForText handles the label and
        /// SetAlphaForButtonAndText does both.
        /// </summary>
        public static void SetAlpha(this RALREVAN.TK2D.Button pObject, float fAlpha)
        {
            if (pObject != null)
            {
                if (pObject.Sliced)
                {
                    pObject.Normal.GetComponent<tk2dSlicedSprite>().SetAlpha(fAlpha);
                    pObject.Pressed.GetComponent<tk2dSlicedSprite>().SetAlpha(fAlpha);
                    if (pObject.Dragging != null)
                    {
                        pObject.Dragging.GetComponent<tk2dSlicedSprite>().SetAlpha(fAlpha);
                    }
                }
                else
                {
                    pObject.Normal.GetComponent<tk2dSprite>().SetAlpha(fAlpha);
                    pObject.Pressed.GetComponent<tk2dSprite>().SetAlpha(fAlpha);
                    if (pObject.Dragging != null)
                    {
                        pObject.Dragging.GetComponent<tk2dSprite>().SetAlpha(fAlpha);
                    }
                }
            }
        }

        public static void SetAlphaForText(this RALREVAN.TK2D.Button pObject, float fAlpha)
        {
            if ((pObject != null) && (pObject.Text != null))
            {
                pObject.Text.SetAlpha(fAlpha);
            }
        }

        public static void SetAlphaForButtonAndText(this RALREVAN.TK2D.Button pObject, float fAlpha)
        {
            SetAlpha(pObject, fAlpha);
            SetAlphaForText(pObject, fAlpha);
        }

        /// <summary>
        /// Reads alpha from the Normal sprite only, and returns -1 when the button is null.
        /// </summary>
        public static float GetAlpha(this RALREVAN.TK2D.Button pObject)
        {
            if (pObject != null)
            {
                if (pObject.Sliced)
                {
                    return pObject.Normal.GetComponent<tk2dSlicedSprite>().GetAlpha();
                }
                return pObject.Normal.GetComponent<tk2dSprite>().GetAlpha();
            }
            return -1f;
        }

        /// <summary>
        /// Hides the GameObject and then calls ReleaseInput. Show does not call ReleaseInput.
        /// </summary>
        public static void Hide(this RALREVAN.TK2D.Button pObject)
        {
            if (pObject != null)
            {
                pObject.gameObject.Hide();
                pObject.ReleaseInput();
            }
        }

        public static void Show(this RALREVAN.TK2D.Button pObject)
        {
            if (pObject != null)
            {
                pObject.gameObject.Show();
            }
        }

        public static void ToggleShow(this RALREVAN.TK2D.Button pObject)
        {
            if (pObject != null)
            {
                // ReleaseInput is called only when the toggle has left the button hidden.
                pObject.gameObject.ToggleShow();
                if (pObject.IsHidden())
                {
                    pObject.ReleaseInput();
                }
            }
        }

        public static void SetShow(this RALREVAN.TK2D.Button pObject, bool bShow)
        {
            if (pObject != null)
            {
                pObject.gameObject.SetShow(bShow);
                // As with ToggleShow, ReleaseInput runs only when the result is hidden, whatever
                // was passed in.
                if (pObject.IsHidden())
                {
                    pObject.ReleaseInput();
                }
            }
        }

        /// <summary>
        /// A null button counts as not showing, so IsHidden returns true for null.
        /// </summary>
        public static bool IsShowing(this RALREVAN.TK2D.Button pObject)
        {
            return ((pObject != null) && pObject.gameObject.IsShowing());
        }

        public static bool IsHidden(this RALREVAN.TK2D.Button pObject)
        {
            return !pObject.IsShowing();
        }

        /// <summary>
        /// Shows or hides only the Normal and Pressed objects. The root, Text and Dragging are left
        /// as they are, and neither of the two objects is checked for null.
        /// </summary>
        public static void ShowAllButDraggable(this RALREVAN.TK2D.Button pObject)
        {
            pObject.Normal.Show();
            pObject.Pressed.Show();
        }

        public static void HideAllButDraggable(this RALREVAN.TK2D.Button pObject)
        {
            pObject.Normal.Hide();
            pObject.Pressed.Hide();
        }

        /// <summary>
        /// The collider is derived from these four values, so it is rebuilt as soon as they change.
        /// Negative values shrink the touch area on that side.
        /// </summary>
        public static void SetTouchExtents(this RALREVAN.TK2D.Button pObject, float fLeft, float fTop, float fRight, float fBottom)
        {
            pObject.TouchExtent_Left = fLeft;
            pObject.TouchExtent_Top = fTop;
            pObject.TouchExtent_Right = fRight;
            pObject.TouchExtent_Bottom = fBottom;
            RefreshBoxCollider(pObject);
        }

        public static void SetTouchExtents(this RALREVAN.TK2D.Button pObject, float fAll)
        {
            SetTouchExtents(pObject, fAll, fAll, fAll, fAll);
        }

        /// <summary>
        /// This assumes a RALREVAN.TK2D.Button sits on the same GameObject as the UI item; if none
        /// is there, GetComponent returns null.
        /// </summary>
        public static Vector2 GetMostRecentLocalTouchPosition(this tk2dUIItem pObject, Transform localToThis = null)
        {
            // Passes localToThis, which is null by default, straight through to the Button's own
            // method.
            return pObject.GetComponent<RALREVAN.TK2D.Button>().GetMostRecentLocalTouchPosition(localToThis);
        }
    }
}
