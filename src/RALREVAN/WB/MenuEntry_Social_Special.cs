using RALREVAN;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
    /// <summary>
    /// Scroll menu item for a special entry (like a pop-up saying you you got a new round, or "You're offline right now")
    /// </summary>
    public class MenuEntry_Social_Special : MenuEntry_Base
    {
        #region Constructor

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public MenuEntry_Social_Special(ScrollableMenu pScrollableMenu, string strText)
        {
            Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, (int)LocalSpriteDepth.Button);
            // A null text is shown as empty.
            SetText("Entry", JSONData.Get.Menus_WB.Social.TextConfig_SpecialEntry, strText ?? string.Empty);

            // AFTER our entry is ready, tell our parent to add us as a child entry underneath it
            pScrollableMenu.AddEntry(this);
        }

        /// <summary>
        /// Sets only the primary button label.
        /// </summary>
        public void SetText(string strText)
        {
            SetText("Entry", JSONData.Get.Menus_WB.Social.TextConfig_SpecialEntry, strText ?? string.Empty);
        }

        #endregion
    }
}
