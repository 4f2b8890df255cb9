// Stand-in for the Unity engine: Component (a part of a GameObject) and Behaviour (a component that can be enabled).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_pGameObject;

        public GameObject gameObject
        {
            get { return m_pGameObject; }
        }

        public Transform transform
        {
            get { return m_pGameObject.m_pTransform; }
        }

        public override string name
        {
            get { return m_pGameObject.name; }
            set { m_pGameObject.name = value; }
        }

        public string tag
        {
            get { return m_pGameObject.tag; }
            set { m_pGameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_pGameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_pGameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_pGameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return m_pGameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_pGameObject.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            m_pGameObject.GetComponents(results);
        }

        public T GetComponentInChildren<T>()
        {
            return m_pGameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_pGameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_pGameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_pGameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_pGameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return m_pGameObject.GetComponentsInParent<T>(includeInactive);
        }

        // Lifecycle state kept by the frame loop.
        internal bool m_bAwoken;
        internal bool m_bStarted;
        internal bool m_bEnabledCalled;
    }

    public class Behaviour : Component
    {
        private bool m_bEnabled = true;

        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                if (m_bEnabled == value)
                    return;
                m_bEnabled = value;
                if (m_pGameObject != null && m_pGameObject.IsLive && m_pGameObject.activeInHierarchy && m_bAwoken)
                    HostLoop.OnBehaviourEnabledChanged(this, value);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_bEnabled && m_pGameObject != null && m_pGameObject.activeInHierarchy; }
        }
    }
}
