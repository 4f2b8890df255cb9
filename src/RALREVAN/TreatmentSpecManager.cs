/*
 * Loads named UI layout specs (position, size and font size per context key) from JSON text assets
 * under Resources and answers per-context lookups. LoadTreatmentSpecs reads a list of treatment
 * names, and Parse loads each named asset and queues a task on the supplied RunLoop that fills the
 * shared context dictionary. Lookups made before those tasks run find nothing and return null.
 * GetPosition converts the stored upper-left position to another anchor point using the stored
 * size, optionally for a forced orientation.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace RALREVAN
{
    public class TreatmentSpecManager : GameComponent
    {
        /// <summary>
        /// Each new instance replaces the static singleton, so the most recently constructed
        /// manager is the one Get returns.
        /// </summary>
        public TreatmentSpecManager()
        {
            s_instance = this;
        }

        ~TreatmentSpecManager()
        {
            // Only clears the singleton when it still points at this object, so finalizing an
            // older instance does not erase a newer one.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public static TreatmentSpecManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public List<string> AllContexts
        {
            get
            {
                // Returns a copy of the keys, so callers can change the list without touching the
                // dictionary.
                return new List<string>(m_dct_strContext_to_pElementData.Keys);
            }
        }

        public void LoadTreatmentSpecs(RunLoop pSceneStartupThread)
        {
            var asset = Resources.Load("TreatmentSpecs/TreatmentSpecs") as TextAsset;
            if (asset != null)
            {
                var jRoot = JSON.Parse(asset.text);
                // Each entry of the "TreatmentSpecs" array is taken as the name of another asset
                // in the same folder and passed to Parse.
                foreach (JSONNode jToken in jRoot["TreatmentSpecs"].AsArray)
                {
                    var strTreatment = (string)jToken;
                    Parse(strTreatment, pSceneStartupThread);
                }
                Resources.UnloadAsset(asset);
            }
        }

        /// <summary>
        /// A null result means the context is unknown or has not been loaded yet; eAnchor null or
        /// UpperLeft returns the stored position unchanged.
        /// </summary>
        public Vector2? GetPosition(string strContext, PositionAnchor? eAnchor, bool? bOrientationOverride_IsLandscape = null)
        {
            var pData = m_dct_strContext_to_pElementData.TryGetValueOrReturnDefault(strContext);
            if (pData == null)
            {
                return null;
            }

            var vPosition = bOrientationOverride_IsLandscape.HasValue ? pData.Position.GetV2(bOrientationOverride_IsLandscape.Value) : pData.Position.V2;
            // The size is read only when an offset is needed, which is why UpperLeft is excluded
            // here as well as handled in the switch.
            if (eAnchor.HasValue && eAnchor != PositionAnchor.UpperLeft)
            {
                var vSize = bOrientationOverride_IsLandscape.HasValue ? pData.Size.GetV2(bOrientationOverride_IsLandscape.Value) : pData.Size.V2;
                switch (eAnchor.Value)
                {
                    case PositionAnchor.UpperLeft:
                        break;
                    case PositionAnchor.UpperCenter:
                        // Half sizes are rounded up, so for a position of (100, 50) and size (31,
                        // 20), MiddleCenter gives x = 100 + ceil(15.5) = 116 and y = 50 + 10 = 60.
                        vPosition.x += Mathf.Ceil(0.5f * vSize.x);
                        break;
                    case PositionAnchor.UpperRight:
                        vPosition.x += vSize.x;
                        break;
                    case PositionAnchor.MiddleLeft:
                        vPosition.y += Mathf.Ceil(0.5f * vSize.y);
                        break;
                    case PositionAnchor.MiddleCenter:
                        vPosition.x += Mathf.Ceil(0.5f * vSize.x);
                        vPosition.y += Mathf.Ceil(0.5f * vSize.y);
                        break;
                    case PositionAnchor.MiddleRight:
                        vPosition.x += vSize.x;
                        vPosition.y += Mathf.Ceil(0.5f * vSize.y);
                        break;
                    case PositionAnchor.LowerLeft:
                        // Lower anchors add to y, so y grows downward from the upper-left origin.
                        vPosition.y += vSize.y;
                        break;
                    case PositionAnchor.LowerCenter:
                        vPosition.x += Mathf.Ceil(0.5f * vSize.x);
                        vPosition.y += vSize.y;
                        break;
                    case PositionAnchor.LowerRight:
                        vPosition.x += vSize.x;
                        vPosition.y += vSize.y;
                        break;
                    default:
                        break;
                }
            }

            return vPosition;
        }

        public Vector2? GetSize(string strContext, bool? bOrientationOverride_IsLandscape = null)
        {
            var pData = m_dct_strContext_to_pElementData.TryGetValueOrReturnDefault(strContext);
            // When an orientation is given, the size for that orientation is used instead of the
            // default V2 value.
            return pData == null ? (Vector2?)null : bOrientationOverride_IsLandscape.HasValue ? pData.Size.GetV2(bOrientationOverride_IsLandscape.Value) : pData.Size.V2;
        }

        public float? GetFontSize(string strContext)
        {
            var pData = m_dct_strContext_to_pElementData.TryGetValueOrReturnDefault(strContext);
            return pData == null ? (float?)null : pData.FontSize.Float;
        }

        private void Parse(string strTreatment, RunLoop pSceneStartupThread)
        {
            var asset = Resources.Load("TreatmentSpecs/" + strTreatment) as TextAsset;
            if (asset != null)
            {
                var jRoot = JSON.Parse(asset.text);
                // The asset is unloaded right after parsing because the task only needs the parsed
                // JSON tree, not the text asset.
                Resources.UnloadAsset(asset);
                var kTask = new RunLoop.SingleRunTask(delegate ()
                {
                    // Each top-level key of the asset becomes a context; Dictionary.Add throws if
                    // the same key was already added by this or an earlier treatment file.
                    foreach (KeyValuePair<string, JSONNode> pair in jRoot.AsObject)
                    {
                        var pData = new TreatmentSpecManager.ElementData();
                        pData.Position = pair.Value.GetObject_Optional<ScreenVector2>("Position", null);
                        pData.Size = pair.Value.GetObject_Optional<ScreenVector2>("Size", null);
                        pData.FontSize = pair.Value.GetObject_Optional<ScreenFloat>("FontSize", null);
                        m_dct_strContext_to_pElementData.Add(pair.Key, pData);
                    }
                });
                // The fill-in work runs through the scene startup RunLoop as a coroutine on the
                // engine, so the dictionary is populated later rather than during this call.
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSceneStartupThread.RunTaskCoroutine(kTask, true), string.Empty));
            }
        }

        private class ElementData
        {
            public ScreenVector2 Position;
            public ScreenVector2 Size;
            public ScreenFloat FontSize;
        }

        private static TreatmentSpecManager s_instance;

        private Dictionary<string, ElementData> m_dct_strContext_to_pElementData = new Dictionary<string, ElementData>();
    }
}
