/*
 * Holds one random draw of second-of-day bounds for every interval in a TimeIntervalCollection and
 * answers whether a given time falls inside any of the named intervals. The constructor makes the
 * first draw, and each RandomizeTimes call replaces it.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN
{
    public class TimeIntervalChecker
    {
        public TimeIntervalChecker(TimeIntervalCollection pTimeIntervalCollection)
        {
            m_pTimeIntervalCollection = pTimeIntervalCollection;
            RandomizeTimes();
        }

        public bool IsWithinSomeInterval(int iCurrentTime, string[] ary_strIntervalNames)
        {
            foreach (string strName in ary_strIntervalNames)
            {
                // An unknown name throws KeyNotFoundException. x is the start and y is the end,
                // both counted in seconds into the day.
                Vector2i interval = m_dct_strIntervalName_to_iTimeInterval[strName];
                if (interval.y > interval.x)
                {
                    if (interval.x <= iCurrentTime && iCurrentTime < interval.y)
                    {
                        return true;
                    }
                }
                else
                {
                    // An end that is not after the start means the interval wraps past midnight:
                    // with start 79200 and end 21600, a time of 3600 is accepted. Equal bounds
                    // accept every time.
                    if (interval.x <= iCurrentTime || iCurrentTime < interval.y)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void RandomizeTimes()
        {
            // One dictionary is shared across all intervals in this draw, so a time name used by
            // several intervals resolves to a single value.
            Dictionary<string, int> dct_ResolvedTimes = new Dictionary<string, int>();
            foreach (var pKvp in m_pTimeIntervalCollection.Intervals)
            {
                TimeInterval pTimeInterval = pKvp.Value;
                m_dct_strIntervalName_to_iTimeInterval[pKvp.Key] = new Vector2i(m_pTimeIntervalCollection.GetRandomTime(pTimeInterval.StartTimeName, dct_ResolvedTimes), m_pTimeIntervalCollection.GetRandomTime(pTimeInterval.EndTimeName, dct_ResolvedTimes));
            }
        }

        private TimeIntervalCollection m_pTimeIntervalCollection;
        private Dictionary<string, Vector2i> m_dct_strIntervalName_to_iTimeInterval = new Dictionary<string, Vector2i>();
    }
}
