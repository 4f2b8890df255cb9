/*
 * Collects tuning values for animated buttons, director scripts, doobers, character dialogs, Spine
 * scale factors, asset presentations, scrollable menus and preloaded asset bundles, mostly as
 * string-keyed dictionaries of nested config classes. Values that depend on the screen are stored
 * as ScreenFloat, ScreenVector2, ScreenInt or ScreenString. The static import of RALREVANText
 * makes JSON_TextConfig available without qualification.
 */
using RALREVAN.Util;
using System.Collections.Generic;
using UnityEngine;
using static RALREVAN.TK2D.RALREVANText;

namespace RALREVAN.TK2D
{
    public class JSON_Tuning_TK2D : JSON_Base
    {
        /// <summary>
        /// Each key maps to an AnimatedButtonHelper.JSON_Config, a type declared by
        /// AnimatedButtonHelper rather than nested here.
        /// </summary>
        public Dictionary<string, AnimatedButtonHelper.JSON_Config> AnimatedButtonConfigs;

        public JSON_DirectorScript DirectorScript;
        public JSON_Doobers Doobers;
        public JSON_CharacterDialog CharacterDialog;

        public Dictionary<string, ScreenFloat> SpineScaleFactors;

        public Dictionary<string, JSON_AssetPresentation> AssetPresentations;

        public JSON_ScrollableMenus ScrollableMenus;

        public JSON_AssetBundlesConfig AssetBundlesConfig;

        public class JSON_DirectorScript : JSON_Base
        {
            public Dictionary<string, string> DirectorScripts;
        }

        public class JSON_Doobers : JSON_Base
        {
            /// <summary>
            /// Each key maps to an array of ScreenVector2 points. The audio clip context map below
            /// nests two string-keyed levels down to a string value.
            /// </summary>
            public Dictionary<string, ScreenVector2[]> IntermediatePositions;
            public Dictionary<string, Dictionary<string, string>> IntermediatePositionAudioClipContexts;
            public Dictionary<string, JSON_DecalConfig> DecalConfigs;
            public Dictionary<string, JSON_TextConfig> TextConfigs;

            /// <summary>
            /// Destination locations and their offsets are kept in two separate maps, each keyed by
            /// string.
            /// </summary>
            public Dictionary<string, ScreenVector2> DestinationScreenLocations;
            public Dictionary<string, ScreenVector2> DestinationScreenLocations_Offset;

            public ScreenFloat StartScale;

            /// <summary>
            /// A decal holds a position, an asset name, a sprite depth string, a rotation speed and
            /// a scale curve name.
            /// </summary>
            public class JSON_DecalConfig : JSON_Base
            {
                public ScreenVector2 Pos;
                public string Asset;
                public string SpriteDepth;
                public float RotateSpeed;
                public string ScaleCurve;
            }
        }

        /// <summary>
        /// Explosion distance and float amplitude come as Min/Max ScreenFloat pairs and float speed
        /// as a Min/Max float pair. Explosion and seek delays are split into a first-doober value
        /// and a between-doobers value.
        /// </summary>
        public class JSON_CustomDooberPresentation_Explode_Float_Seek : JSON_Base
        {
            public float Scale_Doober;

            public float MaxDesiredExplosionAngleDeviance;
            public ScreenFloat Distance_InitialExplosion_Min;
            public ScreenFloat Distance_InitialExplosion_Max;

            public float Explosion_Exponent;

            public ScreenFloat Gravity_Explosion;

            public float SpinAngle_Variance;

            public float FPS_Variance_Percentage;

            public float Delay_StartExplosion_FirstDoober;
            public float Delay_StartExplosion_BetweenDoobers;
            public float MaxTotalDelay_StartExplosion_FinalDoober;

            public float Duration_ExplosionTravel;

            public ScreenFloat Float_MinAmplitude;
            public ScreenFloat Float_MaxAmplitude;
            public float Float_MinSpeed;
            public float Float_MaxSpeed;

            public float Delay_StartSeekDestination_FirstDoober;
            public float Delay_StartSeekDestination_BetweenDoobers;
        }

        public class JSON_CharacterDialog : JSON_Base
        {
            public string Asset_VignetteBackground;
            public float Time_ResizeBackground;
            public Dictionary<string, JSON_LayoutConfig> Layouts;
            public Dictionary<string, ScreenVector2> Locations;

            /// <summary>
            /// Color_Background is a list of ints, and both anchors use 2D Toolkit's
            /// tk2dBaseSprite.Anchor type.
            /// </summary>
            public class JSON_LayoutConfig : JSON_Base
            {
                public ScreenInt DialogTextLinesAllowedBeforeResizing;

                public string Asset_Background;
                public ScreenNineGridBorders Borders_Background;
                public List<int> Color_Background;
                public tk2dBaseSprite.Anchor Anchor_Background;

                public tk2dBaseSprite.Anchor AnchorWithinBackground;
                public string Asset_Prompt;
                public ScreenVector2 Offset_Prompt;

                public ScreenVector2 Size_Background;

                public JSON_TextConfig TextConfig_CharacterName;
                public JSON_TextConfig TextConfig_Dialog;

                public ScreenVector2 Pos_Character;
                public ScreenVector2 Pos_CharacterBackground;

                public JSON_TextConfig TextConfig_TapToContinueText;
            }
        }

        public class JSON_AssetPresentation : JSON_Base
        {
            /// <summary>
            /// Scale_Curve names a curve by string rather than holding the curve itself.
            /// </summary>
            public string Scale_Curve;
            public float Scale_Time;
            public float Time_Interval;
        }

        public class JSON_ScrollableMenus : JSON_Base
        {
            public ScreenFloat DragThresholdToAllowClick;
        }

        public class JSON_AssetBundlesConfig : JSON_Base
        {
            /// <summary>
            /// Each entry pairs a preloaded asset name, initialized to "preload", with a
            /// ScreenString bundle name and a flag for a runtime assets bundle.
            /// </summary>
            public List<JSON_PreloadedAssetBundleConfig> PreloadedAssetBundles;

            public class JSON_PreloadedAssetBundleConfig : JSON_Base
            {
                public string PreloadedAsset = "preload";
                public ScreenString AssetBundleName;
                public bool IsRuntimeAssetsBundle;
            }
        }
    }
}
