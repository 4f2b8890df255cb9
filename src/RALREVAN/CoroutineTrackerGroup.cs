using System.Collections;
using System.Collections.Generic;


// ////////////////////////////////////////////////////////////////////////////
namespace RALREVAN
{
    // This class wraps a coroutine in an enumeration and tracks its locally.
    // The purpose of this is so that we can easily choose to stop all tracked
    // coroutines, instead of always preserving a separate enumeration per coroutine.
    // Also, we don't have to save coroutine pointers in our business logic,
    // just simply storing information about it in this tracker,
    // to allow us to stop it's execution later.
    public class CoroutineTrackerGroup
    {
        public class CoroutineTracker
        {
            public IEnumerator pCoroutineEnumerator;
            public bool bCanceled;
            public string strContext;


            public CoroutineTracker(string _strContext = "")
            {
                strContext = _strContext;
            }
        }


        /// <summary>
        /// Trackers grouped by context string; an empty context is a valid key.
        /// </summary>
        private Dictionary<string, List<CoroutineTracker>> m_dct_strContext_to_lst_pCoroutineTrackers = new Dictionary<string, List<CoroutineTracker>>();


        public CoroutineTrackerGroup()
        {
        }


        // Requirement of tracking coroutine: we need all coroutines yielded for completion to
        // be enumerated conditionally (i.e. not using only default coroutine syntax).
        // MoveNext() will progress the current value & compute the next yield command.
        //
        // Example of old coroutine code:
        // void Function()
        // {
        //     StartCoroutine(Logic());
        // }
        // IEnumerator Logic()
        // {
        //     yield return new WaitForSeconds(3.0f);
        //     Debug.Log("You finished!");
        // }
        //
        // Example of tracked coroutines:
        // void Function()
        // {
        //     IEnumerator pTrackableCoroutine = Logic();
        //     StartCoroutine(pTrackedCoroutineGroupName.TrackCoroutine(pTrackableCoroutine));
        // }
        // IEnumerator Logic()
        // {
        //     yield return new WaitForSeconds(3.0f);
        //     Debug.Log("You finished!");
        // }
        public IEnumerator TrackCoroutine(IEnumerator coroutine, string strContext="")
        {
            // The wrapper, not the inner coroutine, must be passed to StartCoroutine, since
            // cancellation is checked here each step.
            CoroutineTracker pTracker = new CoroutineTracker(strContext);
            pTracker.pCoroutineEnumerator = coroutine;


            List<CoroutineTracker> lst_pTrackers = m_dct_strContext_to_lst_pCoroutineTrackers.TryGetValueOrInsertAndReturnNew(strContext);
            lst_pTrackers.Add(pTracker);


            while (true)
            {
                // Canceled trackers exit on their next step without removing themselves; the stop
                // methods clear the lists instead.
                if (pTracker.bCanceled)
                {
                    yield break;
                }
                else if (!coroutine.MoveNext())
                {
                    // We've reached the end of this tracked coroutine!
                    // Remove it from our tracker.
                    lst_pTrackers.Remove(pTracker);


                    // Just as good-practice, let's free up our memory a bit.
                    if (lst_pTrackers.Count == 0)
                    {
                        m_dct_strContext_to_lst_pCoroutineTrackers.Remove(strContext);
                    }

                    yield break;
                }


                // Forwards the inner yield value so Unity waits on it as it would normally.
                yield return coroutine.Current;
            }
        }

        // This does not mean that *EVERY* coroutine is stopped in the entire Engine,
        // but instead that all tracked (and escaped) coroutines within this tracker are stopped.
        public void StopAllTrackedCoroutines()
        {
            foreach (KeyValuePair<string, List<CoroutineTracker>> pContextPair in m_dct_strContext_to_lst_pCoroutineTrackers)
            {
                foreach (CoroutineTracker pTracker in pContextPair.Value)
                {
                    if (!pTracker.bCanceled)
                    {
                        // Passes the inner enumerator, which differs from the wrapper Unity was
                        // given; the bCanceled flag is what ends the wrapper.
                        RALREVANEngine.Get.SafeStopCoroutine(ref pTracker.pCoroutineEnumerator);
                        pTracker.bCanceled = true;
                    }
                }
            }


            // Clearing drops the lists, so finishing coroutines may remove from lists no longer
            // held here.
            m_dct_strContext_to_lst_pCoroutineTrackers.Clear();
        }
        public void StopAllTrackedCoroutinesForContext(string strContext)
        {
            List<CoroutineTracker> lst_pTrackers = m_dct_strContext_to_lst_pCoroutineTrackers.TryGetValueOrReturnDefault(strContext);
            if (lst_pTrackers != null)
            {
                foreach (CoroutineTracker pTracker in lst_pTrackers)
                {
                    if (!pTracker.bCanceled)
                    {
                        RALREVANEngine.Get.SafeStopCoroutine(ref pTracker.pCoroutineEnumerator);
                        pTracker.bCanceled = true;
                    }
                }

                // The empty list stays in the dictionary; IsTrackingCoroutines checks counts, not
                // keys, for this reason.
                lst_pTrackers.Clear();
            }
        }


        // Useful method for any entity that needs to verify that it's ok to destroy TrackerGroup
        // The entity can see if it has any coroutines, and then cleanly shut them all down
        //   if it NEEDS to be destroyed immediately
        public bool IsTrackingCoroutines()
        {
            foreach (List<CoroutineTracker> lst_Coroutines in m_dct_strContext_to_lst_pCoroutineTrackers.Values)
            {
                if (lst_Coroutines.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
