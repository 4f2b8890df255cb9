using RALREVAN;
using RALREVAN.TK2D;
using System;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.WB
{
    /// <summary>
    /// Scroll menu item for a quest objective.
    /// </summary>
    public class MenuEntry_QuestObjective : MenuEntry_Base
    {
        #region Enumerations

        /// <summary>
        /// Enum type for specifying the local sprite depth value relative to the base value of the parent transform.
        /// </summary>
        public new enum LocalSpriteDepth : int
        {
            // NOTE: Use 0 as a starting value because this offset is relative to a base depth that may vary depending on what GUI we use this button in.
            Text                                = 0,
            Text_Outline                        = Text + 1,

            Button                              = Text_Outline + 1,
            
            Content                             = Button + 1,

            StatusSquare_Min                    = Content + 1,  // The lowest relative depth this square can be, depending on how many groups of concentric shapes it has.
            /// <summary>
            /// Two depth slots are reserved past StatusSquare_Min, so a square uses up to three
            /// layers before Border_Highlight.
            /// </summary>
            StatusSquare_Max                    = LocalSpriteDepth.StatusSquare_Min + 2,    // The highest relative depth this square can be.

            Border_Highlight                    = StatusSquare_Max + 1,

            Rectangle_Front                     = Border_Highlight + 1,
            Rectangle_Mid                       = Rectangle_Front + 1,
            Rectangle_Back                      = Rectangle_Mid + 1,

            Background                          = Rectangle_Back + 1,

            /// <summary>
            /// COUNT is one past the last value, and LAST equals Background.
            /// </summary>
            COUNT                               = Background + 1,

            LAST                                = Background
        }

        #endregion

        #region Instance variables

        /// <summary>
        /// The quest objecrt.
        /// </summary>
        private QuestObjective m_pQuestObjective;

        /// <summary>
        /// The quest objective status square.
        /// Only exists if there's a save data entry corresponding  to that.
        /// </summary>
        private QuestObjectiveStatusSquare m_pStatusSquare;

        /// <summary>
        /// Callback to invoke when the quest objective status square is touched.
        /// </summary>
        private Action<int> m_onClick_StatusSquare;

        /// <summary>
        /// The quest objective index.
        /// </summary>
        private int m_iObjectiveIndex;

        #endregion

        #region Constructor

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public MenuEntry_QuestObjective(ScrollableMenu pScrollableMenu, QuestObjective pQuestObjective, int iObjectiveIndex, Action<int> onClick_StatusSquare)
        {
            m_pQuestObjective = pQuestObjective;
            m_iObjectiveIndex = iObjectiveIndex;
            m_onClick_StatusSquare = onClick_StatusSquare;

            Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, (int)LocalSpriteDepth.Button);

            // Create shapes
            SetText("QuestObjective", JSONData.Get.Menus_WB.QuestDetails.TextConfig_QuestObjective, m_pQuestObjective.Spec.Name);
            CreateStatusSquare();

            // AFTER our entry is ready, tell our parent to add us as a child entry underneath it
            pScrollableMenu.AddEntry(this);
        }

        #endregion

        #region Instance methods

        /// <summary>
        /// Translate the local sprite depth to the proper value.
        /// </summary>
        public override int ResolveLocalSpriteDepth(MenuEntry_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            // The base-class values are mapped onto this class's own enum, which adds room for the
            // status square's layers.
            switch (eLocalSpriteDepth)
            {
                case MenuEntry_Base.LocalSpriteDepth.Text:                     return (int)LocalSpriteDepth.Text;
                case MenuEntry_Base.LocalSpriteDepth.Text_Outline:             return (int)LocalSpriteDepth.Text_Outline;

                case MenuEntry_Base.LocalSpriteDepth.Button:                   return (int)LocalSpriteDepth.Button;

                case MenuEntry_Base.LocalSpriteDepth.Content:                  return (int)LocalSpriteDepth.Content;

                case MenuEntry_Base.LocalSpriteDepth.Border_Highlight:         return (int)LocalSpriteDepth.Border_Highlight;

                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Front:          return (int)LocalSpriteDepth.Rectangle_Front;
                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Mid:            return (int)LocalSpriteDepth.Rectangle_Mid;
                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Back:           return (int)LocalSpriteDepth.Rectangle_Back;
                case MenuEntry_Base.LocalSpriteDepth.Background:               return (int)LocalSpriteDepth.Background;
            }

            // Any base depth that is not listed here, including the ones this enum has no match
            // for, falls back to 0, the Text depth.
            return 0;
        }

        /// <summary>
        /// Clean up.
        /// </summary>
        public override void Destroy()
        {
            // The status square is not owned by the base entry, so it is released here before the
            // base cleanup runs.
            RALREVANEngine.SafeDestroy(ref m_pStatusSquare);
            base.Destroy();
        }

        /// <summary>
        /// Refresh this object.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            // The square is rebuilt after the base refresh, so it shows the objective's current
            // state.
            CreateStatusSquare();
        }

        /// <summary>
        /// Create the status square.
        /// </summary>
        private void CreateStatusSquare()
        {
            // Create objective status square
            RALREVANEngine.SafeDestroy(ref m_pStatusSquare);
            // Any previous square is destroyed first, so repeated refreshes never leave orphaned
            // squares behind.
            m_pStatusSquare = QuestFactory.Get.CreateQuestObjectiveStatusSquare(ParentTransform, m_onClick_StatusSquare, m_iObjectiveIndex, (int)LocalSpriteDepth.StatusSquare_Min);
            m_pStatusSquare.Configure(m_pQuestObjective);
        }

        #endregion
    }
}
