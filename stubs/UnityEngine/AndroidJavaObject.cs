// Stand-in for the Unity engine: AndroidJavaObject and AndroidJavaClass. There is no Android: calls do nothing and return defaults.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string m_strClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_strClassName = className;
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return default(FieldType);
        }

        /// <summary>
        /// Releases nothing here, while Unity's Dispose frees the Java object reference.
        /// </summary>
        public void Dispose()
        {
        }

        public override string ToString()
        {
            return m_strClassName;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
