/*
 * Lays out a level-select screen: a back button at the given left-top point, and a grid of level
 * buttons to its right sized to fit a configured maximum area. All buttons are created from the
 * constructor under one holder object, so Destroy only has to remove that holder. A level button
 * stores its grid index; on click the index is read back and passed to the selection delegate,
 * while the back button calls the supplied action directly.
 */
using System.Collections.Generic;
using System;
using RALREVAN.Util;
using UnityEngine;

namespace RALREVAN.TK2D
{
    public class LevelSelectMenu : IDestroyable
    {
        /// <summary>
        /// Sprite names and borders shared by the back and level buttons; colors are integer lists
        /// converted with ToColor.
        /// </summary>
        public class AssetsData
        {
            public string Button_Normal;
            public string Button_Pressed;

            public List<int> Color_Button_Normal;
            public List<int> Color_Button_Pressed;


            public ScreenNineGridBorders Borders_Buttons;
        }

        /// <summary>
        /// Sizes that drive the grid fit: the back button width and the spacing are subtracted from
        /// the maximum area, and each cell is clamped to the maximum button size.
        /// </summary>
        public class PositionsData : JSON_Base
        {
            public ScreenVector2 Size_Button_Back;

            public ScreenVector2 Spacing_BetweenButtons;

            public ScreenVector2 Size_MaximumForButtons;
            public ScreenVector2 Size_MaximumAreaForButtons;
        }

        public class FontsData
        {
            public ScreenFont ButtonText;

            public RALREVANText.JSON_TextConfig TextConfig;
        }   

        public class LocalizedTextData
        {
            public string ButtonText_Back;
        }

        public enum LocalSpriteDepth : int
        {
            Buttons,
            COUNT,
            LAST = Buttons
        }

        AssetsData m_pAssets;
        PositionsData m_pPositions;
        FontsData m_pFonts;
        LocalizedTextData m_pLocalizedText;


        Vector2 m_vPos_LeftTop;

        int m_iNumButtons;

        int m_iNumColumns;

        /// <summary>
        /// Optional labels by index. When the list is null or too short, a button shows its index's
        /// Index_1 value instead.
        /// </summary>
        List<string> m_lst_strButtonNames;

        int m_iMinimumSortingDepth;


        Button m_pButton_Back;


        GameObject m_pGameObject_Parent;

        public delegate void del_void_to_iIndex( Index_0or1 iIndex );

        del_void_to_iIndex m_delLevelSelected;

        Action<tk2dUIItem> m_actionBack;

        /// <summary>
        /// The whole menu, including every button, is built before the constructor returns.
        /// </summary>
        public LevelSelectMenu( GameObject pParent, int iMinimumSortingDepth, AssetsData pAssets, PositionsData pPositions, FontsData pFonts, LocalizedTextData pLocalizedText, int iNumButtons, int iNumColumns, 
                                List<string> lst_strButtonNames, Vector2 vPos_LeftTop, del_void_to_iIndex delLevelSelected, Action<tk2dUIItem> actionBack )
        {
            m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject( "Select Level Menu", pParent );

            m_iMinimumSortingDepth = iMinimumSortingDepth;
            m_pAssets = pAssets;
            m_pPositions = pPositions;
            m_pFonts = pFonts;
            m_pLocalizedText = pLocalizedText;
            m_iNumButtons = iNumButtons;
            m_iNumColumns = iNumColumns;
            m_lst_strButtonNames = lst_strButtonNames;
            m_vPos_LeftTop = vPos_LeftTop;
            m_delLevelSelected = delLevelSelected;
            m_actionBack = actionBack;

            Show();
        }

        public void Destroy()
        {
            MTLTK2D.SafeDestroy( ref m_pGameObject_Parent );
        }

        void Show()
        {
            CreateButtons();
        }

