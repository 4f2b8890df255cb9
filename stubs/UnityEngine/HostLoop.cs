// Stand-in for the Unity engine's player loop. The host program drives it:
//   HostLoop.LoadScene(name, build)  builds a scene: objects made inside `build` get Awake/OnEnable once it returns
//                                    (so inspector fields can be set first); SceneBuilder serves SceneManager loads.
//   HostLoop.CreatePrefab(name)      a GameObject that is an asset: no lifecycle, not found by Find, copied by Instantiate.
//   HostLoop.Step(deltaSeconds)      one frame: Time advances, pending scene loads, Start, Update, coroutines,
//                                    LateUpdate, OnGUI, WaitForEndOfFrame coroutines, then the objects destroyed during the frame go.
//   HostLoop.ResourcesRoot           the folder Resources.Load reads (default: the nearest src/Resources upward).
//   HostLoop.Quit, ClearScene        the application's quit message and teardown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class HostLoop
    {
        private static readonly List<GameObject> s_lst_pGameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_lst_pBehaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_lst_pCoroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> s_lst_pDestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_dct_pMessages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // While above zero, lifecycle messages wait (scene building, cloning); the pass at the end sends them.
        private static int s_iSuspend;
        private static bool s_bInEndOfFrame;

        /// <summary>Builds the contents of a scene that SceneManager loads by name (called inside the load).</summary>
        public static Action<string> SceneBuilder;

        /// <summary>The folder that Resources reads, as Unity reads Assets/Resources.</summary>
        public static string ResourcesRoot
        {
            get { return Resources.RootFolder; }
        }

        #region Frame
        /// <summary>Runs one frame of deltaSeconds (real seconds; Time.deltaTime is scaled by Time.timeScale).</summary>
        public static void Step(float deltaSeconds)
        {
            Time.Advance(deltaSeconds);

            RunPendingSceneLoads();
            RunStarts();

            // Update runs here with no FixedUpdate step before it, unlike Unity's player loop,
            // which sends FixedUpdate (zero or more times) ahead of Update.
            foreach (MonoBehaviour pBehaviour in s_lst_pBehaviours.ToArray())
            {
                if (pBehaviour.m_bStarted && IsRunning(pBehaviour))
                    Send(pBehaviour, "Update");
            }

            ResumeCoroutines(false);

            foreach (MonoBehaviour pBehaviour in s_lst_pBehaviours.ToArray())
            {
                if (pBehaviour.m_bStarted && IsRunning(pBehaviour))
                    Send(pBehaviour, "LateUpdate");
            }

            // OnGUI once for each key event the host fed, then once for the layout.
            bool bMore = true;
            while (bMore)
            {
                bMore = Event.Next();
                foreach (MonoBehaviour pBehaviour in s_lst_pBehaviours.ToArray())
                {
                    if (pBehaviour.m_bStarted && IsRunning(pBehaviour))
                        Send(pBehaviour, "OnGUI");
                }
            }

            ResumeCoroutines(true);
            SweepDestroyed();
        }

        private static bool IsRunning(MonoBehaviour pBehaviour)
        {
            return !pBehaviour.m_bDestroyed && pBehaviour.m_bEnabledCalled && pBehaviour.enabled && pBehaviour.m_pGameObject.activeInHierarchy;
        }

        // Start runs once, before the first Update of an enabled behaviour.
        private static void RunStarts()
        {
            bool bAny = true;
            while (bAny)
            {
                bAny = false;
                foreach (MonoBehaviour pBehaviour in s_lst_pBehaviours.ToArray())
                {
                    if (pBehaviour.m_bStarted || !IsRunning(pBehaviour))
                        continue;
                    pBehaviour.m_bStarted = true;
                    bAny = true;
                    IEnumerator pRoutine = Send(pBehaviour, "Start") as IEnumerator;
                    if (pRoutine != null)
                        pBehaviour.StartCoroutine(pRoutine);
                }
            }
        }

        /// <summary>Sends OnApplicationPause: the app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool bPaused)
        {
            Broadcast("OnApplicationPause", new object[] { bPaused });
        }

        /// <summary>Sends OnApplicationQuit, then destroys every object (OnDisable, OnDestroy).</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            ClearScene();
        }

        /// <summary>Destroys every scene object now, the ones kept across loads too.</summary>
        public static void ClearScene()
        {
            foreach (GameObject pGameObject in s_lst_pGameObjects.ToArray())
            {
                if (!pGameObject.m_bDestroyed && pGameObject.m_pTransform.m_pParent == null && pGameObject.IsLive)
                    DestroyNow(pGameObject);
            }
            s_lst_pDestroyQueue.Clear();
        }

        private static void Broadcast(string strMessage, object[] ary_pArgs)
        {
            foreach (MonoBehaviour pBehaviour in s_lst_pBehaviours.ToArray())
            {
                if (!pBehaviour.m_bDestroyed && pBehaviour.m_pGameObject.activeInHierarchy)
                    Send(pBehaviour, strMessage, ary_pArgs);
            }
        }
        #endregion

        #region Messages
        private static MethodInfo FindMessage(Type pType, string strMessage, int iArgCount)
        {
            Dictionary<string, MethodInfo> dct_pMethods;
            if (!s_dct_pMessages.TryGetValue(pType, out dct_pMethods))
            {
                dct_pMethods = new Dictionary<string, MethodInfo>();
                s_dct_pMessages[pType] = dct_pMethods;
            }
            MethodInfo pMethod;
            string strKey = strMessage + "/" + iArgCount;
            if (dct_pMethods.TryGetValue(strKey, out pMethod))
                return pMethod;
            // The most derived declaration wins, private ones too.
            for (Type pLevel = pType; pLevel != null && pLevel != typeof(MonoBehaviour); pLevel = pLevel.BaseType)
            {
                foreach (MethodInfo pCandidate in pLevel.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (pCandidate.Name == strMessage && pCandidate.GetParameters().Length == iArgCount && !pCandidate.ContainsGenericParameters)
                    {
                        pMethod = pCandidate;
                        break;
                    }
                }
                if (pMethod != null)
                    break;
            }
            dct_pMethods[strKey] = pMethod;
            return pMethod;
        }

        // Calls a message if the behaviour's type declares it; an exception is logged, as the engine does.
        private static object Send(MonoBehaviour pBehaviour, string strMessage, object[] ary_pArgs = null)
        {
            MethodInfo pMethod = FindMessage(pBehaviour.GetType(), strMessage, ary_pArgs == null ? 0 : ary_pArgs.Length);
            if (pMethod == null)
                return null;
            try
            {
                return pMethod.Invoke(pBehaviour, ary_pArgs);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
        }
        #endregion

        #region Lifecycle
        internal static void RegisterGameObject(GameObject pGameObject)
        {
            pGameObject.m_iSceneHandle = s_iLoadingScene != 0 ? s_iLoadingScene : ActiveSceneHandle;
            s_lst_pGameObjects.Add(pGameObject);
        }

        /// <summary>A GameObject that is an asset (a prefab): it and its children get no messages until copied.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject pGameObject = new GameObject(name);
            pGameObject.m_bIsPrefab = true;
            pGameObject.m_iSceneHandle = 0;
            return pGameObject;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            List<GameObject> lst_pResult = new List<GameObject>();
            foreach (GameObject pGameObject in s_lst_pGameObjects)
            {
                if (!pGameObject.m_bDestroyed && pGameObject.IsLive && IsSceneLoaded(pGameObject.m_pTransform.root.gameObject.m_iSceneHandle))
                    lst_pResult.Add(pGameObject);
            }
            return lst_pResult;
        }

        internal static void BeginSuspend()
        {
            s_iSuspend++;
        }

        // Ends a suspended stretch and sends the messages that waited, for the given root.
        internal static void EndSuspend(GameObject pRoot)
        {
            s_iSuspend--;
            if (s_iSuspend == 0 && pRoot != null)
                ActivateTree(pRoot);
        }

        internal static void OnComponentAdded(Component pComponent)
        {
            if (s_iSuspend > 0)
                return;
            Awaken(pComponent);
        }

        internal static void OnHierarchyActiveChanged(GameObject pGameObject, bool bActive)
        {
            if (s_iSuspend > 0)
                return;
            if (bActive)
                ActivateTree(pGameObject);
            else
                DeactivateTree(pGameObject);
        }

        internal static void OnBehaviourEnabledChanged(Behaviour pBehaviour, bool bEnabled)
        {
            if (s_iSuspend > 0)
                return;
            if (bEnabled && !pBehaviour.m_bEnabledCalled)
            {
                pBehaviour.m_bEnabledCalled = true;
                if (pBehaviour is MonoBehaviour)
                    Send((MonoBehaviour)pBehaviour, "OnEnable");
            }
            else if (!bEnabled && pBehaviour.m_bEnabledCalled)
            {
                pBehaviour.m_bEnabledCalled = false;
                if (pBehaviour is MonoBehaviour)
                    Send((MonoBehaviour)pBehaviour, "OnDisable");
            }
        }

        // Awake once, then OnEnable when enabled, for a component of an active scene object.
        private static void Awaken(Component pComponent)
        {
            GameObject pGameObject = pComponent.m_pGameObject;
            if (pComponent.m_bDestroyed || !pGameObject.IsLive || !pGameObject.activeInHierarchy)
                return;
            MonoBehaviour pBehaviour = pComponent as MonoBehaviour;
            if (!pComponent.m_bAwoken)
            {
                pComponent.m_bAwoken = true;
                if (pBehaviour != null)
                {
                    s_lst_pBehaviours.Add(pBehaviour);
                    Send(pBehaviour, "Awake");
                }
            }
            Behaviour pEnableable = pComponent as Behaviour;
            if (pEnableable != null && pEnableable.enabled && !pComponent.m_bEnabledCalled && !pComponent.m_bDestroyed && pGameObject.activeInHierarchy)
            {
                pComponent.m_bEnabledCalled = true;
                if (pBehaviour != null)
                    Send(pBehaviour, "OnEnable");
            }
        }

        private static void ActivateTree(GameObject pGameObject)
        {
            if (pGameObject.m_bDestroyed || !pGameObject.IsLive || !pGameObject.activeInHierarchy)
                return;
            foreach (Component pComponent in pGameObject.m_lst_pComponents.ToArray())
                Awaken(pComponent);
            foreach (Transform pChild in pGameObject.m_pTransform.m_lst_pChildren.ToArray())
                ActivateTree(pChild.m_pGameObject);
        }

        private static void DeactivateTree(GameObject pGameObject)
        {
            foreach (Component pComponent in pGameObject.m_lst_pComponents.ToArray())
            {
                MonoBehaviour pBehaviour = pComponent as MonoBehaviour;
                if (pComponent.m_bEnabledCalled)
                {
                    pComponent.m_bEnabledCalled = false;
                    if (pBehaviour != null)
                        Send(pBehaviour, "OnDisable");
                }
                // Coroutines stop when their object goes inactive.
                if (pBehaviour != null)
                    pBehaviour.StopAllCoroutines();
            }
            foreach (Transform pChild in pGameObject.m_pTransform.m_lst_pChildren.ToArray())
                DeactivateTree(pChild.m_pGameObject);
        }
        #endregion

        #region Destroy
        internal static void QueueDestroy(Object pObject, float fDelay)
        {
            s_lst_pDestroyQueue.Add(new KeyValuePair<Object, float>(pObject, Time.time + fDelay));
        }

        private static void SweepDestroyed()
        {
            KeyValuePair<Object, float>[] ary_pQueue = s_lst_pDestroyQueue.ToArray();
            s_lst_pDestroyQueue.Clear();
            foreach (KeyValuePair<Object, float> pEntry in ary_pQueue)
            {
                if (pEntry.Value <= Time.time)
                    DestroyNow(pEntry.Key);
                else
                    s_lst_pDestroyQueue.Add(pEntry);
            }
        }

        internal static void DestroyNow(Object pObject)
        {
            if (pObject.m_bDestroyed)
                return;
            if (pObject is GameObject)
            {
                DestroyGameObject((GameObject)pObject);
            }
            else if (pObject is Transform)
            {
                Transform pTransform = (Transform)pObject;
                // A Transform goes only once a RectTransform has taken its place.
                if (ReferenceEquals(pTransform.m_pGameObject.m_pTransform, pTransform))
                    Debug.LogError("Can't destroy Transform component of '" + pTransform.m_pGameObject.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                else
                    pTransform.m_bDestroyed = true;
            }
            else if (pObject is Component)
            {
                DestroyComponent((Component)pObject);
            }
            else
            {
                pObject.m_bDestroyed = true;
            }
        }

        private static void DestroyComponent(Component pComponent)
        {
            MonoBehaviour pBehaviour = pComponent as MonoBehaviour;
            if (pComponent.m_bEnabledCalled)
            {
                pComponent.m_bEnabledCalled = false;
                if (pBehaviour != null)
                    Send(pBehaviour, "OnDisable");
            }
            if (pBehaviour != null && pBehaviour.m_bAwoken)
                Send(pBehaviour, "OnDestroy");
            MarkDestroyed(pComponent);
            pComponent.m_pGameObject.m_lst_pComponents.Remove(pComponent);
        }

        private static void MarkDestroyed(Component pComponent)
        {
            MonoBehaviour pBehaviour = pComponent as MonoBehaviour;
            if (pBehaviour != null)
            {
                pBehaviour.StopAllCoroutines();
                s_lst_pBehaviours.Remove(pBehaviour);
            }
            pComponent.m_bDestroyed = true;
        }

        private static void DestroyGameObject(GameObject pGameObject)
        {
            if (pGameObject.IsLive)
            {
                if (pGameObject.activeInHierarchy)
                    DeactivateTree(pGameObject);
                SendDestroy(pGameObject);
            }
            MarkDestroyed(pGameObject);
            Transform pParent = pGameObject.m_pTransform.m_pParent;
            if (pParent != null)
                pParent.m_lst_pChildren.Remove(pGameObject.m_pTransform);
        }

        private static void SendDestroy(GameObject pGameObject)
        {
            foreach (Component pComponent in pGameObject.m_lst_pComponents.ToArray())
            {
                MonoBehaviour pBehaviour = pComponent as MonoBehaviour;
                if (pBehaviour != null && pBehaviour.m_bAwoken && !pBehaviour.m_bDestroyed)
                    Send(pBehaviour, "OnDestroy");
            }
            foreach (Transform pChild in pGameObject.m_pTransform.m_lst_pChildren.ToArray())
                SendDestroy(pChild.m_pGameObject);
        }

        private static void MarkDestroyed(GameObject pGameObject)
        {
            foreach (Component pComponent in pGameObject.m_lst_pComponents)
                MarkDestroyed(pComponent);
            foreach (Transform pChild in pGameObject.m_pTransform.m_lst_pChildren)
                MarkDestroyed(pChild.m_pGameObject);
            pGameObject.m_bDestroyed = true;
            s_lst_pGameObjects.Remove(pGameObject);
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            Coroutine pCoroutine = new Coroutine();
            pCoroutine.m_pOwner = pOwner;
            pCoroutine.m_pRoutine = pRoutine;
            pOwner.m_lst_pCoroutines.Add(pCoroutine);
            s_lst_pCoroutines.Add(pCoroutine);
            Resume(pCoroutine);
            return pCoroutine;
        }

        internal static void StopCoroutine(Coroutine pCoroutine)
        {
            pCoroutine.m_bStopped = true;
            pCoroutine.m_pOwner.m_lst_pCoroutines.Remove(pCoroutine);
            s_lst_pCoroutines.Remove(pCoroutine);
        }

        // Steps the routine to its next yield and files it under what it waits for.
        private static void Resume(Coroutine pCoroutine)
        {
            if (pCoroutine.m_bDone || pCoroutine.m_bStopped)
                return;
            pCoroutine.m_eWait = Coroutine.Wait.None;
            bool bMore;
            try
            {
                bMore = pCoroutine.m_pRoutine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                bMore = false;
            }
            if (pCoroutine.m_bStopped)
                return;
            if (!bMore)
            {
                Finish(pCoroutine);
                return;
            }
            Schedule(pCoroutine, pCoroutine.m_pRoutine.Current);
        }

        private static void Schedule(Coroutine pCoroutine, object pYielded)
        {
            int iFrame = Time.frameCount;
            pCoroutine.m_iResumeFrame = iFrame + 1;
            if (pYielded is WaitForSeconds)
            {
                pCoroutine.m_eWait = Coroutine.Wait.Seconds;
                pCoroutine.m_fResumeTime = Time.time + ((WaitForSeconds)pYielded).m_fSeconds;
            }
            else if (pYielded is WaitForEndOfFrame)
            {
                pCoroutine.m_eWait = Coroutine.Wait.EndOfFrame;
                pCoroutine.m_iResumeFrame = s_bInEndOfFrame ? iFrame + 1 : iFrame;
            }
            else if (pYielded is Coroutine || pYielded is IEnumerator)
            {
                Coroutine pChild = pYielded as Coroutine;
                if (pChild == null)
                    pChild = StartCoroutine(pCoroutine.m_pOwner, (IEnumerator)pYielded);
                if (pChild.m_bDone)
                {
                    pCoroutine.m_eWait = Coroutine.Wait.NextFrame;
                }
                else
                {
                    // Resumed when the child ends (a stopped child leaves it waiting, as in the engine).
                    pCoroutine.m_eWait = Coroutine.Wait.Other;
                    pChild.m_lst_pWaiters.Add(pCoroutine);
                }
            }
            else if (pYielded is AsyncOperation)
            {
                AsyncOperation pOperation = (AsyncOperation)pYielded;
                pCoroutine.m_eWait = Coroutine.Wait.Condition;
                pCoroutine.m_pCondition = () => pOperation.isDone;
            }
            else if (pYielded != null && pYielded.GetType().GetProperty("isDone", typeof(bool)) != null)
            {
                // Other operations that report isDone (a web request) are waited on the same way.
                PropertyInfo pIsDone = pYielded.GetType().GetProperty("isDone", typeof(bool));
                pCoroutine.m_eWait = Coroutine.Wait.Condition;
                pCoroutine.m_pCondition = () => (bool)pIsDone.GetValue(pYielded);
            }
            else
            {
                pCoroutine.m_eWait = Coroutine.Wait.NextFrame;
            }
        }

        private static void Finish(Coroutine pCoroutine)
        {
            pCoroutine.m_bDone = true;
            pCoroutine.m_pOwner.m_lst_pCoroutines.Remove(pCoroutine);
            s_lst_pCoroutines.Remove(pCoroutine);
            foreach (Coroutine pWaiter in pCoroutine.m_lst_pWaiters.ToArray())
                Resume(pWaiter);
            pCoroutine.m_lst_pWaiters.Clear();
        }

        private static void ResumeCoroutines(bool bEndOfFrame)
        {
            s_bInEndOfFrame = bEndOfFrame;
            int iFrame = Time.frameCount;
            foreach (Coroutine pCoroutine in s_lst_pCoroutines.ToArray())
            {
                if (pCoroutine.m_bDone || pCoroutine.m_bStopped || pCoroutine.m_iResumeFrame > iFrame)
                    continue;
                bool bReady;
                switch (pCoroutine.m_eWait)
                {
                    case Coroutine.Wait.NextFrame:
                        bReady = !bEndOfFrame;
                        break;
                    case Coroutine.Wait.Seconds:
                        bReady = !bEndOfFrame && Time.time >= pCoroutine.m_fResumeTime;
                        break;
                    case Coroutine.Wait.Condition:
                        bReady = !bEndOfFrame && pCoroutine.m_pCondition();
                        break;
                    case Coroutine.Wait.EndOfFrame:
                        bReady = bEndOfFrame;
                        break;
                    default:
                        bReady = false;
                        break;
                }
                if (bReady)
                    Resume(pCoroutine);
            }
            s_bInEndOfFrame = false;
        }
        #endregion

        #region Scenes
        private sealed class SceneData
        {
            public string m_strName;
            public bool m_bIsLoaded;
        }

        private const int c_iDontDestroyOnLoadHandle = -1;
        private static readonly Dictionary<int, SceneData> s_dct_iHandle_to_pScene = new Dictionary<int, SceneData>
        {
            { c_iDontDestroyOnLoadHandle, new SceneData { m_strName = "DontDestroyOnLoad", m_bIsLoaded = true } },
            { 1, new SceneData { m_strName = "Untitled", m_bIsLoaded = true } }
        };
        private static int s_iNextSceneHandle = 2;
        private static int s_iLoadingScene;
        private static readonly List<KeyValuePair<AsyncOperation, Action>> s_lst_pPendingLoads = new List<KeyValuePair<AsyncOperation, Action>>();

        internal static int ActiveSceneHandle = 1;

        internal static void MarkDontDestroyOnLoad(GameObject pRoot)
        {
            pRoot.m_iSceneHandle = c_iDontDestroyOnLoadHandle;
        }

        internal static bool IsSceneLoaded(int iHandle)
        {
            SceneData pScene;
            return s_dct_iHandle_to_pScene.TryGetValue(iHandle, out pScene) && pScene.m_bIsLoaded;
        }

        internal static int FindScene(string strName)
        {
            foreach (KeyValuePair<int, SceneData> pPair in s_dct_iHandle_to_pScene)
            {
                if (pPair.Key != c_iDontDestroyOnLoadHandle && pPair.Value.m_bIsLoaded && (pPair.Value.m_strName == strName || System.IO.Path.GetFileNameWithoutExtension(strName) == pPair.Value.m_strName))
                    return pPair.Key;
            }
            return 0;
        }

        internal static List<GameObject> RootObjects(int iHandle)
        {
            List<GameObject> lst_pRoots = new List<GameObject>();
            foreach (GameObject pGameObject in s_lst_pGameObjects)
            {
                if (!pGameObject.m_bDestroyed && pGameObject.m_pTransform.m_pParent == null && pGameObject.m_iSceneHandle == iHandle && pGameObject.IsLive)
                    lst_pRoots.Add(pGameObject);
            }
            return lst_pRoots;
        }

        /// <summary>
        /// Loads a scene now: with bAdditive false the loaded scenes go first (objects kept by
        /// DontDestroyOnLoad stay). Objects made inside build (or SceneBuilder when build is null)
        /// belong to the scene and get Awake/OnEnable after it returns.
        /// </summary>
        public static void LoadScene(string name, Action build = null, bool additive = false)
        {
            if (!additive)
            {
                foreach (KeyValuePair<int, SceneData> pPair in new List<KeyValuePair<int, SceneData>>(s_dct_iHandle_to_pScene))
                {
                    if (pPair.Key == c_iDontDestroyOnLoadHandle || !pPair.Value.m_bIsLoaded)
                        continue;
                    foreach (GameObject pRoot in RootObjects(pPair.Key))
                        DestroyNow(pRoot);
                    pPair.Value.m_bIsLoaded = false;
                }
            }
            int iHandle = s_iNextSceneHandle++;
            s_dct_iHandle_to_pScene[iHandle] = new SceneData { m_strName = name, m_bIsLoaded = true };
            int iPreviousLoading = s_iLoadingScene;
            s_iLoadingScene = iHandle;
            s_iSuspend++;
            try
            {
                if (build != null)
                    build();
                else if (SceneBuilder != null)
                    SceneBuilder(name);
            }
            finally
            {
                s_iSuspend--;
                s_iLoadingScene = iPreviousLoading;
            }
            if (!additive)
                ActiveSceneHandle = iHandle;
            if (s_iSuspend == 0)
            {
                foreach (GameObject pRoot in RootObjects(iHandle))
                    ActivateTree(pRoot);
            }
        }

        // SceneManager loads happen at the start of the next frame.
        internal static AsyncOperation QueueSceneLoad(string strName, bool bAdditive)
        {
            AsyncOperation pOperation = new AsyncOperation();
            s_lst_pPendingLoads.Add(new KeyValuePair<AsyncOperation, Action>(pOperation, () => LoadScene(strName, null, bAdditive)));
            return pOperation;
        }

        private static void RunPendingSceneLoads()
        {
            KeyValuePair<AsyncOperation, Action>[] ary_pLoads = s_lst_pPendingLoads.ToArray();
            s_lst_pPendingLoads.Clear();
            foreach (KeyValuePair<AsyncOperation, Action> pLoad in ary_pLoads)
            {
                pLoad.Value();
                pLoad.Key.Complete();
            }
        }

        internal static void MergeScenes(int iSource, int iDestination)
        {
            if (!IsSceneLoaded(iSource) || !IsSceneLoaded(iDestination) || iSource == iDestination)
                return;
            foreach (GameObject pRoot in RootObjects(iSource))
                pRoot.m_iSceneHandle = iDestination;
            s_dct_iHandle_to_pScene[iSource].m_bIsLoaded = false;
            if (ActiveSceneHandle == iSource)
                ActiveSceneHandle = iDestination;
        }
        #endregion
    }
}
