using Google.Protobuf;

namespace Game
{
	/// <summary>
	/// The time spent on one level: screen time while the player looks at the game, rest time
	/// while away. An advance of time up to the attention span counts as screen time, a longer one
	/// as rest.
	/// </summary>
	public class GameMetrics_Time
	{
		int m_iScreenTime;
		int m_iRestTime;
		int m_iNumScreenAdvancements;
		int m_iNumRestAdvancements;

		public void Notify_TimeAdvanced(int iSeconds, int iAttentionSpan)
		{
			if (iSeconds <= iAttentionSpan)
			{
				m_iScreenTime += iSeconds;
				m_iNumScreenAdvancements++;
			}
			else
			{
				m_iRestTime += iSeconds;
				m_iNumRestAdvancements++;
			}
		}

		public int GetTime(GameMetrics.TimeTrackingType eTimeTrackingType)
		{
			switch (eTimeTrackingType)
			{
				case GameMetrics.TimeTrackingType.Screen:	return m_iScreenTime;
				case GameMetrics.TimeTrackingType.Rest:		return m_iRestTime;
				default:									return m_iScreenTime + m_iRestTime;
			}
		}

		public ByteString WriteData(int iMode)
		{
			TimeMetricsData pData = new TimeMetricsData();
			pData.ScreenTime = m_iScreenTime;
			pData.RestTime = m_iRestTime;
			pData.NumScreenAdvancements = m_iNumScreenAdvancements;
			pData.NumRestAdvancements = m_iNumRestAdvancements;
			return pData.ToByteString();
		}

		public void ReadData(int iMode, ByteString pByteString)
		{
			TimeMetricsData pData = new TimeMetricsData();
			pData.MergeFrom(pByteString);
			m_iScreenTime = pData.ScreenTime;
			m_iRestTime = pData.RestTime;
			m_iNumScreenAdvancements = pData.NumScreenAdvancements;
			m_iNumRestAdvancements = pData.NumRestAdvancements;
		}
	}
}
