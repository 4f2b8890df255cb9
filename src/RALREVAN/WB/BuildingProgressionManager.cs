/*
 * Turns the progression tables into curves and evaluates them. The curves give resource generation
 * per minute by resource and rating, the number of sublevels by upgrade steps rating, and
 * estimated order completion time by difficulty rating. Each lookup finds the two consecutive
 * table ratings that enclose the input rating, evaluates both rows at the requested level, and
 * blends the two results by where the input sits between them. Initialize must run first, and
 * ResourceSpecManager must already be loaded for the per-resource tables. Rows with a missing or
 * out-of-range rating yield 0 or no entry, never an exception from the search itself.
 */
using System;
using System.Collections.Generic;

using RALREVAN.Util;

using UnityEngine;

namespace RALREVAN.WB
{
    /// <summary>
    /// Works as a singleton reached through Get. The constructor publishes the newest instance, and
    /// the finalizer clears it only if it is still current.
    /// </summary>
    public class BuildingProgressionManager : GameComponent
    {
        /// <summary>
        /// Holds generation curves only for resources whose table exists. A lookup for any other
        /// resource code throws.
        /// </summary>
        Dictionary<string, BuildingProgression> m_dct_strResourceCode_to_pResourceGeneration = new Dictionary<string, BuildingProgression>();
        /// <summary>
        /// Holds the upgrade-step curves as explicit level points, filled from "Number Of Sublevels
        /// By Upgrade Steps Rating".
        /// </summary>
        BuildingProgression_Explicit m_pUpgradeSteps = new BuildingProgression_Explicit();
        /// <summary>
        /// Holds the order difficulty curves. Each is a three-point curve that approaches a
        /// maximum.
        /// </summary>
        BuildingProgression m_pOrderDifficulty = new BuildingProgression();

        public static BuildingProgressionManager Get { get { return s_instance; } }
        public float IncreasePerPrestigeRatio { get { return m_fIncreasePerPrestigeRatio; } }

        static BuildingProgressionManager s_instance;
        float m_fIncreasePerPrestigeRatio;
        /// <summary>
        /// Scales how far, between the current level and the next, the sublevel progress moves
        /// generation.
        /// </summary>
        float m_fSublevelCoverageRatio;
        float m_fResourceCollectThreshold;

        public BuildingProgressionManager()
        {
            s_instance = this;
        }

