using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using RALREVAN.Util;

namespace RALREVAN
{
    /// <summary>
    /// A Vector3 read from JSON, either per resolution key or as separate Landscape and Portrait
    /// blocks, and resolved once after reading.
    /// </summary>
    public class ScreenVector3 : JSON_BaseSimple
    {
        public Dictionary<string, float[]> ScreenMap; // These are the raw data columns. They get absorbed into Landscape and Portrait.
        public ScreenVector3 Landscape;
        public ScreenVector3 Portrait;
        private Vector3 m_V3_Landscape;
        private Vector3 m_V3_Portrait;

        public ScreenVector3() :
            base()
        { }
        public ScreenVector3(bool callBasePost) :
            base(callBasePost)
        { }

        public Vector3 V3
        {
            get
            {
                // The orientation is checked on every read, so the value follows device rotation
                // with no re-read.
                return (DeviceOrientationHandler.IsLandscape) ? m_V3_Landscape : m_V3_Portrait;
            }
        }

        override public void Deserialize(JSONNode pNode)
        {
            JSONNode screenMapNode = pNode["ScreenMap"];
            // A JSON null is checked for as well as a missing key, so an explicit "null" value is
            // skipped.
            if (screenMapNode != null && screenMapNode != "null")
            {
                JSONClass screenMapClass = screenMapNode.AsObject;
                ScreenMap = new Dictionary<string, float[]>(screenMapClass.Count);
                foreach (KeyValuePair<string, JSONNode> pArrayEntry in screenMapClass)
                {
                    JSONArray entryArray = pArrayEntry.Value.AsArray;
                    int iLength = entryArray.Count;
                    float[] propertyFloats = new float[iLength];
                    for (int iProperty = 0; iProperty < iLength; iProperty++)
                    {
                        propertyFloats[iProperty] = entryArray[iProperty].AsFloat;
                    }

                    ScreenMap.Add(pArrayEntry.Key, propertyFloats);
                }
            }

            // Portrait / Landscape matching Portrait-Landscape values.
            JSONNode landscapeNode = pNode["Landscape"];
            if (landscapeNode != null && landscapeNode != "null")
            {
                // Passes false to the base constructor; the child's PostReadOrganize runs from
                // inside its own Deserialize instead.
                Landscape = new ScreenVector3(false);
                Landscape.Deserialize(landscapeNode);
            }
            JSONNode portraitNode = pNode["Portrait"];
            if (portraitNode != null && portraitNode != "null")
            {
                Portrait = new ScreenVector3(false);
                Portrait.Deserialize(portraitNode);
            }
            PostReadOrganize();
        }

        public override void PostReadOrganize()
        {
            base.PostReadOrganize();
            if (Landscape != null)
            {
                m_V3_Landscape = Landscape.V3;
                // Only runs when Landscape was read; without a Portrait block, the Landscape
                // vector serves both orientations.
                m_V3_Portrait = (Portrait != null) ? Portrait.V3 : m_V3_Landscape;
            }
            else if (ScreenMap != null)
            {
                // This code seeks through the resolution keys until it finds a value
                float[] propertyFloats;
                // Takes the first resolution key, in ScreenKeys order, that has an entry in
                // ScreenMap; each array needs at least three floats (x, y, z).
                int iLength = RALREVAN.Util.Screen.ScreenKeys.Length;
                for (int iResIndex = 0; iResIndex < iLength; iResIndex++)
                {
                    if (ScreenMap.TryGetValue(RALREVAN.Util.Screen.ScreenKeys[iResIndex], out propertyFloats))
                    {
                        m_V3_Landscape = new Vector3(propertyFloats[0], propertyFloats[1], propertyFloats[2]);
                        // Without orientation blocks, the one vector serves both orientations.
                        m_V3_Portrait = m_V3_Landscape;
                        break;
                    }
                }
            }

            // The raw data is dropped once resolved, so PostReadOrganize cannot be run a second
            // time on the same instance; only the two cached vectors remain.
            ScreenMap = null;
            Landscape = null;
            Portrait = null;
            // Organized once: the source data is dropped, so the owner's walk passes this by.
            DisableBasePostReadOrganize();
        }

        /// <summary>
        /// Do a deep copy of this class. Used for the editor
        /// </summary>
        /// <returns>A new instance of the class with identical parameters.
        /// All sub-objects are new instances and will not affect the class it was copied from.</returns>
        public ScreenVector3 Clone()
        {
            // Only the resolved vectors are copied; the raw map and child objects are null after
            // PostReadOrganize anyway.
            ScreenVector3 newInstance = new ScreenVector3();
            newInstance.m_V3_Landscape = this.m_V3_Landscape;
            newInstance.m_V3_Portrait = this.m_V3_Portrait;

            return newInstance;
        }
    }
}
