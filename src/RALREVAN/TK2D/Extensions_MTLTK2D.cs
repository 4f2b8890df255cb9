/*
 * Extension methods that let tk2d sprites, sliced sprites, sprites made from textures, UI masks
 * and RALREVANText be moved, scaled, shown, hidden, recoloured and sized with one call each. Every
 * transform or visibility call goes straight to the matching helper on the component's Transform
 * or GameObject, so the wrappers hold no state and keep nothing between calls. Only the look and
 * size methods have logic of their own: they read the sprite's collection, untrimmed bounds and
 * local scale, and the tk2dSpriteFromTexture methods reuse them through its inner sprite. Only
 * IsShowing and SetAlpha check for a missing component; every other method expects a live object.
 */
namespace RALREVAN.TK2D
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Extension methods for the tk2d sprites and for RALREVANText. Transform changes go to the
    /// object's transform, the same as for Button; size, colour and alpha go to the sprite
    /// itself. Sizes are in the parent's space: the sprite's own bounds times its local scale.
    /// </summary>
    public static class Extensions_MTLTK2D
    {
        //----------------------------------------------------------------------
        // tk2dBaseSprite: transform
        //----------------------------------------------------------------------
        public static void SetPositionX(this tk2dBaseSprite pObject, float fX)
        {
            // Each transform method in this group calls the Transform helper of the same name, so
            // only the transform changes and the sprite's mesh, colour and collection stay as they
            // are.
            pObject.transform.SetPositionX(fX);
        }

        public static void TranslateX(this tk2dBaseSprite pObject, float fDeltaX)
        {
            pObject.transform.TranslateX(fDeltaX);
        }

        public static void SetPositionXY(this tk2dBaseSprite pObject, Vector2 vPos)
        {
            pObject.transform.SetPositionXY(vPos);
        }

        public static void SetPositionXY(this tk2dBaseSprite pObject, float fX, float fY)
        {
            pObject.transform.SetPositionXY(fX, fY);
        }

        /// <summary>
        /// Reads the local position, the same as for Button.
        /// </summary>
        public static Vector2 GetPositionXY(this tk2dBaseSprite pObject)
        {
            // The result is relative to the parent, not the world, so moving the parent leaves
            // this value unchanged.
            return pObject.transform.GetLocalPositionXY();
        }

        public static void TranslateXY(this tk2dBaseSprite pObject, Vector2 vDelta)
        {
            pObject.transform.TranslateXY(vDelta);
        }

        public static void SetRotation_Degrees(this tk2dBaseSprite pObject, float fRot_Deg)
        {
            pObject.transform.SetRotation_Degrees(fRot_Deg);
        }

        public static void Rotate_Degrees(this tk2dBaseSprite pObject, float fDelta_Deg)
        {
            pObject.transform.Rotate_Degrees(fDelta_Deg);
        }

        public static void SetScaleX(this tk2dBaseSprite pObject, float fX)
        {
            pObject.transform.SetScaleX(fX);
        }

        public static float GetScaleX(this tk2dBaseSprite pObject)
        {
            return pObject.transform.GetScaleX();
        }

        public static float GetScaleY(this tk2dBaseSprite pObject)
        {
            return pObject.transform.GetScaleY();
        }

        public static void SetScaleXY(this tk2dBaseSprite pObject, Vector2 vScale)
        {
            pObject.transform.SetScaleXY(vScale);
        }

        public static void SetScaleXY(this tk2dBaseSprite pObject, float fX, float fY)
        {
            pObject.transform.SetScaleXY(fX, fY);
        }

        public static void SetScaleXY(this tk2dBaseSprite pObject, float fXY)
        {
            // One value is used for both axes, giving a uniform scale: 2 yields (2, 2).
            pObject.transform.SetScaleXY(fXY, fXY);
        }

        public static Vector2 GetScaleXY(this tk2dBaseSprite pObject)
        {
            return pObject.transform.GetScaleXY();
        }

        public static void SetLocalDepth(this tk2dBaseSprite pObject, float fDepth)
        {
            pObject.transform.SetLocalDepth(fDepth);
        }

        public static float GetLocalDepth(this tk2dBaseSprite pObject)
        {
            return pObject.transform.GetLocalDepth();
        }

        public static void SetGlobalDepth(this tk2dBaseSprite pObject, float fDepth)
        {
            pObject.transform.SetGlobalDepth(fDepth);
        }

        public static void SetLayer(this tk2dBaseSprite pObject, int iLayer)
        {
            // Only this GameObject's layer changes; child objects keep their own layers, so a
            // sprite with children needs them set separately.
            pObject.gameObject.layer = iLayer;
        }

        //----------------------------------------------------------------------
        // tk2dBaseSprite: showing
        //----------------------------------------------------------------------
        public static void Hide(this tk2dBaseSprite pObject)
        {
            // Visibility goes through the GameObject helpers, not through the sprite component, so
            // every type in this class shares the same show and hide rules.
            pObject.gameObject.Hide();
        }

        public static void Show(this tk2dBaseSprite pObject)
        {
            pObject.gameObject.Show();
        }

        public static void ToggleShow(this tk2dBaseSprite pObject)
        {
            pObject.gameObject.ToggleShow();
        }

        public static void SetShow(this tk2dBaseSprite pObject, bool bShow)
        {
            pObject.gameObject.SetShow(bShow);
        }

        public static bool IsShowing(this tk2dBaseSprite pObject)
        {
            // The null check comes first, so a missing sprite reads as not showing instead of
            // throwing; under Unity's equality a destroyed sprite also compares equal to null
            // here.
            return pObject != null && pObject.gameObject.IsShowing();
        }

        //----------------------------------------------------------------------
        // tk2dBaseSprite: look
        //----------------------------------------------------------------------
        public static void SetColor(this tk2dBaseSprite pObject, Color color)
        {
            // All four channels are replaced, alpha included; SetAlpha changes only the
            // transparency.
            pObject.color = color;
        }

        /// <summary>
        /// Changes only the alpha; the colour is kept. A list of sprites may hold null for a slot
        /// that shows nothing, which is left alone.
        /// </summary>
        public static void SetAlpha(this tk2dBaseSprite pObject, float fAlpha)
        {
            if (pObject == null)
                return;
            // Color is a struct returned by a property, so it is copied, changed and written back;
            // assigning pObject.color.a directly would not compile.
            Color color = pObject.color;
            color.a = fAlpha;
            pObject.color = color;
        }

        public static float GetAlpha(this tk2dBaseSprite pObject)
        {
            // Unlike SetAlpha, this has no null guard and needs a live sprite.
            return pObject.color.a;
        }

        /// <summary>
        /// Shows the named texture, taking it from whichever loaded atlas holds it, so the texture
        /// need not be in the sprite's current atlas.
        /// </summary>
        public static void SafeSetSprite(this tk2dBaseSprite pObject, string strTextureName)
        {
            // Finds which atlas holds the texture, then loads that atlas's collection data; the
            // sprite's current collection plays no part in the search.
            string strAtlasName = MTLTK2D.Get.GetAtlasNameFromTextureName(strTextureName, true);
            tk2dSpriteCollectionData pAtlasData = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);
            // Collections are compared by reference. When the sprite uses another atlas, the
            // collection and the sprite id are set together, because a name lookup in the old
            // collection would not find the texture.
            if (pObject.Collection != pAtlasData)
            {
                pObject.SetSprite(pAtlasData, pAtlasData.GetSpriteIdByName(strTextureName));
            }
            else
            {
                // The sprite already uses the right atlas, so looking up the name in its current
                // collection is enough.
                pObject.SetSprite(strTextureName);
            }
        }

        /// <summary>
        /// The alternate material is the atlas's second material (the dimmed look of a sprite
        /// that cannot be used). An atlas with one material keeps it.
        /// </summary>
        public static void SwitchToAlternateMaterial(this tk2dBaseSprite pObject)
        {
            // Index 1 holds the alternate material. With a null array or fewer than two materials,
            // the renderer keeps whatever material it has.
            Material[] ary_pMaterials = pObject.Collection.materials;
            if (ary_pMaterials != null && ary_pMaterials.Length > 1)
            {
                // Assigning sharedMaterial changes the renderer's reference without making a
                // per-object copy of the material; the sprite needs a MeshRenderer on the same
                // GameObject.
                pObject.GetComponent<MeshRenderer>().sharedMaterial = ary_pMaterials[1];
            }
        }

        public static void SwitchToBaseMaterial(this tk2dBaseSprite pObject)
        {
            // Goes back to the collection's material property, not to materials[0].
            pObject.GetComponent<MeshRenderer>().sharedMaterial = pObject.Collection.material;
        }

        //----------------------------------------------------------------------
        // tk2dBaseSprite: size
        //----------------------------------------------------------------------
        /// <summary>
        /// The drawn size in the parent's space: the sprite's untrimmed bounds times its local
        /// scale.
        /// </summary>
        public static Vector2 GetSize(this tk2dBaseSprite pObject)
        {
            // Only the local scale is applied; the parent's scale and any rotation are left out.
            // Bounds of 2 by 1 with scale (3, 0.5) give (6, 0.5), and a sprite flipped with a
            // negative scale reports a negative width or height.
            Vector3 vSize = pObject.GetUntrimmedBounds().size;
            Vector3 vScale = pObject.transform.localScale;
            return new Vector2(vSize.x * vScale.x, vSize.y * vScale.y);
        }

        public static float GetWidth(this tk2dBaseSprite pObject)
        {
            // Each call computes the whole size, so code that needs both width and height can call
            // GetSize once instead.
            return pObject.GetSize().x;
        }

        public static float GetHeight(this tk2dBaseSprite pObject)
        {
            return pObject.GetSize().y;
        }

        /// <summary>
        /// Turns a target size into a scale by dividing by the sprite's untrimmed bounds, as for
        /// Button. Z is always reset to 1.
        /// </summary>
        public static void SetScaleForSize(this tk2dBaseSprite pObject, Vector2 vSize)
        {
            // Bounds of 2 by 4 and a target of 6 by 2 give scale (3, 0.5, 1), and GetSize then
            // returns the target again. A positive target replaces any negative scale that was
            // used for flipping.
            Vector3 vUntrimmedSize = pObject.GetUntrimmedBounds().size;
            pObject.transform.localScale = new Vector3(vSize.x / vUntrimmedSize.x, vSize.y / vUntrimmedSize.y, 1f);
        }

        public static void SetScaleForSize(this tk2dBaseSprite pObject, float fX, float fY)
        {
            // Packs the two values and uses the Vector2 overload, so both overloads follow the
            // same rule.
            pObject.SetScaleForSize(new Vector2(fX, fY));
        }

        //----------------------------------------------------------------------
        // tk2dSlicedSprite
        //----------------------------------------------------------------------
        public static void SetDimensions(this tk2dSlicedSprite pObject, Vector2 vDimensions)
        {
            // Sets the sliced sprite's own dimensions; the transform scale is left as it is.
            pObject.dimensions = vDimensions;
        }

        public static void SetDimensions(this tk2dSlicedSprite pObject, float fX, float fY)
        {
            pObject.dimensions = new Vector2(fX, fY);
        }

        public static Vector2 GetDimensions(this tk2dSlicedSprite pObject)
        {
            // Returns the dimensions as they were set, without the transform scale.
            return pObject.dimensions;
        }

        /// <summary>
        /// Borders as ScreenNineGridBorders.ToBorders gives them: left, bottom, right, top.
        /// </summary>
        public static void SetBorders(this tk2dSlicedSprite pObject, IList<float> lst_fBorders)
        {
            // The list must hold at least four values or the indexing throws; values after the
            // fourth are ignored.
            pObject.SetBorders(lst_fBorders[0], lst_fBorders[1], lst_fBorders[2], lst_fBorders[3]);
        }

        //----------------------------------------------------------------------
        // RALREVANText
        //----------------------------------------------------------------------
        public static void SetPositionX(this RALREVANText pObject, float fX)
        {
            // Same forwarding as for the sprites: only the text object's transform changes.
            pObject.transform.SetPositionX(fX);
        }

        public static float GetPositionX(this RALREVANText pObject)
        {
            // Reads through the transform's GetPositionX helper, while GetPositionXY below uses
            // the local-position helper.
            return pObject.transform.GetPositionX();
        }

        public static void TranslateX(this RALREVANText pObject, float fDeltaX)
        {
            pObject.transform.TranslateX(fDeltaX);
        }

        public static float GetPositionY(this RALREVANText pObject)
        {
            return pObject.transform.GetPositionY();
        }

        public static void TranslateY(this RALREVANText pObject, float fDeltaY)
        {
            pObject.transform.TranslateY(fDeltaY);
        }

        public static void SetPositionXY(this RALREVANText pObject, Vector2 vPos)
        {
            pObject.transform.SetPositionXY(vPos);
        }

        public static void SetPositionXY(this RALREVANText pObject, float fX, float fY)
        {
            pObject.transform.SetPositionXY(fX, fY);
        }

        public static Vector2 GetPositionXY(this RALREVANText pObject)
        {
            // Local position, as for the sprites.
            return pObject.transform.GetLocalPositionXY();
        }

        public static void SetRotation_Degrees(this RALREVANText pObject, float fRot_Deg)
        {
            pObject.transform.SetRotation_Degrees(fRot_Deg);
        }

        public static void Rotate_Degrees(this RALREVANText pObject, float fDelta_Deg)
        {
            pObject.transform.Rotate_Degrees(fDelta_Deg);
        }

        public static void SetScaleXY(this RALREVANText pObject, Vector2 vScale)
        {
            pObject.transform.SetScaleXY(vScale);
        }

        public static void SetScaleXY(this RALREVANText pObject, float fX, float fY)
        {
            pObject.transform.SetScaleXY(fX, fY);
        }

        public static void SetScaleXY(this RALREVANText pObject, float fXY)
        {
            // Uniform scale: 1.5 gives (1.5, 1.5).
            pObject.transform.SetScaleXY(fXY, fXY);
        }

        public static void SetLocalDepth(this RALREVANText pObject, float fDepth)
        {
            pObject.transform.SetLocalDepth(fDepth);
        }

        public static void SetGlobalDepth(this RALREVANText pObject, float fDepth)
        {
            pObject.transform.SetGlobalDepth(fDepth);
        }

        public static void Hide(this RALREVANText pObject)
        {
            pObject.gameObject.Hide();
        }

        public static void Show(this RALREVANText pObject)
        {
            pObject.gameObject.Show();
        }

        public static void ToggleShow(this RALREVANText pObject)
        {
            pObject.gameObject.ToggleShow();
        }

        public static void SetShow(this RALREVANText pObject, bool bShow)
        {
            pObject.gameObject.SetShow(bShow);
        }

        public static bool IsShowing(this RALREVANText pObject)
        {
            // Same null guard as the sprite version, so a missing or destroyed text reads as not
            // showing.
            return pObject != null && pObject.gameObject.IsShowing();
        }

        public static void TranslateXY(this RALREVANText pObject, Vector2 vDelta)
        {
            pObject.transform.TranslateXY(vDelta);
        }

        //----------------------------------------------------------------------
        // tk2dSpriteFromTexture: placed through its transform, looked after through its sprite
        //----------------------------------------------------------------------
        public static void SetPositionXY(this tk2dSpriteFromTexture pObject, Vector2 vPos)
        {
            // Placement, depth, scale and visibility use this object's own transform and
            // GameObject.
            pObject.transform.SetPositionXY(vPos);
        }

        public static void SetPositionXY(this tk2dSpriteFromTexture pObject, float fX, float fY)
        {
            pObject.transform.SetPositionXY(fX, fY);
        }

        public static Vector2 GetPositionXY(this tk2dSpriteFromTexture pObject)
        {
            return pObject.transform.GetLocalPositionXY();
        }

        public static void TranslateX(this tk2dSpriteFromTexture pObject, float fDeltaX)
        {
            pObject.transform.TranslateX(fDeltaX);
        }

        public static void SetGlobalDepth(this tk2dSpriteFromTexture pObject, float fDepth)
        {
            pObject.transform.SetGlobalDepth(fDepth);
        }

        public static void SetScaleX(this tk2dSpriteFromTexture pObject, float fX)
        {
            pObject.transform.SetScaleX(fX);
        }

        public static void SetScaleXY(this tk2dSpriteFromTexture pObject, Vector2 vScale)
        {
            pObject.transform.SetScaleXY(vScale);
        }

        public static void SetScaleXY(this tk2dSpriteFromTexture pObject, float fX, float fY)
        {
            pObject.transform.SetScaleXY(fX, fY);
        }

        public static Vector2 GetScaleXY(this tk2dSpriteFromTexture pObject)
        {
            return pObject.transform.GetScaleXY();
        }

        public static void Hide(this tk2dSpriteFromTexture pObject)
        {
            pObject.gameObject.Hide();
        }

        public static void SetShow(this tk2dSpriteFromTexture pObject, bool bShow)
        {
            pObject.gameObject.SetShow(bShow);
        }

        public static void SetColor(this tk2dSpriteFromTexture pObject, Color color)
        {
            // Colour, alpha and size go to the sprite from GetSprite, so they follow the
            // tk2dBaseSprite rules above; for example, SetAlpha does nothing when that sprite is
            // null.
            pObject.GetSprite().SetColor(color);
        }

        public static void SetAlpha(this tk2dSpriteFromTexture pObject, float fAlpha)
        {
            pObject.GetSprite().SetAlpha(fAlpha);
        }

        public static Vector2 GetSize(this tk2dSpriteFromTexture pObject)
        {
            // The size is measured on the inner sprite, from its own untrimmed bounds and local
            // scale.
            return pObject.GetSprite().GetSize();
        }

        public static float GetWidth(this tk2dSpriteFromTexture pObject)
        {
            return pObject.GetSprite().GetWidth();
        }

        public static float GetHeight(this tk2dSpriteFromTexture pObject)
        {
            return pObject.GetSprite().GetHeight();
        }

        public static void SetScaleForSize(this tk2dSpriteFromTexture pObject, Vector2 vSize)
        {
            // The computed scale is written through the inner sprite's transform.
            pObject.GetSprite().SetScaleForSize(vSize);
        }

        //----------------------------------------------------------------------
        // tk2dUIMask
        //----------------------------------------------------------------------
        public static void SetPositionXY(this tk2dUIMask pObject, Vector2 vPos)
        {
            pObject.transform.SetPositionXY(vPos);
        }

        public static Vector2 GetPositionXY(this tk2dUIMask pObject)
        {
            // Local position, as for the sprites.
            return pObject.transform.GetLocalPositionXY();
        }

        public static void TranslateX(this tk2dUIMask pObject, float fDeltaX)
        {
            pObject.transform.TranslateX(fDeltaX);
        }

        public static void TranslateY(this tk2dUIMask pObject, float fDeltaY)
        {
            pObject.transform.TranslateY(fDeltaY);
        }

        public static void TranslateXY(this tk2dUIMask pObject, Vector2 vDelta)
        {
            pObject.transform.TranslateXY(vDelta);
        }

        public static void SetLocalDepth(this tk2dUIMask pObject, float fDepth)
        {
            pObject.transform.SetLocalDepth(fDepth);
        }

        public static void SetLayer(this tk2dUIMask pObject, int iLayer)
        {
            // As for the sprites, only this GameObject's layer changes.
            pObject.gameObject.layer = iLayer;
        }

        /// <summary>
        /// The masked area; the mask is rebuilt so its collider covers the new size.
        /// </summary>
        public static void SetSize(this tk2dUIMask pObject, Vector2 vSize)
        {
            // The size is assigned before Build so that Build works from the new value.
            pObject.size = vSize;
            pObject.Build();
        }

        public static void SetSize(this tk2dUIMask pObject, float fX, float fY)
        {
            // Packs the values and uses the Vector2 overload, so the mask is rebuilt here too.
            pObject.SetSize(new Vector2(fX, fY));
        }

        public static Vector2 GetSize(this tk2dUIMask pObject)
        {
            // Returns the stored size as it was set, with no local scale applied, unlike the
            // sprite GetSize.
            return pObject.size;
        }
    }
}
