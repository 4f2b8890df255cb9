/*
 * Declares three subclasses that pass their string-keyed properties dictionary unchanged to the
 * matching RALREVAN.WB base constructor and add no fields or methods, so all behaviour comes from
 * those bases. Each constructor body is empty, so construction does nothing beyond the base
 * constructor's work.
 */
using System.Collections.Generic;

namespace Game
{
    public class QuestLineSpec_Game : RALREVAN.WB.QuestLineSpec
    {
        // --- Public Methods ---------------------
        public QuestLineSpec_Game(Dictionary<string, string> properties)
            : base(properties)
        {
        }
    }
}

// --- Extended Work ---------------------
#region Extended Work
namespace Game
{
    public class QuestObjectiveSpec_Game : RALREVAN.WB.QuestObjectiveSpec
    {
        // --- Public Methods ---------------------
        public QuestObjectiveSpec_Game(Dictionary<string, string> properties)
            : base(properties)
        {
        }
    }

    public class QuestSpec_Game : RALREVAN.WB.QuestSpec
    {
        // --- Public Methods ---------------------
        public QuestSpec_Game(Dictionary<string, string> properties)
            : base(properties)
        {
        }
    }
}
#endregion
