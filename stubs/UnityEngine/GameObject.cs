// Stand-in for the Unity engine: GameObject, a named holder of components with a Transform, active state, tag and layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_lst_pComponents = new List<Component>();
        internal Transform m_pTransform;
        internal bool m_bActiveSelf = true;
        // Prefab roots are assets: their hierarchy gets no lifecycle messages.
        internal bool m_bIsPrefab;
        internal int m_iSceneHandle;
        private string m_strTag = "Untagged";

        /// <summary>
        /// This is a plain field with no range check, unlike Unity's layer property, which accepts
        /// only layers 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_pTransform = new Transform();
            m_pTransform.m_pGameObject = this;
            m_lst_pComponents.Add(m_pTransform);
            HostLoop.RegisterGameObject(this);
        }

        public Transform transform
        {
            get { return m_pTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_strTag; }
            // Any string is accepted here, unlike Unity, which throws when the tag is not in its
            // tag list.
            set { m_strTag = value; }
        }

        public bool CompareTag(string tag)
        {
            // This is a plain string comparison, unlike Unity, which reports an error when the tag
            // is not in its tag list.
            return m_strTag == tag;
        }

        #region Active
        public bool activeSelf
        {
            get { return m_bActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform pTransform = m_pTransform; pTransform != null; pTransform = pTransform.m_pParent)
                {
                    if (!pTransform.m_pGameObject.m_bActiveSelf)
                        return false;
                }
                return true;
            }
        }

        // True when lifecycle messages run for this object (a scene object, not part of a prefab).
        internal bool IsLive
        {
            get { return !m_bDestroyed && !m_pTransform.root.gameObject.m_bIsPrefab; }
        }

        public void SetActive(bool value)
        {
            if (m_bActiveSelf == value)
                return;
            bool bWasActive = activeInHierarchy;
            m_bActiveSelf = value;
            bool bIsActive = activeInHierarchy;
            if (bWasActive != bIsActive && IsLive)
                HostLoop.OnHierarchyActiveChanged(this, bIsActive);
        }
        #endregion

        #region Components
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == m_pTransform.GetType() || !typeof(RectTransform).IsAssignableFrom(componentType))
                    return null;
                // A RectTransform takes the place of the plain Transform.
                RectTransform pRect = (RectTransform)Activator.CreateInstance(componentType, true);
                pRect.m_pGameObject = this;
                m_pTransform.MoveInto(pRect);
                m_lst_pComponents[m_lst_pComponents.IndexOf(m_pTransform)] = pRect;
                m_pTransform = pRect;
                return pRect;
            }
            // Only the first type of each RequireComponent is added here, while Unity adds every
            // type the attribute names.
            foreach (RequireComponent pRequired in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(pRequired.m_Type0) == null)
                    AddComponent(pRequired.m_Type0);
            }
            Component pComponent = (Component)Activator.CreateInstance(componentType, true);
            pComponent.m_pGameObject = this;
            m_lst_pComponents.Add(pComponent);
            if (IsLive && activeInHierarchy)
                HostLoop.OnComponentAdded(pComponent);
            return pComponent;
        }

        // Adds without lifecycle messages (used while cloning, messages follow once fields are set).
        internal Component AddComponentSilently(Type componentType)
        {
            Component pComponent = (Component)Activator.CreateInstance(componentType, true);
            pComponent.m_pGameObject = this;
            m_lst_pComponents.Add(pComponent);
            return pComponent;
        }

        public T GetComponent<T>()
        {
            foreach (Component pComponent in m_lst_pComponents)
            {
                if (pComponent is T && !pComponent.m_bDestroyed)
                    return (T)(object)pComponent;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component pComponent in m_lst_pComponents)
            {
                if (type.IsInstanceOfType(pComponent) && !pComponent.m_bDestroyed)
                    return pComponent;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] ary_pFound = GetComponentsInChildren<T>(includeInactive);
            return ary_pFound.Length > 0 ? ary_pFound[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        /// <summary>This object first, then its children depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> lst_pResult = new List<T>();
            CollectInChildren(this, includeInactive, lst_pResult);
            return lst_pResult.ToArray();
        }

        private static void CollectInChildren<T>(GameObject pGameObject, bool bIncludeInactive, List<T> lst_pResult)
        {
            if (!bIncludeInactive && !pGameObject.activeInHierarchy)
                return;
            foreach (Component pComponent in pGameObject.m_lst_pComponents)
            {
                if (pComponent is T && !pComponent.m_bDestroyed)
                    lst_pResult.Add((T)(object)pComponent);
            }
            foreach (Transform pChild in pGameObject.m_pTransform.m_lst_pChildren)
                CollectInChildren(pChild.m_pGameObject, bIncludeInactive, lst_pResult);
        }
        #endregion

        #region Find
        /// <summary>An active object by name, or by a path such as "Root/Child" through active objects only.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            bool bFromRoot = name[0] == '/';
            string[] ary_strNames = (bFromRoot ? name.Substring(1) : name).Split('/');
            foreach (GameObject pGameObject in HostLoop.SceneObjects())
            {
                if (pGameObject.name != ary_strNames[0] || !pGameObject.activeInHierarchy)
                    continue;
                if (bFromRoot && pGameObject.m_pTransform.m_pParent != null)
                    continue;
                GameObject pFound = FindActive(pGameObject, ary_strNames, 1);
                if (pFound != null)
                    return pFound;
            }
            return null;
        }

        // The rest of the path from an active object, through whichever active child of each name
        // leads on.
        private static GameObject FindActive(GameObject pGameObject, string[] ary_strNames, int iNext)
        {
            if (iNext == ary_strNames.Length)
                return pGameObject;
            foreach (Transform pChild in pGameObject.m_pTransform.m_lst_pChildren)
            {
                GameObject pFound = pChild.m_pGameObject.name == ary_strNames[iNext] && pChild.m_pGameObject.activeInHierarchy ? FindActive(pChild.m_pGameObject, ary_strNames, iNext + 1) : null;
                if (pFound != null)
                    return pFound;
            }
            return null;
        }
        #endregion
    }
}