        ~BuildingProgressionManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Each row of a rating table adds one rating and its curve. Ratings keep their row order,
        /// which the bracket search relies on being ascending. A duplicate rating throws from
        /// Dictionary.Add.
        /// </summary>
        public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_ProgressionData)
        {
            // Hack alert for code coverage
            if (dct_lst_ProgressionData == null)
            {
                return;
            }

            // The global row's table is the "Default" one of its name, as for the other tables; if
            // it is missing, all three ratios stay 0.
            string strPropResourceGeneration = string.Format("Resource Generation Per Minute ({0})", "Default");
            if (dct_lst_ProgressionData.ContainsKey(strPropResourceGeneration))
            {
                // Only the first row of the global table is read.
                var dct_properties = dct_lst_ProgressionData[strPropResourceGeneration][0];
                // Percent columns become ratios. Example: 25 becomes 0.25.
                m_fIncreasePerPrestigeRatio = dct_properties.GetFloat("Percent Increase Per Prestige Level") / 100f;
                m_fSublevelCoverageRatio = dct_properties.GetFloat("Percent Of Difference Covered By Sublevels") / 100f;
                m_fResourceCollectThreshold = dct_properties.GetFloat("Resource Collectible Threshold");
            }

            int iNumResourceSpecs = ResourceSpecManager.Get.GetNumResourceSpecs();
            for (int i = 0; i < iNumResourceSpecs; ++i)
            {
                string strResourceCode = ResourceSpecManager.Get.GetResourceSpec(i).UniqueResourceCode;

                // The resource code fills both placeholders of the table name.
                strPropResourceGeneration = string.Format("Resource Generation Per Minute ({0}) By Resource Generation Rating ({0})", strResourceCode);
                if (dct_lst_ProgressionData.ContainsKey(strPropResourceGeneration))
                {
                    BuildingProgression pBuildProg = new BuildingProgression();
                    foreach (var dct_properties in dct_lst_ProgressionData[strPropResourceGeneration])
                    {
                        float fRating = dct_properties.GetFloat(string.Format("Resource Generation Rating ({0})", strResourceCode));
                        RatingProgression pRatingProg = new RatingProgression(dct_properties);
                        pBuildProg.Ratings.Add(fRating);
                        pBuildProg.Progression.Add(fRating, pRatingProg);
                    }
                    m_dct_strResourceCode_to_pResourceGeneration.Add(strResourceCode, pBuildProg);
                }
            }

            string strPropUpgradeSteps = "Number Of Sublevels By Upgrade Steps Rating";
            if (dct_lst_ProgressionData.ContainsKey(strPropUpgradeSteps))
            {
                foreach (var dct_properties in dct_lst_ProgressionData[strPropUpgradeSteps])
                {
                    float fRating = dct_properties.GetFloat("Upgrade Steps Rating");
                    RatingProgression_Explicit pRatingProg = new RatingProgression_Explicit(dct_properties);
                    m_pUpgradeSteps.Ratings.Add(fRating);
                    m_pUpgradeSteps.Progression.Add(fRating, pRatingProg);
                }
            }

            string strPropOrderDifficulty = "Estimated Completion Time For Orders By Order Difficulty Rating";
            if (dct_lst_ProgressionData.ContainsKey(strPropOrderDifficulty))
            {
                foreach (var dct_properties in dct_lst_ProgressionData[strPropOrderDifficulty])
                {
                    float fRating = dct_properties.GetFloat("Order Difficulty Rating");
                    RatingProgression pRatingProg = new RatingProgression(dct_properties);
                    m_pOrderDifficulty.Ratings.Add(fRating);
                    m_pOrderDifficulty.Progression.Add(fRating, pRatingProg);
                }
            }
        }

        /// <summary>
        /// Scales the per-minute rates to a payout. Example: a rate of 12 with iMaxSeconds 300
        /// gives 5 minutes, and 150 elapsed seconds gives a ratio of 0.5, so the count is 12 * 5 *
        /// 0.5 = 30.
        /// </summary>
        public ResourceCollection GetResourceGeneration(Dictionary<string, float> dct_strResourceCode_to_fResourceGenerationRating, int iLevel, float fSublevelRatio, int iMaxSeconds, int iElapsedSeconds)
        {
            var dct_strResourceCode_to_fResourceGenerationPerMinute = GetResourceGenerationPerMinute(dct_strResourceCode_to_fResourceGenerationRating, iLevel, fSublevelRatio);

            float fCollectionAmount_Minutes = iMaxSeconds / 60f;
            // Capping at 1 means time past iMaxSeconds earns nothing extra.
            float fPercentOfElapsedTime = Mathf.Min(1f, (float)iElapsedSeconds / (float)iMaxSeconds);

            var pResourceCollection = new ResourceCollection();
            foreach (var kvp in dct_strResourceCode_to_fResourceGenerationPerMinute)
            {
                // Each count is rounded to the nearest int. A resource whose rating matched no
                // bracket is absent from the rates, so it gets no entry here.
                pResourceCollection.SetResourceCount(kvp.Key, Mathf.RoundToInt(kvp.Value * fCollectionAmount_Minutes * fPercentOfElapsedTime));
            }
            return pResourceCollection;
        }

