/*
 * Fills the gap between an outer and an inner rectangle with up to four black sprites, one per
 * side, all created in the constructor on a given render layer under a given parent. A side gets a
 * sprite only when its inner edge lies inside the outer one. Bottom values are larger than top
 * values, so the rectangles use a downward-growing y.
 */
using UnityEngine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Creates a Letterbox Frame for the currrent TK2D Camera. Used to always frame the content within
    /// FullScreen/Fullscreen_FixedAspectRatio Modes.
    /// </summary>
    public class LetterBoxFrame
    {
        /// <summary>
        /// Any side without a gap leaves its sprite reference null.
        /// </summary>
        tk2dSprite m_pSprite_LetterBox_Top;
        tk2dSprite m_pSprite_LetterBox_Bottom;
        tk2dSprite m_pSprite_LetterBox_Left;
        tk2dSprite m_pSprite_LetterBox_Right;

        /// <summary>
        /// The left and right bars span the full outer height and the top and bottom bars span the
        /// full outer width, so the corners are covered twice. For example, outer (0,0,1280,720)
        /// with inner (160,0,1120,720) gives a 160x720 bar at (0,0) and another at (1120,0), and no
        /// top or bottom bar.
        /// </summary>
        public LetterBoxFrame( int iLeft_Outer, int iTop_Outer, int iRight_Outer, int iBottom_Outer, int iLeft_Inner, int iTop_Inner, int iRight_Inner, int iBottom_Inner, string strAtlas, string strTexture, int iDepth, int iRenderLayer, GameObject pGameObject_Parent )
        {
            MTLTK2D.Get.PushRenderLayer( iRenderLayer );

            if ( iLeft_Inner > iLeft_Outer )
            {
                m_pSprite_LetterBox_Left = TK2DFactory.Get.CreateSprite( strAtlas, strTexture, iDepth, pGameObject_Parent.transform );
                m_pSprite_LetterBox_Left.SetColor( Color.black );
                m_pSprite_LetterBox_Left.SetPositionXY( iLeft_Outer, iTop_Outer );
                m_pSprite_LetterBox_Left.SetScaleForSize( iLeft_Inner - iLeft_Outer, iBottom_Outer - iTop_Outer );
            }

            if ( iTop_Inner > iTop_Outer )
            {
                m_pSprite_LetterBox_Top = TK2DFactory.Get.CreateSprite( strAtlas, strTexture, iDepth, pGameObject_Parent.transform );
                m_pSprite_LetterBox_Top.SetColor( Color.black );        
                m_pSprite_LetterBox_Top.SetPositionXY( iLeft_Outer, iTop_Outer );
                m_pSprite_LetterBox_Top.SetScaleForSize( iRight_Outer - iLeft_Outer, iTop_Inner - iTop_Outer );
            }

            if ( iRight_Inner < iRight_Outer )
            {
                m_pSprite_LetterBox_Right = TK2DFactory.Get.CreateSprite( strAtlas, strTexture, iDepth, pGameObject_Parent.transform );
                m_pSprite_LetterBox_Right.SetColor( Color.black );
                m_pSprite_LetterBox_Right.SetPositionXY( iRight_Inner, iTop_Outer );
                m_pSprite_LetterBox_Right.SetScaleForSize( iRight_Outer - iRight_Inner, iBottom_Outer - iTop_Outer );
            }

            if ( iBottom_Inner < iBottom_Outer )
            {
                m_pSprite_LetterBox_Bottom = TK2DFactory.Get.CreateSprite( strAtlas, strTexture, iDepth, pGameObject_Parent.transform );
                m_pSprite_LetterBox_Bottom.SetColor( Color.black );
                m_pSprite_LetterBox_Bottom.SetPositionXY( iLeft_Outer, iBottom_Inner );
                m_pSprite_LetterBox_Bottom.SetScaleForSize( iRight_Outer - iLeft_Outer, iBottom_Outer - iBottom_Inner );
            }
            
            // Runs whether or not any bar was created, which keeps it paired with the push at the
            // start.
            MTLTK2D.Get.PopRenderLayer();
        }
    }
}
