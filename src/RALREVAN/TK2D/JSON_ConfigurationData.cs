/*
 * Describes the startup display configuration: a minimum scale, target resolution specs, atlas
 * collections keyed by name, and anchor string arrays. After deserialization,
 * CleanupInitializationData trims this down to what post-startup code uses. It discards the
 * resolution specs and every atlas collection that is not flagged
 * SupportPostStartupLoadingOrUnloading. TargetResolutionSpec resolves per-platform restrictions
 * and can build a copy of itself with width and height swapped.
 */
using RALREVAN.Util;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.TK2D
{
    public class JSON_ConfigurationData : JSON_Base
    {
        public float MinScaleAllowed = 1f;
        public List<TargetResolutionSpec> TargetResolutions = new List<TargetResolutionSpec>();

        public Dictionary<string, CollectionData> Atlases = new Dictionary<string, CollectionData>();
        public List<string[]> Anchors = new List<string[]> { };

        #region Post-Deserialization Processing

        public void CleanupInitializationData()
        {
            // Remove atlases that don't support post-startup loading/unloading
            TargetResolutions = null;
            // Keys are gathered first and removed in a second loop, because removing from a
            // Dictionary while a foreach is enumerating it throws InvalidOperationException.
            List<string> colKeys = new List<string>();
            foreach (KeyValuePair<string, CollectionData> pair in Atlases)
            {
                if (!pair.Value.SupportPostStartupLoadingOrUnloading)
                {
                    colKeys.Add(pair.Key);
                }
            }
            foreach (string strAtlasKey in colKeys)
            {
                Atlases.Remove(strAtlasKey);
            }
        }

        #endregion // Post-Deserialization Processing

        #region StartupData_Classes

        public class TargetResolutionSpec : JSON_Base
        {
            public string ProfileName = null;
            public string AtlasKey = null;
            public int[] TargetResolution = null;
            public string[] ScreenKeys = null;
            public string ARLabel = null;
            public Dictionary<string, Dictionary<string, JSON_Restrictions>> DeviceRestrictions = null;

            public class JSON_Restrictions
            {
                public int[] SystemMemoryRange = null;
                public int[] DPIRange = null;
                public float MaxPreferredScale;
                public float MaxAllowedScale;
            }

            /// <summary>
            /// Looks up the platform's map, then tries each compression key in the order given and
            /// returns the first one present. With keys ("A", "B") where only "B" is defined, "B"
            /// wins. When no key matches, or the platform has no map, the result is null.
            /// </summary>
            public JSON_Restrictions GetRestrictions(string strPlatform, params string[] ary_strCompressionKeys)
            {
                Dictionary<string, JSON_Restrictions> dictRestrictions = DeviceRestrictions.TryGetValueOrReturnDefault(strPlatform);
                if (dictRestrictions == null)
                    return null;

                foreach (string strKey in ary_strCompressionKeys)
                {
                    JSON_Restrictions pRestrictions = dictRestrictions.TryGetValueOrReturnDefault(strKey);
                    if (pRestrictions != null)
                        return pRestrictions;
                }

                return null;
            }

            // NOTE: When you change some aspect of the JSON_Config that needs to be carried over, you need to change that here too.
            public static TargetResolutionSpec CreateTargetResolutionSpecOfOppositeOrientation(TargetResolutionSpec pSourceSpec)
            {
                TargetResolutionSpec pDestSpec = new TargetResolutionSpec();

                // Requires TargetResolution to hold at least two entries. Only the first two are
                // kept, swapped, so [1920, 1080] becomes [1080, 1920].
                pDestSpec.TargetResolution = new int[] { pSourceSpec.TargetResolution[1], pSourceSpec.TargetResolution[0] };
                pDestSpec.ProfileName = pSourceSpec.ProfileName;
                pDestSpec.AtlasKey = pSourceSpec.AtlasKey;
                // ScreenKeys and DeviceRestrictions are assigned by reference, so the flipped spec
                // shares the source's array and dictionary, and editing one changes both.
                pDestSpec.ScreenKeys = pSourceSpec.ScreenKeys;
                // The suffix keeps the flipped spec distinguishable: "Wide" becomes
                // "Wide_Flipped", and a null label yields "_Flipped".
                pDestSpec.ARLabel = pSourceSpec.ARLabel + "_Flipped";
                pDestSpec.DeviceRestrictions = pSourceSpec.DeviceRestrictions;

                return pDestSpec;
            }
        }

        public class CollectionData : JSON_Base
        {
            /// <summary>
            /// A two-level lookup from a language key to a platform key to an atlas name.
            /// </summary>
            public Dictionary<string, Dictionary<string, string>> Map_Language_to_Platform_to_AtlasName;

            public bool LoadAtStartup;
            public bool SupportPostStartupLoadingOrUnloading;   // When dynamically loading atlases post-startup, set this true to avoid it getting trimmed from inits
            public bool AtlasSupportsGrayScaleShader;
            public bool UseAdditiveBlending = false;
            public bool UseTexturePackerAtlas = false;
            public string ColorProfile;
        }
        #endregion // StartupData_Classes
    }
}
