/*
 * Names an interval by the names of its start and end times, which TimeIntervalCollection resolves
 * to seconds; this class holds only the names.
 */
namespace RALREVAN
{
    public class TimeInterval
    {
        public TimeInterval(string strStartTimeName, string strEndTimeName)
        {
            m_strStartTimeName = strStartTimeName;
            m_strEndTimeName = strEndTimeName;
        }

        /// <summary>
        /// Compares both names as ordinal strings; a null pOther throws NullReferenceException.
        /// </summary>
        public bool IsEqual(TimeInterval pOther)
        {
            if (m_strStartTimeName != pOther.m_strStartTimeName)
            {
                return false;
            }
            if (m_strEndTimeName != pOther.m_strEndTimeName)
            {
                return false;
            }
            return true;
        }

        public string StartTimeName { get { return m_strStartTimeName; } }
        public string EndTimeName { get { return m_strEndTimeName; } }

        private string m_strStartTimeName;
        private string m_strEndTimeName;
    }
}
