/*
 * Lists quests in a scrollable menu, appended group by group in a fixed status order, and hands a
 * click on an entry to a click-handler coroutine. Create rebuilds the menu from scratch on each
 * call; each entry's enabled state comes from its quest's visibility condition. A static Get
 * exposes the last constructed instance, which the quest details menu uses to return here.
 */
using static RALREVAN.WB.JSON_Menus_WB;
using RALREVAN.TK2D;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
    public class Menu_Quests : Menu_Base
    {
        private static Menu_Quests s_instance = null;
        /// <summary>
        /// Null until an instance is built; points at the most recently constructed instance.
        /// </summary>
        public static Menu_Quests Get { get { return s_instance; } }

        //--------------------------------------------------------------------------------------------

        public Menu_Quests()
            : base()
        {
            s_instance = this;
        }

        ~Menu_Quests()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //--------------------------------------------------------------------------------------------

        public void Create()
        {
            // Clears any previous build so repeated calls never duplicate entries.
            Destroy();

            JSON_Quests pConfig = JSONData.Get.Menus_WB.Quests;
            Create("Menu Quests", SpriteDepths.Get.Menu_Quests_MinDepth, SpriteDepths.Get.Menu_Quests_TouchInterceptor, pConfig.MenuConfig);

            CreateCloseButton();

            // Title text
            SetText("Title", pConfig.Title, "Quests");

            CreateScrollableMenu("Default", pConfig.ScrollableMenuConfig, OnClick_Entry);


            // Add quest entries, and enable/disable them as appropriate
            AddQuestEntries(QuestManager.Get.GetQuestsForStatus(QuestStatus.Revealed_ProgressNoted_ExtraCreditShown));
            // Call order sets list order: each status group follows the one before it, and within
            // a group entries follow the dictionary's enumeration order.
            AddQuestEntries(QuestManager.Get.GetQuestsForStatus(QuestStatus.Revealed_ExtraCreditShown));
            AddQuestEntries(QuestManager.Get.GetQuestsForStatus(QuestStatus.Revealed_ProgressNoted));
            AddQuestEntries(QuestManager.Get.GetQuestsForStatus(QuestStatus.Revealed_Started));
            AddQuestEntries(QuestManager.Get.GetQuestsForStatus(QuestStatus.Revealed_NotStarted_Enabled));
            AddQuestEntries(QuestManager.Get.GetQuestsForStatus(QuestStatus.Revealed_NotStarted_Disabled));
        }

        public override void Destroy()
        {
            StopAllTrackedCoroutines();
            base.Destroy();
        }

        public override bool ShouldCloseWhenWorldClicked()
        {
            return true; 
        }

        //--------------------------------------------------------------------------------------------

        public override void OnClick_Close(tk2dUIItem pItem)
        {
            Close();
        }

        private void OnClick_Entry(int iIndex)
        {
            ScrollableMenu pScrollableMenu = GetScrollableMenu("Default");
            // The clicked index is looked up in the menu's entries, and each entry carries its own
            // quest.
            MenuEntry_Quest pEntry = (MenuEntry_Quest)pScrollableMenu.Entries[iIndex];

            // Tracked so Destroy can stop the handler if the menu closes first.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_Click_Quests_Entry(pEntry.Quest)));
        }

        //--------------------------------------------------------------------------------------------

        private void AddQuestEntries(Dictionary<string, Quest> dct_pQuests)
        {
            ScrollableMenu pScrollableMenu = GetScrollableMenu("Default");

            foreach (KeyValuePair<string, Quest> pPair in dct_pQuests)
            {
                MenuEntry_Quest pMenuEntry = new MenuEntry_Quest(pScrollableMenu, pPair.Value);
                // Entries whose condition is false are still listed, only disabled.
                pMenuEntry.SetEnabled(pPair.Value.Spec.VisibleConditionsToEnable.TruthValue);
            }
        }
    }

    //################################################################################################
}
