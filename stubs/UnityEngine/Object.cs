// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object (identity, destroyed-is-null, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_iNextInstanceID = 1;

        private int m_iInstanceID;
        private string m_strName = string.Empty;
        internal bool m_bDestroyed;

        public Object()
        {
            m_iInstanceID = s_iNextInstanceID++;
        }

        public virtual string name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        public override string ToString()
        {
            return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object pOther = other as Object;
            if (pOther == null && other != null)
                return false;
            return this == pOther;
        }

        public override int GetHashCode()
        {
            return m_iInstanceID;
        }

        // A destroyed object compares equal to null, as in the engine.
        private static bool IsNull(Object pObject)
        {
            return ReferenceEquals(pObject, null) || pObject.m_bDestroyed;
        }

        public static implicit operator bool(Object pObject)
        {
            return !IsNull(pObject);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool bANull = IsNull(a);
            bool bBNull = IsNull(b);
            if (bANull || bBNull)
                return bANull && bBNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // Assets (materials, textures, scriptable objects) are copied member by member.
        internal virtual Object CloneAsset()
        {
            Object pClone = (Object)MemberwiseClone();
            pClone.m_iInstanceID = s_iNextInstanceID++;
            pClone.name = name + "(Clone)";
            return pClone;
        }

        #region Instantiate
        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }
        #endregion

        #region Destroy
        /// <summary>The object goes at the end of the frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            HostLoop.QueueDestroy(obj, t);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject pGameObject = target as GameObject;
            if (pGameObject == null && target is Component)
                pGameObject = ((Component)target).gameObject;
            // For a child object this marks the root of its hierarchy, unlike Unity, which applies
            // DontDestroyOnLoad only to root objects and their components and logs a warning for
            // others.
            if (pGameObject != null)
                HostLoop.MarkDontDestroyOnLoad(pGameObject.transform.root.gameObject);
        }
        #endregion

        #region Find
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] ary_pFound = FindObjectsOfType(typeof(T));
            T[] ary_pResult = new T[ary_pFound.Length];
            for (int i = 0; i < ary_pFound.Length; ++i)
                ary_pResult[i] = (T)ary_pFound[i];
            return ary_pResult;
        }

        /// <summary>Active scene objects (and their components) of the type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> lst_pFound = new List<Object>();
            foreach (GameObject pGameObject in HostLoop.SceneObjects())
            {
                if (!pGameObject.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(pGameObject))
                    lst_pFound.Add(pGameObject);
                foreach (Component pComponent in pGameObject.m_lst_pComponents)
                {
                    if (type.IsInstanceOfType(pComponent) && !pComponent.m_bDestroyed)
                        lst_pFound.Add(pComponent);
                }
            }
            return lst_pFound.ToArray();
        }
        #endregion
    }
}
