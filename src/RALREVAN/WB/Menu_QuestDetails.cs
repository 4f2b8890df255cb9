/*
 * Shows the details of one quest: quest-line and quest names and descriptions, a scrollable list
 * of its objectives, and a panel for the selected objective with an action button chosen by that
 * objective's goal type. Create tears down any earlier build and reads the QuestDetails config. It
 * then builds the texts, back button, panel rectangle and objectives list, and selects an
 * objective through the same handler a click uses. Paying for an objective rebuilds the whole menu
 * through Refresh so that entries and buttons show the new state. When every objective is
 * complete, a Finish button applies the quest's fixed reward, requests a save and reopens the
 * quests list.
 */
using static RALREVAN.WB.JSON_Menus_WB;
using RALREVAN.TK2D;
using System;
using System.IO;
using UnityEngine;

namespace RALREVAN.WB
{
    /// <summary>
    /// Scrollable menu type for the objectives list, passed by type to CreateScrollableMenu; its
    /// only change is its own sprite depth mapping.
    /// </summary>
    public class ScrollableMenu_QuestDetails : ScrollableMenu
    {
        /// <summary>
        /// Depth layout: border 0, mask start 1, entries 2 to 13, background 14, mask end 15, so
        /// COUNT is 16 and LAST is 15.
        /// </summary>
        public enum LocalSpriteDepth
        {
            Scroller_Border = 0,
            Scroller_Mask_Start,
            Entry_MinDepth,
            Entry_MaxDepth = 13,
            Scroller_Background,
            Scroller_Mask_End,
            COUNT,
            LAST = COUNT - 1
        }

        //--------------------------------------------------------------------------------------------

        public ScrollableMenu_QuestDetails()
            : base()
        {
            // Nothing else to do.
        }

        //--------------------------------------------------------------------------------------------
        // tk2dUI
        //--------------------------------------------------------------------------------------------

        public override int ResolveLocalSpriteDepth(ScrollableMenu.LocalSpriteDepth eLocalSpriteDepth)
        {
            // Maps the base enum onto the numbers of the local layout above, so editing one side
            // means editing the other; any value without a case returns 0, the same depth as the
            // border.
            switch (eLocalSpriteDepth)
            {
                case ScrollableMenu.LocalSpriteDepth.Scroller_Border:
                    return 0;


                case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_Start:
                    return 1;


                case ScrollableMenu.LocalSpriteDepth.Entry_MinDepth:
                    return 2;


                case ScrollableMenu.LocalSpriteDepth.Entry_MaxDepth:
                    return 13;


                case ScrollableMenu.LocalSpriteDepth.Scroller_Background:
                    return 14;


                case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_End:
                    return 15;


                default:
                    return 0;
            }
        }
    }

    //################################################################################################

    public class Menu_QuestDetails : Menu_Base
    {
        /// <summary>
        /// Scroller_Min to Scroller_Max reserves the nested scroller's 16 depths (0 + 16 - 1 = 15),
        /// so ButtonDecal is 16, Background is 23, COUNT is 24 and LAST is 23.
        /// </summary>
        public enum LocalSpriteDepth
        {
            Scroller_Min = 0,
            Scroller_Max = Scroller_Min + (int)ScrollableMenu_QuestDetails.LocalSpriteDepth.COUNT - 1,
            ButtonDecal,
            Button,
            Text,
            Text_Outline,
            Rectangle_Front,
            Rectangle_Mid,
            Rectangle_Back,
            Background,
            COUNT,
            LAST = COUNT - 1
        }

        //--------------------------------------------------------------------------------------------

        private static Menu_QuestDetails s_instance = null;
        /// <summary>
        /// Null until an instance is built; points at the most recently constructed instance.
        /// </summary>
        public static Menu_QuestDetails Get { get { return s_instance; } }

        //--------------------------------------------------------------------------------------------

        private Quest m_pQuest = null;

        /// <summary>
        /// Fetched on each Create and read by OnClick_Entry and the button creators, so Create must
        /// run before them.
        /// </summary>
        private JSON_QuestDetails m_pConfig = null;
        /// <summary>
        /// -1 means no selection; OnClick_Entry uses it to decide whether a previous highlight and
        /// buttons need clearing.
        /// </summary>
        private int m_iSelectedObjectiveIndex = -1;

        //--------------------------------------------------------------------------------------------

