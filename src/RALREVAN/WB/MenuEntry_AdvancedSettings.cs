/*
 * Builds one row of the Advanced Settings menu in one of two forms. The checkbox form has a sliced
 * background, an optional description, and a checkbox button with a checkmark sprite, all parented
 * to that background. The button is tagged with a caller-given type. A click toggles the checkmark
 * and passes that type to Menu_AdvancedSettings. The title form uses only the base class text.
 * IsCheckmarkEntry tells the two forms apart.
 */
using UnityEngine;
using RALREVAN.Util;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
    public class MenuEntry_AdvancedSettings : MenuEntry_Base
    {
        #region Data
        #region Constants
        /// <summary>
        /// Same leading values as the base enum; Checkmark, CheckmarkBox and EntryBackground follow
        /// Border_Highlight in that order, ahead of the rectangle and background values.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = (int)MenuEntry_Base.LocalSpriteDepth.UNSPECIFIED,

            Text        = (int)MenuEntry_Base.LocalSpriteDepth.Text,
            Text_Outline= (int)MenuEntry_Base.LocalSpriteDepth.Text_Outline,
            Button      = (int)MenuEntry_Base.LocalSpriteDepth.Button,
            Content     = (int)MenuEntry_Base.LocalSpriteDepth.Content,
            Border_Highlight = (int)MenuEntry_Base.LocalSpriteDepth.Border_Highlight,

            Checkmark,
            CheckmarkBox,
            EntryBackground,

            Rectangle_Front,
            Rectangle_Mid,
            Rectangle_Back,
            Background,

            COUNT,
            LAST = COUNT - 1,
        } // end LocalSpriteDepth
        #endregion // Constants
        
        #region Variables
        // Entry
        private RALREVANText                             m_pText_Description = null;
        /// <summary>
        /// Parent of the description, the checkbox and the checkmark, so their depths are given
        /// relative to this sprite.
        /// </summary>
        private tk2dSlicedSprite                    m_pSprite_Background = null;

        private Button                              m_pButton_CheckmarkBox = null;
        private tk2dSprite                          m_pSprite_Checkmark = null;

        #endregion // Variables
        #endregion // Data

        #region Methods
        /// <summary>
        /// Builds the checkbox form; iButtonType is stored on the button and handed back to the
        /// menu on each click.
        /// </summary>
        public MenuEntry_AdvancedSettings(ScrollableMenu pScrollableMenu, string strText, int iButtonType, bool bCheckmarkStatus)
        {
            Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count);

            this.SetBackgroundAsset((string)null);
            
            var json = JSONData.Get.Menus_WB.AdvancedSettings;
            
            //----------------------------------------
            // Description
            {
                m_pSprite_Background = TK2DFactory.Get.CreateSlicedSprite(
                    null, json.Asset_Entry_Background, null, (float)LocalSpriteDepth.EntryBackground, ParentTransform);

                m_pSprite_Background.SetPositionXY(json.Pos_Entry_Background.V2);
                m_pSprite_Background.SetDimensions(json.Size_Entry_Background.V2);
                // The anchor is assigned after position and size from the same config.
                m_pSprite_Background.anchor = json.Anchor_EntryBackground;
                
                // Null or empty text skips the description, leaving m_pText_Description null.
                if (!string.IsNullOrEmpty(strText))
                {
                    m_pText_Description = new RALREVANText(
                    jTextConfig       : json.TextConfig_EntryDetail,
                    fLocalDepth       : (float) LocalSpriteDepth.Text - (float) LocalSpriteDepth.EntryBackground,
                    pParent           : m_pSprite_Background.transform,
                    iRenderLayer      : MTLTK2D.Get.CurrentRenderLayer,
                    strText           : strText);
                }
            }
            
            
            // The same asset is used for the normal and pressed states; the only callback set is
            // the click handler, OnClick_Checkmark.
            m_pButton_CheckmarkBox = TK2DFactory.Get.CreateButton(null,
                                                                  json.Asset_CheckmarkBox, json.Asset_CheckmarkBox,
                                                                  null, null,
                                                                  (float)LocalSpriteDepth.CheckmarkBox - (float)LocalSpriteDepth.EntryBackground,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  OnClick_Checkmark,
                                                                  m_pSprite_Background.transform);
            m_pButton_CheckmarkBox.SetPositionXY(json.Pos_CheckmarkBox.V2);
            // Storing the type on the button lets OnClick_Checkmark recover it from the clicked
            // item.
            m_pButton_CheckmarkBox.ButtonInfo = iButtonType;

            m_pSprite_Checkmark = TK2DFactory.Get.CreateSprite(null, json.Asset_Checkmark,
                                                               (float)LocalSpriteDepth.Checkmark - (float)LocalSpriteDepth.EntryBackground,
                                                               m_pSprite_Background.transform);
            m_pSprite_Checkmark.SetPositionXY(json.Pos_Checkmark.V2);
            
            // The checkmark is created visible and hidden only when the starting status is false.
            if (!bCheckmarkStatus)
            {
                m_pSprite_Checkmark.Hide();
            }
            
            //----------------------------------------
            // Register
            pScrollableMenu.AddEntry(this);
        } // end Create()

        /// <summary>
        /// Builds the title form, with no checkbox, so IsCheckmarkEntry returns false; a null title
        /// becomes an empty string.
        /// </summary>
        public MenuEntry_AdvancedSettings(ScrollableMenu pScrollableMenu,
                                          RALREVANText.JSON_TextConfig pTitleConfig,
                                          string        strTitle)
        {
            Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count);

            this.SetBackgroundAsset((string)null);

            // Title
            this.SetText("Title", pTitleConfig, strTitle ?? string.Empty);

            //----------------------------------------
            // Register
            pScrollableMenu.AddEntry(this);
        }

        /// <summary>
        /// Resolves base depth requests to this entry's values; unlisted requests fall back to
        /// Text.
        /// </summary>
        public override int ResolveLocalSpriteDepth(MenuEntry_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case MenuEntry_Base.LocalSpriteDepth.Text:                         { return (int)LocalSpriteDepth.Text; } 
                case MenuEntry_Base.LocalSpriteDepth.Text_Outline:                 { return (int)LocalSpriteDepth.Text_Outline; } 
                case MenuEntry_Base.LocalSpriteDepth.Button:                       { return (int)LocalSpriteDepth.Button; } 
                case MenuEntry_Base.LocalSpriteDepth.Content:                      { return (int)LocalSpriteDepth.Content; } 
                case MenuEntry_Base.LocalSpriteDepth.Border_Highlight:             { return (int)LocalSpriteDepth.Border_Highlight; } 

                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Front:              { return (int)LocalSpriteDepth.Rectangle_Front; }
                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Mid:                { return (int)LocalSpriteDepth.Rectangle_Mid; }
                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Back:               { return (int)LocalSpriteDepth.Rectangle_Back; }
                case MenuEntry_Base.LocalSpriteDepth.Background:                   { return (int)LocalSpriteDepth.Background; }

                default:                                            { return (int)LocalSpriteDepth.Text; }
            }
        } // end ResolveLocalSpriteDepthIndex
        #endregion // Methods

        #region Initialization
        #region Destruction
        /// <summary>
        /// Destroys the description, checkbox and checkmark first, then the background that parents
        /// them, then the base. In the title form these fields are null.
        /// </summary>
        public override void Destroy()
        {
            RALREVANEngine.SafeDestroy(ref m_pText_Description);
            MTLTK2D.SafeDestroy(ref m_pButton_CheckmarkBox);
            MTLTK2D.SafeDestroy(ref m_pSprite_Checkmark);
            MTLTK2D.SafeDestroy(ref m_pSprite_Background);
            
            base.Destroy();
        } // end Destroy()
        #endregion // Destruction
        #endregion

        #region Refreshing
        public bool IsCheckmarkEntry() { return m_pButton_CheckmarkBox != null; }
        #endregion // Refreshing

        #region Events
        /// <summary>
        /// The checkmark is toggled before the menu hears of it, and the menu receives only the
        /// button's type, not the new checked state.
        /// </summary>
        private void OnClick_Checkmark(tk2dUIItem pItem)
        {
            if (m_pSprite_Checkmark.IsShowing())
            {
                m_pSprite_Checkmark.Hide();
            }
            else
            {
                m_pSprite_Checkmark.Show();
            }

            
            // Reads ButtonInfo back from the Button component on the clicked item, which is the
            // checkbox box created in the constructor.
            Button pButton = pItem.GetComponent<Button>();
            int iEntryButton = (int) pButton.ButtonInfo;
            Menu_AdvancedSettings.Get.OnClick_Checkmark(iEntryButton);
        }

        #endregion // Events
    } // end class MenuEntry_AdvancedSettings
} // end namespace
