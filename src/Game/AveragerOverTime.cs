/*
 * Computes a time-weighted average. Each value given to SetValue counts for the time until the
 * next SetValue call, and the running sum and total time can be saved and restored.
 */
namespace Game
{
	using RALREVAN.Util;

	public class AveragerOverTime
	{
		private long		m_iValueTimeProduct;
		private int			m_iTotalTime;

		private int			m_iTimeOfLastSet = -1;
		private long		m_iLastValueSet = -1;

		public AveragerOverTime()
		{

		}

		public AverageOverTimeData WriteData(int iMode)
		{
			return new AverageOverTimeData
			{
				TimeOfLastSet = m_iTimeOfLastSet,
				LastValueSet = m_iLastValueSet,
				ValueTimeProduct = m_iValueTimeProduct,
				TotalTime = m_iTotalTime,
			};
		}
		public void ReadData(int iMode, AverageOverTimeData pData)
		{
			m_iTimeOfLastSet = pData.TimeOfLastSet;
			m_iLastValueSet = pData.LastValueSet;
			m_iValueTimeProduct = pData.ValueTimeProduct;
			m_iTotalTime = pData.TotalTime;
		}

		public void SetValue(int iTime, long iValue)
		{
			// The first call, while the time is still -1, only records the time and value.
			if (m_iTimeOfLastSet >= 0)
			{
				int iDT = iTime - m_iTimeOfLastSet;

				if (iDT > 0)  // if the time is negative or zero ( can this happen? ) don't apply it
				{
					// Example: SetValue(0,10) then SetValue(4,20) adds 4*10, giving a sum of 40
					// over 4. The 20 is weighted only once a later call supplies its interval.
					m_iValueTimeProduct += (iDT * m_iLastValueSet);
					m_iTotalTime += iDT;
				}
			}

			m_iTimeOfLastSet = iTime;
			m_iLastValueSet = iValue;
		}

		public long GetCurrentAverage()
		{
			if (m_iTotalTime > 0)
			{
				return m_iValueTimeProduct / m_iTotalTime;
			}

			// With no elapsed time yet, returns the last value, or -1 before any set.
			return m_iLastValueSet;
		}

		public int GetTotalTime()
		{
			return m_iTotalTime;
		}
	}
}
