/*
 * Batches game-state saves per numbered context. Components register save callbacks for each
 * context, RequestSave marks a context as pending, and each Update (while execution is enabled)
 * starts a coroutine that ages the pending marks and decides whether to save. Once any context is
 * due, every pending context is serialized together: its callbacks fill a fresh protobuf message,
 * the message is wrapped in a RestoreCode, and the result is either sent to the server as
 * GameStateAtoms or written to a file. Initialize must run first, because it allocates the
 * per-context arrays every other method indexes. A single flag keeps a second save from starting
 * while one is in progress.
 */
using Google.Protobuf;
using ICSharpCode.SharpZipLib.Core;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RALREVAN
{
    /// <summary>
    /// GameSaver is a class to manage Saving and Loading game states that are created by components.
    /// Each component in the game has to register all of its save functions with the GameSaver.
    /// Then, when the "Request..." function is called on GameSaver, it can send that component's information
    /// in the server through ServerCommunication.
    /// </summary>
    public abstract class GameSaver : GameComponent
    {
        #region Constructors

        /// <summary>
        /// Each construction replaces the static instance returned by Get, so the most recently
        /// built saver is the one callers reach.
        /// </summary>
        public GameSaver()
            : base()
        {
            s_instance = this;
        }

        ~GameSaver()
        {
            // Clears the static instance only if it still points at this object, so finalizing an
            // older saver leaves a newer one in place.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion

        #region Accessors
        public static GameSaver Get
        {
            get { return s_instance; }
        }
        /// <summary>
        /// Valid context ids run from 0 to NumContexts - 1, and Initialize sizes every per-context
        /// array by this value.
        /// </summary>
        protected abstract int NumContexts { get; }
        #endregion

        #region Public Functions
        public abstract string GetGameStateContextString(int iGameSaveContext);
        public abstract int GetGameStateContextForString(string strGameStateContext);

        public virtual void Initialize()
        {
            m_ary_iFramesSinceLastRequestedSaveByContext = new int[NumContexts];
            m_ary_iFramesWithRequestPendingByContext = new int[NumContexts];
            m_ary_lst_delSaveFunctions = new List<del_SaveCode>[NumContexts];

            for (int iContext = 0; iContext < NumContexts; iContext++)
            {
                // -1 means nothing is pending; DetermineContextsAndSave only ages contexts whose
                // value is 0 or more.
                m_ary_iFramesSinceLastRequestedSaveByContext[iContext] = -1;
            }

            // Must come after the array allocation above, because RegisterSaveFunction stores into
            // m_ary_lst_delSaveFunctions.
            RegisterAllSaveFunctions();
            EnableSave_Requests();
            // Requests are accepted and queue up from here on, but Update starts nothing until a
            // caller calls EnableSave_Execution.
            DisableSave_Execution();
        }

        /// <summary>
        /// Drops pending requests and clears the executing flag while keeping registered callbacks
        /// and both enable flags; the null checks let this run even if Initialize never did.
        /// </summary>
        public virtual void Shutdown()
        {
            m_bCurrentlyExecutingSave = false;
            
            for (int iContext = 0; iContext < NumContexts; iContext++)
            {
                if (m_ary_iFramesSinceLastRequestedSaveByContext != null)
                {
                    m_ary_iFramesSinceLastRequestedSaveByContext[iContext] = -1;
                }
                if (m_ary_iFramesWithRequestPendingByContext != null)
                {
                    m_ary_iFramesWithRequestPendingByContext[iContext] = 0;
                }
            }
        }

        public void EnableSave_Requests()
        {
            m_bSaveEnabled_Requests = true;
        }

        public void EnableSave_Execution()
        {
            m_bSaveEnabled_Execution = true;
        }

        public void DisableSave_Requests()
        {
            m_bSaveEnabled_Requests = false;
        }

        public void DisableSave_Execution()
        {
            m_bSaveEnabled_Execution = false;
        }

        /// <summary>
        /// Marks a context as pending by zeroing its frame counter, and the save itself happens
        /// later in DetermineContextsAndSave. The id must be in range and Initialize must have run.
        /// Repeated requests keep pushing the counter back to 0, which delays the save until
        /// requests stop or the pending limit is reached.
        /// </summary>
        public void RequestSave(int iStateContext)
        {
            if (DebugOptions.Get.DisableSave == true)
            {
                return;
            }
            if (IsSaveAllowed() == true
                && IsSaveAllowedForContext(iStateContext) == true
                && m_bSaveEnabled_Requests == true)
            {
                // If a save is desired, reset the count so we know
                // that we should save this game state in the upcoming tick.
                if (m_ary_iFramesSinceLastRequestedSaveByContext[iStateContext] != 0)
                {
                    m_ary_iFramesSinceLastRequestedSaveByContext[iStateContext] = 0;
                }
            }
        }

        /// <summary>
        /// Each context still passes through the checks in RequestSave, so disallowed contexts stay
        /// unmarked.
        /// </summary>
        public void RequestSave_All()
        {
            for (int iArrayIter = 0; iArrayIter < NumContexts; iArrayIter++)
            {
                RequestSave(iArrayIter);
            }
        }

        public void RequestSave(params int[] ary_iStateContexts)
        {
            for (int iEnumIter = 0; iEnumIter < ary_iStateContexts.Length; iEnumIter++)
            {
                RequestSave(ary_iStateContexts[iEnumIter]);
            }
        }

        /// <summary>
        /// Returns the ids in order, for example [0, 1, 2] when NumContexts is 3.
        /// </summary>
        public int[] GetAllContexts()
        {
            int[] ary_GameStateContexts = new int[NumContexts];
            for (int iArrayIter = 0; iArrayIter < NumContexts; iArrayIter++)
            {
                ary_GameStateContexts[iArrayIter] = iArrayIter;
            }
            return ary_GameStateContexts;
        }

        /// <summary>
        /// Runs each tick, and while execution is enabled each call may start a new decision
        /// coroutine.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            if (m_bSaveEnabled_Execution == true)
            {
                TryAndSave();
            }
        }

        /// <summary>
        /// Chooses how long the caller of ForceImmediateSave waits: only until the save coroutine
        /// has started, or until it has finished, including any server round trip.
        /// </summary>
        public enum YieldType
        {
            WaitForSaveToBeSent,
            WaitForSaveResponse,
        }

        /// <summary>
        /// Pushes out whatever contexts are already pending even if none is due yet; if nothing was
        /// requested, nothing is saved.
        /// </summary>
        public IEnumerator ForceImmediateSave(YieldType eYieldType)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                SaveWhenAvailable(eYieldType))
                );
        }

        // For stand-alone Code Restore functionality.
        public void ForceSaveToFile(int iRestoreCodeMode, string strFilePath)
        {
            // Marks every context pending directly, bypassing RequestSave's allow checks and the
            // request flag; contexts for which IsSaveAllowedForContext is false are still skipped
            // when the save runs.
            for (int i = 0; i < NumContexts; ++i)
            {
                m_ary_iFramesSinceLastRequestedSaveByContext[i] = 0;
            }
            // Returns before the file is written, and the write itself waits until no other save
            // is executing.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                SaveWhenAvailable(GameSaver.YieldType.WaitForSaveToBeSent, iRestoreCodeMode, strFilePath))
                );
        }
        #endregion

        #region Delegates
        /// <summary>
        /// A save callback fills the context's message, built by
        /// CreateNewMessageForSaveGameContext, and also receives the RestoreCode's mode.
        /// </summary>
        public delegate void del_SaveCode(IMessage pMessage, int iMode);
        #endregion

        #region Protected Functions
        /// <summary>
        /// Called from Initialize; overrides call RegisterSaveFunction for each context they save.
        /// </summary>
        protected virtual void RegisterAllSaveFunctions()
        {
        }

        /// <summary>
        /// Creates the context's list on first use; registering the same delegate twice makes it
        /// run twice per save, and callbacks run in registration order.
        /// </summary>
        protected void RegisterSaveFunction(int iContext, del_SaveCode delFunction)
        {
            List<del_SaveCode> delFunctions = m_ary_lst_delSaveFunctions[iContext];
            if (delFunctions == null)
            {
                delFunctions = new List<del_SaveCode>();
                m_ary_lst_delSaveFunctions[iContext] = delFunctions;
            }
            delFunctions.Add(delFunction);
        }

        /// <summary>
        /// Maps a context id to a new, empty message of the matching protobuf type; ids not matched
        /// here give null, and overrides can add types for further contexts.
        /// </summary>
        protected virtual IMessage CreateNewMessageForSaveGameContext(int iContext)
        {
            if (iContext == SaveGameContexts.Get.SaveUpgradeVersion)
            {
                return new SaveUpgradeVersionContextData();
            }
            if (iContext == SaveGameContexts.Get.Resources)
            {
                return new ResourcesContextData();
            }
            if (iContext == SaveGameContexts.Get.Time)
            {
                return new TimeContextData();
            }
            if (iContext == SaveGameContexts.Get.AnalyticData)
            {
                return new AnalyticDataManager_BaseData();
            }
            if (iContext == SaveGameContexts.Get.Transactions)
            {
                return new MTXManagerData();
            }
            if (iContext == SaveGameContexts.Get.TrackedActions)
            {
                return new ActionTrackerData();
            }
            return null;
        }
        #endregion

        #region Protected Abstract Functions
        protected abstract bool IsSaveAllowed();

        protected abstract bool IsSaveAllowedForContext(int iContext);

        #endregion

        #region Public Functions
        /// <summary>
        /// False from the moment ExecuteSave sets the executing flag until it clears it.
        /// </summary>
        public bool CanSaveRightNow()
        {
            return m_bCurrentlyExecutingSave == false;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Skips while a save is executing so two saves never overlap; otherwise it starts a
        /// non-forced check that saves only when some context is due.
        /// </summary>
        private void TryAndSave()
        {
            if (DebugOptions.Get.DisableSave == true
                || m_bCurrentlyExecutingSave == true)
            {
                return; // Cannot begin to save when we're already saving.
            }
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                DetermineContextsAndSave(false))
                );
        }

        /// <summary>
        /// Waits frame by frame for any running save to finish, then starts a forced check. With
        /// WaitForSaveToBeSent it returns right after starting that check; with WaitForSaveResponse
        /// it yields on it until the save completes.
        /// </summary>
        private IEnumerator SaveWhenAvailable(YieldType eYieldType, int iRestoreCodeMode = 0, string strFilePath = null)
        {
            if (DebugOptions.Get.DisableSave == true)
            {
                yield break;
            }
            while (CanSaveRightNow() == false)
            {
                yield return CoroutineCaches.NextFrame;
            }

            Coroutine cor = RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DetermineContextsAndSave(true, iRestoreCodeMode, strFilePath)));
            if (eYieldType == YieldType.WaitForSaveResponse)
            {
                yield return cor;
            }
        }

        private IEnumerator DetermineContextsAndSave(bool bForceSave, int iRestoreCodeMode = 0, string strFilePath = null)
        {
            bool bAtLeastOneStateDueToSaveNow = false;
            List<int> lst_iGameStateContextsDueToSaveSoon = new List<int>();

            // First, tick the states just to know if we should save.
            for (int iGameStateContext = 0; iGameStateContext < NumContexts; iGameStateContext++)
            {
                // Disallowed contexts are neither aged nor saved, and their counters keep whatever
                // values they had.
                if (IsSaveAllowedForContext(iGameStateContext) == false)
                {
                    continue;
                }

                // Negative values mean that there isn't any save to execute.
                if (m_ary_iFramesSinceLastRequestedSaveByContext[iGameStateContext] >= 0)
                {
                    // Each pending context keeps two clocks: frames since its latest request,
                    // which RequestSave resets, and frames since its first request, which only a
                    // save resets.
                    m_ary_iFramesSinceLastRequestedSaveByContext[iGameStateContext]++;
                    m_ary_iFramesWithRequestPendingByContext[iGameStateContext]++;
                    lst_iGameStateContextsDueToSaveSoon.Add(iGameStateContext);
                }
                // Example: a single request sets the first clock to 0, and the next ticks make it
                // 1, 2 and 3, so the third tick makes the context due. A context requested every
                // tick never reaches 3, but its second clock reaches 100 after 100 ticks and
                // forces the save.
                if (m_ary_iFramesSinceLastRequestedSaveByContext[iGameStateContext] >= WAIT_FRAMES_DUETO_NOTHINGELSE
                    || m_ary_iFramesWithRequestPendingByContext[iGameStateContext] >= WAIT_FRAMES_DUETO_WAITFORREQUESTS)
                {
                    bAtLeastOneStateDueToSaveNow = true;
                }
            }

            // Once any context is due, all pending contexts are saved in one batch; a forced call
            // saves them without waiting for one to become due.
            if (bAtLeastOneStateDueToSaveNow == true
                || (bForceSave == true
                    && lst_iGameStateContextsDueToSaveSoon.Count > 0))
            {
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                    ExecuteSave(lst_iGameStateContextsDueToSaveSoon, iRestoreCodeMode, strFilePath)));
            }
        }

        private IEnumerator ExecuteSave(List<int> lst_iGameStateContexts, int iRestoreCodeMode = 0, string strFilePath = null)
        {
            // In offline mode this returns without touching the flag or the counters, so pending
            // contexts stay pending.
            if (DebugOptions.Get.OfflineMode == true)
            {
                yield break;
            }
            // Set before the first yield, so TryAndSave and CanSaveRightNow see the save as in
            // progress.
            m_bCurrentlyExecutingSave = true;

            int iNumContextsToSave = lst_iGameStateContexts.Count;
            // Indexed by context id rather than by list position, so entries for contexts not in
            // the list stay null.
            RestoreCode[] ary_pRestoreCodes = new RestoreCode[NumContexts];

            for (int iter = 0; iter < iNumContextsToSave; iter++)
            {
                int iGameStateContext = lst_iGameStateContexts[iter];
                RestoreCode pCode = new RestoreCode(iRestoreCodeMode);
                IMessage pContextMessage = CreateNewMessageForSaveGameContext(iGameStateContext);
                List<del_SaveCode> lst_delSaveFuncs = m_ary_lst_delSaveFunctions[iGameStateContext];
                // A context with no registered callbacks gets no RestoreCode and is left out of
                // both the file and the server batch.
                if (lst_delSaveFuncs != null)
                {
                    for (int i = 0, iNumFuncs = lst_delSaveFuncs.Count; i < iNumFuncs; ++i)
                    {
                        lst_delSaveFuncs[i](pContextMessage, pCode.Mode);
                    }
                    pCode.PutMessage(pContextMessage);
                    ary_pRestoreCodes[iGameStateContext] = pCode;
                }

                // Counters are reset for every listed context, even one without callbacks, so its
                // request is consumed rather than retried.
                m_ary_iFramesSinceLastRequestedSaveByContext[iGameStateContext] = -1;
                m_ary_iFramesWithRequestPendingByContext[iGameStateContext] = 0;
            }

            if (strFilePath != null)
            {
                // This is a Code Restore save, let's just write to a file on disk.
                if (File.Exists(strFilePath) == true)
                {
                    // Any existing file is replaced entirely rather than appended to.
                    File.Delete(strFilePath);
                }
                FileStream pFileStream = File.Create(strFilePath);

                for (int iter = 0; iter < iNumContextsToSave; iter++)
                {
                    int iGameStateContext = lst_iGameStateContexts[iter];

                    byte[] bytesContext = BitConverter.GetBytes(iGameStateContext);
                    // A context with no registered save functions leaves a null entry here and is
                    // not written to the file.
                    if (ary_pRestoreCodes[iGameStateContext] == null)
                    {
                        continue;
                    }
                    byte[] bytesCode = ary_pRestoreCodes[iGameStateContext].GetCode();
                    byte[] bytesCodeLength = BitConverter.GetBytes(bytesCode.Length);

                    // Each record is the context id as 4 bytes, then the code length as 4 bytes,
                    // then the code bytes, with both ints in BitConverter's platform byte order;
                    // context 2 with a 10-byte code gives an 18-byte record.
                    pFileStream.Write(bytesContext, 0, bytesContext.Length);
                    pFileStream.Write(bytesCodeLength, 0, bytesCodeLength.Length);
                    pFileStream.Write(bytesCode, 0, bytesCode.Length);
                }
                pFileStream.Close();
            }
            else
            {
                // This save needs to get sent off to the server. Generate the GameStateAtoms and send them.
                List<GameStateAtom> lst_GameStates = new List<GameStateAtom>();
                for (int iter = 0; iter < iNumContextsToSave; iter++)
                {
                    int iGameStateContext = lst_iGameStateContexts[iter];

                    RestoreCode pRestoreCode = ary_pRestoreCodes[iGameStateContext];
                    if (pRestoreCode != null)
                    {
                        byte[] ary_bytes_RestoreCode = pRestoreCode.GetCode();
                        GameStateAtom pGameState = new GameStateAtom();
                        pGameState.StateType = iGameStateContext;
                        // Copies the code bytes into the immutable ByteString that the protobuf
                        // message holds.
                        pGameState.StateData = Google.Protobuf.ByteString.CopyFrom(ary_bytes_RestoreCode);
                        lst_GameStates.Add(pGameState);
                    }
                }
                ServerCommunication.GenericResponse result = new ServerCommunication.GenericResponse();
                // Waits for the server call to finish before the response code is checked and the
                // executing flag is cleared.
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                    ServerCommunication.Get.SetGameState(lst_GameStates, result))
                    );
                if (result.responseCode != 0)  // recall -- 0 means success
                {
                    // A failed send is reported, but the counters were already reset above, so
                    // those contexts are not requested again on their own.
                    GameLogic.Get.HandleError(result.message);
                }
            }

            // Reached after both the file path and the server path, which lets the next save
            // start.
            m_bCurrentlyExecutingSave = false;
        }
        #endregion

        #region Private Data
        /// <summary>
        /// Ticks without a new request after which a pending context becomes due.
        /// </summary>
        private const int WAIT_FRAMES_DUETO_NOTHINGELSE = 3;
        /// <summary>
        /// Ticks since the first unsaved request after which a context becomes due even if requests
        /// keep arriving.
        /// </summary>
        private const int WAIT_FRAMES_DUETO_WAITFORREQUESTS = 100;

        private static GameSaver s_instance;

        /// <summary>
        /// Per context: -1 when nothing is pending, otherwise the ticks since the latest request.
        /// </summary>
        private int[] m_ary_iFramesSinceLastRequestedSaveByContext;
        /// <summary>
        /// Per context: ticks since the first request that has not yet been saved; 0 when nothing
        /// is pending.
        /// </summary>
        private int[] m_ary_iFramesWithRequestPendingByContext;

        /// <summary>
        /// Per-context callback lists; an entry stays null until a function is registered for that
        /// context.
        /// </summary>
        private List<del_SaveCode>[] m_ary_lst_delSaveFunctions;

        /// <summary>
        /// Checked only by RequestSave.
        /// </summary>
        private bool m_bSaveEnabled_Requests;
        /// <summary>
        /// Checked only by Update, so the forced paths still save while this is false.
        /// </summary>
        private bool m_bSaveEnabled_Execution;
        private bool m_bCurrentlyExecutingSave;

        #endregion
    }
}
