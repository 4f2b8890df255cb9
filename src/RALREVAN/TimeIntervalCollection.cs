/*
 * Stores named times, each with an earliest and a latest expression, and named intervals made of
 * two time names, then resolves a time to a random second of the day. GetRandomTime adds up the
 * plus- or minus-signed tokens of each bound. A token containing a colon is read as clock text,
 * and any other token is a time name resolved recursively. Both bounds are wrapped into one day,
 * the latest is moved a day ahead if it falls before the earliest, and a value is drawn between
 * them. Results are cached in the caller's dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN
{
    public class TimeIntervalCollection
    {
        /// <summary>
        /// A day has 86400 seconds; every resolved time is reduced to the range 0 to 86399.
        /// </summary>
        private const int sc_iNumSecondsInRealDay = (24 * 60 * 60);

        public TimeIntervalCollection()
        {

        }

        public Dictionary<string, TimeInterval> Intervals
        {
            // Returns the live dictionary itself, so changes made through it alter this
            // collection.
            get { return m_dct_iTimeIntervalName_to_pTimeInterval; }
        }

        public void RegisterTime(string strTimeName, string strEarliestTime, string strLatestTime)
        {
            // Dictionary.Add throws ArgumentException on a duplicate name. The expressions are
            // stored as text and parsed only when a time is resolved.
            m_dct_iTimeName_to_pTime.Add(strTimeName, new TimeRange(strEarliestTime, strLatestTime));
        }

        public void RegisterInterval(string strIntervalName, string strStartTimeName, string strEndTimeName)
        {
            m_dct_iTimeIntervalName_to_pTimeInterval.Add(strIntervalName, new TimeInterval(strStartTimeName, strEndTimeName));
        }

        /// <summary>
        /// Each checker makes its own random draw when it is constructed, so two checkers can
        /// disagree.
        /// </summary>
        public TimeIntervalChecker SpawnTimeChecker()
        {
            return new TimeIntervalChecker(this);
        }

        public int GetRandomTime(string strTimeName, Dictionary<string, int> dct_ResolvedTimes)
        {
            int iTime;
            // A name already resolved in this dictionary keeps its value, so every reference to it
            // within one draw agrees.
            if (dct_ResolvedTimes.TryGetValue(strTimeName, out iTime))
            {
                return iTime;
            }

            // An unregistered time name throws KeyNotFoundException.
            var pTimeRange = m_dct_iTimeName_to_pTime[strTimeName];
            List<Text.PlusOrMinusWithText> ary_strEarliest = Text.Tokenize_PlusAndMinuses(pTimeRange.EarliestTime);
            List<Text.PlusOrMinusWithText> ary_strLatest = Text.Tokenize_PlusAndMinuses(pTimeRange.LatestTime);

            int iEarliest = 0;
            foreach (Text.PlusOrMinusWithText pPlusOrMinus in ary_strEarliest)
            {
                int iNewTime;
                // Each token is looked up in the cache first. A clock literal is converted again
                // each time and is never stored.
                if (!dct_ResolvedTimes.TryGetValue(pPlusOrMinus.Text, out iNewTime))
                {
                    if (pPlusOrMinus.Text.Contains(":"))
                    {
                        iNewTime = Text.GetSecondsFromTimeText(pPlusOrMinus.Text, Text.TimeFormat.HH_MM_SS);
                    }
                    else
                    {
                        // The recursive call caches the referenced time before its value is added
                        // here, so later tokens naming it reuse that value.
                        iNewTime = GetRandomTime(pPlusOrMinus.Text, dct_ResolvedTimes);
                    }
                }

                if (pPlusOrMinus.Plus)
                {
                    iEarliest += iNewTime;
                }
                else
                {
                    iEarliest -= iNewTime;
                }
            }

            int iLatest = 0;
            foreach (Text.PlusOrMinusWithText pPlusOrMinus in ary_strLatest)
            {
                int iNewTime;
                if (!dct_ResolvedTimes.TryGetValue(pPlusOrMinus.Text, out iNewTime))
                {
                    if (pPlusOrMinus.Text.Contains(":"))
                    {
                        iNewTime = Text.GetSecondsFromTimeText(pPlusOrMinus.Text, Text.TimeFormat.HH_MM_SS);
                    }
                    else
                    {
                        iNewTime = GetRandomTime(pPlusOrMinus.Text, dct_ResolvedTimes);
                    }
                }

                if (pPlusOrMinus.Plus)
                {
                    iLatest += iNewTime;
                }
                else
                {
                    iLatest -= iNewTime;
                }
            }

            // These loops bring each sum into the range 0 to 86399; for example, -3600 becomes
            // 82800 and 90000 becomes 3600.
            while (iEarliest < 0)
            {
                iEarliest += sc_iNumSecondsInRealDay;
            }
            while (iEarliest >= sc_iNumSecondsInRealDay)
            {
                iEarliest -= sc_iNumSecondsInRealDay;
            }
            while (iLatest < 0)
            {
                iLatest += sc_iNumSecondsInRealDay;
            }
            while (iLatest >= sc_iNumSecondsInRealDay)
            {
                iLatest -= sc_iNumSecondsInRealDay;
            }
            // A latest bound before the earliest means the range crosses midnight: earliest 82800
            // and latest 3600 become a range from 82800 to 90000.
            if (iLatest < iEarliest)
            {
                iLatest += sc_iNumSecondsInRealDay;
            }
            // The modulo folds a draw past midnight back into the day; for example, 88000 gives
            // 1600.
            int iRandomTime = Util.Math.GetRandomValueInRange(iEarliest, iLatest) % sc_iNumSecondsInRealDay;
            // The result is cached under its own name, so later lookups in this draw return the
            // same second.
            dct_ResolvedTimes[strTimeName] = iRandomTime;
            return iRandomTime;
        }

        public void IsEqual(TimeIntervalCollection pOther)
        {
            if (m_dct_iTimeName_to_pTime != null || pOther.m_dct_iTimeName_to_pTime != null)
            {
                if (m_dct_iTimeName_to_pTime != null && pOther.m_dct_iTimeName_to_pTime == null)
                {
                }
                if (m_dct_iTimeName_to_pTime.Count != pOther.m_dct_iTimeName_to_pTime.Count)
                {
                }
                int iIndex = 0;
                foreach (var kvpThis in m_dct_iTimeName_to_pTime)
                {
                    int iOtherIndex = 0;
                    foreach (var kvpOther in pOther.m_dct_iTimeName_to_pTime)
                    {
                        if (iIndex != iOtherIndex)
                        {
                            ++iOtherIndex;
                        }
                        else
                        {
                            if (kvpThis.Key != kvpOther.Key)
                            {
                            }
                            if (!kvpThis.Value.IsEqual(kvpOther.Value))
                            {
                            }
                            ++iIndex;
                            break;
                        }
                    }
                }
            }

            if (m_dct_iTimeIntervalName_to_pTimeInterval != null || pOther.m_dct_iTimeIntervalName_to_pTimeInterval != null)
            {
                if (m_dct_iTimeIntervalName_to_pTimeInterval != null && pOther.m_dct_iTimeIntervalName_to_pTimeInterval == null)
                {
                }
                if (m_dct_iTimeIntervalName_to_pTimeInterval.Count != pOther.m_dct_iTimeIntervalName_to_pTimeInterval.Count)
                {
                }
                int iIndex = 0;
                foreach (var kvpThis in m_dct_iTimeIntervalName_to_pTimeInterval)
                {
                    int iOtherIndex = 0;
                    foreach (var kvpOther in pOther.m_dct_iTimeIntervalName_to_pTimeInterval)
                    {
                        if (iIndex != iOtherIndex)
                        {
                            ++iOtherIndex;
                        }
                        else
                        {
                            if (kvpThis.Key != kvpOther.Key)
                            {
                            }
                            if (!kvpThis.Value.IsEqual(kvpOther.Value))
                            {
                            }
                            ++iIndex;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each time name to its earliest and latest expressions.
        /// </summary>
        Dictionary<string, TimeRange> m_dct_iTimeName_to_pTime = new Dictionary<string, TimeRange>();
        Dictionary<string, TimeInterval> m_dct_iTimeIntervalName_to_pTimeInterval = new Dictionary<string, TimeInterval>();
    }
}
