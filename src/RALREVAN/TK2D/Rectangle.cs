/*
 * Draws a rectangle as up to two tk2d sliced sprites under a parent GameObject: a border sprite at
 * the given local depth and a fill sprite at that depth plus 0.5. Which sprites exist, and which
 * textures they use, depends on each colour's alpha and on whether the two colours are equal. The
 * colour setters destroy both sprites and rebuild them through the same CreateVisuals path the
 * constructor uses. Alpha and layer changes go straight to whichever sprites currently exist.
 */
using UnityEngine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Keeps every creation parameter in fields so the sprites can be rebuilt with the same
    /// geometry after a colour change.
    /// </summary>
    public class Rectangle : IDestroyable
    {
        /// <summary>
        /// Stays null when the border colour has zero alpha, because no border texture is chosen
        /// then.
        /// </summary>
        private tk2dSlicedSprite m_pSprite_Border;
        /// <summary>
        /// Stays null when the fill alpha is zero. It is also null when the fill equals a visible
        /// border, because the border sprite then uses a solid white texture that covers the whole
        /// rectangle.
        /// </summary>
        private tk2dSlicedSprite m_pSprite_Fill;
        private Vector2 m_vPosition;
        private Vector2 m_vSize;
        private Color m_Color_Border;
        private Color m_Color_Fill;
        /// <summary>
        /// Stored apart from the colours so it survives the rebuilds done by the colour setters.
        /// </summary>
        private float m_fAlpha;

        // Local rendering data.
        private int m_iLocalDepth;
        private GameObject m_pGameObject_Parent;
        private tk2dBaseSprite.Anchor m_eAnchor;
        private bool m_bThinBorders;

        /// <summary>
        /// Sprites are built straight away, and the parent's transform is dereferenced for each
        /// sprite created, so pGameObject_Parent must be non-null unless both colours have zero
        /// alpha.
        /// </summary>
        public Rectangle(Vector2 vPosition,
                         Vector2 vSize,
                         Color pColor_Border,
                         Color pColor_Fill,
                         int iLocalDepth,
                         GameObject pGameObject_Parent,
                         tk2dBaseSprite.Anchor eAnchor = tk2dBaseSprite.Anchor.UpperLeft,
                         bool bThinBorders = false)
        {
            m_vPosition = vPosition;
            m_vSize = vSize;
            m_Color_Border = pColor_Border;
            m_Color_Fill = pColor_Fill;
            m_iLocalDepth = iLocalDepth;
            m_pGameObject_Parent = pGameObject_Parent;
            m_eAnchor = eAnchor;
            m_bThinBorders = bThinBorders;

            // Must be set before CreateVisuals, since the create methods apply m_fAlpha to each
            // new sprite.
            m_fAlpha = 1.0f;

            CreateVisuals();
        }

        #region IDestroyable Implementation

        public void Destroy()
        {
            MTLTK2D.SafeDestroy(ref m_pSprite_Border);
            MTLTK2D.SafeDestroy(ref m_pSprite_Fill);
        }

        #endregion

        #region Utility

        public void SetColor_Fill(Color color_Fill)
        {
            // The setter rebuilds instead of recolouring because a new colour can change which
            // sprites exist. For example, raising the fill alpha from 0 to 1 under a visible,
            // different border adds a fill sprite.
            if (m_Color_Fill != color_Fill)
            {
                // First destroy everything.
                Destroy();

                // Set the new color.
                m_Color_Fill = color_Fill;

                // Now re-create the visuals.
                CreateVisuals();
            }
        }

        /// <summary>
        /// For example, setting the border equal to the fill swaps the border to the solid white
        /// texture and drops the fill sprite.
        /// </summary>
        public void SetColor_Border(Color color_Border)
        {
            if (m_Color_Border != color_Border)
            {
                // First destroy everything.
                Destroy();

                // Set the new color.
                m_Color_Border = color_Border;

                // Now re-create the visuals.
                CreateVisuals();
            }
        }

        public void SetAlpha(float fAlpha)
        {
            // The value is stored even when no sprite exists, so sprites created by a later
            // rebuild pick it up.
            m_fAlpha = fAlpha;

            if (m_pSprite_Border != null)
            {
                m_pSprite_Border.SetAlpha(m_fAlpha);
            }

            if (m_pSprite_Fill != null)
            {
                m_pSprite_Fill.SetAlpha(m_fAlpha);
            }
        }

        /// <summary>
        /// Writes the Unity GameObject.layer of each sprite. The value is not stored, so sprites
        /// rebuilt by a colour setter do not keep it.
        /// </summary>
        public void SetRenderLayer(int iRenderLayer)
        {
            if (m_pSprite_Border != null)
            {
                m_pSprite_Border.gameObject.layer = iRenderLayer;
            }

            if (m_pSprite_Fill != null)
            {
                m_pSprite_Fill.gameObject.layer = iRenderLayer;
            }
        }

        /// <summary>
        /// Unlike SetRenderLayer, this passes the value to each sprite's own SetLayer. It is also
        /// not stored across rebuilds.
        /// </summary>
        public void SetLayer(int iRenderLayer)
        {
            if (m_pSprite_Border != null)
            {
                m_pSprite_Border.SetLayer(iRenderLayer);
            }

            if (m_pSprite_Fill != null)
            {
                m_pSprite_Fill.SetLayer(iRenderLayer);
            }
        }

        #endregion

        #region Boilerplate Creation Methods

        private void CreateVisuals()
        {
            // Determine which textures to use.
            string strTexture_Border;
            string strTexture_Fill;
            // Either texture name may come back null, and a null name makes the matching create
            // method skip that sprite.
            DetermineTexturesFromColors(m_Color_Border, m_Color_Fill, out strTexture_Border, out strTexture_Fill);

            // Create the rectangle border.
            CreateBorder(strTexture_Border, m_vPosition, m_vSize, m_Color_Border, m_iLocalDepth, m_pGameObject_Parent);

            // Create the rectangle fill.
            CreateFill(strTexture_Fill, m_vPosition, m_vSize, m_Color_Fill, m_iLocalDepth, m_pGameObject_Parent);
        }
     
        /// <summary>
        /// The texture choice works like this. If the border alpha is nonzero and the fill equals
        /// the border, only a white square is used for the border. If the border alpha is nonzero
        /// and the fill differs, the border gets a white-border texture, plus a fill texture when
        /// the fill alpha is nonzero. If the border alpha is zero, only a fill texture is used, and
        /// only when the fill alpha is nonzero. If both alphas are zero, both names stay null. For
        /// example, border (1,0,0,1) with fill (0,0,0,0) gives a border texture only.
        /// </summary>
        private void DetermineTexturesFromColors(Color pColor_Border, Color pColor_Fill, out string strBorderTexture, out string strFillTexture)
        {
            // Start with null.
            strBorderTexture = null;
            strFillTexture = null;

            // See if border is valid.
            if (pColor_Border.a != 0.0f)
            {
                // See if it matches the fill.
                if (pColor_Fill == pColor_Border) 
                {
                    // Use a completely white texture.
                    strBorderTexture = JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_UpperLeft;
                }

                else 
                {
                    // Use a white border texture.
                    strBorderTexture = m_bThinBorders == false ? 
                        JSONData.Get.AssetMap_TK2D.Shared.TransparentSquare_WhiteBorder_UpperLeft :
                        JSONData.Get.AssetMap_TK2D.Shared.TransparentSquare_WhiteBorder_UpperLeft_Thin;

                    // Check for fill.
                    if (pColor_Fill.a != 0.0f) 
                    {
                        // Use a transparent fill.
                        strFillTexture = m_bThinBorders == false ?
                            JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_TransparentBorder_UpperLeft :
                            JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_TransparentBorder_UpperLeft_Thin;
                    }
                }    
            }

            // Check for just fill.
            else if (pColor_Fill.a != 0.0f) 
            {
                // Use a transparent fill.
                strFillTexture = m_bThinBorders == false ?
                    JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_TransparentBorder_UpperLeft :
                    JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_TransparentBorder_UpperLeft_Thin;
            }
        }

        private void CreateFill(string strFillTexture, Vector2 vPosition, Vector2 vSize, Color pColor_Fill, int iLocalDepth, GameObject pGameObject_Parent)
        {
            if (strFillTexture != null)
            {
                // The fill is placed at iLocalDepth + 0.5 so that it never shares a depth with the
                // border built at iLocalDepth.
                m_pSprite_Fill = TK2DFactory.Get.CreateSlicedSprite(
                    null,
                    strFillTexture, 
                    m_bThinBorders == false ? JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons : JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons_Thin,
                    iLocalDepth + 0.5f,
                    pGameObject_Parent.transform);

                // The fill uses the same anchor, position and size as the border, so the two
                // sprites cover the same rectangle.
                m_pSprite_Fill.anchor = m_eAnchor;
                m_pSprite_Fill.SetPositionXY(vPosition);
                m_pSprite_Fill.SetDimensions(vSize);
                m_pSprite_Fill.SetColor(pColor_Fill);
                // SetAlpha is applied after SetColor, so the stored alpha is the last value
                // applied to the sprite.
                m_pSprite_Fill.SetAlpha(m_fAlpha);
            }
        }

        private void CreateBorder(string strBorderTexture, Vector2 vPosition, Vector2 vSize, Color pColor_Border, int iLocalDepth, GameObject pGameObject_Parent)
        {
            if (strBorderTexture != null)
            {
                // The border uses the unshifted local depth and the same slice-border asset choice
                // as the fill, so both sprites slice alike.
                m_pSprite_Border = TK2DFactory.Get.CreateSlicedSprite(
                    null,
                    strBorderTexture, 
                    (m_bThinBorders == false) ? JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons : JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons_Thin,
                    iLocalDepth,
                    pGameObject_Parent.transform);

                m_pSprite_Border.anchor = m_eAnchor;
                m_pSprite_Border.SetPositionXY(vPosition);
                m_pSprite_Border.SetDimensions(vSize);
                m_pSprite_Border.SetColor(pColor_Border);
                m_pSprite_Border.SetAlpha(m_fAlpha);
            }
        }
        #endregion
    }
}
