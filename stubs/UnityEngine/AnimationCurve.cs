// Stand-in for the Unity engine: AnimationCurve, keys joined by cubic Hermite segments from their tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> m_lst_Keys = new List<Keyframe>();

        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
        }

        public Keyframe[] keys
        {
            get { return m_lst_Keys.ToArray(); }
            set
            {
                m_lst_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
                m_lst_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public float Evaluate(float time)
        {
            int iCount = m_lst_Keys.Count;
            if (iCount == 0)
            {
                return 0f;
            }
            if (iCount == 1)
            {
                return m_lst_Keys[0].value;
            }

            Keyframe pFirst = m_lst_Keys[0];
            Keyframe pLast = m_lst_Keys[iCount - 1];
            float fStart = pFirst.time;
            float fEnd = pLast.time;
            float fLength = fEnd - fStart;

            if (time < fStart || time > fEnd)
            {
                WrapMode eMode = time < fStart ? preWrapMode : postWrapMode;
                if (eMode == WrapMode.Loop && fLength > 0f)
                {
                    time = fStart + Mathf.Repeat(time - fStart, fLength);
                }
                else if (eMode == WrapMode.PingPong && fLength > 0f)
                {
                    time = fStart + Mathf.PingPong(time - fStart, fLength);
                }
                else
                {
                    return time < fStart ? pFirst.value : pLast.value;
                }
            }

            int iSegment = 0;
            while (iSegment < iCount - 2 && time > m_lst_Keys[iSegment + 1].time)
            {
                iSegment++;
            }
            return EvaluateSegment(m_lst_Keys[iSegment], m_lst_Keys[iSegment + 1], time);
        }

        private static float EvaluateSegment(Keyframe pKey0, Keyframe pKey1, float time)
        {
            float fDeltaTime = pKey1.time - pKey0.time;
            if (fDeltaTime <= 0f)
            {
                return pKey1.value;
            }
            // An infinite tangent makes the segment a step that holds the first key's value.
            if (float.IsInfinity(pKey0.outTangent) || float.IsInfinity(pKey1.inTangent))
            {
                return pKey0.value;
            }
            float t = (time - pKey0.time) / fDeltaTime;
            float t2 = t * t;
            float t3 = t2 * t;
            float fM0 = pKey0.outTangent * fDeltaTime;
            float fM1 = pKey1.inTangent * fDeltaTime;
            float fH00 = 2f * t3 - 3f * t2 + 1f;
            float fH10 = t3 - 2f * t2 + t;
            float fH01 = -2f * t3 + 3f * t2;
            float fH11 = t3 - t2;
            return fH00 * pKey0.value + fH10 * fM0 + fH01 * pKey1.value + fH11 * fM1;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
