/*
 * Describes an animation as seven independent channels (position, scale and alpha), each a list of
 * curve segments played one after another. Rows of key-value text are fed to ParseRow one at a
 * time to build the channels, then PostReadOrganize computes the total running time as the longest
 * channel. GetCurrentState evaluates every channel at the same time value, walking each channel's
 * segments by duration and shaping progress within the current segment through CurveData.Evaluate.
 * Once a channel's segments run out it holds its final value, and an empty channel reports 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;


// /////////////////////////////////////////////////////////////////////////////
namespace RALREVAN
{
    public class MultidimensionalCurveData
    {
        /// <summary>
        /// Set only by PostReadOrganize, so it stays 0 until that runs after all rows have been
        /// parsed.
        /// </summary>
        private float m_fTotalTime;

        /// <summary>
        /// Carries the Dimension of the last row that named one, so later rows without a Dimension
        /// keep appending to the same channel.
        /// </summary>
        private string m_strLastParsedDimension;



        /// <summary>
        /// Segment order in each list is playback order; each segment's Duration uses the same time
        /// units as the value passed to GetCurrentState.
        /// </summary>
        public List<CurveData> Position_X = new List<CurveData>();
        public List<CurveData> Position_Y = new List<CurveData>();
        public List<CurveData> Position_Z = new List<CurveData>();
        public List<CurveData> Scale_X = new List<CurveData>();
        public List<CurveData> Scale_Y = new List<CurveData>();
        public List<CurveData> Scale_Z = new List<CurveData>();
        public List<CurveData> Alpha = new List<CurveData>();


        public MultidimensionalCurveData()
        {
        }


        public State GetCurrentState(float fTime)
        {
            State outputState = new State();

            outputState.Position_X = Evaluate(fTime, Position_X);
            outputState.Position_Y = Evaluate(fTime, Position_Y);
            outputState.Position_Z = Evaluate(fTime, Position_Z);
            outputState.Scale_X = Evaluate(fTime, Scale_X);
            outputState.Scale_Y = Evaluate(fTime, Scale_Y);
            outputState.Scale_Z = Evaluate(fTime, Scale_Z);
            outputState.Alpha = Evaluate(fTime, Alpha);

            return outputState;
        }
        public float GetTotalTime()
        {
            return m_fTotalTime;
        }


        public void ParseRow(Dictionary<string, string> properties)
        {
            // If we passed in a "Dimension", it should be considered valid even when
            // proceeding rows might not have a value to store (like in CSV files)
            string strDimension = properties.GetString_Optional("Dimension");
            // A missing or empty Dimension keeps the previous one, which is why it is remembered
            // across calls.
            if (!string.IsNullOrEmpty(strDimension))
            {
                m_strLastParsedDimension = strDimension;
            }

            // A lack of "Type" indicates an invalid element
            string strCurveType = properties.GetString_Optional("Type");
            // A row that carries only a Dimension still updates m_strLastParsedDimension before
            // returning here.
            if (string.IsNullOrEmpty(strCurveType))
            {
                return;
            }


            // Determine which list to start putting our curve info into
            // (based on the Dimension that we're applying this to)
            List<CurveData> lst_Curves = null;

            // Dimension names are matched exactly and case-sensitively, such as Position_X or
            // Alpha.
            switch (m_strLastParsedDimension)
            {
            case "Position_X": lst_Curves = Position_X; break;
            case "Position_Y": lst_Curves = Position_Y; break;
            case "Position_Z": lst_Curves = Position_Z; break;
            case "Scale_X": lst_Curves = Scale_X; break;
            case "Scale_Y": lst_Curves = Scale_Y; break;
            case "Scale_Z": lst_Curves = Scale_Z; break;
            case "Alpha": lst_Curves = Alpha; break;
            }

            CurveData pCurveData = new CurveData();
            pCurveData.Type = strCurveType.ToEnum<CurveData.CurveType>();
            pCurveData.Start = properties.GetFloat("Start");
            pCurveData.End = properties.GetFloat("End");
            pCurveData.Exponent = properties.GetFloat("Exponent");
            pCurveData.Duration = properties.GetFloat("Duration");
            // Rows are appended in the order they are parsed, which sets the playback order within
            // the channel.
            lst_Curves.Add(pCurveData);
        }

        /// <summary>
        /// Walks the segments, subtracting each duration the time has passed. With durations [1, 2]
        /// and time 2.5, the first step leaves 1.5, which is below 2, so segment 1 is evaluated at
        /// 1.5 / 2 = 0.75; with time 4 both segments are passed.
        /// </summary>
        private float Evaluate(float fTime, List<CurveData> ary_Curves)
        {
            if (ary_Curves == null ||
                ary_Curves.Count == 0)
            {
                return 0.0f;
            }


            int iCurveIndex = 0;
            for (iCurveIndex=0; iCurveIndex<ary_Curves.Count; ++iCurveIndex)
            {
                if (fTime >= ary_Curves[iCurveIndex].Duration)
                {
                    fTime -= ary_Curves[iCurveIndex].Duration;
                }
                else
                {
                    break;
                }
            }

            // Verify that our search found a curve
            if (iCurveIndex == ary_Curves.Count)
            {
                // The time ran past every segment, so the last segment is evaluated at ratio 1 and
                // its End value holds.
                return ary_Curves[iCurveIndex - 1].Evaluate(1.0f);
            }
            else if (ary_Curves[iCurveIndex].Duration == 0.0f)
            {
                // A zero-duration segment is skipped whenever the remaining time is 0 or more, so
                // this branch is reached only with negative time; it returns that segment's end
                // value and avoids dividing by zero.
                return ary_Curves[iCurveIndex].Evaluate(1.0f);
            }


            // The leftover time as a share of this segment's duration; a negative time on the
            // first segment clamps to 0 inside CurveData.Evaluate and gives its Start.
            return ary_Curves[iCurveIndex].Evaluate(fTime / ary_Curves[iCurveIndex].Duration);
        }

        // The total time is the longest combined duration of any single dimension
        public void PostReadOrganize()
        {
            int iNumPosition_X = Position_X.Count;
            int iNumPosition_Y = Position_Y.Count;
            int iNumPosition_Z = (Position_Z == null) ? 0 : Position_Z.Count;
            int iNumScale_X = Scale_X.Count;
            int iNumScale_Y = Scale_Y.Count;
            int iNumScale_Z = (Scale_Z == null) ? 0 : Scale_Z.Count;
            int iNumAlpha = Alpha.Count;

            float fDuration_Position_X = 0.0f;
            for (int iCurveIndex = 0; iCurveIndex < iNumPosition_X; ++iCurveIndex)
            {
                fDuration_Position_X += Position_X[iCurveIndex].Duration;
            }

            float fDuration_Position_Y = 0.0f;
            for (int iCurveIndex = 0; iCurveIndex < iNumPosition_Y; ++iCurveIndex)
            {
                fDuration_Position_Y += Position_Y[iCurveIndex].Duration;
            }

            float fDuration_Position_Z = 0.0f;
            for (int iCurveIndex = 0; iCurveIndex < iNumPosition_Z; ++iCurveIndex)
            {
                fDuration_Position_Z += Position_Z[iCurveIndex].Duration;
            }

            float fDuration_Scale_X = 0.0f;
            for (int iCurveIndex = 0; iCurveIndex < iNumScale_X; ++iCurveIndex)
            {
                fDuration_Scale_X += Scale_X[iCurveIndex].Duration;
            }

            float fDuration_Scale_Y = 0.0f;
            for (int iCurveIndex = 0; iCurveIndex < iNumScale_Y; ++iCurveIndex)
            {
                fDuration_Scale_Y += Scale_Y[iCurveIndex].Duration;
            }

            float fDuration_Scale_Z = 0.0f;
            for (int iCurveIndex = 0; iCurveIndex < iNumScale_Z; ++iCurveIndex)
            {
                fDuration_Scale_Z += Scale_Z[iCurveIndex].Duration;
            }

            float fDuration_Alpha = 0.0f;
            for (int iCurveIndex = 0; iCurveIndex < iNumAlpha; ++iCurveIndex)
            {
                fDuration_Alpha += Alpha[iCurveIndex].Duration;
            }

            // Example: Position_X durations 1 and 2 sum to 3, Alpha has one segment of 0.5, and
            // empty channels sum to 0, so the total is 3.
            m_fTotalTime = Mathf.Max(fDuration_Position_X, fDuration_Position_Y, fDuration_Position_Z,
                                     fDuration_Scale_X, fDuration_Scale_Y, fDuration_Scale_Z,
                                     fDuration_Alpha);
        }


        /// <summary>
        /// One segment that moves from Start to End over its Duration, with Type and Exponent
        /// shaping the progress in between.
        /// </summary>
        public class CurveData
        {
            public enum CurveType
            {
                Polynomial_A,
                Polynomial_D,
                Sinusoid_A,
                Sinusoid_D,
                Sinusoid_AD
            }

            public CurveType Type;
            public float Start;
            public float End;
            public float Exponent;     // Polynomial and Sinusoid both use this value
            public float Duration;


            public CurveData()
            {
            }


            // fTime_0to1: What ratio of the duration has elapsed
            public float Evaluate(float fTime_0to1)
            {
                // Clamping makes any ratio outside 0..1 hold the segment's start or end value.
                fTime_0to1 = Mathf.Clamp01(fTime_0to1);

                float fRatio = 0.0f;

                switch (Type)
                {
                case CurveType.Polynomial_A:
                    // Eases in: with Exponent 2, progress 0.5 gives 0.25.
                    fRatio = Mathf.Pow(fTime_0to1, Exponent);
                    break;
                case CurveType.Polynomial_D:
                    // Eases out, mirroring the case above: with Exponent 2, progress 0.5 gives 1 -
                    // 0.25 = 0.75.
                    fRatio = 1.0f - Mathf.Pow(1.0f - fTime_0to1, Exponent);
                    break;
                case CurveType.Sinusoid_A:
                    fRatio = Util.Math.MapToSinusoid(fTime_0to1, Exponent, true, false);
                    break;
                case CurveType.Sinusoid_D:
                    fRatio = Util.Math.MapToSinusoid(fTime_0to1, Exponent, false, true);
                    break;
                case CurveType.Sinusoid_AD:
                    fRatio = Util.Math.MapToSinusoid(fTime_0to1, Exponent, true, true);
                    break;
                default:
                    // An unrecognized Type returns 0 directly rather than a value blended from
                    // Start.
                    return 0.0f;
                }

                // The shaped ratio, not the raw progress, decides how far the result has moved
                // from Start toward End.
                return Util.Math.GetInterpolatedValue(Start, End, fRatio, true);
            }
        }

        /// <summary>
        /// A snapshot of all seven channel values at one time, as filled in by GetCurrentState.
        /// </summary>
        public class State
        {
            public float Position_X;
            public float Position_Y;
            public float Position_Z;
            public float Scale_X;
            public float Scale_Y;
            public float Scale_Z;
            public float Alpha;


            public State()
            {
            }
        }
    }
}
