// Stand-in for the Unity engine: LayerMask and the table of the 32 layer names (built-in ones, then user layers as named).
using System;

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
    }
}
