/*
 * Holds a pair of names for the start and end of an interval; IsEqual treats two intervals as
 * equal when both names match under ordinal string equality.
 */
namespace RALREVAN
{
	public class TimeInterval
	{
		// ----------------------------------------------------------------
		// Constructor, Destructor
		// ----------------------------------------------------------------
		public TimeInterval(string strStartTimeName, string strEndTimeName)
		{
			m_strStartTimeName = strStartTimeName;
			m_strEndTimeName = strEndTimeName;
		}
		
		// ----------------------------------------------------------------
		// Public Methods
		// ----------------------------------------------------------------
		public bool IsEqual(TimeInterval pOther)
		{
			// Both names must match. pOther must not be null, since its fields are read directly.
			if (m_strStartTimeName != pOther.m_strStartTimeName)
				return false;
			if (m_strEndTimeName != pOther.m_strEndTimeName)
				return false;
			return true;
		}

		public string StartTimeName
		{
			get { return m_strStartTimeName; }
		}

		public string EndTimeName
		{
			get { return m_strEndTimeName; }
		}

		// ----------------------------------------------------------------
		// Private Member Variable
		// ----------------------------------------------------------------
		private string m_strStartTimeName;
		private string m_strEndTimeName;
	}
}
