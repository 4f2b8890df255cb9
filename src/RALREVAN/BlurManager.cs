/*
 * Drives camera blur by animating a DepthOfField focal length and a BlurOptimized blur size
 * between a resting value and a maximum. Initialize finds the first camera carrying each effect
 * and records its current value as the resting minimum. PushEnableBlur and PopEnableBlur keep a
 * count so nested callers share one blur: every push animates toward the maximum, and only the pop
 * that brings the count to zero animates back and turns the effects off. Animations are tracked
 * coroutines, and a push, or the pop that reaches zero, cancels the ones running so two
 * transitions never fight over the same value.
 */
using RALREVAN.Util;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections;

namespace RALREVAN
{
    public class BlurManager : GameComponent
    {
        #region Fields
        private static BlurManager s_instance = null;

        private DepthOfField m_pDepthOfField = null;
        private BlurOptimized m_pBlurOptimized = null;

        /// <summary>
        /// Number of outstanding pushes; never held below zero.
        /// </summary>
        private int m_iNumEnables = 0;

        private float m_fMinFocalLengthForDepthOfFieldEffect = 0.0f;
        private float m_fMaxFocalLengthForDepthOfFieldEffect = 0.0f;

        private float m_fMinBlurSizeForOptimizedBlur = 0.0f;
        private float m_fMaxBlurSizeForOptimizedBlur = 0.0f;
        #endregion //Fields
        #region Constructors
        public BlurManager()
            : base()
        {
            s_instance = this;
        }

        #endregion //Constructors
        #region Destructors
        ~BlurManager()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        #endregion //Destructors
        #region Properties
        public static BlurManager Get
        {
            get
            {
                return s_instance;
            }
        }

        #endregion //Properties
        #region Functions
        #region Interface
        /// <summary>
        /// A negative maximum skips that effect, leaving its component null so later calls ignore
        /// it. The minimum is the effect's value at the time of this call, so it should run while
        /// the effect is at rest.
        /// </summary>
        public void Initialize(float fMaxFocalLengthForDepthOfFieldEffect = -1.0f, float fMaxBlurSizeForOptimizedBlur = -1.0f)
        {
            m_fMaxFocalLengthForDepthOfFieldEffect = fMaxFocalLengthForDepthOfFieldEffect;
            if (m_fMaxFocalLengthForDepthOfFieldEffect >= 0.0f)
            {
                // Only the first camera that has the component is used.
                for (int i = 0, iCount = Camera.allCamerasCount; i < iCount; ++i)
                {
                    Camera pCam = Camera.allCameras[i];
                    m_pDepthOfField = pCam.GetComponent<DepthOfField>();
                    if (m_pDepthOfField != null)
                    {
                        m_fMinFocalLengthForDepthOfFieldEffect = m_pDepthOfField.focalLength;
                        break;
                    }
                }
            }

            m_fMaxBlurSizeForOptimizedBlur = fMaxBlurSizeForOptimizedBlur;
            if (m_fMaxBlurSizeForOptimizedBlur >= 0.0f)
            {
                for (int i = 0, iCount = Camera.allCamerasCount; i < iCount; ++i)
                {
                    Camera pCam = Camera.allCameras[i];
                    m_pBlurOptimized = pCam.GetComponent<BlurOptimized>();
                    if (m_pBlurOptimized != null)
                    {
                        m_fMinBlurSizeForOptimizedBlur = m_pBlurOptimized.blurSize;
                        break;
                    }
                }
            }
        }

        public void PushEnableBlur(float fTime = 0.0f)
        {
            // Cancels a disable still in progress so the enable starts from the current partial
            // value.
            StopAllTrackedCoroutines();

            ++m_iNumEnables;

            if (m_pDepthOfField != null)
            {
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.EnableDepthOfField(fTime)));
            }

