/*
 * Singleton engine behaviour that keeps a registry of GameComponent types, creates them, and
 * passes Unity frame and lifecycle callbacks on to each instance. Types are registered with
 * RegisterGameComponentType, then InstantiateGameComponents creates one object per registered
 * type. Only those objects receive the later Update, LateUpdate, pause, focus, suspend, resume,
 * quit and orientation calls, and the Resuming flag holds back only the per-frame updates. Static
 * SafeDestroy helpers destroy IDestroyable objects or GameObjects held in references, lists or
 * dictionaries, then null or clear the container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;

namespace RALREVAN
{
    /// <summary>
    /// ExecuteInEditMode makes Awake, OnDestroy and OnGUI run in the editor outside play mode as
    /// well, so Get is set while editing.
    /// </summary>
    [ExecuteInEditMode]
    public sealed class RALREVANEngine : BaseBehaviour
    {
        #region static
        private static RALREVANEngine s_instance;
        public static RALREVANEngine Get { get { return s_instance; } }
	
        private void Awake()    { s_instance = this; }
        private void OnDestroy(){ s_instance = null; }
        #endregion

        public float DeltaTime { get { return Time.deltaTime; } }
	
        public bool Resuming { get; set; }

        private List<Type> m_lst_GCTypes = new List<Type>();
        /// <summary>
        /// A subclass replaces the first registered type it derives from, so registering A and then
        /// B : A leaves only B. Registering B and then A keeps both, and registering one type twice
        /// adds it twice, because IsSubclassOf is false for a type compared with itself.
        /// </summary>
        public void RegisterGameComponentType<T>() where T : GameComponent
        {
            foreach (Type type in m_lst_GCTypes)
            {
                if (typeof(T).IsSubclassOf(type))
                {
                    m_lst_GCTypes.Remove(type);
                    // Leaving the loop right after Remove keeps the list from changing while
                    // foreach enumerates it, which would throw InvalidOperationException.
                    break;
                }
            }
            
            m_lst_GCTypes.Add(typeof(T));
        }
	
        private List<GameComponent> m_lst_pComponents = new List<GameComponent>();
        /// <summary>
        /// Creates one instance per registered type through its public parameterless constructor
        /// and appends it. Types registered after this call are not instantiated by it.
        /// </summary>
        public void InstantiateGameComponents()
        {
            foreach (Type pType in m_lst_GCTypes)
                m_lst_pComponents.Add(Activator.CreateInstance(pType) as GameComponent);
        }
	
        public void UpdateGameComponents()
        {
            // While Resuming is true no component gets Update, but the lifecycle callbacks below
            // still go through.
            if (Resuming == false)
            {
                // Count and delta time are read once, so a component appended during this pass is
                // not updated until the next call.
                int iComponentCount = m_lst_pComponents.Count;
                float fDeltaTime = DeltaTime;
                for (int i = 0; i < iComponentCount; ++i)
                {
                    m_lst_pComponents[i].Update(fDeltaTime);
                }
            }
        }
	
        public void Notify_DeviceOrientationChanged()
        {
            foreach (GameComponent pComponent in m_lst_pComponents)
            {
                pComponent.Notify_DeviceOrientationChanged();
            }
        }
		
        public void OnApplicationQuit()
        {
            foreach (GameComponent pComponent in m_lst_pComponents)
            {
                pComponent.OnApplicationQuit();
            }
        }
	
        public void OnApplicationSuspend()
        {
            foreach (GameComponent pComponent in m_lst_pComponents)
            {
                pComponent.OnApplicationSuspend();
            }
        }

        public void OnApplicationResume()
        {
            foreach (GameComponent pComponent in m_lst_pComponents)
            {
                pComponent.OnApplicationResume();
            }
        }
	
        public void LateUpdateGameComponents()
        {
            if (Resuming == false)
            {
                foreach (GameComponent pComponent in m_lst_pComponents)
                {
                    pComponent.LateUpdate(DeltaTime);
                }
            }
        }
	
        public void RefreshGameComponentsForDataReload()
        {
        }
	
        public void StopAllTrackedCoroutines()
        {
            foreach (GameComponent pComponent in m_lst_pComponents)
            {
                pComponent.StopAllTrackedCoroutines();
            }
        }
	
        /// <summary>
        /// The ref parameter lets the helper null the caller's variable after Destroy, so a repeat
        /// call does nothing; the class constraint allows the null check.
        /// </summary>
        public static void SafeDestroy<T>(ref T pObject) where T : class, IDestroyable
        {
            if (pObject != null)
            {
                pObject.Destroy();
                pObject = null;
            }
        }
		
        public static void SafeDestroyAndClear<T>(List<T> lst_pObjects) where T : IDestroyable
        {
            if (lst_pObjects != null)
            {
                foreach (T pObject in lst_pObjects)
                {
                    // The as cast gives null for null elements, which are skipped, and the list is
                    // cleared either way.
                    IDestroyable pDestroyObject = pObject as IDestroyable;
                    if (pDestroyObject != null)
                    {
                        pDestroyObject.Destroy();
                    }
                }
                lst_pObjects.Clear();
            }
        }
		
        public static void SafeDestroyAndClear<T>(List<List<T>> lst_lst_pObjects) where T : IDestroyable
        {
            if (lst_lst_pObjects != null)
            {
                // Null inner lists are skipped, and only the outer list is cleared; inner lists
                // keep their elements.
                foreach (List<T> pObjectList in lst_lst_pObjects)
                {
                    if (pObjectList != null)
                    {
                        foreach (T pObject in pObjectList)
                        {
                            IDestroyable pDestroyObject = pObject as IDestroyable;
                            if (pDestroyObject != null)
                            {
                                pDestroyObject.Destroy();
                            }
                        }
                    }
                }
                lst_lst_pObjects.Clear();
            }
        }
		
        public static void SafeDestroyAndClear<K, T>(Dictionary<K, T> dct_pObjects) where T : IDestroyable
        {
            if (dct_pObjects != null)
            {
                foreach (KeyValuePair<K, T> pObjectPair in dct_pObjects)
                {
                    if (pObjectPair.Value != null)
                        pObjectPair.Value.Destroy();
                }
                dct_pObjects.Clear();
            }
        }
		
        public static void SafeDestroy(ref GameObject pObject)
        {
            // Unity's overloaded != also treats an already-destroyed GameObject as null, so it is
            // skipped rather than destroyed twice.
            if (pObject != null)
            {
                UnityEngine.Object.DestroyObject(pObject);
                pObject = null;
            }
        }
		
        public static void SafeDestroyAndClear(List<GameObject> lst_pObjects)
        {
            if (lst_pObjects != null)
            {
                foreach (GameObject pObject in lst_pObjects)
                {
                    if (pObject != null)
                    {
                        UnityEngine.Object.DestroyObject(pObject);
                    }
                }
                lst_pObjects.Clear();
            }
        }
		
        public static void SafeDestroyAndClear<K>(Dictionary<K, GameObject> dct_pObjects)
        {
            if (dct_pObjects != null)
            {
                foreach (KeyValuePair<K, GameObject> pObjectPair in dct_pObjects)
                {
                    if (pObjectPair.Value != null)
                        UnityEngine.Object.DestroyObject(pObjectPair.Value);
                }
                dct_pObjects.Clear();
            }
        }
        
		
        private void OnGUI()
        {
            if( CommandLine.Get != null )
            {
                // Drawing is handed to the CommandLine singleton only while one exists; otherwise
                // this frame's GUI pass does nothing.
                CommandLine.Get.OnGUI();
            }
        }

        private void OnApplicationPause(bool bPaused)
        {
            foreach (GameComponent pComponent in m_lst_pComponents)
            {
                pComponent.OnApplicationPause(bPaused);
            }
        }
		
        private void OnApplicationFocus(bool bFocused)
        {
            foreach (GameComponent pComponent in m_lst_pComponents)
            {
                pComponent.OnApplicationFocus(bFocused);
            }
        }
		
        /// <summary>
        /// Stays NONE until SetSessionStartType parses a message string into the enum through
        /// ToEnum.
        /// </summary>
        private SessionStartType m_eSessionStartType = SessionStartType.NONE;
        public void SetSessionStartType(string strMessage)
        {
            m_eSessionStartType = strMessage.ToEnum<SessionStartType>();
        }
        public SessionStartType GetSessionStartType() { return m_eSessionStartType;}
    }
}