        public Quest CurrentQuest { get { return m_pQuest; } }

        //--------------------------------------------------------------------------------------------

        public Menu_QuestDetails()
            : base()
        {
            s_instance = this;
        }

        ~Menu_QuestDetails()
        {
            // Only clears the pointer if it still refers to this instance, so collecting an older
            // instance leaves a newer one registered.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //--------------------------------------------------------------------------------------------
        // tk2dUI
        //--------------------------------------------------------------------------------------------

        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            // Same numbering as the local enum above; any value without a case returns 0, the
            // local Scroller_Min depth.
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.Scroller_Max:
                    return 15;


                case Menu_Base.LocalSpriteDepth.ButtonDecal:
                    return 16;


                case Menu_Base.LocalSpriteDepth.Button:
                    return 17;


                case Menu_Base.LocalSpriteDepth.Text:
                    return 18;


                case Menu_Base.LocalSpriteDepth.Text_Outline:
                    return 19;


                case Menu_Base.LocalSpriteDepth.Rectangle_Front:
                    return 20;


                case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
                    return 21;


                case Menu_Base.LocalSpriteDepth.Rectangle_Back:
                    return 22;


                case Menu_Base.LocalSpriteDepth.Background:
                    return 23;


                default:
                    return 0;
            }
        }

        //--------------------------------------------------------------------------------------------
        // Menu_Base
        //--------------------------------------------------------------------------------------------

        public void Create(Quest pQuest)
        {
            // Create can run on an open menu, as Refresh does; Destroy empties it first and resets
            // the selection index so the old index is never applied to the new entries.
            Destroy();

            m_pConfig = JSONData.Get.Menus_WB.QuestDetails;

            m_pQuest = pQuest;
            // Runs on every Create, including each rebuild that Refresh triggers.
            QuestManager.Get.Notify_QuestOpened(m_pQuest);


            //------------------------------
            // Create menu
            //------------------------------

            Create("Menu Quest Details", SpriteDepths.Get.Menu_QuestDetails_MinDepth, SpriteDepths.Get.Menu_QuestDetails_TouchInterceptor, m_pConfig.MenuConfig);


            //------------------------------
            // Create text
            //------------------------------

            SetText("QuestLineName", m_pConfig.TextConfig_QuestLineName, m_pQuest.Spec.QuestLineSpec.Name);
            SetText("QuestLineDescription", m_pConfig.TextConfig_QuestLineDescription, m_pQuest.Spec.QuestLineSpec.Description);

            SetText("QuestName", m_pConfig.TextConfig_QuestName, m_pQuest.Spec.Name);
            SetText("QuestDescription", m_pConfig.TextConfig_QuestDescription, m_pQuest.Spec.Description);


            //------------------------------
            // Create buttons
            //------------------------------

            CreateBackButton();


            //------------------------------
            // Create static rectangles
            //------------------------------

            CreateRectangle("ObjectivesPanel", m_pConfig.RectangleConfig_ObjectivesPanel, (int)LocalSpriteDepth.Rectangle_Back, false);


            //------------------------------
            // Create scrollable menu for objectives
            //------------------------------

            ScrollableMenu pObjectivesMenu = CreateScrollableMenu("QuestDetails",
                                                                 m_pConfig.ScrollableMenuConfig,
                                                                 OnClick_Entry,
                                                                 null,
                                                                 null,
                                                                 null, // queue complete handler
                                                                 null, // universal start handler
                                                                 null, // universal finish handler
                                                                 typeof(ScrollableMenu_QuestDetails),
                                                                 false,
                                                                 -1,
                                                                 null,
                                                                 true,
                                                                 null);


            // Stays -1 until an incomplete objective is found; for objectives complete,
            // incomplete, incomplete it ends as 1.
            int iFirstIncompleteObjectiveIndex = -1;
            for (int i = 0, icount = m_pQuest.Objectives.Count; i < icount; i++)
            {
                // OnClick_Entry reads Entries[i] and Objectives[i] with one index, so entries must
                // be added in objective order.
                MenuEntry_QuestObjective pEntry = new MenuEntry_QuestObjective(pObjectivesMenu, m_pQuest.Objectives[i], i, OnClick_StatusSquare);
                pEntry.SetEnabled(true);

                if (m_pQuest.Objectives[i].IsComplete() == false && iFirstIncompleteObjectiveIndex == -1)
                {
                    iFirstIncompleteObjectiveIndex = i;
                }
            }


            //------------------------------
            // If no objective is left incomplete, select the first one and offer the finish button
            //------------------------------

            if (iFirstIncompleteObjectiveIndex == -1)
            {
                // With every objective complete, the first is shown and the Finish button is
                // offered instead.
                iFirstIncompleteObjectiveIndex = 0;
                CreateFinishButton();
            }


            //------------------------------
            // Select first objectve
            //------------------------------

            OnClick_Entry(iFirstIncompleteObjectiveIndex);
        }

