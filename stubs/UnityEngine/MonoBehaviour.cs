// Stand-in for the Unity engine: MonoBehaviour, a script component that receives the lifecycle messages and runs coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> m_lst_pCoroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield now; the frame loop resumes it afterwards.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new System.NullReferenceException("routine is null");
            if (m_pGameObject == null || !m_pGameObject.activeInHierarchy || m_bDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (m_pGameObject == null ? "" : m_pGameObject.name) + "' is inactive!");
                return null;
            }
            return HostLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null)
                return;
            foreach (Coroutine pCoroutine in m_lst_pCoroutines.ToArray())
            {
                if (ReferenceEquals(pCoroutine.m_pRoutine, routine))
                    HostLoop.StopCoroutine(pCoroutine);
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_pOwner, this))
                HostLoop.StopCoroutine(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine pCoroutine in m_lst_pCoroutines.ToArray())
                HostLoop.StopCoroutine(pCoroutine);
        }
    }
}
