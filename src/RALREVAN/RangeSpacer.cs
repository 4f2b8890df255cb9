/*
 * Produces one random value per section, each drawn from that section's own sub-range, so the
 * values end up spread apart. One constructor divides a 360-degree circle into evenly spaced
 * angular windows with an optional random rotation and shuffled order; the other splits a linear
 * range taken from the first tuning config that fits, leaving MinSeparation between neighboring
 * sub-ranges. GetRandomValuesForAllDivisions then draws one value inside each stored min..max
 * pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;


// ////////////////////////////////////////////////////////////////////////////
namespace RALREVAN
{
    // This class is not necessarily sufficient to serve all "Spacing" use-cases.
    //
    // For example, sometimes we have a desired range of values that we'd like to
    // select guaranteed values (separated by a certain distance), from.
    // What if we don't know the number of values we desire, but know we'd like them
    // to be at least X distance apart?
    public class RangeSpacer
    {
        #region Child Class: Tuning_Config
        // //////////////////////////////////////////////////
        public class Tuning_Config : JSON_Base
        {
            public float MinValue;
            public float MaxValue;
            public float MinSeparation;
            public bool WrapValues;
        }
        #endregion Child Class: Tuning_Config


        /// <summary>
        /// Equals the number of entries in m_lst_PerSectionMinMax.
        /// </summary>
        private int m_iNumSections;

        /// <summary>
        /// Each entry holds one section's range, with x as the minimum and y as the maximum.
        /// </summary>
        private List<Vector2> m_lst_PerSectionMinMax;



        /// <summary>
        /// Example: 4 sections with variance 30 and no offset give a spacing of 90 and a
        /// half-window of 15, so the windows are [-15,15], [75,105], [165,195] and [255,285]. No
        /// wrapping is applied, so windows may extend below 0 or above 360.
        /// </summary>
        public RangeSpacer(int iNumSections, float fMaxDesiredAngleVariance, bool bRandomizeOffset, bool bRandomizeOrder)
        {
            m_iNumSections = iNumSections;

            float fRandomRotationOffset = bRandomizeOffset ? Util.Math.GetRandomValueInRange(0.0f, 360.0f) : 0.0f;

            float fEvenlyDistributedAngle = 360.0f / iNumSections;

            // Capping at the even spacing keeps neighboring windows from overlapping, since each
            // half-window is at most half the gap between centers.
            float fSectionSubsetHalfAngle = 0.5f * Mathf.Min(fMaxDesiredAngleVariance, fEvenlyDistributedAngle);


            m_lst_PerSectionMinMax = new List<Vector2>(iNumSections);

            for (int iSectionIndex = 0; iSectionIndex < iNumSections; ++iSectionIndex)
            {
                float fCurrEvenAngle = (fEvenlyDistributedAngle * iSectionIndex) + fRandomRotationOffset;


                Vector2 pCurrSectionMinMaxRange = new Vector2(fCurrEvenAngle - fSectionSubsetHalfAngle,
                                                              fCurrEvenAngle + fSectionSubsetHalfAngle);

                m_lst_PerSectionMinMax.Add(pCurrSectionMinMaxRange);
            }
            


            // Randomize the ORDER of our sections, for a little more RNG
            if (bRandomizeOrder)
            {
                // After shuffling, the section index no longer follows the order around the
                // circle, so the returned values come out in random angular order.
                m_lst_PerSectionMinMax.Shuffle();
            }
        }

        public RangeSpacer(int iNumSections, Tuning_Config[] ary_configs)
        {
            m_iNumSections = iNumSections;

            int iNumSeparations = m_iNumSections - 1;


            float fTotalSeparationRequired_Min;
            float fTotalValueRange;

            Tuning_Config pChosenConfig = null;
            // Configs are tried in array order and the first with room to spare is used.
            foreach (Tuning_Config pCurrConfig in ary_configs)
            {
                fTotalSeparationRequired_Min = iNumSeparations * pCurrConfig.MinSeparation;
                if (pCurrConfig.WrapValues)
                {
                    // Wrapping reserves one more MinSeparation so the gap from the last value back
                    // around to the first is kept too.
                    fTotalValueRange = pCurrConfig.MaxValue - pCurrConfig.MinSeparation - pCurrConfig.MinValue - fTotalSeparationRequired_Min;
                }
                else
                {
                    fTotalValueRange = pCurrConfig.MaxValue - pCurrConfig.MinValue - fTotalSeparationRequired_Min;
                }


                // The remaining range must be strictly positive; a config whose separations use up
                // the whole range exactly is passed over.
                if (fTotalValueRange > 0.0f)
                {
                    pChosenConfig = pCurrConfig;
                    break;
                }
            }


            m_lst_PerSectionMinMax = new List<Vector2>();
            {
                fTotalSeparationRequired_Min = iNumSeparations * pChosenConfig.MinSeparation;
                if (pChosenConfig.WrapValues)
                {
                    fTotalValueRange = pChosenConfig.MaxValue - pChosenConfig.MinSeparation - pChosenConfig.MinValue - fTotalSeparationRequired_Min;
                }
                else
                {
                    fTotalValueRange = pChosenConfig.MaxValue - pChosenConfig.MinValue - fTotalSeparationRequired_Min;
                }


                {
                    // Example without wrapping: 0..100, separation 10 and 4 sections leave 100 -
                    // 30 = 70, so each section spans 17.5, giving [0,17.5], [27.5,45], [55,72.5],
                    // [82.5,100]. With wrapping 60 remains, giving [0,15] through [75,90], and 90
                    // sits 10 short of 100.
                    float fPerSectionRange = fTotalValueRange / m_iNumSections;


                    Vector2 vCurrSectionMinMaxRange = new Vector2(pChosenConfig.MinValue, pChosenConfig.MinValue + fPerSectionRange);
                    for (int iSectionIndex = 0; iSectionIndex < m_iNumSections; ++iSectionIndex)
                    {
                        m_lst_PerSectionMinMax.Add(vCurrSectionMinMaxRange);


                        // The next section starts MinSeparation beyond the previous section's
                        // maximum, keeping any two drawn values at least that far apart.
                        vCurrSectionMinMaxRange.x = vCurrSectionMinMaxRange.y + pChosenConfig.MinSeparation;
                        vCurrSectionMinMaxRange.y = vCurrSectionMinMaxRange.x + fPerSectionRange;
                    }
                }
            }
        }


        /// <summary>
        /// Returns one value per section, in the order of the stored ranges.
        /// </summary>
        public float[] GetRandomValuesForAllDivisions()
        {
            float[] ary_fRandomAngles = new float[m_iNumSections];

            for (int iSectionIndex = 0; iSectionIndex < m_iNumSections; ++iSectionIndex)
            {
                ary_fRandomAngles[iSectionIndex] = Util.Math.GetRandomValueInRange(m_lst_PerSectionMinMax[iSectionIndex].x, m_lst_PerSectionMinMax[iSectionIndex].y);
            }

            return ary_fRandomAngles;
        }
    }
}
