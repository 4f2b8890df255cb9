/*
 * Moves a group of resource doobers through a scripted flight. Each doober bursts outward along
 * its own angle, floats in place for a while, and then hands movement back to the doober so that
 * it flies to its destination. The constructor computes each doober's timings, offsets and random
 * float settings from the tuning config, hides its sprite and suspends its animation data updates.
 * Update is then called each frame with the frame's delta time and returns true once the doober
 * manager reports none of them alive.
 */
namespace RALREVAN.TK2D
{
    using System;
    using System.Collections.Generic;
    using Util;
    using UnityEngine;

    /// <summary> Custom doober animation abstract class.</summary>
    public abstract class CustomDooberPresentation : IDestroyable
    {
        public abstract bool Update(float fDeltaTime);
        
        protected CustomDooberPresentation()
        {
        }
        
        public virtual void Destroy()
        {            
        }
    }
    
    /// <summary> Custom doober animation.  Explode with float and seek to its destination.</summary>
    public class CustomDooberPresentation_Explode_Float_Seek : CustomDooberPresentation
    {
        /// <summary>
        /// These are seconds since the first Update, summed from the deltas passed in; each
        /// doober's explosion start time is measured against this value.
        /// </summary>
        private float m_fElapsedTime;
        private JSON_Tuning_TK2D.JSON_CustomDooberPresentation_Explode_Float_Seek m_jConfig;
        private List<DooberInfo> m_lst_pDooberInfos = new List<DooberInfo>();
        
        /// <summary>
        /// Holds per-doober state. Explosion offsets are relative to where the doober stood when
        /// its burst began, and the two Handled flags make the one-time steps run only once.
        /// </summary>
        private class DooberInfo
        {
            public ResourceDoober Doober;
            public Vector2 Pos_Spawn;
            public Vector2 TotalOffset_Explosion;
            /// <summary>
            /// Records how much of TotalOffset_Explosion has already been applied, so each update
            /// translates only the difference.
            /// </summary>
            public Vector2 AppliedOffset_Explosion = Vector2.zero;
            public float Time_StartExplosion;
            public float Time_StartSeekDestination;
            public bool HandledPostExplosion;
            public bool HandledStartSeekDestination;
            
            public float FloatAmplitude;
            public float FloatSpeed;
            public float FloatOffset;
            
            /// <summary>
            /// The constructor solves y = v·t + ½·g·t² for v with t = Duration_ExplosionTravel, so
            /// the vertical offset reaches TotalOffset_Explosion.y exactly at the end. For example,
            /// an offset of 100, gravity of −200 and a duration of 1 give v = (100 + 100) / 1 =
            /// 200.
            /// </summary>
            public float InitialVelocityY;
        }
        