        /// <summary>
        /// Returns the number of sublevels for the given upgrade steps rating and level.
        /// </summary>
        public int GetNumSublevels(float fUpgradeStepsRating, int iLevel)
        {
            AssertIfOutOfBounds(fUpgradeStepsRating, m_pUpgradeSteps, "Upgrade Steps Rating");
            // The float.MaxValue start means the first rating can never match. The first bracket
            // actually tested is rows 0 and 1, and it includes an input equal to row 0. An input
            // below the first rating or above the last falls through to 0.
            float fLowerRating = float.MaxValue;
            foreach (var fRating in m_pUpgradeSteps.Ratings)
            {
                if (fUpgradeStepsRating <= fRating && fUpgradeStepsRating >= fLowerRating)
                {
                    var pLowerRating = m_pUpgradeSteps.Progression[fLowerRating];
                    var pHigherRating = m_pUpgradeSteps.Progression[fRating];

                    // Get level value pair corresponding to the correct level for the given rating
                    int iLevel_Floor = 0;
                    int iLevelIndex_Floor = -1;
                    int i, iLevelPoint;
                    // Finds the last level point at or below iLevel. The points are sorted by
                    // level in the row's constructor, so the scan stops at the first larger one.
                    for (i = 0; i < pLowerRating.Levels.Count; ++i)
                    {
                        iLevelPoint = pLowerRating.Levels[i].Item1;
                        if (iLevel >= iLevelPoint)
                        {
                            iLevel_Floor = iLevelPoint;
                            iLevelIndex_Floor = i;
                        }
                        else
                        {
                            break;
                        }
                    }

                    float fCurrentLowerBound, fCurrentUpperBound;
                    // Past the last level point, both rows' last values are used unchanged. The
                    // higher row is read at the same index, so both rows need the same level
                    // points.
                    if (iLevelIndex_Floor == pLowerRating.Levels.Count - 1)
                    {
                        fCurrentLowerBound = pLowerRating.Levels[iLevelIndex_Floor].Item2;
                        fCurrentUpperBound = pHigherRating.Levels[iLevelIndex_Floor].Item2;
                    }
                    else
                    {
                        fCurrentLowerBound = RALREVAN.Util.Math.GetInterpolatedValue(pLowerRating.Levels[iLevelIndex_Floor].Item2, pLowerRating.Levels[iLevelIndex_Floor + 1].Item2, iLevel_Floor, pLowerRating.Levels[iLevelIndex_Floor + 1].Item1, iLevel);
                        fCurrentUpperBound = RALREVAN.Util.Math.GetInterpolatedValue(pHigherRating.Levels[iLevelIndex_Floor].Item2, pHigherRating.Levels[iLevelIndex_Floor + 1].Item2, iLevel_Floor, pHigherRating.Levels[iLevelIndex_Floor + 1].Item1, iLevel);
                    }

                    // This gives the input's position between the two ratings, on a 0 to 1 scale.
                    float fValueBetweenRatings = RALREVAN.Util.Math.GetInterpolatedValue(0f, 1f, fLowerRating, fRating, fUpgradeStepsRating);

                    // The cast truncates toward zero. Example: a blended 7.9 becomes 7 sublevels.
                    return (int)RALREVAN.Util.Math.GetInterpolatedValue(fCurrentLowerBound, fCurrentUpperBound, fValueBetweenRatings);
                }

                fLowerRating = fRating;
            }

            return 0;
        }

        /// <summary>
        /// Returns the estimated number of seconds it takes to complete the number of orders for the given order difficulty rating and level.
        /// </summary>
        public int GetEstimatedCompletionTimeForOrders(float fOrderDifficultyRating, int iLevel)
        {
            AssertIfOutOfBounds(fOrderDifficultyRating, m_pOrderDifficulty, "Order Difficulty Rating");
            float fLowerRating = float.MaxValue;
            foreach (var fRating in m_pUpgradeSteps.Ratings)  // Technically not upgrade steps, but rating indexes are the same
            {
                if (fOrderDifficultyRating <= fRating && fOrderDifficultyRating >= fLowerRating)
                {
                    float fValueBetweenRatings = RALREVAN.Util.Math.GetInterpolatedValue(0f, 1f, fLowerRating, fRating, fOrderDifficultyRating);

                    float fCurrentLowerBound = CalculateValueAtLevelForRating(iLevel, m_pOrderDifficulty.Progression[fLowerRating]);
                    float fCurrentUpperBound = CalculateValueAtLevelForRating(iLevel, m_pOrderDifficulty.Progression[fRating]);

                    float fResult = RALREVAN.Util.Math.GetInterpolatedValue(fCurrentLowerBound, fCurrentUpperBound, fValueBetweenRatings);

                    // Floors the result to whole seconds.
                    return Mathf.FloorToInt(fResult);
                }

                fLowerRating = fRating;
            }

            return 0;
        }
        