            if (m_pBlurOptimized != null)
            {
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.EnableBlurOptimized(fTime)));
            }
        }

        /// <summary>
        /// Pops past zero are clamped back to zero without starting any animation.
        /// </summary>
        public void PopEnableBlur(float fTime = 0.0f)
        {
            --m_iNumEnables;

            if (m_iNumEnables == 0)
            {
                StopAllTrackedCoroutines();

                if (m_pDepthOfField != null)
                {
                    RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.DisableDepthOfField(fTime)));
                }

                if (m_pBlurOptimized != null)
                {
                    RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.DisableBlurOptimized(fTime)));
                }
            }
            else if (m_iNumEnables < 0)
            {
                m_iNumEnables = 0;
            }
        }

        /// <summary>
        /// Resets the count and takes both effects straight to their minimum with a zero transition
        /// time.
        /// </summary>
        public void ShutdownBlur()
        {
            m_iNumEnables = 0;

            if (m_pDepthOfField != null)
            {
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.DisableDepthOfField(0.0f)));
            }

            if (m_pBlurOptimized != null)
            {
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.DisableBlurOptimized(0.0f)));
            }
        }
        #endregion //Interface
        #region Helpers
        /// <summary>
        /// Uses unscaled time, so the blur still animates while the game's time scale is zero.
        /// </summary>
        private IEnumerator EnableDepthOfField(float fTransitionTime = 0.0f)
        {
            m_pDepthOfField.enabled = true;
            float fStartFocalLength = m_pDepthOfField.focalLength;
            // The time is scaled by the distance still to travel. Example: fTransitionTime 1, min
            // 2, max 10, current focal length 6 gives 1 × (10 − 6) / (10 − 2) = 0.5 seconds.
            fTransitionTime = fTransitionTime * (m_fMaxFocalLengthForDepthOfFieldEffect - fStartFocalLength) / (m_fMaxFocalLengthForDepthOfFieldEffect - m_fMinFocalLengthForDepthOfFieldEffect);

            Progressor_0to1 pProg = new Progressor_0to1(fTransitionTime);
            while (!pProg.Finished)
            {
                pProg.Update(Time.unscaledDeltaTime);
                m_pDepthOfField.focalLength = Math.GetInterpolatedValue(fStartFocalLength, m_fMaxFocalLengthForDepthOfFieldEffect, pProg.Progress);

                yield return CoroutineCaches.NextFrame;
            }
        }

        private IEnumerator DisableDepthOfField(float fTransitionTime = 0.0f)
        {
            float fStartFocalLength = m_pDepthOfField.focalLength;
            // Scaled by the distance back to the minimum. Example: from 6 with min 2 and max 10
            // the time is 1 × (6 − 2) / 8 = 0.5 seconds.
            fTransitionTime = fTransitionTime * (fStartFocalLength - m_fMinFocalLengthForDepthOfFieldEffect) / (m_fMaxFocalLengthForDepthOfFieldEffect - m_fMinFocalLengthForDepthOfFieldEffect);

            Progressor_0to1 pProg = new Progressor_0to1(fTransitionTime);
            while (!pProg.Finished)
            {
                pProg.Update(Time.unscaledDeltaTime);
                m_pDepthOfField.focalLength = Math.GetInterpolatedValue(fStartFocalLength, m_fMinFocalLengthForDepthOfFieldEffect, pProg.Progress);
                // The effect is switched off only once progress reaches exactly 1, after the focal
                // length has been set to the minimum.
                if (pProg.Progress == 1.0f)
                {
                    m_pDepthOfField.enabled = false;
                    yield break;
                }
                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// On a low-end device this does nothing, so the blur stays at its current state.
        /// </summary>
        private IEnumerator EnableBlurOptimized(float fTransitionTime = 0.0f)
        {
            if (!GameLogic.Get.IsLowEndDevice())
            {
                m_pBlurOptimized.enabled = true;
                float fStartBlurSize = m_pBlurOptimized.blurSize;
                // Same distance-based scaling as the depth-of-field enable, applied to blur size.
                fTransitionTime = fTransitionTime * (m_fMaxBlurSizeForOptimizedBlur - fStartBlurSize) / (m_fMaxBlurSizeForOptimizedBlur - m_fMinBlurSizeForOptimizedBlur);

                Progressor_0to1 pProg = new Progressor_0to1(fTransitionTime);
                while (!pProg.Finished)
                {
                    pProg.Update(Time.unscaledDeltaTime);
                    float fBlurSize = Math.GetInterpolatedValue(fStartBlurSize, m_fMaxBlurSizeForOptimizedBlur, pProg.Progress);
                    m_pBlurOptimized.blurSize = fBlurSize;

                    yield return CoroutineCaches.NextFrame;
                }
            }
        }

        /// <summary>
        /// Also skipped on a low-end device, leaving the blur as it was.
        /// </summary>
        private IEnumerator DisableBlurOptimized(float fTransitionTime = 0.0f)
        {
            if (!GameLogic.Get.IsLowEndDevice())
            {
                float fStartBlurSize = m_pBlurOptimized.blurSize;
                fTransitionTime = fTransitionTime * (fStartBlurSize - m_fMinBlurSizeForOptimizedBlur) / (m_fMaxBlurSizeForOptimizedBlur - m_fMinBlurSizeForOptimizedBlur);

                Progressor_0to1 pProg = new Progressor_0to1(fTransitionTime);
                while (!pProg.Finished)
                {
                    pProg.Update(Time.unscaledDeltaTime);
                    float fBlurSize = Math.GetInterpolatedValue(fStartBlurSize, m_fMinBlurSizeForOptimizedBlur, pProg.Progress);
                    m_pBlurOptimized.blurSize = fBlurSize;
                    // As with depth of field, the component is disabled only after the blur size
                    // reaches the minimum.
                    if (pProg.Progress == 1.0f)
                    {
                        m_pBlurOptimized.enabled = false;
                        yield break;
                    }
                    yield return CoroutineCaches.NextFrame;
                }
            }
        }
        #endregion //Helpers
        #endregion //Functions
    }
}