        public CustomDooberPresentation_Explode_Float_Seek(List<ResourceDoober> lst_pDoobers, JSON_Tuning_TK2D.JSON_CustomDooberPresentation_Explode_Float_Seek jConfig)
        {   
            m_jConfig = jConfig;
            
            // Produces one randomized angle in degrees per doober from the doober count and
            // MaxDesiredExplosionAngleDeviance.
            RangeSpacer spacer = new RangeSpacer(lst_pDoobers.Count, m_jConfig.MaxDesiredExplosionAngleDeviance, 
                                                                     true,
                                                                     true);
            float[] f_fAngles = spacer.GetRandomValuesForAllDivisions();
            
            // Calculate the position the group explodes from and the position it will head towards
            GameObject pTempDooberParent = new GameObject();
            // The temporary object is set to (0,0) under the first doober's parent and then moved
            // under the TK2D root. Because SetParent keeps world position by default, its local
            // position becomes that point in the root's space.
            pTempDooberParent.transform.SetParent(lst_pDoobers[0].ParentObject.transform);
            pTempDooberParent.transform.SetPositionXY(0, 0);
            pTempDooberParent.transform.SetParent(MTLTK2D.Get.ParentObject.transform);            
            Vector2 vExplosionSourcePosition = pTempDooberParent.transform.GetLocalPositionXY();
            Vector2 vDestinationPosition = lst_pDoobers[0].GetDestinationScreenLocation();
            MTLTK2D.SafeDestroy(ref pTempDooberParent);                        
            
            // Calculate the duration of a complete trip; used to determine when a doober should stop exploding and move towards its destination
            float fTripDurationPlusDelay = m_jConfig.Duration_ExplosionTravel + m_jConfig.Delay_StartSeekDestination_FirstDoober;
            float fCurrentExplosionDelay = 0.0f;
            // Explosion starts are spaced evenly up to MaxTotalDelay_StartExplosion_FinalDoober.
            // For example, 0.6 s over 4 doobers gives a step of 0.2 s and starts at 0, 0.2, 0.4
            // and 0.6 s.
            float fExplosionDelay = m_jConfig.MaxTotalDelay_StartExplosion_FinalDoober / (lst_pDoobers.Count-1);
            for (int i = 0, iLimit = lst_pDoobers.Count; i < iLimit; i++)
            {
                ResourceDoober pDoober = lst_pDoobers[i];                
                Transform pDooberTransform = pDoober.ParentObject.transform;
                
                DooberInfo pInfo = new DooberInfo();
                pInfo.Doober = pDoober;
                pInfo.Pos_Spawn = pDooberTransform.GetLocalPositionXY();
                
                float fAngle = f_fAngles[i] * Mathf.Deg2Rad;
                
                // Calculate the first third of this doober's trip
                float fTravelDistance = Util.Math.GetRandomValueInRange(m_jConfig.Distance_InitialExplosion_Min.Float, m_jConfig.Distance_InitialExplosion_Max.Float);
                // The burst offset is the unit vector at this doober's angle multiplied by a
                // random distance between the configured minimum and maximum.
                pInfo.TotalOffset_Explosion = new Vector2(Mathf.Cos(fAngle), Mathf.Sin(fAngle)) * fTravelDistance;                                                
                
                // Calculate the second third of this doober's trip
                Vector2 vDestinationAfterExplosion = vExplosionSourcePosition + pInfo.TotalOffset_Explosion;
                Vector2 vDirection = (vDestinationPosition - vDestinationAfterExplosion).normalized;                               
                // The sprite is turned once, toward the destination as seen from the shared source
                // plus this doober's burst offset, and then gets a random spin of up to
                // ±SpinAngle_Variance.
                float fAngleTowardsDestination = Util.Math.ConvertVectorToAngleInDegrees(vDirection) - 90.0f;
                fAngleTowardsDestination += Util.Math.GetRandomValueInRange(-m_jConfig.SpinAngle_Variance, m_jConfig.SpinAngle_Variance);
                pDooberTransform.SetRotation_Degrees(fAngleTowardsDestination);
                
                pDooberTransform.SetScaleXY(m_jConfig.Scale_Doober);
                
                // Suspending the update stops the doober's own animation data from updating while
                // this class moves it; Update resumes it at the doober's seek time.
                pInfo.Doober.SuspendAnimDataUpdate();

                // Start the animation at a random frame
                pInfo.Doober.Sprite.GetAnimator().PlayFromFrame(Util.Math.GetRandomValueInRange(0, pInfo.Doober.Sprite.GetAnimator().CurrentClip.frames.Length - 1)); 
                // Scales the clip rate by a random factor; with an FPS_Variance_Percentage of 0.2
                // the factor lies between 0.8 and 1.2.
                pInfo.Doober.Sprite.GetAnimator().ClipFps *= Util.Math.GetRandomValueInRange(1.0f - m_jConfig.FPS_Variance_Percentage, 1.0f + m_jConfig.FPS_Variance_Percentage);
                pInfo.Doober.Sprite.Hide();                
                
                pInfo.Time_StartExplosion = fCurrentExplosionDelay;
                // Seek times grow by Delay_StartSeekDestination_BetweenDoobers for each doober.
                // For example, with a travel time of 0.5, a first delay of 0.2 and a step of 0.1,
                // doobers seek 0.7, 0.8 and 0.9 s after their own explosion start.
                pInfo.Time_StartSeekDestination = fTripDurationPlusDelay;        
                
                // Vf = Vi + a * t; (Final velocity, initial velocity, gravity, time)
                // Distance Traveled D = ((Vi + Vf) / 2) * t;
                pInfo.InitialVelocityY = (pInfo.TotalOffset_Explosion.y - 0.5f * m_jConfig.Gravity_Explosion.Float * m_jConfig.Duration_ExplosionTravel * m_jConfig.Duration_ExplosionTravel) / m_jConfig.Duration_ExplosionTravel; 

                       
                pInfo.FloatAmplitude = Util.Math.GetRandomValueInRange(m_jConfig.Float_MinAmplitude.Float, m_jConfig.Float_MaxAmplitude.Float);                                
                pInfo.FloatSpeed = Util.Math.GetRandomValueInRange(m_jConfig.Float_MinSpeed, m_jConfig.Float_MaxSpeed);
                // A random phase between 0 and 2π keeps the doobers from bobbing in step.
                pInfo.FloatOffset = Util.Math.GetRandomValueInRange(0.0f, Mathf.PI*2);
                
                m_lst_pDooberInfos.Add(pInfo);
                
                fCurrentExplosionDelay += fExplosionDelay;
                fTripDurationPlusDelay += m_jConfig.Delay_StartSeekDestination_BetweenDoobers;
            }            
        }
        
