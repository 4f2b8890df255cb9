/*
 * Holds screen layout data built from ScreenVector2 and related screen-value types.
 * JSON_ScrollableMenuConfig and ScreenPositions_ResourceCostGrid override Deserialize and read
 * each key by name from a SimpleJSON node. JSON_ScrollableMenuConfig also derives layout numbers.
 * It computes the step from one entry to the next, and an entry background size that fills the
 * scroller's inner width or height when the entry size on that axis is zero. Its Clone returns a
 * copy whose screen values are separate objects, so edits to the copy don't reach the original.
 */
using RALREVAN.Util;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using static RALREVAN.TK2D.RALREVANText;

namespace RALREVAN.TK2D
{
    public class JSON_ScreenPositions_TK2D : JSON_Base
    {
        public ScreenPositions_Debugging Debugging;

        public ScreenPositions_Shared Shared;

        public class OutlinedText : JSON_Base
        {
            public ScreenVector2 Pos_Text;
            public ScreenVector2 Offset_Outline;
        }

        public class ScreenPositions_Debugging : JSON_Base
        {
            public ScreenVector2 Pos_FPS_Text;
        }


        /// <summary>
        /// Field pairs suffixed LeftOrTop/RightOrBottom, NumRowsOrColumns, and the two axis
        /// branches of GetAdjustedEntryBackgroundSize let one config describe entries laid along
        /// either axis.
        /// </summary>
        public class JSON_ScrollableMenuConfig : JSON_BaseSimple
        {
            public ScreenVector2 MaskSize_LeftOrTop;
            public ScreenVector2 MaskSize_RightOrBottom;
            public ScreenVector2 MaskOffset_LeftOrTop;
            public ScreenVector2 MaskOffset_RightOrBottom;

            public ScreenVector2 Pos_ScrollerBorder;
            public ScreenVector2 Size_ScrollerBorder;
            public ScreenVector2 Size_OutsideBorderThickness;
            public ScreenVector2 Size_InsideBorderMargin;

            public ScreenVector2 Spacing_BetweenEntries;

            public ScreenVector2 Size_Entry;
            public ScreenVector2 Size_EntryBackground;

            public string Asset_ScrollerBorder;
            /// <summary>
            /// Filled from the JSON key "Border_ScrollerBorder", not a key matching this field's
            /// name, so renaming the field or the key means updating the key string in Deserialize.
            /// </summary>
            public ScreenNineGridBorders Border_ScrollBorder;

            public ScreenInt NumRowsOrColumns;

            /// <summary>
            /// This initializer is the value used whenever Deserialize finds no usable
            /// "Time_AddRemoveAnimation" entry.
            /// </summary>
            public float Time_AddRemoveAnimation = 0.1f;


            /// <summary>
            /// The parameterless constructor is the one Clone uses; the flag constructor forwards
            /// its argument to the JSON_BaseSimple constructor unchanged.
            /// </summary>
            public JSON_ScrollableMenuConfig() : base() { }
            public JSON_ScrollableMenuConfig(bool callBasePost) : base(callBasePost) { }

            public JSON_ScrollableMenuConfig Clone()
            {
                JSON_ScrollableMenuConfig cloneItem = new JSON_ScrollableMenuConfig();

                // Each screen value is cloned so the copy owns its own objects, and a null field
                // stays null instead of throwing.
                cloneItem.MaskSize_LeftOrTop = this.MaskSize_LeftOrTop != null ? this.MaskSize_LeftOrTop.Clone() : null;
                cloneItem.MaskSize_RightOrBottom = this.MaskSize_RightOrBottom != null ? this.MaskSize_RightOrBottom.Clone() : null;
                cloneItem.MaskOffset_LeftOrTop = this.MaskOffset_LeftOrTop != null ? this.MaskOffset_LeftOrTop.Clone() : null;
                cloneItem.MaskOffset_RightOrBottom = this.MaskOffset_RightOrBottom != null ? this.MaskOffset_RightOrBottom.Clone() : null;

                cloneItem.Pos_ScrollerBorder = this.Pos_ScrollerBorder != null ? this.Pos_ScrollerBorder.Clone() : null;
                cloneItem.Size_ScrollerBorder = this.Size_ScrollerBorder != null ? this.Size_ScrollerBorder.Clone() : null;
                cloneItem.Size_OutsideBorderThickness = this.Size_OutsideBorderThickness != null ? this.Size_OutsideBorderThickness.Clone() : null;
                cloneItem.Size_InsideBorderMargin = this.Size_InsideBorderMargin != null ? this.Size_InsideBorderMargin.Clone() : null;

                cloneItem.Spacing_BetweenEntries = this.Spacing_BetweenEntries != null ? this.Spacing_BetweenEntries.Clone() : null;

                cloneItem.Size_Entry = this.Size_Entry != null ? this.Size_Entry.Clone() : null;
                cloneItem.Size_EntryBackground = this.Size_EntryBackground != null ? this.Size_EntryBackground.Clone() : null;

                cloneItem.NumRowsOrColumns = this.NumRowsOrColumns != null ? this.NumRowsOrColumns.Clone() : null;

                // A float is copied by value, so no clone is needed.
                cloneItem.Time_AddRemoveAnimation = this.Time_AddRemoveAnimation;

                return cloneItem;
            }

