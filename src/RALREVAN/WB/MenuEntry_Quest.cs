using RALREVAN;
using RALREVAN.TK2D;
using System;
using UnityEngine;

namespace RALREVAN.WB
{
    /// <summary>
    /// Scroll menu item for a quest object.
    /// </summary>
    public class MenuEntry_Quest : MenuEntry_Base
    {
        #region Instance variables

        /// <summary>
        /// The quest object.
        /// </summary>
        private Quest m_pQuest;

        #endregion

        #region Constructor

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public MenuEntry_Quest(ScrollableMenu pScrollableMenu, Quest pQuest)
        {
            m_pQuest = pQuest;

            // Using the current entry count as the index places this entry after every entry
            // already in the menu.
            Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, (int)LocalSpriteDepth.Button);

            // Create shapes
            SetText("QuestName", JSONData.Get.Menus_WB.Quests.TextConfig_QuestName, m_pQuest.GetName());
            // The quest's fixed reward is shown right-aligned in black, using the "Quest Reward
            // Icon" asset.
            SetResourceDisplay(m_pQuest.Spec.FixedReward, JSONData.Get.Menus_WB.Quests.ResourceGrid_Reward, TextAnchor.MiddleRight, Color.black, "Quest Reward Icon");

            // AFTER our entry is ready, tell our parent to add us as a child entry underneath it
            pScrollableMenu.AddEntry(this);
        }

        #endregion

        #region Instance methods

        /// <summary>
        /// Get the quest that this menu is showing
        /// </summary>
        public Quest Quest
        {
            get
            {
                return m_pQuest;
            }
        }

        #endregion
    }
}
