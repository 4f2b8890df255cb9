/*
 * Groups the layout configs for several menus, each nested class bundling text configs with the
 * button positions and sizes it draws. The static import of RALREVANText lets JSON_TextConfig be
 * named without qualification. JSON_SplitOverride also carries the allowed languages, a split
 * number range and a region list. It maps a region code to its name by scanning that list.
 */
using RALREVAN.Util;
using static RALREVAN.TK2D.RALREVANText;

namespace RALREVAN.TK2D
{
    public class JSON_Menus_TK2D : JSON_Base
    {
        /// <summary>
        /// Every class nested directly in JSON_Menus_TK2D, except JSON_ReconnectDialog, opens with
        /// a MenuConfig of the shared JSON_AssetMap_TK2D.JSON_MenuConfig type.
        /// </summary>
        public JSON_Debug Debug;

        public JSON_SystemInfo SystemInfo;

        public JSON_Blank_ScriptedPresentation Blank_ScriptedPresentation;
        /// <summary>
        /// ResourceStore uses the config type declared by Menu_ResourceStore instead of a class
        /// nested here.
        /// </summary>
        public Menu_ResourceStore.JSON_Config ResourceStore;

        public JSON_SplitTest SplitTest;
        public JSON_SplitOverride SplitOverride;

        public JSON_ReconnectDialog ReconnectDialog;

        public class JSON_Debug : JSON_Base
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

            /// <summary>
            /// Button placement comes in Pos_/Size_ pairs of ScreenVector2, a pattern repeated in
            /// the classes below.
            /// </summary>
            public ScreenVector2 Pos_Button_Alpha;
            public ScreenVector2 Size_Button_Alpha;

            public JSON_TextConfig TextConfig_Title;
        }

        public class JSON_SystemInfo : JSON_Base
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

