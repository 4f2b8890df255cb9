/*
 * Places four tk2d UI masks, one at each corner of a rectangle, each drawn with its own material
 * loaded from Resources. The constructor loads the materials and creates all masks under one
 * parent with a shared depth range. SetPositionsAndSizes then lays them out from a single origin,
 * and Destroy removes the four mask objects.
 */
using RALREVAN.Util;
using UnityEngine;

namespace RALREVAN.TK2D
{
    public class FourCornerMask : IDestroyable
    {
        tk2dUIMask m_pMask_LeftTop;
        tk2dUIMask m_pMask_RightTop;
        tk2dUIMask m_pMask_LeftBottom;
        tk2dUIMask m_pMask_RightBottom;

        Material m_pMaterial_LeftTop;
        Material m_pMaterial_RightTop;
        Material m_pMaterial_LeftBottom;
        Material m_pMaterial_RightBottom;

        /// <summary>
        /// Each path is loaded with an as cast to Material, so a path that does not load as a
        /// Material leaves that mask's material null. All four masks get the same minimum and
        /// maximum depth.
        /// </summary>
        public FourCornerMask( GameObject pParentObject, int iMinDepth, int iMaxDepth, string strMaterialPath_LeftTop, string strMaterialPath_RightTop, string strMaterialPath_LeftBottom, string strMaterialPath_RightBottom )
        {
            m_pMaterial_LeftTop = Resources.Load( strMaterialPath_LeftTop ) as Material;
            m_pMaterial_RightTop = Resources.Load( strMaterialPath_RightTop ) as Material;
            m_pMaterial_LeftBottom = Resources.Load( strMaterialPath_LeftBottom ) as Material;
            m_pMaterial_RightBottom = Resources.Load( strMaterialPath_RightBottom ) as Material;
            m_pMask_LeftTop = TK2DFactory.Get.CreateMask( iMinDepth, iMaxDepth, false, pParentObject.transform );
            m_pMask_LeftTop.gameObject.GetComponent<MeshRenderer>().material = m_pMaterial_LeftTop;
            m_pMask_RightTop = TK2DFactory.Get.CreateMask( iMinDepth, iMaxDepth, false, pParentObject.transform );
            m_pMask_RightTop.gameObject.GetComponent<MeshRenderer>().material = m_pMaterial_RightTop;
            m_pMask_LeftBottom = TK2DFactory.Get.CreateMask( iMinDepth, iMaxDepth, false, pParentObject.transform );
            m_pMask_LeftBottom.gameObject.GetComponent<MeshRenderer>().material = m_pMaterial_LeftBottom;
            m_pMask_RightBottom = TK2DFactory.Get.CreateMask( iMinDepth, iMaxDepth, false, pParentObject.transform );
            m_pMask_RightBottom.gameObject.GetComponent<MeshRenderer>().material = m_pMaterial_RightBottom;
        }

        /// <summary>
        /// Every mask starts at vPos and is then shifted by the total size minus the corner size
        /// along the axes it needs. For example, with vPos (0,0), total (200,100) and texture
        /// (16,16), the masks sit at (0,0), (184,0), (0,84) and (184,84), each 16x16.
        /// </summary>
        public void SetPositionsAndSizes( Vector2 vPos, Vector2 vTotalSize, Vector2 vTextureSize, Vector2 vBoxAdjust_LeftTop, Vector2 vBoxAdjust_RightBottom )
        {   
            //Left/Top mask.
            m_pMask_LeftTop.SetPositionXY( vPos );
            m_pMask_LeftTop.SetSize( vTextureSize );

            //Right/Top mask.
            m_pMask_RightTop.SetPositionXY( vPos );
            m_pMask_RightTop.TranslateX( vTotalSize.x - vTextureSize.x );
            m_pMask_RightTop.SetSize( vTextureSize );

            //Left/Bottom mask.
            m_pMask_LeftBottom.SetPositionXY( vPos );
            m_pMask_LeftBottom.TranslateY( vTotalSize.y - vTextureSize.y );
            m_pMask_LeftBottom.SetSize( vTextureSize );

            //Right/Bottom mask.
            m_pMask_RightBottom.SetPositionXY( vPos );
            m_pMask_RightBottom.TranslateXY( vTotalSize - vTextureSize );
            m_pMask_RightBottom.SetSize( vTextureSize );
        }

        /// <summary>
        /// Only the four mask objects are released, each through SafeDestroy by ref.
        /// </summary>
        public void Destroy()
        {
            MTLTK2D.SafeDestroy( ref m_pMask_LeftTop );
            MTLTK2D.SafeDestroy( ref m_pMask_RightTop );
            MTLTK2D.SafeDestroy( ref m_pMask_LeftBottom );
            MTLTK2D.SafeDestroy( ref m_pMask_RightBottom );
        }
    }
}
