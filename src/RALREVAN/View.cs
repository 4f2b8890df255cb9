/*
 * Abstract base that gives a view a lazily created CoroutineTrackerGroup. All three coroutine
 * methods create the group on first use and then forward to it, and Destroy does nothing unless a
 * subclass overrides it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RALREVAN
{
    public abstract class View : ICoroutineTrackable, IDestroyable
    {
        protected View()
        {

        }

        public virtual void Destroy()
        {

        }

        public IEnumerator TrackCoroutine(IEnumerator coroutine, string strContext = "")
        {
            m_pCoroutineTrackerGroup = m_pCoroutineTrackerGroup ?? new CoroutineTrackerGroup();
            return m_pCoroutineTrackerGroup.TrackCoroutine(coroutine, strContext);
        }

        public void StopAllTrackedCoroutines()
        {
            // Creating the group here as well lets a stop call come before anything was tracked
            // without hitting a null reference.
            m_pCoroutineTrackerGroup = m_pCoroutineTrackerGroup ?? new CoroutineTrackerGroup();
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutines();
        }

        public void StopAllTrackedCoroutinesForContext(string strContext)
        {
            m_pCoroutineTrackerGroup = m_pCoroutineTrackerGroup ?? new CoroutineTrackerGroup();
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutinesForContext(strContext);
        }

        CoroutineTrackerGroup m_pCoroutineTrackerGroup;
    }
    
}
