/*
 * Dims the screen, or a given rectangle, with four translucent black buttons around a rectangular
 * hole, leaving the hole uncovered. Both constructors create the four buttons at one depth and lay
 * them out through SetPositionsAndDimensions. The first uses the full landscape screen from the
 * origin as the outer rectangle. Coordinates take y growing downward and use upper-left and
 * lower-right corners.
 */
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.TK2D {
    public class TouchInterceptorWithHole : IDestroyable {
        public TouchInterceptorWithHole(Vector2 vHoleUpperLeft, Vector2 vHoleLowerRight, int iDepth) {
            m_pButton_Top = CreateButton(iDepth);
            m_pButton_Bottom = CreateButton(iDepth);
            m_pButton_Left = CreateButton(iDepth);
            m_pButton_Right = CreateButton(iDepth);

            Vector2 vFullScreenSize = JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2;

            SetPositionsAndDimensions(vHoleUpperLeft, vHoleLowerRight, new Vector2(0f, 0f), vFullScreenSize);
        }

        public TouchInterceptorWithHole(Vector2 vHoleUpperLeft, Vector2 vHoleLowerRight, Vector2 vInterceptorUpperLeft, Vector2 vInterceptorLowerRight, int iDepth) {
            m_pButton_Top = CreateButton(iDepth);
            m_pButton_Bottom = CreateButton(iDepth);
            m_pButton_Left = CreateButton(iDepth);
            m_pButton_Right = CreateButton(iDepth);

            SetPositionsAndDimensions(vHoleUpperLeft, vHoleLowerRight, vInterceptorUpperLeft, vInterceptorLowerRight);
        }

        public void Destroy()
        {
            MTLTK2D.SafeDestroy(ref m_pButton_Top);
            MTLTK2D.SafeDestroy(ref m_pButton_Bottom);
            MTLTK2D.SafeDestroy(ref m_pButton_Left);
            MTLTK2D.SafeDestroy(ref m_pButton_Right);
        }

        private Button CreateButton(int iDepth)
        {
            // Each button is an upper-left-anchored white square tinted below, with a press
            // handler that does nothing, so presses on the dimmed area trigger no action.
            Button pButton = TK2DFactory.Get.CreateSlicedButton(null, JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_UpperLeft, JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_UpperLeft, JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, tk2dBaseSprite.Anchor.UpperLeft, null, null, iDepth,
                    OnDown, null, null, null, null, MTLTK2D.Get.ParentObject.transform, true);
            pButton.SetColor(Color.black);
            // Black at 75% alpha by default; SetAlpha changes all four later.
            pButton.SetAlpha(0.75f);

            return pButton;
        }

        private void OnDown(tk2dUIItem pItem)
        {
            
        }

        public void SetAlpha(float fAlpha)
        {
            m_pButton_Top.SetAlpha(fAlpha);
            m_pButton_Bottom.SetAlpha(fAlpha);
            m_pButton_Left.SetAlpha(fAlpha);
            m_pButton_Right.SetAlpha(fAlpha);
        }

        private void SetPositionsAndDimensions(Vector2 vHoleUpperLeft, Vector2 vHoleLowerRight, Vector2 vInterceptorUpperLeft, Vector2 vInterceptorLowerRight)
        {
            // fHelp, the largest button border, pushes each outer edge past the interceptor
            // rectangle. Top and bottom span the full width, while left and right span only the
            // hole's height, so the four pieces do not overlap. For an outer (0,0)-(1024,768), a
            // hole (100,200)-(300,400) and fHelp 8: top is at (0,-8) sized 1024×208, bottom at
            // (0,400) 1024×376, left at (-8,200) 108×200, right at (300,200) 732×200.
            float fHelp = JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons.ToBorders().GetMaxMember();

            m_pButton_Top.SetPositionXY(vInterceptorUpperLeft.x, vInterceptorUpperLeft.y - fHelp);
            m_pButton_Top.SetDimensions(vInterceptorLowerRight.x - vInterceptorUpperLeft.x, vHoleUpperLeft.y - vInterceptorUpperLeft.y + fHelp);

            m_pButton_Bottom.SetPositionXY(vInterceptorUpperLeft.x, vHoleLowerRight.y);
            m_pButton_Bottom.SetDimensions(vInterceptorLowerRight.x - vInterceptorUpperLeft.x, vInterceptorLowerRight.y - vHoleLowerRight.y + fHelp);

            m_pButton_Left.SetPositionXY(vInterceptorUpperLeft.x - fHelp, vHoleUpperLeft.y);
            m_pButton_Left.SetDimensions(vHoleUpperLeft.x - vInterceptorUpperLeft.x + fHelp, vHoleLowerRight.y - vHoleUpperLeft.y);

            m_pButton_Right.SetPositionXY(vHoleLowerRight.x, vHoleUpperLeft.y);
            m_pButton_Right.SetDimensions(vInterceptorLowerRight.x - vHoleLowerRight.x + fHelp, vHoleLowerRight.y - vHoleUpperLeft.y);
        }

        private Button m_pButton_Top;
        private Button m_pButton_Bottom;
        private Button m_pButton_Left;
        private Button m_pButton_Right;
    }
}
