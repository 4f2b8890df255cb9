/*
 * Keeps the earliest and latest bounds of a named time as unparsed expression text;
 * TimeIntervalCollection.GetRandomTime parses and resolves them.
 */
namespace RALREVAN
{
    public class TimeRange
    {
        public TimeRange(string strEarliestTime, string strLatestTime)
        {
            m_strEarliestTime = strEarliestTime;
            m_strLatestTime = strLatestTime;
        }

        /// <summary>
        /// Returns true only when both expression strings match exactly; a null pOther throws
        /// NullReferenceException.
        /// </summary>
        public bool IsEqual(TimeRange pOther)
        {
            if (m_strEarliestTime != pOther.m_strEarliestTime)
            {
                return false;
            }
            if (m_strLatestTime != pOther.m_strLatestTime)
            {
                return false;
            }
            return true;
        }

        public string EarliestTime { get { return m_strEarliestTime; } }
        public string LatestTime { get { return m_strLatestTime; } }

        private string m_strEarliestTime;
        private string m_strLatestTime;
    }
}