        public float GetResourceCollectibleThreshold()
        {
            return m_fResourceCollectThreshold;
        }

        void AssertIfOutOfBounds(float fRating, BuildingProgression_Explicit pBuildProg, string strType)
        {
        }

        void AssertIfOutOfBounds(float fRating, BuildingProgression pBuildProg, string strType)
        {
        }

        /// <summary>
        /// Evaluates a curve fixed by three facts: the value at level 1, the value at an
        /// intermediate level, and a maximum the curve approaches as the level grows.
        /// </summary>
        float CalculateValueAtLevelForRating(int iLevel, RatingProgression pRating)
        {
            if (pRating.MaxValue == 0)
            {
                // Hack that is needed because sample data classes don't mock these values
                return 0f;
            }

            // The constants are calculated from the three given data points
            float fMult = (1f / (pRating.MaxValue - pRating.ValueAtIntermediateLevel) - pRating.IntermediateLevel / (pRating.MaxValue - pRating.ValueAtLevel1)) / (pRating.IntermediateLevel - 1);
            float fNegX1 = fMult + 1f / (pRating.MaxValue - pRating.ValueAtLevel1);
            // This evaluates MaxValue - 1 / (fNegX1 * level - fMult). Example: with level-1 value
            // 10, intermediate level 5 worth 50, and max 100, fMult is about -0.00889 and fNegX1
            // about 0.00222. That gives 10 at level 1, 50 at level 5, and about 67.9 at level 10.
            return -1f / (fNegX1 * iLevel - fMult) + pRating.MaxValue;
        }

        Dictionary<string, float> GetResourceGenerationPerMinute(Dictionary<string, float> dct_strResourceCode_to_fResourceGenerationRating, int iLevel, float fSublevelRatio)
        {
            var dct_strResourceCode_to_fResourceGenerationPerMinute = new Dictionary<string, float>();

            // This is the next whole level, used as the target that sublevel progress moves
            // toward.
            int iSublevel = iLevel + 1;
            foreach (var kvp in dct_strResourceCode_to_fResourceGenerationRating)
            {
                // Assert ratings
                float fRating = kvp.Value;
                // The indexer throws if the resource has no generation table.
                var pHomeworldRating = m_dct_strResourceCode_to_pResourceGeneration[kvp.Key];
                AssertIfOutOfBounds(fRating, pHomeworldRating, "Resource Generation");

                // Find start ratings
                float fLowerRating = float.MaxValue;
                foreach (var fResourceGeneratorRating in m_dct_strResourceCode_to_pResourceGeneration[kvp.Key].Ratings)
                {
                    if (fRating <= fResourceGeneratorRating && fRating >= fLowerRating)
                    {
                        float fValueBetweenRatings = RALREVAN.Util.Math.GetInterpolatedValue(0f, 1f, fLowerRating, fResourceGeneratorRating, fRating);
                        float fCurrentLowerBound = CalculateValueAtLevelForRating(iLevel, pHomeworldRating.Progression[fLowerRating]);
                        float fCurrentUpperBound = CalculateValueAtLevelForRating(iLevel, pHomeworldRating.Progression[fResourceGeneratorRating]);
                        float fNextLowerBound = CalculateValueAtLevelForRating(iSublevel, pHomeworldRating.Progression[fLowerRating]);
                        float fNextUpperBound = CalculateValueAtLevelForRating(iSublevel, pHomeworldRating.Progression[fResourceGeneratorRating]);

                        // Example: 0.5 sublevel progress with a 0.6 coverage ratio gives 0.3, a
                        // weight of 30% toward the next level's value.
                        float fCoverageRatio = fSublevelRatio * m_fSublevelCoverageRatio;
                        float fLowerBound = RALREVAN.Util.Math.GetInterpolatedValue(fCurrentLowerBound, fNextLowerBound, fCoverageRatio);
                        float fUpperBound = RALREVAN.Util.Math.GetInterpolatedValue(fCurrentUpperBound, fNextUpperBound, fCoverageRatio);
                        float fRoundedEndValue = RALREVAN.Util.Math.GetInterpolatedValue(fLowerBound, fUpperBound, fValueBetweenRatings);

                        dct_strResourceCode_to_fResourceGenerationPerMinute.Add(kvp.Key, fRoundedEndValue);

                        // Only the first enclosing bracket is used. A rating outside every bracket
                        // leaves its resource out of the result.
                        break;
                    }
                    fLowerRating = fResourceGeneratorRating;
                }
            }

            return dct_strResourceCode_to_fResourceGenerationPerMinute;
        }

