/*
 * Adds up elapsed time and turns it into a progress ratio clamped to 0..1 against a total time. A
 * total of 0 counts as finished on the first Update. SetElapsedTime and SetTotalTime leave
 * Progress unchanged until the next Update.
 */
using UnityEngine;

namespace RALREVAN
{
	public class Progressor_0to1
	{
		public Progressor_0to1(float fTotalTime)
		{
			SetTotalTime(fTotalTime);
		}
		
		public float Progress
		{
			get
			{
				return m_fRatio;
			}
		}

		public bool Finished
		{
			get
			{
				return m_fRatio>=1.0f;
			}
		}

		public float ElapsedTime
		{
			get
			{
				return m_fElapsedTime;
			}
		}

		public float TotalTime
		{
			get
			{
				return m_fTotalTime;
			}
		}

		public bool Update(float fDeltaTime)
		{
			m_fElapsedTime+=fDeltaTime;
			
			if(m_fTotalTime==0.0f)
			{
				m_fRatio=1.0f;
			}
			else
			{
				// With a total of 4 and 1 second elapsed this gives 0.25; elapsed time keeps
				// growing past the total while the ratio stays at 1.
				m_fRatio=Mathf.Clamp01(m_fElapsedTime / m_fTotalTime);
			}
			
			return Finished;
		}
		
		public void Reset()
		{
			m_fElapsedTime=0.0f;
			m_fRatio=0.0f;
		}
		
		public void SetTotalTime(float fTotalTime)
		{
			m_fTotalTime=fTotalTime;
		}
		
		public void SetElapsedTime(float fElapsedTime)
		{
			m_fElapsedTime=fElapsedTime;
		}
		
		
		private float m_fTotalTime;
		private float m_fElapsedTime=0.0f;
		private float m_fRatio=0.0f;
	}
}
