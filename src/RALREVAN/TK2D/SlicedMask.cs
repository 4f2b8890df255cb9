/*
 * Builds a frame of six stencil masks under a parent: four corner masks that share a material
 * loaded from Resources, and a vertical and a horizontal band without it. SetPositionsAndSizes
 * lays all six out from one origin and total size, and Destroy releases them.
 */
using UnityEngine;

namespace RALREVAN.TK2D
{
    public class SlicedMask : IDestroyable
    {
        public SlicedMask(GameObject pParentObject, int iMinDepth, int iMaxDepth, string strMaterialPath)
        {
            // there are six parts of the mask viewframe that are relative to each other
            //
            //   .................
            //   0.  1   2   3  ..
            //    .31          4..
            //    . ...........5 .
            //   . 6            .
            //   . 8         7  .
            //   ..9  A  B   C ..
            //   .................
            m_pMaterial = Resources.Load(strMaterialPath) as Material;

            // create masks (stencil buffers)
            m_pMask_LeftTop = TK2DFactory.Get.CreateMask(iMinDepth, iMaxDepth, false, pParentObject.transform);
            // If the path does not load a Material, the as cast leaves m_pMaterial null and each
            // corner renderer gets null.
            m_pMask_LeftTop.gameObject.GetComponent<MeshRenderer>().material = m_pMaterial;
            
            m_pMask_RightTop = TK2DFactory.Get.CreateMask(iMinDepth, iMaxDepth, false, pParentObject.transform);
            m_pMask_RightTop.gameObject.GetComponent<MeshRenderer>().material = m_pMaterial;

            m_pMask_LeftBottom = TK2DFactory.Get.CreateMask(iMinDepth, iMaxDepth, false, pParentObject.transform);
            m_pMask_LeftBottom.gameObject.GetComponent<MeshRenderer>().material = m_pMaterial;

            m_pMask_RightBottom = TK2DFactory.Get.CreateMask(iMinDepth, iMaxDepth, false, pParentObject.transform);
            m_pMask_RightBottom.gameObject.GetComponent<MeshRenderer>().material = m_pMaterial;

            // Unlike the corners, the two bands keep whatever material the factory gave them.
            m_pMask_Vert = TK2DFactory.Get.CreateMask(iMinDepth, iMaxDepth, false, pParentObject.transform);
            m_pMask_Horiz = TK2DFactory.Get.CreateMask(iMinDepth, iMaxDepth, false, pParentObject.transform);
        }
        
        /// NOTE - this doesnt change the material texture size or maintain aspect ratio
        /// vTotalSize is the total size from its position to where the right bottom corner will be
        public void SetPositionsAndSizes(Vector2 vPos, Vector2 vTotalSize, Vector2 vTextureSize, Vector2 vBoxAdjust_LeftTop, Vector2 vBoxAdjust_RightBottom)
        {
            // left top
            m_pMask_LeftTop.SetPositionXY(vPos);
            m_pMask_LeftTop.SetSize(vTextureSize);

            // right top
            m_pMask_RightTop.SetPositionXY(vPos);
            // Each corner is texture-sized and pushed from vPos by the leftover of the total size;
            // with total (200,100) and texture (20,20) the right corners move 180 in x and the
            // bottom corners 80 in y.
            m_pMask_RightTop.TranslateX(vTotalSize.x - vTextureSize.x);
            m_pMask_RightTop.SetSize(vTextureSize);

            // left bottom
            m_pMask_LeftBottom.SetPositionXY(vPos);
            m_pMask_LeftBottom.TranslateY(vTotalSize.y - vTextureSize.y);
            m_pMask_LeftBottom.SetSize(vTextureSize);

            // right bottom
            m_pMask_RightBottom.SetPositionXY(vPos);
            m_pMask_RightBottom.TranslateXY(vTotalSize - vTextureSize);
            m_pMask_RightBottom.SetSize(vTextureSize);

            // vertical
            m_pMask_Vert.SetPositionXY(vPos);
            // Starting half a texture in and being total minus one texture wide, the vertical band
            // runs between the corner centres, x+10 to x+190 in the example; vBoxAdjust_LeftTop.y
            // moves its top and vBoxAdjust_RightBottom.y adds to its height.
            m_pMask_Vert.TranslateX(0.5f * vTextureSize.x);
            m_pMask_Vert.TranslateY(vBoxAdjust_LeftTop.y);
            m_pMask_Vert.SetSize(vTotalSize.x - vTextureSize.x, vTotalSize.y - vBoxAdjust_LeftTop.y + vBoxAdjust_RightBottom.y);

            // horizontal
            m_pMask_Horiz.SetPositionXY(vPos);
            // The horizontal band mirrors this on the other axis, y+10 to y+90 in the example,
            // with the adjust vectors' x parts moving its left edge and extending its width.
            m_pMask_Horiz.TranslateY(0.5f * vTextureSize.y);
            m_pMask_Horiz.TranslateX(vBoxAdjust_LeftTop.x);
            m_pMask_Horiz.SetSize(vTotalSize.x - vBoxAdjust_LeftTop.x + vBoxAdjust_RightBottom.x, vTotalSize.y - vTextureSize.y);
        }

        /// <summary>
        /// Only the six masks are destroyed; the loaded material is not.
        /// </summary>
        public void Destroy()
        {
            MTLTK2D.SafeDestroy(ref m_pMask_LeftTop);
            MTLTK2D.SafeDestroy(ref m_pMask_RightTop);
            MTLTK2D.SafeDestroy(ref m_pMask_LeftBottom);
            MTLTK2D.SafeDestroy(ref m_pMask_RightBottom);
            MTLTK2D.SafeDestroy(ref m_pMask_Vert);
            MTLTK2D.SafeDestroy(ref m_pMask_Horiz);
        }
        
        #region Datamembers - Private
        private tk2dUIMask m_pMask_LeftTop;
        private tk2dUIMask m_pMask_RightTop;
        private tk2dUIMask m_pMask_LeftBottom;
        private tk2dUIMask m_pMask_RightBottom;

        private tk2dUIMask m_pMask_Vert;
        private tk2dUIMask m_pMask_Horiz;

        // material
        private Material m_pMaterial;
        #endregion // Datamembers - Private
    }
}
