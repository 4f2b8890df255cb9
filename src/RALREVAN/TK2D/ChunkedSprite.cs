/*
 * Builds a resizable framed panel from tk2d sprites: four corner sprites, four edges tiled from
 * randomly picked textures, and one center sprite stretched over the middle, all parented to one
 * child GameObject made in the constructor. No sprite is made until SetDimensions (with building
 * on) or ForceBuild runs Build. Build creates any missing corners, trims or adds edge tiles until
 * each edge covers the span between its corners, then scales and positions every piece. A rebuild
 * keeps existing corners, center and tiles and only removes or adds tiles, so surviving pieces
 * keep their random textures. Destroy frees every sprite and then the parent object.
 */
using RALREVAN;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.TK2D {
    public class ChunkedSprite  : IDestroyable{
        /// <summary>
        /// Selects which sprite measure (GetWidth or GetHeight) the edge helpers sum and scale:
        /// Width for the top and bottom edges, Height for the left and right ones.
        /// </summary>
        private enum Dimension {Width, Height}

        /// <summary>
        /// One tile of an edge, owned by one of the four edge lists; Destroy frees its sprite when
        /// the tile is trimmed or the panel is destroyed.
        /// </summary>
        private class EdgeSpriteInfo  : IDestroyable {
            public tk2dSprite pSprite;
            /// <summary>
            /// Index into the edge's texture list that this tile's sprite was created from.
            /// </summary>
            public int        iTextureIndex;

            public            EdgeSpriteInfo() : base() {
            }

            public void Destroy() {
                MTLTK2D.SafeDestroy(ref this.pSprite);
            }
        }
        
        /// <summary>
        /// Bundles the inputs of the long constructor. Each Textures_ list holds the variant names
        /// one sprite is picked from at random. CenterColor is a list of ints turned into a Color
        /// through ToColor.
        /// </summary>
        public class ArtAssets {
            public string            Atlas;
            public List<string>      Textures_LeftTop;
            public List<string>      Textures_Top;
            public List<string>      Textures_RightTop;
            public List<string>      Textures_Right;
            public List<string>      Textures_RightBottom;
            public List<string>      Textures_Bottom;
            public List<string>      Textures_LeftBottom;
            public List<string>      Textures_Left;
            public string            Center;
            public    List<int> CenterColor;
            
            public                   ArtAssets() {
            }

        }
        private string m_strAtlas;
        private List<string> m_lst_strTextures_LeftTop;
        private List<string> m_lst_strTextures_Top;
        private List<string> m_lst_strTextures_RightTop;
        private List<string> m_lst_strTextures_Right;
        private List<string> m_lst_strTextures_RightBottom;
        private List<string> m_lst_strTextures_Bottom;
        private List<string> m_lst_strTextures_LeftBottom;
        private List<string> m_lst_strTextures_Left;
        private string m_strCenter;
        private Color m_centerColor;
        /// <summary>
        /// The tiles of each edge, in layout order: left to right for top and bottom, from the top
        /// corner toward the bottom corner for left and right.
        /// </summary>
        private List<EdgeSpriteInfo> m_lst_pSprites_Top = new List<EdgeSpriteInfo>();
        private List<EdgeSpriteInfo> m_lst_pSprites_Right = new List<EdgeSpriteInfo>();
        private List<EdgeSpriteInfo> m_lst_pSprites_Bottom = new List<EdgeSpriteInfo>();
        private List<EdgeSpriteInfo> m_lst_pSprites_Left = new List<EdgeSpriteInfo>();
        /// <summary>
        /// Corner and center sprites are created lazily by Build and then reused by every later
        /// build.
        /// </summary>
        private tk2dSprite m_pSprite_LeftTop;
        private tk2dSprite m_pSprite_RightTop;
        private tk2dSprite m_pSprite_RightBottom;
        private tk2dSprite m_pSprite_LeftBottom;
        private tk2dSprite m_pSprite_Center;
        
        /// <summary>
        /// Decides through PositionChunks which point of the panel sits at the parent's origin.
        /// </summary>
        private tk2dBaseSprite.Anchor m_eAnchor;
        private GameObject m_pGameObject_Parent;

        /// <summary>
        /// Full panel size including corners. It is set by SetDimensions and read by every build
        /// step.
        /// </summary>
        private Vector2 m_vDimensions;

        private int m_iDepth;
        
        /// <summary>
        /// Unpacks an ArtAssets bundle into the full constructor.
        /// </summary>
        public ChunkedSprite(GameObject pGameObject_Parent, ArtAssets pAssets, tk2dBaseSprite.Anchor eAnchor, int iDepth) : this(pGameObject_Parent, pAssets.Atlas, pAssets.Textures_LeftTop, pAssets.Textures_Top, pAssets.Textures_RightTop, pAssets.Textures_Right, pAssets.Textures_RightBottom, pAssets.Textures_Bottom, pAssets.Textures_LeftBottom, pAssets.Textures_Left, pAssets.Center, pAssets.CenterColor, eAnchor, iDepth) {
        }

        public ChunkedSprite(GameObject pGameObject_Parent, string strAtlas, List<string> lst_strTextures_LeftTop, List<string> lst_strTextures_Top, List<string> lst_strTextures_RightTop, List<string> lst_strTextures_Right, List<string> lst_strTextures_RightBottom, List<string> lst_strTextures_Bottom, List<string> lst_strTextures_LeftBottom, List<string> lst_strTextures_Left, string strCenter, List<int> CenterColor, tk2dBaseSprite.Anchor eAnchor, int iDepth) : base() {
            
            // Every sprite is parented to this new child object, so moving or destroying it moves
            // or destroys the whole panel.
            this.m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("Chunked Sprite", pGameObject_Parent);
            this.m_strAtlas = strAtlas;
            this.m_lst_strTextures_LeftTop = lst_strTextures_LeftTop;
            this.m_lst_strTextures_Top = lst_strTextures_Top;
            this.m_lst_strTextures_RightTop = lst_strTextures_RightTop;
            this.m_lst_strTextures_Right = lst_strTextures_Right;
            this.m_lst_strTextures_RightBottom = lst_strTextures_RightBottom;
            this.m_lst_strTextures_Bottom = lst_strTextures_Bottom;
            this.m_lst_strTextures_LeftBottom = lst_strTextures_LeftBottom;
            this.m_lst_strTextures_Left = lst_strTextures_Left;
            this.m_strCenter = strCenter;
            // The color is converted once here and applied to the center sprite on every build.
            this.m_centerColor = CenterColor.ToColor();
            this.m_eAnchor = eAnchor;
            this.m_iDepth = iDepth;
        }

        public void SetDimensions(Vector2 vDimensions) {
            this.SetDimensions(vDimensions, true);
        }
        
        /// <summary>
        /// Passing false only stores the size, which lets a caller change it without rebuilding and
        /// build later through ForceBuild.
        /// </summary>
        public void SetDimensions(Vector2 vDimensions, bool bBuildChunks_DefaultTrue) {
            this.m_vDimensions = vDimensions;
            if (bBuildChunks_DefaultTrue) {
                this.Build();
            }
        }
        
        public void ForceBuild() {
            this.Build();
        }
        
        /// <summary>
        /// Moves the whole panel by moving the shared parent; the pieces keep their layout relative
        /// to it.
        /// </summary>
        public void SetPositionXY(Vector2 vPosition) {
            this.m_pGameObject_Parent.transform.SetPositionXY(vPosition);
        }

        public Vector2 GetPositionXY() {
            return this.m_pGameObject_Parent.transform.GetLocalPositionXY();
        }
        
        /// <summary>
        /// Edge tiles go first, then corners and center, and the parent object last, after all its
        /// children are handled.
        /// </summary>
        public void Destroy() {
            RALREVANEngine.SafeDestroyAndClear(this.m_lst_pSprites_Top);
            RALREVANEngine.SafeDestroyAndClear(this.m_lst_pSprites_Right);
            RALREVANEngine.SafeDestroyAndClear(this.m_lst_pSprites_Bottom);
            RALREVANEngine.SafeDestroyAndClear(this.m_lst_pSprites_Left);
            MTLTK2D.SafeDestroy(ref this.m_pSprite_LeftTop);
            MTLTK2D.SafeDestroy(ref this.m_pSprite_RightTop);
            MTLTK2D.SafeDestroy(ref this.m_pSprite_RightBottom);
            MTLTK2D.SafeDestroy(ref this.m_pSprite_LeftBottom);
            MTLTK2D.SafeDestroy(ref this.m_pSprite_Center);
            MTLTK2D.SafeDestroy(ref this.m_pGameObject_Parent);
        }

        /// <summary>
        /// The order matters. Corners must exist before edge lengths are computed from their sizes.
        /// Tiles are reset to scale 1 before they are measured, so a previous build's stretch does
        /// not skew the totals. Scaling must finish before positioning, because PositionChunks
        /// steps along each edge using the scaled tile sizes.
        /// </summary>
        private void Build() {
            this.Build_CreateCornersIfNecessary();
            float fDesiredWidthOfTopAndBottom;
            float fDesiredHeightOfLeftAndRight;
            this.Build_GetDesiredEdgeDimensions(out fDesiredWidthOfTopAndBottom, out fDesiredHeightOfLeftAndRight);
            this.ResetSpriteScales(this.m_lst_pSprites_Top);
            this.ResetSpriteScales(this.m_lst_pSprites_Right);
            this.ResetSpriteScales(this.m_lst_pSprites_Bottom);
            this.ResetSpriteScales(this.m_lst_pSprites_Left);
            // These totals are the edges' unstretched lengths, taken after the scale reset.
            float fCurrentSize_Top = this.GetTotalSizeOfSprites(this.m_lst_pSprites_Top, Dimension.Width);
            float fCurrentSize_Right = this.GetTotalSizeOfSprites(this.m_lst_pSprites_Right, Dimension.Height);
            float fCurrentSize_Bottom = this.GetTotalSizeOfSprites(this.m_lst_pSprites_Bottom, Dimension.Width);
            float fCurrentSize_Left = this.GetTotalSizeOfSprites(this.m_lst_pSprites_Left, Dimension.Height);
            // Trimming runs before adding. Trimming only removes a tile that fits inside the
            // overshoot, so an edge that was trimmed still ends at or above its desired length.
            // The add step, given the pre-trim total, then adds nothing for that edge.
            this.Build_RemoveExtraSpritesFromEdge(this.m_lst_pSprites_Top, Dimension.Width, fCurrentSize_Top, fDesiredWidthOfTopAndBottom);
            this.Build_RemoveExtraSpritesFromEdge(this.m_lst_pSprites_Right, Dimension.Height, fCurrentSize_Right, fDesiredHeightOfLeftAndRight);
            this.Build_RemoveExtraSpritesFromEdge(this.m_lst_pSprites_Bottom, Dimension.Width, fCurrentSize_Bottom, fDesiredWidthOfTopAndBottom);
            this.Build_RemoveExtraSpritesFromEdge(this.m_lst_pSprites_Left, Dimension.Height, fCurrentSize_Left, fDesiredHeightOfLeftAndRight);
            // Each edge grows until it reaches or passes its desired length; any overshoot is
            // absorbed later by ScaleEdge.
            this.Build_AddAdditionalSpritesToEdge(this.m_lst_pSprites_Top, this.m_lst_strTextures_Top, Dimension.Width, fCurrentSize_Top, fDesiredWidthOfTopAndBottom);
            this.Build_AddAdditionalSpritesToEdge(this.m_lst_pSprites_Right, this.m_lst_strTextures_Right, Dimension.Height, fCurrentSize_Right, fDesiredHeightOfLeftAndRight);
            this.Build_AddAdditionalSpritesToEdge(this.m_lst_pSprites_Bottom, this.m_lst_strTextures_Bottom, Dimension.Width, fCurrentSize_Bottom, fDesiredWidthOfTopAndBottom);
            this.Build_AddAdditionalSpritesToEdge(this.m_lst_pSprites_Left, this.m_lst_strTextures_Left, Dimension.Height, fCurrentSize_Left, fDesiredHeightOfLeftAndRight);

            // The center is created once, from a fixed texture name rather than a random list.
            if (this.m_pSprite_Center == null) {
                this.m_pSprite_Center = TK2DFactory.Get.CreateSprite(this.m_strAtlas, this.m_strCenter, this.m_iDepth, this.m_pGameObject_Parent.transform);
                
            }
            this.ScaleChunks();
            this.PositionChunks();
        }

        private void Build_CreateCornersIfNecessary() {
            if (this.m_pSprite_LeftTop == null) {
                this.m_pSprite_LeftTop = TK2DFactory.Get.CreateSprite(this.m_strAtlas, this.m_lst_strTextures_LeftTop.GetRandomMember(), this.m_iDepth, this.m_pGameObject_Parent.transform);
            }
            if (this.m_pSprite_RightTop == null) {
                this.m_pSprite_RightTop = TK2DFactory.Get.CreateSprite(this.m_strAtlas, this.m_lst_strTextures_RightTop.GetRandomMember(), this.m_iDepth, this.m_pGameObject_Parent.transform);
            }
            if (this.m_pSprite_RightBottom == null) {
                this.m_pSprite_RightBottom = TK2DFactory.Get.CreateSprite(this.m_strAtlas, this.m_lst_strTextures_RightBottom.GetRandomMember(), this.m_iDepth, this.m_pGameObject_Parent.transform);
            }
            if (this.m_pSprite_LeftBottom == null) {
                this.m_pSprite_LeftBottom = TK2DFactory.Get.CreateSprite(this.m_strAtlas, this.m_lst_strTextures_LeftBottom.GetRandomMember(), this.m_iDepth, this.m_pGameObject_Parent.transform);
            }
        }

        /// <summary>
        /// Edge spans are the panel size minus the top corners' widths and the left corners'
        /// heights. For example, a width of 200 with 16-wide top corners gives 168 for the top and
        /// bottom edges. The result can be negative when the corners are larger than the panel.
        /// </summary>
        private void Build_GetDesiredEdgeDimensions(out float fDesiredWidthOfTopAndBottom, out float fDesiredHeightOfLeftAndRight) {
            Vector2 vDim_LeftTop = this.m_pSprite_LeftTop.GetSize();
            Vector2 vDim_RightTop = this.m_pSprite_RightTop.GetSize();
            Vector2 vDim_RightBottom = this.m_pSprite_RightBottom.GetSize();
            Vector2 vDim_LeftBottom = this.m_pSprite_LeftBottom.GetSize();

            fDesiredWidthOfTopAndBottom = this.m_vDimensions.x - (vDim_LeftTop.x + vDim_RightTop.x);
            fDesiredHeightOfLeftAndRight = this.m_vDimensions.y - (vDim_LeftTop.y + vDim_LeftBottom.y);
        }

        /// <summary>
        /// Repeatedly removes the first tile that fits inside the current overshoot, until no tile
        /// fits. With desired 100 and tiles 40, 30, 60 (total 130), the overshoot is 30, so the 30
        /// tile goes and the total becomes 100, after which nothing more fits. With tiles 40, 50,
        /// 40, nothing fits in 30, and ScaleEdge shrinks the tiles instead.
        /// </summary>
        private void Build_RemoveExtraSpritesFromEdge(List<EdgeSpriteInfo> lst, Dimension eDimension, float fCurrentSize, float fDesiredSize) {
            while (true) {
                bool bRemovedSomething = false;
                float fAmountToRemove = fCurrentSize - fDesiredSize;

                foreach (EdgeSpriteInfo pSpriteInfo in lst) {
                    float fSpriteSize = eDimension == Dimension.Width ? pSpriteInfo.pSprite.GetWidth() : pSpriteInfo.pSprite.GetHeight();

                    // A negative desired length makes the overshoot exceed every tile, so all
                    // tiles are removed.
                    if (fSpriteSize <= fAmountToRemove) {
                        fCurrentSize -= fSpriteSize;
                        pSpriteInfo.Destroy();
                        // The foreach is left right after Remove, and each outer pass starts a
                        // fresh enumeration over the changed list.
                        lst.Remove(pSpriteInfo);

                        bRemovedSomething = true;
                        break;
                    }
                }

                if (!bRemovedSomething) {
                    break;
                }
            }
        }

        /// <summary>
        /// Appends random tiles until the total reaches the desired length. With desired 100 and
        /// 40-wide tiles starting from 0, the total goes 40, 80, 120 and stops, leaving 20 of
        /// overshoot for ScaleEdge. Nothing is added when the edge is already long enough.
        /// </summary>
        private float Build_AddAdditionalSpritesToEdge(List<EdgeSpriteInfo> lst_pSprites, List<string> lst_strTextures, Dimension eDimension, float fCurrentSize, float fDesiredSize) {
            while (fDesiredSize > fCurrentSize) {
                EdgeSpriteInfo pSpriteInfo = new EdgeSpriteInfo();
                
                // Any index from 0 to Count - 1 can be drawn, so each tile picks independently
                // among the edge's variants.
                pSpriteInfo.iTextureIndex = Util.Math.GetRandomValueInRange(0, lst_strTextures.Count - 1);
                pSpriteInfo.pSprite = TK2DFactory.Get.CreateSprite(this.m_strAtlas, lst_strTextures[pSpriteInfo.iTextureIndex], this.m_iDepth, this.m_pGameObject_Parent.transform);
                
                lst_pSprites.Add(pSpriteInfo);
                
                fCurrentSize += eDimension == Dimension.Width ? pSpriteInfo.pSprite.GetWidth() : pSpriteInfo.pSprite.GetHeight();
            }
            return fCurrentSize;
        }

        /// <summary>
        /// Sets edge tiles back to scale 1 so their sizes can be measured and summed again.
        /// </summary>
        private void ResetSpriteScales(List<EdgeSpriteInfo> lst) {
            foreach (EdgeSpriteInfo pSpriteInfo in lst) {
                pSpriteInfo.pSprite.SetScaleXY(1f);
            }
        }

        /// <summary>
        /// Stretches or shrinks one edge's tiles along its axis so that corners plus tiles equal
        /// the desired total. The other axis stays at scale 1.
        /// </summary>
        private void ScaleEdge(List<EdgeSpriteInfo> lst, Dimension eDimension, float fTotalSize, float fDesiredTotalSize) {
            float fEdgeSize = this.GetTotalSizeOfSprites(lst, eDimension);
            // Removes the overshoot from the tiles' share. With corners of 16 and 16, tiles
            // totaling 90 (total 122) and desired 100, the scale is (90 - 22) / 90 ≈ 0.756, so the
            // tiles span 68 = 100 - 32. An empty list gives a zero divisor, but the loop then sets
            // nothing.
            float fScale = (fEdgeSize - (fTotalSize - fDesiredTotalSize)) / fEdgeSize;
            foreach (EdgeSpriteInfo pSpriteInfo in lst) {
                pSpriteInfo.pSprite.SetScaleXY(eDimension == Dimension.Width ? fScale : 1f, eDimension == Dimension.Height ? fScale : 1f);
            }
        }

        /// <summary>
        /// Sums each tile's current, possibly scaled, size along the given axis.
        /// </summary>
        private float GetTotalSizeOfSprites(List<EdgeSpriteInfo> lst, Dimension eDimension) {
            float fTotalSize = 0f;
            foreach (EdgeSpriteInfo pSpriteInfo in lst) {
                fTotalSize += eDimension == Dimension.Width ? pSpriteInfo.pSprite.GetWidth() : pSpriteInfo.pSprite.GetHeight();
            }
            return fTotalSize;
        }

        /// <summary>
        /// Places every piece relative to the parent. Top corners sit at the offset; the bottom row
        /// sits at the panel height minus its corner height. Edges are laid tile by tile, each tile
        /// advancing by the tile's scaled size.
        /// </summary>
        private void PositionChunks() {
            Vector2 v_offset = MTLTK2D.Get.AnchorToV2(this.m_eAnchor);
            
            // The anchor vector is scaled by the negated dimensions. For example, a returned (0.5,
            // 0.5) on a 200×100 panel gives an offset of (-100, -50) for every piece.
            v_offset.x *= -this.m_vDimensions.x;
            v_offset.y *= -this.m_vDimensions.y;

            
            // The right corners' x uses the RightTop width, and the bottom corners' y uses the
            // RightBottom height.
            this.m_pSprite_LeftTop.SetPositionXY(v_offset);
            this.m_pSprite_RightTop.SetPositionXY(v_offset + new Vector2(this.m_vDimensions.x - this.m_pSprite_RightTop.GetWidth(), 0));
            this.m_pSprite_RightBottom.SetPositionXY(v_offset + new Vector2(this.m_vDimensions.x - this.m_pSprite_RightTop.GetWidth(), this.m_vDimensions.y - this.m_pSprite_RightBottom.GetHeight()));
            this.m_pSprite_LeftBottom.SetPositionXY(v_offset + new Vector2(0, this.m_vDimensions.y - this.m_pSprite_RightBottom.GetHeight()));

            // The top tiles start just right of the LeftTop corner and run along x.
            int iCount = this.m_lst_pSprites_Top.Count;
            Vector2 vPos = new Vector2(this.m_pSprite_LeftTop.GetWidth(), 0);
            for (int i = 0; i < iCount; ++i) {
                this.m_lst_pSprites_Top[i].pSprite.SetPositionXY(vPos + v_offset);
                vPos.x += this.m_lst_pSprites_Top[i].pSprite.GetWidth();
            }

            iCount = this.m_lst_pSprites_Right.Count;
            // The right tiles share the RightTop column and start below that corner's height.
            vPos = new Vector2(this.m_vDimensions.x - this.m_pSprite_RightTop.GetWidth(), this.m_pSprite_RightTop.GetHeight());
            for (int i = 0; i < iCount; ++i) {
                this.m_lst_pSprites_Right[i].pSprite.SetPositionXY(vPos + v_offset);
                vPos.y += this.m_lst_pSprites_Right[i].pSprite.GetHeight();
            }

            iCount = this.m_lst_pSprites_Bottom.Count;
            // The bottom tiles start right of the LeftBottom corner, on the bottom row's y.
            vPos = new Vector2(this.m_pSprite_LeftBottom.GetWidth(), this.m_vDimensions.y - this.m_pSprite_LeftBottom.GetHeight());
            for (int i = 0; i < iCount; ++i) {
                this.m_lst_pSprites_Bottom[i].pSprite.SetPositionXY(vPos + v_offset);
                vPos.x += this.m_lst_pSprites_Bottom[i].pSprite.GetWidth();
            }

            iCount = this.m_lst_pSprites_Left.Count;
            // The left tiles start at x 0, below the LeftTop corner.
            vPos = new Vector2(0, this.m_pSprite_LeftTop.GetHeight());
            for (int i = 0; i < iCount; ++i) {
                this.m_lst_pSprites_Left[i].pSprite.SetPositionXY(vPos + v_offset);
                vPos.y += this.m_lst_pSprites_Left[i].pSprite.GetHeight();
            }

            // The center starts where the LeftTop corner ends on both axes.
            this.m_pSprite_Center.SetPositionXY(v_offset + this.m_pSprite_LeftTop.GetSize());
            m_pSprite_Center.SetColor(m_centerColor);
        }

        /// <summary>
        /// Measures each edge's full length: its tiles plus the two corners at its own ends. It
        /// then stretches that edge to the panel size and sizes the center to the inner area.
        /// </summary>
        private void ScaleChunks() {
            // Top length uses both top corners. The right length uses the right corners, the
            // bottom length the bottom corners, and the left length the left corners.
            float fWidth = this.m_pSprite_LeftTop.GetWidth() + this.m_pSprite_RightTop.GetWidth();
            foreach (EdgeSpriteInfo pInfo in m_lst_pSprites_Top) {
                fWidth += pInfo.pSprite.GetWidth();
            }
            
            float fHeight = this.m_pSprite_RightTop.GetHeight() + this.m_pSprite_RightBottom.GetHeight();
            foreach (EdgeSpriteInfo pInfo in m_lst_pSprites_Right) {
                fHeight += pInfo.pSprite.GetHeight();
            }

            float fWidthForBottom = this.m_pSprite_LeftBottom.GetWidth() + this.m_pSprite_RightBottom.GetWidth();
            foreach (EdgeSpriteInfo pInfo in m_lst_pSprites_Bottom) {
                fWidthForBottom += pInfo.pSprite.GetWidth();
            }

            float fHeightForLeft = this.m_pSprite_LeftTop.GetHeight() + this.m_pSprite_LeftBottom.GetHeight();
            foreach (EdgeSpriteInfo pInfo in m_lst_pSprites_Left) {
                fHeightForLeft += pInfo.pSprite.GetHeight();
            }

            // Each edge's tiles are stretched along it so that the edge, its corners included,
            // spans the panel size, as the last tile may overshoot.
            this.ScaleEdge(this.m_lst_pSprites_Top, Dimension.Width, fWidth, this.m_vDimensions.x);
            this.ScaleEdge(this.m_lst_pSprites_Right, Dimension.Height, fHeight, this.m_vDimensions.y);
            this.ScaleEdge(this.m_lst_pSprites_Bottom, Dimension.Width, fWidthForBottom, this.m_vDimensions.x);
            this.ScaleEdge(this.m_lst_pSprites_Left, Dimension.Height, fHeightForLeft, this.m_vDimensions.y);

            // The center's target size is the panel minus the LeftTop and RightTop widths and
            // minus the LeftTop and LeftBottom heights. This matches the spans used for edge
            // lengths in Build_GetDesiredEdgeDimensions.
            this.m_pSprite_Center.SetScaleForSize(this.m_vDimensions - new Vector2(this.m_pSprite_LeftTop.GetWidth() + this.m_pSprite_RightTop.GetWidth(), this.m_pSprite_LeftTop.GetHeight() + this.m_pSprite_LeftBottom.GetHeight()));
            m_pSprite_Center.SetColor(m_centerColor);
        }
    }
}
