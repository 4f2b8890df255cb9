// Stand-in for the Unity engine: ScriptableObject, a script-defined asset.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject pInstance = (ScriptableObject)Activator.CreateInstance(type, true);
            pInstance.name = string.Empty;
            return pInstance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
