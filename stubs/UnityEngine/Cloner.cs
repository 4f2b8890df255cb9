// Stand-in for the Unity engine: the copy behind Object.Instantiate. A GameObject is copied with its children and
// components; fields are copied as the engine copies serialized fields (public or [SerializeField], of serializable
// types), and references to objects inside the copied hierarchy point at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int c_iMaxDepth = 10;
        private static readonly object s_pSkip = new object();
        private static readonly Assembly s_pEngineAssembly = typeof(Object).Assembly;

        public static Object Clone(Object original, Transform parent, bool bWorldSpace, Vector3? vPosition, Quaternion? qRotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject pSource = original as GameObject;
            if (pSource == null && original is Component)
                pSource = ((Component)original).gameObject;
            if (pSource == null)
                return original.CloneAsset();

            Dictionary<Object, Object> dct_pMap = new Dictionary<Object, Object>();
            GameObject pClone = null;
            HostLoop.BeginSuspend();
            try
            {
                pClone = CloneTree(pSource, dct_pMap);
                pClone.name = pSource.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pPair in dct_pMap)
                {
                    if (pPair.Key is Component && !(pPair.Key is Transform))
                        CopyFields(pPair.Key, pPair.Value, typeof(Component), dct_pMap, 0);
                }

                Transform pTransform = pClone.transform;
                Transform pOriginal = pSource.transform;
                if (parent != null)
                    pTransform.SetParent(parent, false);
                if (vPosition.HasValue)
                {
                    pTransform.position = vPosition.Value;
                    pTransform.rotation = qRotation.Value;
                }
                else if (parent == null || bWorldSpace)
                {
                    pTransform.position = pOriginal.position;
                    pTransform.rotation = pOriginal.rotation;
                }
            }
            finally
            {
                HostLoop.EndSuspend(pClone);
            }
            return dct_pMap[original];
        }

        private static GameObject CloneTree(GameObject pSource, Dictionary<Object, Object> dct_pMap)
        {
            GameObject pClone = new GameObject(pSource.name);
            pClone.layer = pSource.layer;
            pClone.tag = pSource.tag;
            pClone.m_bActiveSelf = pSource.m_bActiveSelf;
            dct_pMap[pSource] = pClone;

            if (pSource.m_pTransform.GetType() != typeof(Transform))
                pClone.AddComponent(pSource.m_pTransform.GetType());
            pClone.m_pTransform.CopyLocalFrom(pSource.m_pTransform);
            dct_pMap[pSource.m_pTransform] = pClone.m_pTransform;

            foreach (Component pComponent in pSource.m_lst_pComponents)
            {
                if (pComponent is Transform || pComponent.m_bDestroyed)
                    continue;
                dct_pMap[pComponent] = pClone.AddComponentSilently(pComponent.GetType());
            }
            foreach (Transform pChild in pSource.m_pTransform.m_lst_pChildren)
            {
                if (!pChild.m_pGameObject.m_bDestroyed)
                    CloneTree(pChild.m_pGameObject, dct_pMap).m_pTransform.SetParent(pClone.m_pTransform, false);
            }
            return pClone;
        }

        /// <summary>Copies the serialized fields of pSource into pTarget, for each class level below pStopAt.</summary>
        internal static void CopyFields(object pSource, object pTarget, Type pStopAt, Dictionary<Object, Object> dct_pMap, int iDepth)
        {
            for (Type pLevel = pSource.GetType(); pLevel != null && pLevel != pStopAt && pLevel != typeof(object); pLevel = pLevel.BaseType)
            {
                // The engine's own state (MonoBehaviour's coroutines, Object's identity) is not copied.
                if (pLevel == typeof(MonoBehaviour) || pLevel == typeof(Component) || pLevel == typeof(Object))
                    continue;
                bool bEngineLevel = pLevel.Assembly == s_pEngineAssembly;
                foreach (FieldInfo pField in pLevel.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!bEngineLevel && !IsSerializedField(pField))
                        continue;
                    object pValue = pField.GetValue(pSource);
                    object pCopy = bEngineLevel && !IsSerializableType(pField.FieldType) ? pValue : CopyValue(pValue, dct_pMap, iDepth);
                    if (!ReferenceEquals(pCopy, s_pSkip))
                        pField.SetValue(pTarget, pCopy);
                }
            }
        }

        private static bool IsSerializedField(FieldInfo pField)
        {
            if (pField.IsInitOnly || pField.IsLiteral || (pField.Attributes & FieldAttributes.NotSerialized) != 0)
                return false;
            if (!pField.IsPublic && !HasSerializeField(pField))
                return false;
            return IsSerializableType(pField.FieldType);
        }

        private static bool HasSerializeField(FieldInfo pField)
        {
            foreach (object pAttribute in pField.GetCustomAttributes(true))
            {
                string strName = pAttribute.GetType().Name;
                if (strName == "SerializeField" || strName == "SerializeFieldAttribute")
                    return true;
            }
            return false;
        }

        private static bool IsSerializableType(Type pType)
        {
            if (pType.IsPrimitive || pType.IsEnum || pType == typeof(string))
                return true;
            if (typeof(Object).IsAssignableFrom(pType))
                return true;
            if (typeof(Delegate).IsAssignableFrom(pType) || pType.IsInterface || pType.IsAbstract || pType.IsPointer)
                return false;
            if (pType.IsArray)
                return pType.GetArrayRank() == 1 && IsElementType(pType.GetElementType());
            if (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>))
                return IsElementType(pType.GetGenericArguments()[0]);
            if (pType.Assembly == s_pEngineAssembly)
                return true;
            if (pType.Assembly == typeof(object).Assembly || (pType.Namespace != null && pType.Namespace.StartsWith("System")))
                return false;
            return (pType.Attributes & TypeAttributes.Serializable) != 0;
        }

        private static bool IsElementType(Type pType)
        {
            if (pType.IsArray || (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>)))
                return false;
            return IsSerializableType(pType);
        }

        private static object CopyValue(object pValue, Dictionary<Object, Object> dct_pMap, int iDepth)
        {
            // A null value stays null in the copy here. Unity's serializer has no null for arrays,
            // lists or plain serializable classes, so there the copy gets an empty array or list,
            // or a new instance.
            if (pValue == null)
                return null;
            if (pValue is Object)
            {
                Object pMapped;
                return dct_pMap.TryGetValue((Object)pValue, out pMapped) ? pMapped : pValue;
            }
            Type pType = pValue.GetType();
            if (pType.IsPrimitive || pType.IsEnum || pValue is string || (pType.IsValueType && pType.Assembly == s_pEngineAssembly))
                return pValue;
            if (iDepth >= c_iMaxDepth)
                return s_pSkip;
            if (pType.IsArray)
            {
                Array pSource = (Array)pValue;
                Array pCopy = Array.CreateInstance(pType.GetElementType(), pSource.Length);
                for (int i = 0; i < pSource.Length; ++i)
                {
                    object pElement = CopyValue(pSource.GetValue(i), dct_pMap, iDepth + 1);
                    pCopy.SetValue(ReferenceEquals(pElement, s_pSkip) ? null : pElement, i);
                }
                return pCopy;
            }
            if (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList pSource = (IList)pValue;
                IList pCopy = (IList)Activator.CreateInstance(pType);
                foreach (object pElement in pSource)
                {
                    object pElementCopy = CopyValue(pElement, dct_pMap, iDepth + 1);
                    pCopy.Add(ReferenceEquals(pElementCopy, s_pSkip) ? null : pElementCopy);
                }
                return pCopy;
            }
            if (!IsSerializableType(pType))
                return s_pSkip;
            // A serializable class or struct is copied by value, field by field.
            object pTarget = pType.IsValueType || pType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(pType)
                : Activator.CreateInstance(pType, true);
            CopyFields(pValue, pTarget, typeof(object), dct_pMap, iDepth + 1);
            return pTarget;
        }
    }
}
