/*
 * Plays a one-shot scale and position animation on a transform, driven by named curves and
 * durations from a config object. RunAnimation captures the transform's current scale and position
 * as the base. Each Update advances a timer, samples every configured curve at the normalized time
 * and writes the results back to the transform. Once the timer has passed all four durations, or
 * when EndAnimation or Destroy is called, the captured base values are written back. The transform
 * therefore returns to its rest pose instead of keeping the curve's final value.
 */
using UnityEngine;
using RALREVAN.Util;
using RALREVAN.WB;
using AnimationCurve = UnityEngine.AnimationCurve;

namespace RALREVAN.WB2D
{
    public class AnimatedViewHelper : IDestroyable
    {
        private Transform m_pViewTransform;
        private JSON_Tuning_WB2D.JSON_AnimatedViewConfig m_pConfig;
        private float m_fTimer;
        /// <summary>
        /// Captured once per RunAnimation; every Update builds its values from these, and
        /// EndAnimation restores them.
        /// </summary>
        private Vector2 m_vStartPosition;
        private Vector2 m_vStartScale;
        /// <summary>
        /// When false, position is neither animated nor restored, and only scale is touched.
        /// </summary>
        private bool m_bSetPosition;

        public AnimatedViewHelper(Transform pViewTransform, bool bSetPosition = true)
        {
            m_pViewTransform = pViewTransform;
            m_bSetPosition = bSetPosition;
        }

        public void RunAnimation(JSON_Tuning_WB2D.JSON_AnimatedViewConfig pConfig)
        {
            // Ending first puts the transform back at its base, so a restart in the middle of an
            // animation captures the rest pose rather than a half-animated frame.
            EndAnimation();
            m_pConfig = pConfig;
            m_fTimer = 0.0f;
            m_vStartPosition = m_pViewTransform.GetLocalPositionXY();
            m_vStartScale = m_pViewTransform.GetScaleXY();
        }

        public void EndAnimation()
        {
            if(IsRunning())
            {
                m_pConfig = null;
                m_fTimer = 0.0f;
                if(m_bSetPosition)
                {
                    m_pViewTransform.SetPositionXY(m_vStartPosition);
                }
                m_pViewTransform.SetScaleXY(m_vStartScale);
            }
        }

        public bool IsRunning()
        {
            // A null config passed to RunAnimation therefore leaves the helper stopped, and Update
            // does nothing.
            return m_pConfig != null;
        }

        public void Update(float fDeltaTime)
        {
            if(IsRunning())
            {
                m_fTimer += fDeltaTime;

                // A scale axis whose curve name is null or empty keeps the captured start value
                // for that axis.
                Vector2 vTempScale = m_vStartScale;

                if(!string.IsNullOrEmpty(m_pConfig.Curve_Scale_X))
                {
                    // Absolute mode uses the curve value as the scale itself; relative mode
                    // multiplies it by the start scale. For example, with a curve value of 1.2 and
                    // a start scale of 2, absolute gives 1.2 and relative gives 2.4.
                    if(!m_pConfig.Relative_Scale)
                    {
                        vTempScale.x = GetCurveValue(m_pConfig.Time_Scale_X, m_pConfig.Curve_Scale_X);
                    }
                    else
                    {
                        vTempScale.x = GetCurveValue(m_pConfig.Time_Scale_X, m_pConfig.Curve_Scale_X) * m_vStartScale.x;
                    }
                }

                if(!string.IsNullOrEmpty(m_pConfig.Curve_Scale_Y))
                {
                    if(!m_pConfig.Relative_Scale)
                    {
                        vTempScale.y = GetCurveValue(m_pConfig.Time_Scale_Y, m_pConfig.Curve_Scale_Y);
                    }
                    else
                    {
                        vTempScale.y = GetCurveValue(m_pConfig.Time_Scale_Y, m_pConfig.Curve_Scale_Y) * m_vStartScale.y;
                    }
                }
                
                m_pViewTransform.SetScaleXY(vTempScale);

                if(m_bSetPosition)
                {
                    Vector2 vTempPosition = m_vStartPosition;

                    if(!string.IsNullOrEmpty(m_pConfig.Curve_Translate_X))
                    {
                        float fCurveVal = GetCurveValue(m_pConfig.Time_Translate_X, m_pConfig.Curve_Translate_X);
                        // Curve values are offsets in the curve's own units, converted by the
                        // world scale factor and added to the start position.
                        vTempPosition.x += fCurveVal * JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x;
                    }

                    if(!string.IsNullOrEmpty(m_pConfig.Curve_Translate_Y))
                    {
                        // The Y curve is negated, so a positive curve value of 0.5 moves the view
                        // down by 0.5 times the Y scale factor.
                        float fCurveVal = -GetCurveValue(m_pConfig.Time_Translate_Y, m_pConfig.Curve_Translate_Y);
                        vTempPosition.y += fCurveVal * JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.y;
                    }

                    m_pViewTransform.SetPositionXY(vTempPosition);
                }
                

                // The check runs after the frame is applied, so the last sampled pose is written
                // and then replaced by the base pose in the same Update.
                if(IsFinished())
                {
                    EndAnimation();
                }
            }
        }

        public void Destroy()
        {
            // Restores the base pose before the transform reference is dropped; RunAnimation must
            // not be called afterwards, because it reads from the transform.
            EndAnimation();
            m_pViewTransform = null;
        }

        public void ShouldSetPosition(bool bShouldSetPos)
        {
            // Changing this during an animation also decides whether EndAnimation restores the
            // position.
            m_bSetPosition = bShouldSetPos;
        }
        // Private -------------------

        private float GetCurveValue(float fTime, string strCurve)
        {
            // The timer is normalized per channel and clamped to 0..1, so the curve holds its end
            // value once that channel's time has passed. For example, a timer of 0.25 with a
            // duration of 0.5 samples the curve at 0.5.
            float fUnitTimer = m_fTimer / fTime;
            fUnitTimer = Mathf.Clamp01(fUnitTimer);

            AnimationCurve kCurvePrefab = InspectorTuning.Get.GetCurve(strCurve);
            return kCurvePrefab.Evaluate(fUnitTimer);
        }

        private bool IsFinished()
        {
            // All four durations are compared, including those of channels with no curve name, so
            // an unused channel's duration can still lengthen the animation.
            if(m_fTimer < m_pConfig.Time_Scale_X)
            {
                return false;
            }

            if(m_fTimer < m_pConfig.Time_Scale_Y)
            {
                return false;
            }

            if(m_fTimer < m_pConfig.Time_Translate_X)
            {
                return false;
            }

            if(m_fTimer < m_pConfig.Time_Translate_Y)
            {
                return false;
            }

            return true;
        }
    }
}