        public override void Destroy()
        {
            // Stops coroutines such as a director script started by the Doable button before the
            // base teardown.
            StopAllTrackedCoroutines();
            base.Destroy();
            // Refresh keeps its own copy of the quest before calling this, since this line drops
            // it.
            m_pQuest = null;

            m_iSelectedObjectiveIndex = -1;
        }

        public override bool ShouldCloseWhenWorldClicked()
        {
            return true;
        }

        //--------------------------------------------------------------------------------------------

        public void Refresh()
        {
            // Must be read before Destroy clears the field.
            Quest pQuest = m_pQuest;
            Destroy();
            Create(pQuest);
        }

        //--------------------------------------------------------------------------------------------

        public override void OnClick_Close(tk2dUIItem pItem)
        {
            Close();
        }

        private void OnClick_Entry(int iIndex)
        {
            ScrollableMenu pObjectivesMenu = GetScrollableMenu("QuestDetails");


            //------------------------------
            // Clean up last selection if it exists
            //------------------------------

            if (m_iSelectedObjectiveIndex != -1)
            {
                // Unhighlights the previous entry and drops both optional buttons so they never
                // carry over to the new selection; the Finish button is left as it is.
                MenuEntry_QuestObjective pPreviousEntry = (MenuEntry_QuestObjective)pObjectivesMenu.Entries[m_iSelectedObjectiveIndex];
                pPreviousEntry.SetHighlighted(false);

                DestroyPayableButton();
                DestroyDoableButton();
            }


            //------------------------------
            // Set up this selection
            //------------------------------

            MenuEntry_QuestObjective pSelectedEntry = (MenuEntry_QuestObjective)pObjectivesMenu.Entries[iIndex];
            pSelectedEntry.SetHighlighted(true);
            m_iSelectedObjectiveIndex = iIndex;

            // The selected objective decides the panel texts and which button, if any, is created
            // below.
            QuestObjective pQuestObjective = m_pQuest.Objectives[m_iSelectedObjectiveIndex];


            //------------------------------
            // Update left panel name/desc
            //------------------------------

            SetText("ObjectivesPanel_ObjectiveName", m_pConfig.TextConfig_ObjectivesPanel_ObjectiveName, pQuestObjective.Spec.Name);

            // Turns each "<br>" marker in the description into a newline before display.
            string strObjectiveDescription = ManualWordWrap(pQuestObjective.Spec.Description);
            SetText("ObjectivesPanel_ObjectiveDescription", m_pConfig.TextConfig_ObjectivesPanel_ObjectiveDescription, strObjectiveDescription);


            //------------------------------
            // Create optional button according to objective goal type
            //------------------------------

            // Payable
            if (pQuestObjective.Spec.GoalType == QuestObjectiveGoalType.Payable)
            {
                // A payable objective gets the pay button only while unpaid; once complete it gets
                // no button.
                if (pQuestObjective.IsComplete() == false)
                {
                    CreatePayableButton();
                }
            }

            // Doable
            else if (pQuestObjective.IsComplete() == false)
            {
                // Any other incomplete objective gets the Go button only when it names a director
                // script to run.
                if (string.IsNullOrEmpty(pQuestObjective.Spec.DirectorScriptOnGo) == false)
                {
                    CreateDoableButton();
                }
            }

            // Nothing else to do.
        }

        /// <summary>
        /// Registered as the entries' status-square callback, but clicking it has no effect.
        /// </summary>
        private void OnClick_StatusSquare(int iIndex)
        {
            // Nothing.
        }

        //--------------------------------------------------------------------------------------------

