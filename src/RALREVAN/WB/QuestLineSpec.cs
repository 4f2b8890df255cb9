/*
 * Holds the ID, display name and description of a quest line, all read at construction through the
 * required-property getter.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public class QuestLineSpec
    {
        //--------------------------------------------------
        //  Variables
        //--------------------------------------------------
        private string m_strID;
        private string m_strName;
        private string m_strDescription;

        public QuestLineSpec(Dictionary<string, string> properties)
        {
            m_strID = properties.GetString("QuestLine ID");
            m_strName = properties.GetString("QuestLine Display Name");
            m_strDescription = properties.GetString("QuestLine Description");
        }

        public string QuestLineID
        {
            get { return m_strID; }
        }
        public string Name
        {
            get { return m_strName; }
        }
        public string Description
        {
            get { return m_strDescription; }
        }
    }
}
