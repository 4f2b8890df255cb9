/*
 * Keeps one console window on screen and a record of every logged string, so a window created
 * later replays the whole log. Create removes any existing window, builds a parent object and a
 * new window, then replays the record. Destroy releases both, and Toggle picks one or the other
 * depending on whether a window exists. ShowAsSoonAsLoaded is a coroutine that waits frame by
 * frame for the window's assets, then creates the window and cycles its state twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
#region MTLTK2D
using UnityEngine;
#endregion //MTLTK2D

namespace RALREVAN.TK2D
{
    public sealed class ConsoleWindowManager : GameComponent, ILogger
    {
        #region Public_Member_Functions - STANDARD HEADER

        /// <summary>
        /// Each construction makes the new instance the one Get returns, replacing any earlier one.
        /// </summary>
        public ConsoleWindowManager()
        {
            s_instance = this;
        }
        /// <summary>
        /// The static reference is cleared only if it still points here, so collecting an older,
        /// replaced instance leaves the current one reachable through Get.
        /// </summary>
        ~ConsoleWindowManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion //Public_Member_Functions


        #region Public_Member_Properties - STANDARD HEADER

        public static ConsoleWindowManager Get
        {
            get { return s_instance; }
        }
        #endregion //Public_Member_Properties


        #region Public_Methods

        //Called once before the "first-frame dam breaks" and Create() is called for the first time.
        public void Initialize(Int32 iMinDepth)
        {
            // Create reads this depth, so Initialize must run before the first Create for the
            // value to reach the window.
            m_iMinDepth = iMinDepth;
        }



        public void Create()
        {
            // Tearing down first means a second Create replaces the window rather than leaving the
            // previous window and parent behind.
            Destroy();

            m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("ConsoleWindowManager");

            m_pConsoleWindow = new ConsoleWindow(m_pGameObject_Parent, 9, m_iMinDepth);
            m_pConsoleWindow.Create();

            // Replays everything logged so far, including text logged while no window existed.
            foreach (String strText in m_lst_strQueuedText)
                m_pConsoleWindow.Log(strText);
        }
        public void Destroy()
        {
            RALREVANEngine.SafeDestroy<ConsoleWindow>(ref m_pConsoleWindow);
            MTLTK2D.SafeDestroy(ref m_pGameObject_Parent);
        }
        #endregion //Public_Methods

        #region ILogger
        public void Toggle()
        {
            if (m_pConsoleWindow != null)
                Destroy();
            else
                Create();
        }

        public void Log(String strText)
        {
            //So that late initialization will be fully caught-up on logging
            m_lst_strQueuedText.Add(strText);

            //Display this text right away if the window exists
            if (m_pConsoleWindow != null)
                m_pConsoleWindow.Log(strText);
        }

        public void CycleWindowState()
        {
            if (m_pConsoleWindow != null)
                m_pConsoleWindow.CycleWindowState();
        }
        #endregion //ILogger

        #region Public_Routines
        public IEnumerator ShowAsSoonAsLoaded()
        {
            while (!ConsoleWindow.AreAssetsLoaded())
                yield return CoroutineCaches.NextFrame;

            Create();
            // Each call advances the new window's state one step, so it ends two steps past its
            // initial state.
            CycleWindowState();
            CycleWindowState();
        }
        #endregion //Public_Routines


        #region Private_Members

        private static ConsoleWindowManager s_instance;

        private GameObject m_pGameObject_Parent;

        private ConsoleWindow m_pConsoleWindow;

        private Int32 m_iMinDepth;

        /// <summary>
        /// Every Log call appends here, whether or not a window exists.
        /// </summary>
        private List<String> m_lst_strQueuedText = new List<String>();
        #endregion //Private_Members
    }
}