        //
        // NOTE: PAYABLE BUTTON
        //
        private void OnClick_Payable(tk2dUIItem pItem)
        {
            // Acts on the objective currently selected in the list.
            QuestObjective pQuestObjective = m_pQuest.Objectives[m_iSelectedObjectiveIndex];
            ResourceCollection pResourceCost = pQuestObjective.Spec.ResourceCost;
            // If the cost can't be afforded nothing changes, but the tutorial notification below
            // still fires.
            if (ResourceManager.Get.CanAffordTransaction(pResourceCost))
            {
                // The cost is deducted before the objective is flagged as paid and the quest
                // manager is told.
                ResourceManager.Get.ApplyTransaction(pResourceCost);

                (pQuestObjective as QuestObjective_Payable).FlagAsPaid();


                QuestManager.Get.Notify_QuestObjectivePaid(m_pQuest, pQuestObjective);


                // This runs before the rebuild, so it removes only the paid objective's button.
                DestroyPayableButton();

                // Rebuilds so the entry shows as complete and selection moves to the next
                // incomplete objective, or to the Finish button if none remain.
                Refresh();
            }

            TutorialArrowManager.Get.Notify_TutorialArrowContext("TapButton_QuestDetails_Payable");
        }

        //
        // NOTE: STORY START/GO BUTTON
        //
        private void OnClick_Doable(tk2dUIItem pItem)
        {
            QuestObjective pQuestObjective = m_pQuest.Objectives[m_iSelectedObjectiveIndex];

            // Runs the objective's director script on the engine's coroutine runner; tracking it
            // lets Destroy stop it.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DirectorScriptRunner.Get.RunDirectorScript(pQuestObjective.Spec.DirectorScriptOnGo)));

            TutorialArrowManager.Get.Notify_TutorialArrowContext("TapButton_QuestDetails_Doable_RightSide");
        }


        //
        // NOTE: FINISH QUEST BUTTON
        //
        private void OnClick_Finish(tk2dUIItem pItem)
        {
            // Order: notify, grant the fixed reward, request a resources save, then replace this
            // menu with the quests list.
            QuestManager.Get.Notify_QuestFinished(m_pQuest);

            ResourceManager.Get.ApplyTransaction(m_pQuest.Spec.FixedReward);


            GameSaver.Get.RequestSave(SaveGameContexts.Get.Resources);


            Destroy();
            // Depends on a Menu_Quests instance already existing, since Get returns the last one
            // constructed.
            Menu_Quests.Get.Create();

            TutorialArrowManager.Get.Notify_TutorialArrowContext("TapButton_QuestDetails_Finish");
        }

        //--------------------------------------------------------------------------------------------

        private void CreatePayableButton()
        {
            // The name check keeps repeated selections from stacking a second pay button.
            if (GetButton("Payable") == null)
            {
                QuestObjective pQuestObjective = m_pQuest.Objectives[m_iSelectedObjectiveIndex];
                CreateButton("Payable", pQuestObjective.Spec.PayableButtonText, OnClick_Payable, m_pConfig.Pos_ObjectivesPanel_PayableButton.V2, m_pConfig.Size_ObjectivesPanel_PayableButton.V2);
            }
        }

        private void DestroyPayableButton()
        {
            DestroyButton("Payable");
        }

        //--------------------------------------------------------------------------------------------

        private void CreateDoableButton()
        {
            // The name check keeps repeated selections from stacking a second Go button.
            if (GetButton("Doable") == null)
            {
                QuestObjective pQuestObjective = m_pQuest.Objectives[m_iSelectedObjectiveIndex];
                CreateButton("Doable", pQuestObjective.Spec.GoButtonText, OnClick_Doable, m_pConfig.Pos_ObjectivesPanel_DoableButton.V2, m_pConfig.Size_ObjectivesPanel_DoableButton.V2);
            }
        }

        private void DestroyDoableButton()
        {
            DestroyButton("Doable");
        }

        //--------------------------------------------------------------------------------------------

        private void CreateFinishButton()
        {
            if (GetButton("Finish") == null)
            {
                // The button is labelled with the literal text "Finish", not with text from the
                // config.
                CreateButton("Finish", "Finish", OnClick_Finish, m_pConfig.Pos_FinishButton.V2, m_pConfig.Size_FinishButton.V2);
            }
        }

        private void DestroyFinishButton()
        {
            DestroyButton("Finish");
        }

        //--------------------------------------------------------------------------------------------

        private string ManualWordWrap(string strText)
        {
            return strText.Replace("<br>", "\n");
        }
    }

    //################################################################################################
}
