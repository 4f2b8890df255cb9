// Stand-in for the Unity engine: Component (a part of a GameObject) and Behaviour (a component that can be enabled).
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_pGameObject;

        /// <summary>
        /// Returns the stored object even after the component has been destroyed, unlike Unity,
        /// which throws a MissingReferenceException when gameObject is read on a destroyed
        /// component.
        /// </summary>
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

        public bool CompareTag(string tag)
        {
            return m_pGameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_pGameObject.GetComponent<T>();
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
    }
}
