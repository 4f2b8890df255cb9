/*
 * Exposes the most recently constructed profiler through a static accessor and defines a
 * per-timing record that holds a float value, a stopwatch and a running flag. Every timing method
 * is marked Conditional on MTLPROFILER, so callers compiled without that symbol drop the calls
 * entirely.
 */
using System;
using System.Diagnostics;

namespace RALREVAN
{
	// implement a singleton so that we are able to use profiling methods from anywhere
	public class RALREVANProfiler : GameComponent
	{
		// Internal Types
		private class TimingValue : IComparable<TimingValue>
		{
			public TimingValue(float fValue)
			{
				m_fValue = fValue;
			}
			
			public float Value				{ get { return m_fValue; } set { m_fValue = value; } }
			public Stopwatch StopWatch		{ get { return m_pStopWatch; } }
			
			public bool IsTimingRunning		{ get { return m_bIsTimingRunning; } set { m_bIsTimingRunning = value; } }
			
			// IComparable
			public int CompareTo(TimingValue pOther)
			{
				// Negating the comparison sorts in descending order, so values 3.0 and 1.5 sort as
				// 3.0 first.
				return -1 * m_fValue.CompareTo(pOther.m_fValue);
			}
			
			// members
			private float m_fValue;
			private bool m_bIsTimingRunning;
			private Stopwatch m_pStopWatch = new Stopwatch();
		}
		
		// members
		private static RALREVANProfiler s_instance;
		
		public RALREVANProfiler()
		{
			s_instance = this;
		}
		
		~RALREVANProfiler()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		// interface
		public static RALREVANProfiler Get { get { return s_instance; } }
		
		// profiler
		[Conditional("MTLPROFILER")]
		public void ToggleTiming(params string[] strContexts)
		{
		}
		
		[Conditional("MTLPROFILER")]
		public void StartTiming(params string[] strContexts)
		{
		}
		
		[Conditional("MTLPROFILER")]
		public void StopTiming(params string[] strContexts)
		{
		}
		
		[Conditional("MTLPROFILER")]
		public void DebugLogTimings()
		{
		}
		
		[Conditional("MTLPROFILER")]
		public void Reset()
		{
		}
		
		// private helpers
		private string GetTimingsFromNode(DataTree<TimingValue> pNode, int iIndent)
		{
			string strYarf = string.Empty;
			
			return strYarf;
		}
	}
}
