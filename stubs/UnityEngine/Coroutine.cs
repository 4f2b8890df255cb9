// Stand-in for the Unity engine: coroutine handles and the yield instructions a coroutine can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_fSeconds;

        public WaitForSeconds(float seconds)
        {
            m_fSeconds = seconds;
        }
    }

    /// <summary>An operation that finishes over frames; a coroutine yielding it resumes once isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_bIsDone;

        public bool isDone
        {
            get { return m_bIsDone; }
        }

        internal void Complete()
        {
            m_bIsDone = true;
        }
    }

    /// <summary>A running coroutine, started by MonoBehaviour.StartCoroutine and run by the frame loop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            Other,
            Condition
        }

        internal MonoBehaviour m_pOwner;
        internal IEnumerator m_pRoutine;
        internal bool m_bDone;
        internal bool m_bStopped;
        internal List<Coroutine> m_lst_pWaiters = new List<Coroutine>();

        internal Wait m_eWait;
        internal int m_iResumeFrame;
        internal float m_fResumeTime;
        internal Func<bool> m_pCondition;

        internal Coroutine()
        {
        }
    }
}
