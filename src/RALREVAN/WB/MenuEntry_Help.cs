/*
 * Builds one Help menu row with Top and Bottom texts and a divider sprite, all configured from the
 * Help JSON. It registers with AddEntry before setting its background and text.
 */
using UnityEngine;
using RALREVAN.TK2D;

// Encapsulates an menu entry for the Help menu
namespace RALREVAN.WB
{
    public class MenuEntry_Help : MenuEntry_Base
    {
        #region Creation

        public MenuEntry_Help(ScrollableMenu pScrollableMenu)
        {
            Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count);

            // Register
            pScrollableMenu.AddEntry(this);

            this.SetBackgroundAsset((string)null);

            // Null text leaves the content to whatever the text configuration supplies.
            this.SetText("Top", JSONData.Get.Menus_WB.Help.EntryConfig.TextConfig_Top, null);
            this.SetText("Bottom", JSONData.Get.Menus_WB.Help.EntryConfig.TextConfig_Bottom, null);

            CreateSprite(JSONData.Get.Menus_WB.Help.EntryConfig.SpriteConfig_Divider, 5f);

        } // end Create()
        
        #endregion
    } // end class MenuEntry_Help


} // end namespace