            #region JSON_BaseSimple Methods

            public override void Deserialize(JSONNode pNode)
            {
                // Each vector field gets a new object before its key is read, replacing whatever
                // the field held before.
                this.MaskSize_LeftOrTop = new ScreenVector2(false);
                this.MaskSize_LeftOrTop.Deserialize(pNode["MaskSize_LeftOrTop"]);
                this.MaskSize_RightOrBottom = new ScreenVector2(false);
                this.MaskSize_RightOrBottom.Deserialize(pNode["MaskSize_RightOrBottom"]);
                this.MaskOffset_LeftOrTop = new ScreenVector2(false);
                this.MaskOffset_LeftOrTop.Deserialize(pNode["MaskOffset_LeftOrTop"]);
                this.MaskOffset_RightOrBottom = new ScreenVector2(false);
                this.MaskOffset_RightOrBottom.Deserialize(pNode["MaskOffset_RightOrBottom"]);

                this.Pos_ScrollerBorder = new ScreenVector2(false);
                this.Pos_ScrollerBorder.Deserialize(pNode["Pos_ScrollerBorder"]);
                this.Size_ScrollerBorder = new ScreenVector2(false);
                this.Size_ScrollerBorder.Deserialize(pNode["Size_ScrollerBorder"]);
                this.Size_OutsideBorderThickness = new ScreenVector2(false);
                this.Size_OutsideBorderThickness.Deserialize(pNode["Size_OutsideBorderThickness"]);
                this.Size_InsideBorderMargin = new ScreenVector2(false);
                this.Size_InsideBorderMargin.Deserialize(pNode["Size_InsideBorderMargin"]);

                this.Spacing_BetweenEntries = new ScreenVector2(false);
                this.Spacing_BetweenEntries.Deserialize(pNode["Spacing_BetweenEntries"]);

                this.Size_Entry = new ScreenVector2(false);
                this.Size_Entry.Deserialize(pNode["Size_Entry"]);
                this.Size_EntryBackground = new ScreenVector2(false);
                this.Size_EntryBackground.Deserialize(pNode["Size_EntryBackground"]);

                // Read through GetObject_Optional instead of being constructed here like the
                // vectors above.
                this.NumRowsOrColumns = pNode.GetObject_Optional<ScreenInt>("NumRowsOrColumns");

                {
                    // SimpleJSON nodes use the "null" keyword to denote nulls.
                    JSONNode pJSON = pNode["Time_AddRemoveAnimation"];
                    // A missing key also fails this test, because SimpleJSON's placeholder node
                    // for an absent key compares equal to null. A value of 0.25 in the node sets
                    // 0.25, while anything else leaves 0.1.
                    if (pJSON != null && pJSON != "null")
                    {
                        this.Time_AddRemoveAnimation = pJSON.AsFloat;
                    }
                }

                this.Asset_ScrollerBorder = pNode["Asset_ScrollerBorder"].Value;
                // The border object is created before the check, so Border_ScrollBorder is
                // non-null after Deserialize even when the key is missing or null.
                this.Border_ScrollBorder = new ScreenNineGridBorders(false);
                {
                    JSONNode pJSON = pNode["Border_ScrollerBorder"];
                    if (pJSON != null && pJSON != "null")
                    {
                        this.Border_ScrollBorder.Deserialize(pJSON);
                    }
                }
            }

            #endregion // JSON_BaseSimple Methods

            /// <summary>
            /// Distance from one entry's origin to the next, as entry size plus spacing: (200, 50)
            /// + (0, 10) gives (200, 60).
            /// </summary>
            public Vector2 Step_EntriesV2
            {
                get
                {
                    return this.Size_Entry.V2 + this.Spacing_BetweenEntries.V2;
                }
            }

            /// <summary>
            /// A zero component of Size_Entry marks the axis to derive. That axis spans the
            /// scroller size minus twice the sum of the outside border thickness and the inside
            /// margin. The other axis comes from the override when one is given, otherwise from
            /// Size_EntryBackground.
            /// </summary>
            public Vector2 GetAdjustedEntryBackgroundSize(Vector2? vOverride_Size_EntryBackground = null)
            {
                Vector2 vSize_Entry = this.Size_Entry.V2;
                if (vSize_Entry.x == 0.0f)
                {
                    Vector2 vSize_ScrollerBorder = this.Size_ScrollerBorder.V2;

                    // With a scroller width of 500, thickness 10 and margin 15, the width is 500 -
                    // 2 * (10 + 15) = 450. Because x is checked first, this branch wins when both
                    // components are zero.
                    return new Vector2((vSize_ScrollerBorder.x - (2.0f * (this.Size_OutsideBorderThickness.V2.x + this.Size_InsideBorderMargin.V2.x))), ((!vOverride_Size_EntryBackground.HasValue ? this.Size_EntryBackground.V2 : vOverride_Size_EntryBackground.Value).y));
                }
                else if (vSize_Entry.y == 0.0f)
                {
                    Vector2 vSize_EntryBackground = !vOverride_Size_EntryBackground.HasValue ? this.Size_EntryBackground.V2 : vOverride_Size_EntryBackground.Value;

                    return new Vector2(vSize_EntryBackground.x, this.Size_ScrollerBorder.V2.y - (2.0f * (this.Size_OutsideBorderThickness.V2.y + this.Size_InsideBorderMargin.V2.y)));
                }
                else
                {
                    // With neither component zero, there is nothing to derive and the caller gets
                    // Vector2.zero, not Size_EntryBackground.
                    return Vector2.zero;
                }
            }
        }

