/*
 * Deserialized font settings: font configs keyed by name, plus the default minimum and maximum
 * auto-size ratios.
 */
using RALREVAN.Util;
using System.Collections.Generic;

namespace RALREVAN.TK2D
{
    public class JSON_FontMap_TK2D : JSON_Base
    {
        public Dictionary<string, RALREVANText.JSON_FontConfig> FontConfigs;

        public float AutoSize_MinRatioDefault;
        public float AutoSize_MaxRatioDefault;
    }
}
