/*
 * Gives a tk2d button animated press feedback. It hooks the button's down, up and click events.
 * Each one scales the button's Normal visual, plus a set of keyed content transforms, over time
 * using timings and curve names from a JSON config. Before starting its own handler coroutine,
 * each event stops the coroutines tracked under this helper's context string, so a later event
 * cuts into an earlier animation. Up and click scale everything back to the scales captured at
 * construction. Destroy unhooks the events and stops the tracked coroutines, after which simulated
 * events do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
    public class AnimatedButtonHelper : IDestroyable
    {
        /// <summary>
        /// Config_Button drives the button's Normal visual. Configs_Extra is indexed by each
        /// content key, so every key in the content dictionary needs an entry here or the handlers
        /// throw KeyNotFoundException.
        /// </summary>
        public class JSON_Config : JSON_Base
        {
            public class JSON_AnimConfig : JSON_Base
            {
                /// <summary>
                /// Down_EndScale is the only configured target scale; up and click return to the
                /// scales captured in the constructor.
                /// </summary>
                public float Down_EndScale;
                public float Down_Time;
                /// <summary>
                /// Curve fields are names resolved through InspectorTuning when an animation
                /// starts; if no curve comes back, progress is used unshaped.
                /// </summary>
                public string Down_Curve;
                public float Up_Time;
                public string Up_Curve;
                public float Click_Time;
                public string Click_Curve;
            }

            public JSON_AnimConfig Config_Button;
            public Dictionary<string, JSON_AnimConfig> Configs_Extra;
        }

        /// <summary>
        /// The content dictionary is kept by reference and Destroy clears it, so a caller sharing
        /// that dictionary sees it emptied.
        /// </summary>
        public AnimatedButtonHelper(Button pButton, Dictionary<string, Transform> dct_strKey_to_pContentTransform, JSON_Config pConfig, ICoroutineTrackable pCoroutineTrackingGC, bool bUseUnscaledDeltaTime = false)
        {
            // The static counter gives each helper its own context string, e.g. the third helper
            // built uses "AnimatedButton_2", so one helper's context-wide stop does not reach
            // another helper's animations.
            m_iUniqueHelperIndex = s_iNextUniqueHelperIndex++;
            m_strCoroutineContext = "AnimatedButton_" + m_iUniqueHelperIndex;
            m_bUseUnscaledDeltaTime = bUseUnscaledDeltaTime;
            m_pButton = pButton;
            m_dct_strKey_to_pContentTransform = dct_strKey_to_pContentTransform;
            m_pConfig = pConfig;
            m_pCoroutineTrackingGC = pCoroutineTrackingGC;

            // Only the X scale is recorded, and the animations write that one value to both X and
            // Y, so content is treated as uniformly scaled. Capture happens once here, so content
            // must be at rest when the helper is built.
            foreach (KeyValuePair<string, Transform> pPair in m_dct_strKey_to_pContentTransform)
            {
                m_dct_strKey_to_fInitialContentScale.Add(pPair.Key, pPair.Value.GetScaleX());
            }

            // Rest scale of the button visual, the target of every up and click animation.
            m_fInitialButtonScale = pButton.Normal.transform.GetScaleX();

            m_pButton.GetComponent<tk2dUIItem>().OnDownUIItem += OnDown;
            m_pButton.GetComponent<tk2dUIItem>().OnUpUIItem += OnUp;
            m_pButton.GetComponent<tk2dUIItem>().OnClickUIItem += OnClick;
        }

        /// <summary>
        /// Expects to run once, since it nulls the button and tracker that it reads first.
        /// </summary>
        public void Destroy()
        {
            m_pButton.GetComponent<tk2dUIItem>().OnDownUIItem -= OnDown;
            m_pButton.GetComponent<tk2dUIItem>().OnUpUIItem -= OnUp;
            m_pButton.GetComponent<tk2dUIItem>().OnClickUIItem -= OnClick;

            m_pButton = null;
            m_dct_strKey_to_pContentTransform.Clear();
            m_pCoroutineTrackingGC.StopAllTrackedCoroutinesForContext(m_strCoroutineContext);
            m_pCoroutineTrackingGC = null;
        }

        /// <summary>
        /// True from the end of a completed down animation until an up or click animation
        /// completes; false while the down animation itself is still running.
        /// </summary>
        public bool IsAnimating()
        {
            return m_bIsAnimating;
        }

        /// <summary>
        /// These take the same path as real input, including the ResponseEnabled gate, and pass a
        /// null item, which the handlers never read.
        /// </summary>
        public void SimulateOnDown()
        {
            OnDown(null);
        }

        public void SimulateOnUp()
        {
            OnUp(null);
        }

        public void SimulateOnClick()
        {
            OnClick(null);
        }

        private void OnDown(tk2dUIItem pItem)
        {
            // Input is dropped while responses are disabled. After Destroy the button is null, so
            // this check is skipped and the tracker null check below blocks the event instead.
            if (m_pButton != null && !m_pButton.ResponseEnabled)
            { return; }

            if (m_pCoroutineTrackingGC != null)
            {
                // Stopping first lets a new press cut into any running up or click animation; the
                // new one then starts from whatever scale that left.
                m_pCoroutineTrackingGC.StopAllTrackedCoroutinesForContext(m_strCoroutineContext);
                RALREVANEngine.Get.StartCoroutine(m_pCoroutineTrackingGC.TrackCoroutine(HandleDown(), m_strCoroutineContext));
            }
        }

        private void OnUp(tk2dUIItem pItem)
        {
            if (m_pButton != null && !m_pButton.ResponseEnabled)
            { return; }

            if (m_pCoroutineTrackingGC != null)
            {
                m_pCoroutineTrackingGC.StopAllTrackedCoroutinesForContext(m_strCoroutineContext);
                RALREVANEngine.Get.StartCoroutine(m_pCoroutineTrackingGC.TrackCoroutine(HandleUp(), m_strCoroutineContext));
            }
        }

        private void OnClick(tk2dUIItem pItem)
        {
            if (m_pButton != null && !m_pButton.ResponseEnabled)
            { return; }

            if (m_pCoroutineTrackingGC != null)
            {
                m_pCoroutineTrackingGC.StopAllTrackedCoroutinesForContext(m_strCoroutineContext);
                RALREVANEngine.Get.StartCoroutine(m_pCoroutineTrackingGC.TrackCoroutine(HandleClick(), m_strCoroutineContext));
            }
        }

        private IEnumerator HandleDown()
        {
            Dictionary<string, Coroutine> dct_strKey_to_pCoroutine = new Dictionary<string, Coroutine>();
            // Each content transform scales from its captured initial value toward Down_EndScale.
            // If a previous down has completed and no up has followed, the target is the content's
            // current scale instead.
            foreach (KeyValuePair<string, Transform> pPair in m_dct_strKey_to_pContentTransform)
            {dct_strKey_to_pCoroutine.Add(pPair.Key, RALREVANEngine.Get.StartCoroutine(m_pCoroutineTrackingGC.TrackCoroutine(ScaleTransforms(m_dct_strKey_to_fInitialContentScale[pPair.Key], m_bIsAnimating ? pPair.Value.GetScaleX() : m_pConfig.Configs_Extra[pPair.Key].Down_EndScale, m_pConfig.Configs_Extra[pPair.Key].Down_Time, m_pConfig.Configs_Extra[pPair.Key].Down_Curve, pPair.Value), m_strCoroutineContext)));}

            // The button grows from its current scale.
            yield return m_pButton.StartCoroutine(m_pCoroutineTrackingGC.TrackCoroutine(ScaleTransforms(m_pButton.Normal.transform.GetScaleX(), m_pConfig.Config_Button.Down_EndScale, m_pConfig.Config_Button.Down_Time, m_pConfig.Config_Button.Down_Curve, m_pButton.Normal.transform), m_strCoroutineContext));

            foreach (KeyValuePair<string, Coroutine> pPair in dct_strKey_to_pCoroutine)
            {m_pButton.StopCoroutine(pPair.Value);}

            // Reached only if the button's scaling runs to its end without this coroutine being
            // stopped by another event.
            m_bIsAnimating = true;
        }

        private IEnumerator HandleUp()
        {
            Dictionary<string, Coroutine> dct_strKey_to_pCoroutine = new Dictionary<string, Coroutine>();
            // Up eases content and button from their current scales back to the initial ones, so a
            // release in mid-press starts from wherever the press had reached.
            foreach (KeyValuePair<string, Transform> pPair in m_dct_strKey_to_pContentTransform)
            {dct_strKey_to_pCoroutine.Add(pPair.Key, RALREVANEngine.Get.StartCoroutine(m_pCoroutineTrackingGC.TrackCoroutine(ScaleTransforms(pPair.Value.GetScaleX(), m_dct_strKey_to_fInitialContentScale[pPair.Key], m_pConfig.Configs_Extra[pPair.Key].Up_Time, m_pConfig.Configs_Extra[pPair.Key].Up_Curve, pPair.Value), m_strCoroutineContext)));}

            yield return m_pButton.StartCoroutine(m_pCoroutineTrackingGC.TrackCoroutine(ScaleTransforms(m_pButton.Normal.transform.GetScaleX(), m_fInitialButtonScale, m_pConfig.Config_Button.Up_Time, m_pConfig.Config_Button.Up_Curve, m_pButton.Normal.transform), m_strCoroutineContext));

            foreach (KeyValuePair<string, Coroutine> pPair in dct_strKey_to_pCoroutine)
            {m_pButton.StopCoroutine(pPair.Value);}

            m_bIsAnimating = false;
        }

        /// <summary>
        /// Same as HandleUp but with the Click timings and curves; it also ends by clearing the
        /// animating flag.
        /// </summary>
        private IEnumerator HandleClick()
        {
            Dictionary<string, Coroutine> dct_strKey_to_pCoroutine = new Dictionary<string, Coroutine>();
            foreach (KeyValuePair<string, Transform> pPair in m_dct_strKey_to_pContentTransform)
            {dct_strKey_to_pCoroutine.Add(pPair.Key, RALREVANEngine.Get.StartCoroutine(m_pCoroutineTrackingGC.TrackCoroutine(ScaleTransforms(pPair.Value.GetScaleX(), m_dct_strKey_to_fInitialContentScale[pPair.Key], m_pConfig.Configs_Extra[pPair.Key].Click_Time, m_pConfig.Configs_Extra[pPair.Key].Click_Curve, pPair.Value), m_strCoroutineContext)));}

            yield return m_pButton.StartCoroutine(m_pCoroutineTrackingGC.TrackCoroutine(ScaleTransforms(m_pButton.Normal.transform.GetScaleX(), m_fInitialButtonScale, m_pConfig.Config_Button.Click_Time, m_pConfig.Config_Button.Click_Curve, m_pButton.Normal.transform), m_strCoroutineContext));

            foreach (KeyValuePair<string, Coroutine> pPair in dct_strKey_to_pCoroutine)
            {m_pButton.StopCoroutine(pPair.Value);}

            m_bIsAnimating = false;
        }

        /// <summary>
        /// The do-while applies at least one step, so even a zero duration writes one frame of
        /// scale. Each frame advances the progressor by scaled or unscaled delta, as chosen in the
        /// constructor. It then reshapes progress through the curve if one was found and writes the
        /// interpolated scale to X and Y of every given transform.
        /// </summary>
        private IEnumerator ScaleTransforms(float fStartScale, float fEndScale, float fDuration, string strCurveContext, params Transform[] ary_Transforms)
        {
            AnimationCurve pCurve = InspectorTuning.Get.GetCurve(strCurveContext);
            Progressor_0to1 pProg = new Progressor_0to1(fDuration);
            do
            {
                float fDeltaTime = (m_bUseUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime);
                pProg.Update(fDeltaTime);
                float fProg = pProg.Progress;
                if (pCurve != null)
                {
                    fProg = pCurve.Evaluate(fProg);
                }

                float fScale = Math.GetInterpolatedValue(fStartScale, fEndScale, fProg, false);
                foreach (Transform pTransform in ary_Transforms)
                {pTransform.SetScaleXY(fScale);}

                yield return CoroutineCaches.NextFrame;
            }
            while (!pProg.Finished);

            yield break;
        }

        private static int s_iNextUniqueHelperIndex;

        private int m_iUniqueHelperIndex;
        private string m_strCoroutineContext;
        private bool m_bUseUnscaledDeltaTime;

        private Button m_pButton;
        /// <summary>
        /// Shared by all three handlers, so it reflects whichever animation last completed.
        /// </summary>
        private bool m_bIsAnimating;
        private Dictionary<string, Transform> m_dct_strKey_to_pContentTransform;
        /// <summary>
        /// Keyed the same way as the content dictionary.
        /// </summary>
        private Dictionary<string, float> m_dct_strKey_to_fInitialContentScale = new Dictionary<string, float>();
        private float m_fInitialButtonScale;

        private ICoroutineTrackable m_pCoroutineTrackingGC;
        private JSON_Config m_pConfig;
    }
}