        public class ScreenPositions_ResourceCostGrid : JSON_BaseSimple
        {
            public ScreenVector2 Pos_FirstResource;
            public ScreenVector2 Offset_ResourceIcon;
            public ScreenVector2 Spacing_Resources;
            public ScreenFloat Scale_ResourceIcon;
            public ScreenVector2 MinSize_ResourceIcon;
            public ScreenVector2 MaxSize_ResourceIcon;
            public List<int[]> Arrangement;

            public string Asset_Decal_SufficientResources;
            public string Asset_Decal_InsufficientResources;
            public ScreenVector2 Offset_Decal_SufficientResources;
            public ScreenVector2 Offset_Decal_InsufficientResources;

            public JSON_TextConfig TextConfig;
            public bool CenterElements;
            public bool CenterWholeArea;
            public bool AbbreviateAmounts;
            public bool HideZeroAmounts;
            public bool IgnoreDisplayPriorityOrder;

            public JSON_TextConfig TextConfig_IfFree;

            public ScreenPositions_ResourceCostGrid() : base() { }
            public ScreenPositions_ResourceCostGrid(bool callBasePost) : base(callBasePost) { }

            #region JSON_BaseSimple Methods

            public override void Deserialize(JSONNode pNode)
            {
                this.Pos_FirstResource = new ScreenVector2(false);
                this.Pos_FirstResource.Deserialize(pNode["Pos_FirstResource"]);
                this.Offset_ResourceIcon = new ScreenVector2(false);
                this.Offset_ResourceIcon.Deserialize(pNode["Offset_ResourceIcon"]);
                this.Spacing_Resources = new ScreenVector2(false);
                this.Spacing_Resources.Deserialize(pNode["Spacing_Resources"]);
                // The scale and the size bounds go through GetObject_Optional, while the three
                // vectors above are always constructed.
                this.Scale_ResourceIcon = pNode.GetObject_Optional<ScreenFloat>("Scale_ResourceIcon");
                this.MinSize_ResourceIcon = pNode.GetObject_Optional<ScreenVector2>("MinSize_ResourceIcon");
                this.MaxSize_ResourceIcon = pNode.GetObject_Optional<ScreenVector2>("MaxSize_ResourceIcon");

                {
                    JSONNode pJSON = pNode["Arrangement"];
                    // Arrangement keeps its previous value when the key is missing or null.
                    // Otherwise it becomes a new list of int rows, which may differ in length:
                    // [[0, 1, 2], [3]] gives one row of three and one row of one.
                    if (pJSON != null && pJSON != "null")
                    {
                        JSONArray arrArrangements = pJSON.AsArray;

                        int iCount = arrArrangements.Count;
                        // The list is sized to the row count up front, so it does not grow while
                        // rows are added.
                        this.Arrangement = new List<int[]>(iCount);
                        for (int i = 0; i < iCount; i++)
                        {
                            JSONArray arrRow = arrArrangements[i].AsArray;
                            int iRowCount = arrRow.Count;
                            int[] aryRow = new int[iRowCount];
                            for (int j = 0; j < iRowCount; j++)
                            {
                                aryRow[j] = arrRow[j].AsInt;
                            }

                            this.Arrangement.Add(aryRow);
                        }
                    }
                }

                this.TextConfig = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig");
                // AsBool on an absent key yields false in SimpleJSON, so a missing flag reads as
                // off.
                this.CenterElements = pNode["CenterElements"].AsBool;
                this.CenterWholeArea = pNode["CenterWholeArea"].AsBool;
                this.AbbreviateAmounts = pNode["AbbreviateAmounts"].AsBool;
                this.HideZeroAmounts = pNode["HideZeroAmounts"].AsBool;
                this.IgnoreDisplayPriorityOrder = pNode["IgnoreDisplayPriorityOrder"].AsBool;
                this.TextConfig_IfFree = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig_IfFree");
            }

            #endregion // JSON_BaseSimple Methods
        }

        #region ScreenPosition_Classes
        /// <summary>
        /// Full-screen sizes: one general size, and one each for landscape, portrait and square
        /// shapes.
        /// </summary>
        public class ScreenPositions_Shared : JSON_Base
        {
            public ScreenVector2 Size_FullScreen;
            public ScreenVector2 Size_FullScreen_Landscape;
            public ScreenVector2 Size_FullScreen_Portrait;
            public ScreenVector2 Size_FullScreen_Square;
        }
        #endregion // ScreenPosition_Classes
    }
}
