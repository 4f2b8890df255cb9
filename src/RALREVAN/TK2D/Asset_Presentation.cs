/*
 * Replays a scaling curve on one transform: once in the constructor, then again each time Update
 * accumulates Time_Interval seconds. Each replay passes the previous curve enumerator to
 * SafeStopCoroutine before starting a new one on the engine, tracked in this instance's own
 * tracker group. That group is also exposed to callers through the coroutine-tracking methods, and
 * Destroy stops all tracked coroutines plus the current curve.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
	public class Asset_Presentation : ICoroutineTrackable, IDestroyable
	{
        public Asset_Presentation(JSON_Tuning_TK2D.JSON_AssetPresentation pConfig, Transform pTransform)
        {
            m_pConfig = pConfig;
            m_fTime = 0f;
            m_pTransform = pTransform;
            ScaleAnimationCurve();
        }

        public void Update(float fDeltaTime)
        {
            m_fTime += fDeltaTime;

            // Overshoot is discarded, not carried over: with Time_Interval 2 and 0.3 s frames, the
            // replay fires at about 2.1 s and the next count restarts from zero.
            if (m_fTime >= m_pConfig.Time_Interval)
            {
                m_fTime = 0f;
                ScaleAnimationCurve();
            }
        }

        public void Destroy()
        {
            StopAllTrackedCoroutines();
            RALREVANEngine.Get.SafeStopCoroutine(ref m_corScaleAnimation);
        }

        public IEnumerator TrackCoroutine(IEnumerator coroutine, string strContext = "")
        {
            return m_pCoroutineTrackerGroup.TrackCoroutine(coroutine, strContext);
        }

        public void StopAllTrackedCoroutines()
        {
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutines();
        }

        public void StopAllTrackedCoroutinesForContext(string strContext)
        {
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutinesForContext(strContext);
        }

        /// <summary>
        /// The stored enumerator is handed to SafeStopCoroutine before it is replaced, so an
        /// interval shorter than Scale_Time cuts into the running curve rather than stacking a
        /// second one.
        /// </summary>
        private void ScaleAnimationCurve()
        {
            RALREVANEngine.Get.SafeStopCoroutine(ref m_corScaleAnimation);
            m_corScaleAnimation = Utility.RunScalingAnimationCurve(m_pConfig.Scale_Time, InspectorTuning.Get.GetCurve(m_pConfig.Scale_Curve), m_pTransform);
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_corScaleAnimation));
        }

        private CoroutineTrackerGroup m_pCoroutineTrackerGroup = new CoroutineTrackerGroup();

        private JSON_Tuning_TK2D.JSON_AssetPresentation m_pConfig;
        private IEnumerator m_corScaleAnimation;
        private float m_fTime;
        private Transform m_pTransform;

	}

}
