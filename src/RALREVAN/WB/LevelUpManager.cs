/*
 * Holds a FIFO queue of pending level-ups, each a level paired with its XP resource code, and
 * drives their presentation. QueueLevelUp adds entries, and Update offers the head to Menu_LevelUp
 * while in the home world. Notify_PresentationStarted removes that head when a presentation
 * begins, and Notify_PresentationFinished clears the in-progress state. The queue, the in-progress
 * flag and the timestamps go into the restore code, and each state change requests a LevelUp save.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Google.Protobuf;

namespace RALREVAN.WB
{
    public class LevelUpManager : GameComponent
    {
        /// <summary>
        /// The newest instance becomes the one returned by Get; the finalizer clears it only while
        /// it is still that instance.
        /// </summary>
        public LevelUpManager()
        {
            s_instance = this;
        }

        static LevelUpManager()
        {
        }

        public static RALREVAN.WB.LevelUpManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~LevelUpManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public bool PresentationStarted
        {
            get { return m_bPresentationStarted; }
        }

        public int NumPendingLevelUps
        {
            get { return m_que_iLevels.Count; }
        }

        public void Initialize(bool bNewGame)
        {
            // Only a new game stamps the current moment; otherwise the field keeps its value, such
            // as one read from the restore code.
            if (bNewGame == true)
            {
                m_iMomentOfLastLevelUp = TimeManager.Get.GetCurrentMoment();
            }
        }

        //-----------------------------------------------------------------------------
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // Lean mode writes nothing. Queue order is kept as two parallel lists, Levels and
            // ResourceCodes, which are paired again by index on read.
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            LevelUpManager_WorldBuilderData pData = pMessage as LevelUpManager_WorldBuilderData;

            foreach (Tuple<int,string> pEntry in m_que_iLevels)
            {
                pData.Levels.Add(pEntry.Item1);
                pData.ResourceCodes.Add(pEntry.Item2);
            }

            pData.PresentationStarted = m_bPresentationStarted;
            pData.LastLevelUpTimestamp = m_iLastLevelUpTimestamp;
            pData.MomentOfLastLevelUp = m_iMomentOfLastLevelUp;

            // A null or empty code is left unset in the message.
            if (string.IsNullOrEmpty(m_strCurrentPresentationXPResourceCode) == false)
            {
                pData.CurrentPresentationXPResourceCode = m_strCurrentPresentationXPResourceCode;
            }
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            LevelUpManager_WorldBuilderData pData = pMessage as LevelUpManager_WorldBuilderData;

            // Entries are appended behind whatever is already queued, because the queue is not
            // cleared first. ResourceCodes needs at least as many items as Levels.
            for (int iData = 0; iData < pData.Levels.Count; ++iData)
            {
                Tuple<int, string> pEntry = new Tuple<int, string>(pData.Levels[iData], pData.ResourceCodes[iData]);
                m_que_iLevels.Enqueue(pEntry);
            }

            m_iLastLevelUpTimestamp = pData.LastLevelUpTimestamp;
            m_iMomentOfLastLevelUp  = pData.MomentOfLastLevelUp;

            m_bPresentationStarted = pData.PresentationStarted;
            m_strCurrentPresentationXPResourceCode = pData.CurrentPresentationXPResourceCode;

            // Restore handling is deferred to the next Update and is armed only in the home world.
            m_bHandleRestore = GameLogic.Get.IsInHomeWorld();
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            if( m_bHandleRestore == true )
            {
                // A presentation that was running when the data was saved is not resumed: the flag
                // is reset and saved. Its queue entry was already removed when that presentation
                // started.
                m_bHandleRestore = false;

                m_bPresentationStarted = false;
                GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.LevelUp);
            }

            if (GameLogic.Get.IsInHomeWorld() == true)
            {
                if(m_que_iLevels.Count > 0)
                {
                    Tuple<int, string> pEntry = m_que_iLevels.Peek();

                    // Only the head of the queue is handled, at most once per Update. Creating the
                    // menu takes that entry out of the queue through the dequeue in
                    // Notify_PresentationStarted, so a later Update sees the next entry.
                    if (Menu_LevelUp.Get.IsReady(pEntry.Item2) == true &&
                           m_que_iLevels.Count > 0)
                    {
                        EventHandler.Get.Notify_ClickInWorld();
                        Menu_LevelUp.Get.Create(pEntry.Item1, pEntry.Item2);
                    }
                }
            }
        }

        public void QueueLevelUp(int iLevel, string strXPResourceCode)
        {
            m_que_iLevels.Enqueue(new Tuple<int, string>(iLevel, strXPResourceCode));
            // A save request follows every enqueue, so the restore code includes the new level.
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.LevelUp);

            // With presentations suppressed, the menu is created immediately instead of waiting
            // for Update.
            if (DebugOptions.Get.SuppressLevelUpPresentation == true)
            {
                Menu_LevelUp.Get.Create(iLevel, strXPResourceCode);
            }
        }

        public void ClearQueuedLevels()
        {
            m_que_iLevels.Clear();
        }

        public bool HasQueuedLevelUp()
        {
            return m_que_iLevels.Count > 0;
        }

        public bool IsPresenting()
        {
            return m_bPresentationStarted;
        }

                                                                                        //These must be Coroutines to prevent conflicts, since multiple level ups can be presented in rapid succession.
        public virtual void DoLevelRewardPresentation(int iLevel, string strXPResourceCode, bool bFromRestore = false)
        {
            Notify_PresentationStarted();               //Changes must be written out NOW, otherwise bad things can happen if we exit in the coroutine.

            // Notify_PresentationStarted peeks and dequeues the head, so the queue must not be
            // empty here, or Queue.Peek throws InvalidOperationException.
            if (DebugOptions.Get.SuppressLevelUpPresentation == true)
            {
                // Records whether music and SFX were enabled and mutes both while the reward is
                // applied. Afterwards only the groups that were on before are re-enabled.
                bool bAudioSettingsMusic = AudioManager.Get.IsAudioGroupEnabled(AudioGroupContexts.Get.Music);
                bool bAudioSettingsSFX = AudioManager.Get.IsAudioGroupEnabled(AudioGroupContexts.Get.SFX);

                AudioManager.Get.DisableAudioGroup(AudioGroupContexts.Get.Music);
                AudioManager.Get.DisableAudioGroup(AudioGroupContexts.Get.SFX);

                ResourceCollection pReward = LevelRewardsManager.Get.GetRewardsForLevelUp(iLevel, strXPResourceCode);
                // A null reward is skipped, but the level still finishes and the menu still
                // closes.
                if( pReward != null )
                {
                    ResourceManager.Get.ApplyTransaction(pReward);
                }

                Notify_PresentationFinished(iLevel);
                Menu_LevelUp.Get.Close();

                if (bAudioSettingsMusic == true)
                    AudioManager.Get.EnableAudioGroup(AudioGroupContexts.Get.Music);

                if (bAudioSettingsSFX == true)
                    AudioManager.Get.EnableAudioGroup(AudioGroupContexts.Get.SFX);
            }
            else
            {
                // Otherwise the presentation runs as a tracked coroutine in
                // Handle_LevelRewardPresentation.
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_LevelRewardPresentation(iLevel, strXPResourceCode, bFromRestore),string.Empty));
            }
        }

        protected virtual IEnumerator Handle_LevelRewardPresentation(int iLevel, string strXPResourceCode, bool bFromRestore = false)
        {
            // Waits for the menu's doober presentation to end before marking the presentation
            // finished and closing the menu.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Menu_LevelUp.Get.Handle_DooberPresentation(),string.Empty));
            Notify_PresentationFinished(iLevel);
            Menu_LevelUp.Get.Close();
        }

        protected virtual void Notify_PresentationStarted()
        {
            // The head's resource code is taken before the head is dequeued.
            m_strCurrentPresentationXPResourceCode = m_que_iLevels.Peek().Item2;
            m_que_iLevels.Dequeue();

            m_bPresentationStarted = true;
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.LevelUp);
        }

        protected virtual void Notify_PresentationFinished(int iLevel)
        {
            // Clearing the code along with the flag means WriteToRestoreCode stops writing a
            // current presentation code.
            m_bPresentationStarted = false;

            m_strCurrentPresentationXPResourceCode = null;
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.LevelUp);
        }

        //-----------------------------------------------------------------------------
        private static LevelUpManager s_instance = null;

        private bool m_bPresentationStarted = false;
        private bool m_bHandleRestore       = false;
        private string m_strCurrentPresentationXPResourceCode = null;

        protected int m_iLastLevelUpTimestamp = 0;
        protected int m_iMomentOfLastLevelUp = 0;

        /// <summary>
        /// FIFO of (level, XP resource code) pairs waiting to be presented.
        /// </summary>
        private Queue<Tuple<int, string> > m_que_iLevels = new Queue<Tuple<int,string> >();
    }
}