        public override bool Update(float fDeltaTime)
        {
            m_fElapsedTime += fDeltaTime;
            
            List<DooberInfo> lst_FinishedInfo  = null;
            
            foreach (DooberInfo pDooberInfo in m_lst_pDooberInfos)
            {
                if (ResourceDooberManager.Get.IsDooberStillAlive(pDooberInfo.Doober))
                {
                    float fDeltaTimeSinceStart = m_fElapsedTime - pDooberInfo.Time_StartExplosion;                    
                    
                    if (fDeltaTimeSinceStart >= 0.0f)
                    {
                        pDooberInfo.Doober.Sprite.Show();
                    }
                    
                    float fExplosionRatio = -1.0f;                    
                    fExplosionRatio = Mathf.Min(fDeltaTimeSinceStart / m_jConfig.Duration_ExplosionTravel, 1.0f);                 
                    // Eases the linear ratio. With an Explosion_Exponent of 2, half the travel
                    // time gives 1 − 0.5² = 0.75 of the path, so for exponents above 1 the motion
                    // slows toward the end.
                    fExplosionRatio = 1.0f - Mathf.Pow(1.0f - fExplosionRatio, m_jConfig.Explosion_Exponent);
                    
                    // The eased ratio is exactly 1 once the linear ratio clamps to 1, because 1 −
                    // 0ⁿ is 1 for any positive exponent.
                    if (fExplosionRatio == 1.0f)
                    {
                        if (pDooberInfo.HandledPostExplosion == false)
                        {
                            // One last update at ratio 1 places the doober at its full burst
                            // offset before it starts floating.
                            UpdateDooberPosition(pDooberInfo, fExplosionRatio);
                            pDooberInfo.HandledPostExplosion = true;
                        }
                        
                        if (fDeltaTimeSinceStart >= pDooberInfo.Time_StartSeekDestination)
                        {
                            if (pDooberInfo.HandledStartSeekDestination == false)
                            {
                                // Movement is handed back to the doober, with its flight starting
                                // from wherever the float left it.
                                pDooberInfo.Doober.ResumeAnimDataUpdate();
                                pDooberInfo.Doober.SetFlyingLocation_Start(pDooberInfo.Doober.ParentObject.transform.GetLocalPositionXY());
                                pDooberInfo.Doober.ExpeditePostEjectSettleDelay();
                                pDooberInfo.HandledStartSeekDestination = true;
                            }
                        }
                        // Floating code                        
                        else
                        {     
                            // Only the change in the sine since the last frame is applied, so the
                            // total float movement equals FloatAmplitude times the sine's change
                            // since floating began.
                            float fPreviousFrameAmplitude = Mathf.Sin(pDooberInfo.FloatSpeed * (m_fElapsedTime - fDeltaTime) + pDooberInfo.FloatOffset);
                            float fCurrentFrameAmplitude = Mathf.Sin(pDooberInfo.FloatSpeed * m_fElapsedTime + pDooberInfo.FloatOffset);
                            float fTranslationY = (fCurrentFrameAmplitude - fPreviousFrameAmplitude) * pDooberInfo.FloatAmplitude;
                            
                            pDooberInfo.Doober.ParentObject.transform.TranslateY(fTranslationY);                            
                        }                                                                                                                            
                    }
                    else
                    {                        
                        UpdateDooberPosition(pDooberInfo, fExplosionRatio);                        
                    }
                }
                else
                {
                    // Removal waits until after the loop because a List cannot be changed while
                    // foreach is enumerating it.
                    if (lst_FinishedInfo == null)
                    {
                        lst_FinishedInfo = new List<DooberInfo>();
                    }
                    
                    lst_FinishedInfo.Add(pDooberInfo);                    
                }
            }  
            
            if (lst_FinishedInfo != null)
            {
                foreach (DooberInfo pInfo in lst_FinishedInfo)
                {
                    m_lst_pDooberInfos.Remove(pInfo);
                }
            }
            
            return m_lst_pDooberInfos.Count == 0;
        }
        
        private void UpdateDooberPosition(DooberInfo pDooberInfo, float fExplosionRatio)
        {            
            Vector2 vOffset;
            vOffset.x = pDooberInfo.TotalOffset_Explosion.x * fExplosionRatio;     
            // The eased ratio is turned back into seconds, so y follows the gravity parabola at
            // the eased pace while x moves in proportion to the ratio.
            float fTime = fExplosionRatio * m_jConfig.Duration_ExplosionTravel;
            vOffset.y = pDooberInfo.InitialVelocityY * fTime + 0.5f * m_jConfig.Gravity_Explosion.Float * fTime * fTime; 
            // Only the difference from the last applied offset is translated, so the running total
            // of explosion movement stays equal to vOffset.
            Vector2 vTranslationOffset = vOffset - pDooberInfo.AppliedOffset_Explosion; 
            
            pDooberInfo.Doober.ParentObject.transform.TranslateXY(vTranslationOffset);
            
            pDooberInfo.AppliedOffset_Explosion = vOffset;
        }
    }    
}