        void CreateButtons()
        {
            m_pButton_Back = TK2DFactory.Get.CreateSlicedButton(   string.Empty, m_pAssets.Button_Normal, m_pAssets.Button_Pressed, 
                m_pAssets.Borders_Buttons, tk2dBaseSprite.Anchor.UpperLeft, m_pFonts.TextConfig, m_pLocalizedText.ButtonText_Back,
                                                                   m_iMinimumSortingDepth, null, null, null, null, m_actionBack,
                                                                   m_pGameObject_Parent.transform );

            m_pButton_Back.SetDimensions( m_pPositions.Size_Button_Back.V2 );
            m_pButton_Back.SetNormalColor( m_pAssets.Color_Button_Normal.ToColor() );
            m_pButton_Back.SetPressedColor( m_pAssets.Color_Button_Pressed.ToColor() );
            m_pButton_Back.SetPositionXY( m_vPos_LeftTop );

            // The grid starts to the right of the back button, one back-button width plus one
            // horizontal spacing from the left-top point.
            Vector2 vPos_Buttons = m_vPos_LeftTop;
            vPos_Buttons.x += m_pPositions.Size_Button_Back.V2.x + m_pPositions.Spacing_BetweenButtons.V2.x;

            // Rounds up so that a partial last row still counts; for example, 10 buttons in 4
            // columns gives 3 rows. iNumColumns has to be non-zero, because both this line and the
            // loop divide by it.
            int iNumRows = Mathf.CeilToInt( (float)m_iNumButtons / m_iNumColumns );

            // Width loses the gaps between columns plus the back button and its spacing; height
            // loses the gaps between rows. For example, area 1000x600, back width 100, spacing
            // 20x20, 4 columns and 3 rows give 820x560, so each cell starts at 205x186.67 before
            // clamping.
            Vector2 vMaximumAreaForButtonsSteadyState = m_pPositions.Size_MaximumAreaForButtons.V2 -
                new Vector2( (float)( m_pPositions.Spacing_BetweenButtons.V2.x * ( m_iNumColumns - 1 ) +
                                                                        ( m_pPositions.Size_Button_Back.V2.x + m_pPositions.Spacing_BetweenButtons.V2.x ) ),
                             (float)( m_pPositions.Spacing_BetweenButtons.V2.y * ( iNumRows - 1 ) ) );


            float fWidth = vMaximumAreaForButtonsSteadyState.x / m_iNumColumns;
            float fHeight = vMaximumAreaForButtonsSteadyState.y / iNumRows;

            if ( fWidth > m_pPositions.Size_MaximumForButtons.V2.x )
                fWidth = m_pPositions.Size_MaximumForButtons.V2.x;

            if ( fHeight > m_pPositions.Size_MaximumForButtons.V2.y )
                fHeight = m_pPositions.Size_MaximumForButtons.V2.y;

            Vector2 vButtonOffsetPosition = Vector2.zero;

            for ( int iIndex = 0; iIndex < m_iNumButtons; iIndex++ )
            {
                int iColumn = iIndex % m_iNumColumns;
                int iRow = iIndex / m_iNumColumns;

                // At the start of each row after the first, x resets to the grid's left edge and y
                // advances by one row height plus vertical spacing.
                if ( iColumn == 0 && iRow != 0 )
                {
                    vButtonOffsetPosition.x = 0.0f;
                    vButtonOffsetPosition.y = vButtonOffsetPosition.y + m_pPositions.Spacing_BetweenButtons.V2.y + fHeight;
                }

                // Row times columns plus column rebuilds iIndex, so buttons are numbered in
                // row-major order starting at zero.
                Index_0or1 iButtonIndex = new Index_0( ( iRow * m_iNumColumns ) + iColumn );
                
                string strText = ( m_lst_strButtonNames != null && iButtonIndex.Index_0 < m_lst_strButtonNames.Count ) ?
                    m_lst_strButtonNames[ iButtonIndex.Index_0 ] : iButtonIndex.Index_1.ToString();

                CreateButton( strText, iButtonIndex, fWidth, fHeight, vPos_Buttons + vButtonOffsetPosition );

                // Steps right by one cell width plus horizontal spacing after every button; the
                // row reset above undoes this at each wrap.
                vButtonOffsetPosition.x = vButtonOffsetPosition.x + m_pPositions.Spacing_BetweenButtons.V2.x + fWidth;
            }
        }

        /// <summary>
        /// Every level button shares OnClick_Level; the index stored in ButtonInfo is the only
        /// thing that tells the buttons apart.
        /// </summary>
        Button CreateButton( string strText, Index_0or1 iButtonIndex, float fWidth, float fHeight, Vector2 vPos )
        {
            Button pButton = TK2DFactory.Get.CreateSlicedButton( string.Empty, m_pAssets.Button_Normal, m_pAssets.Button_Pressed,
                                m_pAssets.Borders_Buttons, tk2dBaseSprite.Anchor.UpperLeft, m_pFonts.TextConfig, strText,
                                                                m_iMinimumSortingDepth, null, null, null, null, OnClick_Level,
                                                                m_pGameObject_Parent.transform );

            pButton.SetPositionXY( vPos );
            pButton.SetDimensions( new Vector2( fWidth, fHeight ) );
            pButton.SetNormalColor( m_pAssets.Color_Button_Normal.ToColor() );
            pButton.SetPressedColor( m_pAssets.Color_Button_Pressed.ToColor() );
            pButton.ButtonInfo = new ButtonInfo( iButtonIndex );

            return pButton;
        }

        /// <summary>
        /// Holds the index that OnClick_Level reads back from a clicked button.
        /// </summary>
        private class ButtonInfo
        {
            public Index_0or1 iIndex;

            public ButtonInfo( Index_0or1 iIndex_ )
            {
                iIndex = iIndex_;
            }
        }

        /// <summary>
        /// Expects the clicked item to carry a Button whose ButtonInfo is a ButtonInfo, which holds
        /// for buttons made by CreateButton. The cast would fail for any other item routed here.
        /// </summary>
        void OnClick_Level( tk2dUIItem pItem )
        {
            ButtonInfo pButtonInfo = (ButtonInfo)pItem.GetComponent<Button>().ButtonInfo;
            m_delLevelSelected( pButtonInfo.iIndex );
        }
    }
}