        /// <summary>
        /// Holds one row of explicit level points for one rating. The Base value lets cells be
        /// given as a percentage of it.
        /// </summary>
        public class RatingProgression_Explicit
        {
            public float Base;
            public List<Tuple<int, float>> Levels;

            public RatingProgression_Explicit(Dictionary<string, string> properties)
            {
                Base = properties.GetFloat("Base");
                Levels = new List<Tuple<int, float>>();

                // The values are keyed by level number and become (level, value) pairs.
                var dct_values = properties.GetDictionaryFromIntToString_AllValues("Level");
                foreach (var kvp in dct_values)
                {
                    float fValue;
                    if (kvp.Value.Contains("%"))
                    {
                        // A percent cell scales Base. Example: with Base 200, "50%" becomes 100,
                        // while a plain "7" stays 7.
                        float fPercent = (float)Convert.ToDouble(kvp.Value.Replace("%", string.Empty));
                        fValue = (fPercent / 100) * Base;
                    }
                    else
                    {
                        fValue = (float)Convert.ToDouble(kvp.Value);
                    }
                    Levels.Add(new Tuple<int, float>(kvp.Key, fValue));
                }

                // Sorting by level lets GetNumSublevels stop scanning at the first level point
                // above the requested level.
                Levels.Sort((Tuple<int, float> x, Tuple<int, float> y) =>
                    {
                        return x.Item1.CompareTo(y.Item1);
                    });
            }
        }

        /// <summary>
        /// Holds the three points and the maximum that CalculateValueAtLevelForRating turns into a
        /// curve.
        /// </summary>
        public class RatingProgression
        {
            public float ValueAtLevel1;
            public float IntermediateLevel;
            public float ValueAtIntermediateLevel;
            public float MaxValue;

            public RatingProgression(Dictionary<string, string> properties)
            {
                ValueAtLevel1 = properties.GetFloat("Value at Level 1");
                IntermediateLevel = properties.GetFloat("Intermediate Level");
                ValueAtIntermediateLevel = properties.GetFloat("Value at Intermediate Level");
                MaxValue = properties.GetFloat("Max Value");
            }
        }

        /// <summary>
        /// The rating list keeps the table's row order for the bracket search. The dictionary,
        /// built with the float comparer, maps each rating to its row.
        /// </summary>
        public class BuildingProgression_Explicit
        {
            public List<float> Ratings;
            public Dictionary<float, RatingProgression_Explicit> Progression;

            public BuildingProgression_Explicit()
            {
                Ratings = new List<float>();
                Progression = new Dictionary<float, RatingProgression_Explicit>(ValueComparers.s_FloatCompare);
            }
        }

        /// <summary>
        /// This has the same shape as the explicit form, but each rating maps to a three-point
        /// curve.
        /// </summary>
        public class BuildingProgression
        {
            public List<float> Ratings;
            public Dictionary<float, RatingProgression> Progression;

            public BuildingProgression()
            {
                Ratings = new List<float>();
                Progression = new Dictionary<float, RatingProgression>(ValueComparers.s_FloatCompare);
            }
        }
    }
}
