/*
 * Creates quest line, quest and objective specs from property dictionaries, plus status squares
 * for quest objectives. It does this through virtual methods that a subclass can override to
 * return its own types, and other code reaches the factory through the static Get.
 */
namespace RALREVAN.WB
{ 
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    // quest factory, makes quests
    public class QuestFactory : GameComponent
    {
        public QuestFactory()
        {
            // The factory constructed most recently becomes the one Get returns.
            s_instance = this;
        }

        ~QuestFactory()
        {
            // Clears the static reference only if no newer factory has replaced it.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //////////////////////////////////////////////////////////////
        //// CREATORS /////
        //////////////////////////////////////////////////////////////

        // creates a quest line spec object
        public virtual QuestLineSpec CreateQuestLineSpec(Dictionary<string, string> properties)
        {
            // Each create call builds a fresh object from the given arguments; the factory keeps
            // none of them.
            return new QuestLineSpec(properties);
        }

        // creates a quest spec object
        public virtual QuestSpec CreateQuestSpec(Dictionary<string, string> properties)
        {
            return new QuestSpec(properties);
        }

        // creates a quest objective spec object
        public virtual QuestObjectiveSpec CreateQuestObjectiveSpec(Dictionary<string, string> properties)
        {
            return new QuestObjectiveSpec(properties);
        }

        // creates a status square for a quest objective
        public virtual QuestObjectiveStatusSquare CreateQuestObjectiveStatusSquare(Transform pParentTransform, Action<int> onClick, int iObjectiveIndex, int iLocalDepth)
        {
            return new QuestObjectiveStatusSquare(pParentTransform, onClick, iObjectiveIndex, iLocalDepth);
        }

        /////////////////////////////////////////////////////////////////
        //// INSTANCE  /////                                           //
        /////////////////////////////////////////////////////////////////
        public static QuestFactory Get { get { return s_instance; } }
        private static QuestFactory s_instance;
    }  // class QuestFactory

} // namespace RALREVAN.WB
