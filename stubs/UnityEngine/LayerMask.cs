// Stand-in for the Unity engine: LayerMask and the table of the 32 layer names (built-in ones, then user layers as named).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        // Without the project's layer settings, a user layer name takes the next free slot (8..31) when first named.
        private static readonly string[] s_ary_strLayerNames = CreateBuiltinLayers();

        private static string[] CreateBuiltinLayers()
        {
            string[] ary_strNames = new string[32];
            ary_strNames[0] = "Default";
            ary_strNames[1] = "TransparentFX";
            ary_strNames[2] = "Ignore Raycast";
            ary_strNames[4] = "Water";
            ary_strNames[5] = "UI";
            return ary_strNames;
        }

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask pMask;
            pMask.m_Mask = intVal;
            return pMask;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_ary_strLayerNames)
            {
                for (int i = 0; i < 32; i++)
                {
                    if (s_ary_strLayerNames[i] == layerName)
                    {
                        return i;
                    }
                }
                for (int i = 8; i < 32; i++)
                {
                    if (s_ary_strLayerNames[i] == null)
                    {
                        s_ary_strLayerNames[i] = layerName;
                        return i;
                    }
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32)
            {
                return string.Empty;
            }
            return s_ary_strLayerNames[layer] ?? string.Empty;
        }

        public static int GetMask(params string[] layerNames)
        {
            int iMask = 0;
            foreach (string strName in layerNames)
            {
                int iLayer = NameToLayer(strName);
                if (iLayer != -1)
                {
                    iMask |= 1 << iLayer;
                }
            }
            return iMask;
        }
    }
}