            public JSON_TextConfig TextConfig_Info_Left;
            public JSON_TextConfig TextConfig_Info_Right;
        }

        public class JSON_Blank_ScriptedPresentation : JSON_Base
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Confirm;
        }

        public class JSON_SplitTest : JSON_Base
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

            public JSON_TextConfig TextConfig_SplitRegionLabel;
            public JSON_TextConfig TextConfig_SplitNumberLabel;
            public JSON_TextConfig TextConfig_LanguageLabel;

            public JSON_TextConfig TextConfig_SplitRegionValue;
            public JSON_TextConfig TextConfig_SplitNumberValue;
            public JSON_TextConfig TextConfig_LanguageValue;

            public ScreenVector2 Pos_Button_Close;
            public ScreenVector2 Size_Button_Close;

            public ScreenVector2 Pos_Button_Override;
            public ScreenVector2 Size_Button_Override;

            /// <summary>
            /// The scroll list reuses JSON_ScrollableMenuConfig, which reads its own fields key by
            /// key in its Deserialize override.
            /// </summary>
            public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig;
            /// <summary>
            /// Per-entry layout for that scroll list: four text configs plus a background asset
            /// name and its nine-grid borders.
            /// </summary>
            public JSON_EntryConfig EntryConfig;

            public class JSON_EntryConfig : JSON_Base
            {
                public JSON_TextConfig TextConfig_FileKey;
                public JSON_TextConfig TextConfig_Location;
                public JSON_TextConfig TextConfig_SourceType;
                public JSON_TextConfig TextConfig_Path;

                public string Asset_EntryBackground;
                public ScreenNineGridBorders Border_EntryBackground;
            }
        }

        public class JSON_SplitOverride : JSON_Base
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

            public ScreenVector2 Pos_Button_Close;
            public ScreenVector2 Size_Button_Close;

            /// <summary>
            /// Each of region, split number and language has a label, a default value and an
            /// override value, and each value has its own checkbox label text config.
            /// </summary>
            public JSON_TextConfig TextConfig_RegionLabel;
            public JSON_TextConfig TextConfig_RegionDefault;
            public JSON_TextConfig TextConfig_RegionDefaultCheckBoxLabel;
            public JSON_TextConfig TextConfig_RegionOverride;
            public JSON_TextConfig TextConfig_RegionOverrideCheckBoxLabel;

            public JSON_TextConfig TextConfig_SplitNumberLabel;
            public JSON_TextConfig TextConfig_SplitNumberDefault;
            public JSON_TextConfig TextConfig_SplitNumberDefaultCheckBoxLabel;
            public JSON_TextConfig TextConfig_SplitNumberOverride;
            public JSON_TextConfig TextConfig_SplitNumberOverrideCheckBoxLabel;

            public JSON_TextConfig TextConfig_LanguageLabel;
            public JSON_TextConfig TextConfig_LanguageDefault;
            public JSON_TextConfig TextConfig_LanguageDefaultCheckBoxLabel;
            public JSON_TextConfig TextConfig_LanguageOverride;
            public JSON_TextConfig TextConfig_LanguageOverrideCheckBoxLabel;

            /// <summary>
            /// Each setting has select buttons for its default and override values, plus left and
            /// right adjust buttons for the override, all as Pos_/Size_ pairs.
            /// </summary>
            public ScreenVector2 Pos_Button_Region_Select_Default;
            public ScreenVector2 Size_Button_Region_Select_Default;
            public ScreenVector2 Pos_Button_Region_Select_Override;
            public ScreenVector2 Size_Button_Region_Select_Override;
            public ScreenVector2 Pos_Button_Region_AdjustLeft_Override;
            public ScreenVector2 Size_Button_Region_AdjustLeft_Override;
            public ScreenVector2 Pos_Button_Region_AdjustRight_Override;
            public ScreenVector2 Size_Button_Region_AdjustRight_Override;

            public ScreenVector2 Pos_Button_SplitNumber_Select_Default;
            public ScreenVector2 Size_Button_SplitNumber_Select_Default;
            public ScreenVector2 Pos_Button_SplitNumber_Select_Override;
            public ScreenVector2 Size_Button_SplitNumber_Select_Override;
            public ScreenVector2 Pos_Button_SplitNumber_AdjustLeft_Override;
            public ScreenVector2 Size_Button_SplitNumber_AdjustLeft_Override;
            public ScreenVector2 Pos_Button_SplitNumber_AdjustRight_Override;
            public ScreenVector2 Size_Button_SplitNumber_AdjustRight_Override;

            public ScreenVector2 Pos_Button_Language_Select_Default;
            public ScreenVector2 Size_Button_Language_Select_Default;
            public ScreenVector2 Pos_Button_Language_Select_Override;
            public ScreenVector2 Size_Button_Language_Select_Override;
            public ScreenVector2 Pos_Button_Language_AdjustLeft_Override;
            public ScreenVector2 Size_Button_Language_AdjustLeft_Override;
            public ScreenVector2 Pos_Button_Language_AdjustRight_Override;
            public ScreenVector2 Size_Button_Language_AdjustRight_Override;

            /// <summary>
            /// Each AllowableRegions entry is a string array, read by GetRegionNameFromRegionCode
            /// with element 0 as the code and element 1 as the name.
            /// </summary>
            public string[] AllowableLanguages;
            public int MinAllowableSplitNumber;
            public int MaxAllowableSplitNumber;
            public string[][] AllowableRegions;

            /// <summary>
            /// Scans the entries in order and returns element 1 of the first entry whose element 0
            /// equals strRegionCode under ordinal string equality. With
            /// [["A1","First"],["B2","Second"]], "B2" returns "Second" and an unmatched code
            /// returns null. A matching entry needs at least two elements.
            /// </summary>
            public string GetRegionNameFromRegionCode(string strRegionCode)
            {
                foreach (string[] aryLocationData in AllowableRegions)
                {
                    if (aryLocationData[0] == strRegionCode)
                    {
                        return aryLocationData[1];
                    }
                }

                return null;
            }
        }

        public class JSON_ReconnectDialog : JSON_Base
        {
            /// <summary>
            /// Holds text keys, not display text.
            /// </summary>
            public string TextKey_Title;
            public string TextKey_Message;
            public string TextKey_Button;
        }
    }
}
