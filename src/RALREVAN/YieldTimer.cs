using UnityEngine;

namespace RALREVAN
{
	/// <summary>
	/// Tells a long coroutine when it has used up its share of the current frame, so the work is
	/// spread over frames.
	/// </summary>
	public class YieldTimer
	{
		private const float k_fLoadingSecondsPerFrame = 1.0f / 30.0f;

		private float m_fSecondsPerFrame;
		private float m_fFrameStart;

		public YieldTimer(float fSecondsPerFrame)
		{
			m_fSecondsPerFrame = fSecondsPerFrame;
			m_fFrameStart = Time.realtimeSinceStartup;
		}

		public static YieldTimer NewYieldTimerForLoading()
		{
			return new YieldTimer(k_fLoadingSecondsPerFrame);
		}

		/// <summary>
		/// True once the share is used up; the caller yields and the count starts again.
		/// </summary>
		public bool IsTimeToYield()
		{
			float fNow = Time.realtimeSinceStartup;
			if (fNow - m_fFrameStart < m_fSecondsPerFrame)
			{
				return false;
			}
			m_fFrameStart = fNow;
			return true;
		}
	}
}
