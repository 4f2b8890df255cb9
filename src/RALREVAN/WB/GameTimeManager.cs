using RALREVAN;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RALREVAN.WB {

    public class GameTimeManager : GameComponent
    {
        private const int sc_iNumRealSecondsInRealDay = 86400;

        private static GameTimeManager s_instance;

        private int m_iNumRealSecondsInGameDay = 0;

        private float m_fGameTimeOfDayInSeconds = 0.0f;
        private double m_dGameTimeInSeconds = 0.0;

        private int m_iCachedTimeOffset = 0;

        private bool m_bInitialized = false;



        public GameTimeManager() => s_instance = this;

        ~GameTimeManager()
        {
            if ( ReferenceEquals( s_instance, this ) )
            {
                s_instance = null;
            }
        }

        public static GameTimeManager Get => s_instance;

        public bool Initialized => m_bInitialized;



        public void Initialize( int iTimeOfDayInSeconds = -1 )
        {
            // Determine how to treat an in-game day.

            // Get the number of real seconds in a (game) day (massively reduced from a real day!).
            m_iNumRealSecondsInGameDay = JSONData.Get.Tuning_WB.DayColorCycle.GetFullDayCycleLength();

            // Get the number of game seconds that pass in one real second.
            // For example (assuming that sc_iNumRealSecondsInRealDay == 86,400), if...
            //    m_iNumRealSecondsInGameDay == 1,800 (a half-hour game day) then...
            //    ( 86,400 / 1,800 ) == 48, meaning one real second has the effect of 48 seconds of a real day
            float fNumGameSecondsInRealSecond = (float)sc_iNumRealSecondsInRealDay / m_iNumRealSecondsInGameDay;



            // Determine the total game time.

            // Obtain a total game time from the estimated server time.
            m_dGameTimeInSeconds = TimeManager.Get.GetEstimatedCurrentTimeOnServer() * fNumGameSecondsInRealSecond;

            m_iCachedTimeOffset = TimeManager.Get.GetDebugTimeOffset();

            // Wrapping the total game time to a single day gives the generated time of day, in the
            // range 0 to 86,399.
            float fCurrentTimeOfDayInSeconds = (long)m_dGameTimeInSeconds % sc_iNumRealSecondsInRealDay;

            if ( iTimeOfDayInSeconds >= 0 )
            {
                // Use the explicitly given time of day.
                m_fGameTimeOfDayInSeconds = iTimeOfDayInSeconds;

                // Get the difference between the generated time of day and the given one.
                int iDurationTillNextGivenTimeOfDayInSeconds = (int)fCurrentTimeOfDayInSeconds - iTimeOfDayInSeconds;

                if ( iDurationTillNextGivenTimeOfDayInSeconds < 0 )
                {
                    // Adjust to a positive amount.
                    iDurationTillNextGivenTimeOfDayInSeconds += sc_iNumRealSecondsInRealDay;
                }

                // Bring the game time back by this difference.
                m_dGameTimeInSeconds -= iDurationTillNextGivenTimeOfDayInSeconds;
            }
            else
            {
                // Use the the generated time of day.
                m_fGameTimeOfDayInSeconds = fCurrentTimeOfDayInSeconds;
            }



            m_bInitialized = true;
        }

        public float GetGameTimeOfDay()
        {
            // Any negative override means none is active; the override coroutine writes -1 to
            // switch back.
            return ( m_fGameTimeOfDayInSeconds_Override < 0.0f ) ? m_fGameTimeOfDayInSeconds
                                                                 : m_fGameTimeOfDayInSeconds_Override;
        }

        public double GetAbsoluteGameTime()
        {
            return m_dGameTimeInSeconds;
        }



        private float m_fGameTimeOfDayInSeconds_Override = -1.0f;

        public void EnableGameTimeOfDayOverride( float fTimeOfDay,
                                                 float fInterpolationTime,   // Zero => Instantaneous.
                                                 bool  bAlwaysForward )
        {
            // Only one glide may run at a time, otherwise two coroutines would write the override
            // in the same frame.
            StopAllTrackedCoroutines();
            RALREVANEngine.Get.StartCoroutine( TrackCoroutine( InterpolateToTimeOfDayOverride( fTimeOfDay, fInterpolationTime, bAlwaysForward, false ),
                                                          string.Empty ) );
        }

        public void DisableGameTimeOfDayOverride( float fInterpolationTime,   // Zero => Instantaneous.
                                                  bool  bAlwaysForward )
        {
            StopAllTrackedCoroutines();
            // The target is the live time of day plus the game time that passes during the
            // interpolation, so the glide lands roughly where the clock will be when it ends, then hands back to it.
            float fGameInterpolationTime = m_bInitialized ? fInterpolationTime * ( (float)sc_iNumRealSecondsInRealDay / m_iNumRealSecondsInGameDay )
                                                          : fInterpolationTime;
            RALREVANEngine.Get.StartCoroutine( TrackCoroutine( InterpolateToTimeOfDayOverride( m_fGameTimeOfDayInSeconds + fGameInterpolationTime,
                                                                                          fInterpolationTime,
                                                                                          bAlwaysForward,
                                                                                          true ),
                                                          string.Empty ) );
        }

        private System.Collections.IEnumerator InterpolateToTimeOfDayOverride( float fTimeOfDay,
                                                                               float fDuration,
                                                                               bool  bAlwaysForward,
                                                                               bool  bDisableOverrideWhenDone )
        {
            float fEnd      = fTimeOfDay;
            float fStart    = ( m_fGameTimeOfDayInSeconds_Override < 0.0f ) ? m_fGameTimeOfDayInSeconds
                                                                            : m_fGameTimeOfDayInSeconds_Override;
            float fOneDay_s = sc_iNumRealSecondsInRealDay;

            if ( bAlwaysForward )
            {
                // The time must always increase.
                if ( fStart > fEnd )
                {
                    fEnd += fOneDay_s;
                }
            }
            else
            {
                // Normally move left or right, whichever is most natural.
                if ( fStart > ( fEnd + fOneDay_s / 2.0f ) )
                {
                    fEnd += fOneDay_s;
                }
                else if ( fEnd > ( fStart + fOneDay_s / 2.0f ) )
                {
                    fStart += fOneDay_s;
                }
            }



            Progressor_0to1 pProg = new Progressor_0to1( fDuration );

            do
            {
                // Progress is advanced before sampling, so even a zero duration writes the end
                // value once before finishing.
                pProg.Update( RALREVANEngine.Get.DeltaTime );

                m_fGameTimeOfDayInSeconds_Override = RALREVAN.Util.Math.GetInterpolatedValue( fStart,
                                                                                         fEnd,
                                                                                         pProg.Progress,
                                                                                         true );

                // Only values at or above a day are wrapped; the interpolation never goes below
                // zero because only one end is ever raised.
                while ( m_fGameTimeOfDayInSeconds_Override >= fOneDay_s )
                {
                    m_fGameTimeOfDayInSeconds_Override -= fOneDay_s;
                }

                yield return CoroutineCaches.NextFrame;
            }
            while ( !pProg.Finished );

            // When enabling, the override stays at its final value until it is disabled.
            if ( bDisableOverrideWhenDone )
            {
                m_fGameTimeOfDayInSeconds_Override = -1.0f;
            }
        }



        public override void Update( float fDeltaTime )
        {
            if ( m_bInitialized )
            {
                // Divides by the game day length, so Initialize must have run first; the
                // m_bInitialized check guarantees that.
                float fNumGameSecondsInRealSecond = (float)sc_iNumRealSecondsInRealDay / m_iNumRealSecondsInGameDay;
                float fGameTimeDelta_s            = fDeltaTime * fNumGameSecondsInRealSecond;

                m_dGameTimeInSeconds      += fGameTimeDelta_s;
                m_fGameTimeOfDayInSeconds += fGameTimeDelta_s;

                // Only an increased debug offset is applied, converted from real seconds to game
                // seconds; a decreased one is ignored, and the cache is left at the old value.
                if ( TimeManager.Get.GetDebugTimeOffset() > m_iCachedTimeOffset )
                {
                    fGameTimeDelta_s = ( TimeManager.Get.GetDebugTimeOffset() - m_iCachedTimeOffset ) * fNumGameSecondsInRealSecond;

                    m_dGameTimeInSeconds      += fGameTimeDelta_s;
                    m_fGameTimeOfDayInSeconds += fGameTimeDelta_s;

                    m_iCachedTimeOffset = TimeManager.Get.GetDebugTimeOffset();
                }

                // Keeps the time of day below 86,400; a loop rather than a single subtraction
                // covers a large debug offset jump spanning several days.
                while ( m_fGameTimeOfDayInSeconds >= sc_iNumRealSecondsInRealDay )
                {
                    m_fGameTimeOfDayInSeconds -= sc_iNumRealSecondsInRealDay;
                }
            }
        }
    }

}
