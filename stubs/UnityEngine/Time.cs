// Stand-in for the Unity engine: Time, advanced by the frame loop (HostLoop.Step).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_pStopwatch = Stopwatch.StartNew();

        internal static float s_fDeltaTime;
        internal static float s_fUnscaledDeltaTime;
        internal static float s_fTime;
        internal static int s_iFrameCount;
        private static float s_fTimeScale = 1f;

        public static float deltaTime
        {
            get { return s_fDeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_fUnscaledDeltaTime; }
        }

        /// <summary>Scaled seconds since the start, at the beginning of this frame.</summary>
        public static float time
        {
            get { return s_fTime; }
        }

        /// <summary>Real seconds since the start (the wall clock, not the frame steps).</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)s_pStopwatch.Elapsed.TotalSeconds; }
        }

        public static float timeScale
        {
            get { return s_fTimeScale; }
            set { s_fTimeScale = value < 0f ? 0f : value; }
        }

        public static int frameCount
        {
            get { return s_iFrameCount; }
        }

        // Called by the frame loop at the start of a frame.
        internal static void Advance(float fUnscaledDelta)
        {
            s_iFrameCount++;
            s_fUnscaledDeltaTime = fUnscaledDelta;
            s_fDeltaTime = fUnscaledDelta * s_fTimeScale;
            s_fTime += s_fDeltaTime;
        }
    }
}
