/*
 * Builds and maintains a small block of resource amounts. Each entry is an icon button with
 * optional amount text and an optional sufficiency decal, all placed under a parent object and an
 * inner root offset object. The constructor stores the display options and calls CreateUI.
 * CreateUI orders the resource codes, formats each amount through GetResourceText and the P/S
 * format string, and builds each entry with CreateResourceCost. Every entry grows a shared
 * bounding rect, which CreateUI then uses to centre the whole block. UpdateValues rebuilds every
 * entry only when a collection has changed, and Destroy releases the entries before the two owned
 * objects.
 */
using System;
using System.Collections.Generic;
using RALREVAN.Util;
using UnityEngine;

namespace RALREVAN.TK2D {
    public class UIResourceCostList : IDestroyable {
        /// <summary>
        /// Depth offsets added to m_iDepth_Local for each kind of element: amount text is drawn at
        /// base + 1 and the icon at base + 3. COUNT is the number of layers and LAST aliases the
        /// highest one.
        /// </summary>
        public enum LocalSpriteDepth {
            Decal_Sufficiency = 0,
            Text = 1,
            TextOutline = 2,
            Icon = 3,
            COUNT = 4,

            LAST = Icon
        }

        /// <summary>
        /// Entries in creation order. After CreateUI runs this holds at least one entry, because a
        /// placeholder is added when no amount was shown.
        /// </summary>
        List<UIResourceCost> m_lst_pUIResourceCost = new List<UIResourceCost>();
        JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid m_pConfig;
        int m_iDepth_Local;
        string m_strIconContext;
        GameObject m_pParentObject;
        /// <summary>
        /// Child of the parent object. Every text, icon and decal is parented here, so moving it to
        /// centre the block moves them all together.
        /// </summary>
        GameObject m_pRootOffsetObject;

        bool m_bShowPlusForPositiveAmounts;
        bool m_bShowMinusForNegativeAmounts;
        /// <summary>
        /// When set, the secondary amount is drawn in this colour if it is less than the absolute
        /// primary amount. When null, the text is never multicoloured.
        /// </summary>
        Color? m_colorSecondaryTextIfLessThanPrimary;
        /// <summary>
        /// Template in which "P" is replaced by the primary amount text and then "S" by the
        /// secondary amount text.
        /// </summary>
        string m_strFormat;
        Action<tk2dUIItem> m_onDown_Icon;
        Action<tk2dUIItem> m_onUp_Icon;
        bool m_bUseCommaSeparators;
        bool m_bShowCount;

        /// <summary>
        /// Bounding box of every text and icon of the current entries. CreateUI resets it and each
        /// created entry expands it.
        /// </summary>
        Rect m_rWholeArea = new Rect(0, 0, 0, 0);
        /// <summary>
        /// Number of arranged resources in each row, keyed by row index.
        /// GetOffsetPositionForResourceIndex reads it to centre rows when CenterElements is set.
        /// </summary>
        Dictionary<int, int> m_dct_iRow_to_iNumItems = new Dictionary<int, int>(ValueComparers.s_IntCompare);

        /// <summary>
        /// Instances built from the collections last passed to CreateUI, kept so UpdateValues can
        /// tell whether anything changed.
        /// </summary>
        ResourceCollection m_pPrimaryCollection;
        ResourceCollection m_pSecondaryCollection;

        /// <summary>
        /// Set only by Show and Hide. It starts true.
        /// </summary>
        bool m_bIsShowing = true;

        public UIResourceCostList(ResourceCollection pResourceCollection,
                                  JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid pConfig,
                                  int iDepth_Local,
                                  string strIconContext,
                                  Transform pParentTransform,
                                  bool bShowPlusForPositiveAmounts = false,
                                  bool bShowMinusForNegativeAmounts = false,
                                  ResourceCollection pSecondaryResourceCollection = null,
                                  Color? colorSecondaryTextIfLessThanPrimary = null,
                                  string strFormat = null,
                                  Action<tk2dUIItem> onDown_Icon = null,
                                  Action<tk2dUIItem> onUp_Icon = null,
                                  bool bUseCommaSeparators = false,
                                  bool bShowCount = true) {

            m_pConfig = pConfig;
            m_iDepth_Local = iDepth_Local;
            m_strIconContext = strIconContext;

            // Both objects start at XY (0, 0). CreateUI may later move the root offset when
            // CenterWholeArea is set.
            m_pParentObject = MTLTK2D.Get.CreateEmptyGameObject("ResourceCostList", pParentTransform.gameObject);
            m_pParentObject.transform.SetPositionXY(0, 0);

            m_pRootOffsetObject = MTLTK2D.Get.CreateEmptyGameObject("Root Offset", m_pParentObject);
            m_pRootOffsetObject.transform.SetPositionXY(0, 0);

            m_bShowPlusForPositiveAmounts = bShowPlusForPositiveAmounts;
            m_bShowMinusForNegativeAmounts = bShowMinusForNegativeAmounts;
            m_colorSecondaryTextIfLessThanPrimary = colorSecondaryTextIfLessThanPrimary;
            m_strFormat = strFormat;
            m_onDown_Icon = onDown_Icon;
            m_onUp_Icon = onUp_Icon;
            m_bUseCommaSeparators = bUseCommaSeparators;
            m_bShowCount = bShowCount;

            // With no secondary collection only the primary amount is shown. Otherwise the default
            // reads as "secondary/primary", for example "40/100".
            if (m_strFormat == null) {
                m_strFormat = (pSecondaryResourceCollection == null) ? "P" : "S/P";
            }

            // Runs last because CreateUI reads the format, flags and callbacks assigned above.
            CreateUI(pResourceCollection, pSecondaryResourceCollection);
        }

        public List<UIResourceCost> ResourceCostList {
            get { return m_lst_pUIResourceCost; }
        }

        public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid Config {
            get { return m_pConfig; }
        }

        public GameObject ParentObject {
            get { return m_pParentObject; }
        }

        public ResourceCollection PrimaryCollection {
            get { return m_pPrimaryCollection; }
        }

        public void SetAlpha(float fAlpha) {
            // Applies the same alpha to the text and the sprites of every entry, including the
            // placeholder.
            foreach (var ingredient in m_lst_pUIResourceCost) {
                ingredient.SetTextAlpha(fAlpha);
                ingredient.SetSpriteAlpha(fAlpha);
            }
        }

        public void UpdateConfig(JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid pUpdatedConfig) {
            // Only the reference changes, so existing entries keep their layout. The new values
            // are used by later position queries and by the next rebuild through UpdateValues.
            m_pConfig = pUpdatedConfig;
        }

        public void UpdateValues(ResourceCollection pResourceCollection, ResourceCollection pSecondaryResourceCollection = null) {
            // A missing stored or new primary collection counts as a change, so a null argument
            // always triggers a rebuild.
            bool bIsPrimaryEqual = false;
            if (m_pPrimaryCollection != null && pResourceCollection != null && m_pPrimaryCollection.IsEqual(pResourceCollection)) {
                bIsPrimaryEqual = true;
            }

            // Two missing secondary collections count as equal. A secondary collection that
            // appears or disappears counts as a change.
            bool bIsSecondaryEqual = m_pSecondaryCollection == null && pSecondaryResourceCollection == null;
            if (m_pSecondaryCollection != null && pSecondaryResourceCollection != null && m_pSecondaryCollection.IsEqual(pSecondaryResourceCollection)) {
                bIsSecondaryEqual = true;
            }

            // Rebuilding destroys every entry and lets CreateUI recreate them. Equal collections
            // keep the existing objects untouched.
            if (!bIsPrimaryEqual || !bIsSecondaryEqual) {
                RALREVANEngine.SafeDestroyAndClear(m_lst_pUIResourceCost);
                CreateUI(pResourceCollection, pSecondaryResourceCollection);
            }
        }

        public Vector2i GetArrangementPositionForResourceIndex(int iResourceIndex) {
            // Returns the raw grid cell (column, row) from the arrangement entry, or (0, 0) when
            // no arrangement is configured. The index must be within the arrangement.
            if (m_pConfig.Arrangement == null) {
                return new Vector2i(0, 0);
            }
            return new Vector2i(m_pConfig.Arrangement[iResourceIndex][0], m_pConfig.Arrangement[iResourceIndex][1]);
        }

        public Vector2 GetRootOffset() {
            return m_pRootOffsetObject.transform.GetLocalPositionXY();
        }

        public Vector2 GetOffsetPositionForResourceIndex(int iResourceIndex) {
            // Without an arrangement this returns zero, and CreateResourceCost uses linear spacing
            // instead.
            if (m_pConfig.Arrangement == null) {
                return new Vector2(0, 0);
            }

            int iXIndex = m_pConfig.Arrangement[iResourceIndex][0];
            int iYIndex = m_pConfig.Arrangement[iResourceIndex][1];

            // Used for internal usage (i.e. arrangement stuff)
            if (m_pConfig.CenterElements) {

                // The row's item count centres the row horizontally, and the number of distinct
                // rows centres the rows vertically. The row key must have been counted by
                // CreateUI, or the dictionary lookup throws.
                return FindPositionForIndex_Algorithm(m_dct_iRow_to_iNumItems[iYIndex], m_dct_iRow_to_iNumItems.Keys.Count, iXIndex, iYIndex);
            }
            else {
                // Without centring, the cell is simply scaled by the spacing. For example, cell
                // (2, 1) with spacing (50, 30) gives (100, 30).
                return new Vector2(iXIndex * m_pConfig.Spacing_Resources.V2.x, iYIndex * m_pConfig.Spacing_Resources.V2.y);
            }

        }

        public void Destroy() {
            // Entries are destroyed first, then the root offset, then the parent that holds it.
            RALREVANEngine.SafeDestroyAndClear(m_lst_pUIResourceCost);
            MTLTK2D.SafeDestroy(ref m_pRootOffsetObject);
            MTLTK2D.SafeDestroy(ref m_pParentObject);
        }

        public bool IsShowing() {
            return m_bIsShowing;
        }

        public void Show() {
            // Only the existing entries are shown or hidden, and the flag is recorded for
            // IsShowing.
            m_bIsShowing = true;
            foreach (var ingredient in m_lst_pUIResourceCost) {
                ingredient.Show();
            }
        }

        public void Hide() {
            m_bIsShowing = false;
            foreach (var ingredient in m_lst_pUIResourceCost) {
                ingredient.Hide();
            }
        }

        public Vector2 GetWholeAreaSize() {
            // Size of the rect built during the last CreateUI. Right after the constructor or
            // UpdateValues it covers all entries.
            return m_rWholeArea.size;
        }

        public void SetParent(Transform pParent) {
            m_pParentObject.transform.SetParent(pParent);
        }

        public void SetRenderLayer(int iRenderLayer) {
            for (int i = 0; i < m_lst_pUIResourceCost.Count; i++) {
                m_lst_pUIResourceCost[i].SetRenderLayer(iRenderLayer);
            }
        }

        // Helper Functions
        // ------------------------------------------------------------------------------------------------------------
        string GetResourceText(long iResourceAmount) {
            // Positive amounts get a "+" only when that flag is set. Within each branch, comma
            // separators take priority over abbreviation, which takes priority over plain digits.
            if (iResourceAmount > 0 && m_bShowPlusForPositiveAmounts) {
                if (m_bUseCommaSeparators) {
                    return "+" + iResourceAmount.ConvertToStringWithDecimalSeparators();
                }
                if (m_pConfig.AbbreviateAmounts) {
                    return "+" + Text.GetAbbreviatedNumber(iResourceAmount);
                }
                return "+" + iResourceAmount.ToString();
            }

            else if (iResourceAmount < 0 && !m_bShowMinusForNegativeAmounts) {
                // Without the minus flag a negative amount loses its sign, so -1500 is shown as
                // "1500" or its abbreviated form.
                if (m_bUseCommaSeparators) {
                    return (-iResourceAmount).ConvertToStringWithDecimalSeparators();
                }
                if (m_pConfig.AbbreviateAmounts) {
                    return Text.GetAbbreviatedNumber(-iResourceAmount);
                }
                return (-iResourceAmount).ToString();
            }
            else {
                // Zero, positive amounts without the plus flag, and negative amounts with the
                // minus flag are shown as-is.
                if (m_bUseCommaSeparators) {
                    return iResourceAmount.ConvertToStringWithDecimalSeparators();
                }
                if (m_pConfig.AbbreviateAmounts) {
                    return Text.GetAbbreviatedNumber(iResourceAmount);
                }
                return iResourceAmount.ToString();
            }
        }

        void CreateUI(ResourceCollection pResourceCollection, ResourceCollection pSecondaryResourceCollection = null) {
            // Stores newly built collections rather than the caller's objects, so UpdateValues
            // compares against these stored instances.
            m_pPrimaryCollection = new ResourceCollection(pResourceCollection);
            m_pSecondaryCollection = null;
            if (pSecondaryResourceCollection != null) {
                m_pSecondaryCollection = new ResourceCollection(pSecondaryResourceCollection);
            }
            // Starts the rect inverted, with the minimum at int.MaxValue and the maximum at
            // int.MinValue, so the first UpdateWholeAreaRect call replaces all four edges.
            m_rWholeArea = Rect.MinMaxRect(int.MaxValue, int.MaxValue, int.MinValue, int.MinValue);

            int iLastItem = 0;

            // Create a prioritized order
            List<string> lstResourceOrder = new List<string>(pResourceCollection.GetResourceCodes());
            // Sorts ascending by each resource's DisplayPriority. List.Sort is not stable, so
            // resources with equal priority may not keep their collection order.
            if (!m_pConfig.IgnoreDisplayPriorityOrder) {
                lstResourceOrder.Sort((x, y) => ResourceSpecManager.Get.GetResourceSpec(x).DisplayPriority.CompareTo(ResourceSpecManager.Get.GetResourceSpec(y).DisplayPriority));
            }

            m_dct_iRow_to_iNumItems.Clear();

            // Used for the arrangement
            if (m_pConfig.Arrangement != null) {
                // Counts the arrangement rows for every resource in the order, before zero amounts
                // are skipped. The arrangement must have at least as many entries as the
                // collection has resource codes.
                for (int i = 0; i < lstResourceOrder.Count; i++) {
                    int iRow = m_pConfig.Arrangement[i][1];

                    if (!m_dct_iRow_to_iNumItems.ContainsKey(iRow)) {
                        m_dct_iRow_to_iNumItems.Add(iRow, 1);
                    }
                    else {
                        m_dct_iRow_to_iNumItems[iRow] = m_dct_iRow_to_iNumItems[iRow] + 1;
                    }
                }
            }

            foreach (var resourceCode in lstResourceOrder) {
                long iResourceAmount = pResourceCollection.GetResourceCount(resourceCode);
                // Zero amounts are skipped only when HideZeroAmounts is set. A skipped resource
                // does not advance iLastItem, so the next shown one takes its index.
                if (!m_pConfig.HideZeroAmounts || iResourceAmount != 0) {
                    string resourceText = GetResourceText(iResourceAmount);
                    string resourceAmountText = string.Empty;

                    string resourceNonMultiColorText = null;
                    bool bUseMulticolor = false;
                    bool bShowSufficientDecal = false;
                    bool bShowInsufficientDecal = false;

                    // With counts turned off the text stays empty, so CreateResourceCost makes no
                    // text, and neither sufficiency decal is shown.
                    if (m_bShowCount) {
                        if (pSecondaryResourceCollection != null) {
                            long iSecondaryResourceAmount = pSecondaryResourceCollection.GetResourceCount(resourceCode);
                            string secondaryResourceText = GetResourceText(iSecondaryResourceAmount);

                            // The secondary amount is compared to the absolute primary amount. A
                            // cost of -50 with 40 held is insufficient, while 50 held is enough.
                            bool bSecondaryAmountIsEnough = iSecondaryResourceAmount >= System.Math.Abs(iResourceAmount);
                            if (!bSecondaryAmountIsEnough && m_colorSecondaryTextIfLessThanPrimary != null) {
                                // Both versions are kept: a plain string, and one whose secondary
                                // part is wrapped in a hex colour tag. The entry receives both
                                // along with the multicolour flag.
                                resourceNonMultiColorText = m_strFormat.Replace("P", resourceText).Replace("S", secondaryResourceText);
                                resourceAmountText = m_strFormat.Replace("P", resourceText).Replace("S", "<#" + m_colorSecondaryTextIfLessThanPrimary.Value.ToHex() + ">" + secondaryResourceText + "</color>");
                                bUseMulticolor = true;
                            }
                            else {
                                resourceAmountText = m_strFormat.Replace("P", resourceText).Replace("S", secondaryResourceText);
                            }

                            if (bSecondaryAmountIsEnough)
                                bShowSufficientDecal = true;
                            else
                                bShowInsufficientDecal = true;
                        }
                        else {
                            // With only one collection, just "P" is substituted, and any "S" left
                            // in a custom format stays literal.
                            resourceAmountText = m_strFormat.Replace("P", resourceText);
                        }
                    }

                    UIResourceCost resourceIcon = CreateResourceCost(iLastItem, resourceCode, resourceAmountText, bUseMulticolor, resourceNonMultiColorText, false, bShowSufficientDecal, bShowInsufficientDecal);
                    m_lst_pUIResourceCost.Add(resourceIcon);

                    iLastItem++;
                }
            }

            if (m_lst_pUIResourceCost.Count == 0) {
                // A placeholder with no resource code and free set, so its icon is hidden. It
                // keeps the list non-empty and gives the free text, if configured, a place to
                // appear.
                UIResourceCost resourceIcon = CreateResourceCost(0, null, "Unused", false, null, true);
                m_lst_pUIResourceCost.Add(resourceIcon);
            }
            else if (m_pConfig.CenterWholeArea && m_lst_pUIResourceCost.Count > 0) {
                // This centres the whole block on the root offset. For a measured area 100 wide
                // and 40 tall, the base offset is (-50, -20). The first item's text position (or its
                // grid position when it has no text) minus the area's corner is then added, so the
                // area's middle lands on the origin.
                Vector2 vOffset = new Vector2(Mathf.Floor(-0.5f * m_rWholeArea.width), Mathf.Floor(-0.5f * m_rWholeArea.height));
                // The icon position minus the icon offset equals the entry's starting offset,
                // which is the text position when the entry has text.
                Vector2 vFirstPos = m_lst_pUIResourceCost[0].Text_Amount != null ? m_lst_pUIResourceCost[0].Text_Amount.GetPositionXY() : m_lst_pUIResourceCost[0].Sprite_Icon.GetPositionXY() - m_pConfig.Offset_ResourceIcon.V2;
                vOffset += vFirstPos - m_rWholeArea.position;
                m_pRootOffsetObject.transform.SetPositionXY(vOffset);
            }
        }

        UIResourceCost CreateResourceCost(int iIndex, string strResourceCode, string strResourceAmount, bool bMulticolor, string strNonMultiColorText = null, bool bFree = false, bool bShowSufficientDecal = false, bool bShowInsufficientDecal = false) {
            // Builds one entry under the root offset and expands the whole-area rect by its text
            // bounds and icon box. The returned entry is added to the list by the caller.
            UIResourceCost pResourceCost = new UIResourceCost();
            pResourceCost.ResourceCode = strResourceCode;

            Vector2 vStartingOffset;
            if (m_pConfig.Arrangement == null) {
                // Linear layout: for example, the first position (10, 0), spacing (50, 0) and
                // index 2 give (110, 0).
                vStartingOffset = m_pConfig.Pos_FirstResource.V2 + m_pConfig.Spacing_Resources.V2 * iIndex;
            }
            else {
                Vector2 vOffset = GetOffsetPositionForResourceIndex(iIndex);
                vStartingOffset = m_pConfig.Pos_FirstResource.V2 + vOffset;
            }

            // Create text
            string strText = strResourceAmount;
            // For free entries the passed text is ignored. It becomes the localized free text key
            // when one is configured, or null, which means no text is created.
            if (bFree) {
                strNonMultiColorText = null;
                if (m_pConfig.TextConfig_IfFree != null && m_pConfig.TextConfig_IfFree.TextKey != null) {
                    strText = m_pConfig.TextConfig_IfFree.TextKey.LocalizeKey();
                }
                else {
                    strText = null;
                }
            }
            if (!string.IsNullOrEmpty(strText)) {
                // Create Text
                RALREVANText.JSON_TextConfig pTextConfig;
                Vector2 vTextPos;
                // Free text uses its own configuration and fixed position instead of the entry's
                // starting offset.
                if (bFree && m_pConfig.TextConfig_IfFree != null) {
                    pTextConfig = m_pConfig.TextConfig_IfFree;
                    vTextPos = m_pConfig.TextConfig_IfFree.Pos.V2;
                }
                else {
                    pTextConfig = m_pConfig.TextConfig;
                    vTextPos = vStartingOffset;
                }

                pResourceCost.Text_Amount = new RALREVANText(pTextConfig, m_iDepth_Local + (int) LocalSpriteDepth.Text, m_pRootOffsetObject.transform, MTLTK2D.Get.CurrentRenderLayer, strText, false, null);
                pResourceCost.Text_Amount.SetPositionXY(vTextPos);

                Vector2 vTopLeft;
                Vector2 vBottomRight;
                // The bounds are relative to the text position, so adding that position gives the
                // corners used to grow the whole-area rect.
                pResourceCost.Text_Amount.GetBounds(out vTopLeft, out vBottomRight);
                Vector2 vTextPos2 = pResourceCost.Text_Amount.GetPositionXY();
                Vector2 vTextUpperLeft = vTextPos2 + vTopLeft;
                Vector2 vTextLowerRight = vTextPos2 + vBottomRight;

                UpdateWholeAreaRect(vTextUpperLeft, vTextLowerRight);
            }

            // Create Icon
            var strIconAssetName = strResourceCode == null ? JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter :
                                                             ResourceSpecManager.Get.GetAsset(strResourceCode, m_strIconContext);
            // Entries without a resource code use a shared bordered white square asset. Others use
            // the resource's asset for the configured icon context. Both down and up callbacks are
            // wired to the icon.
            pResourceCost.Sprite_Icon = TK2DFactory.Get.CreateButton(null, strIconAssetName, strIconAssetName,
                                                                     null, null,
                                                                     m_iDepth_Local + (int) LocalSpriteDepth.Icon,
                                                                     m_onDown_Icon,
                                                                     null,
                                                                     null,
                                                                     m_onUp_Icon,
                                                                     null,
                                                                     m_pRootOffsetObject.transform);

            pResourceCost.Sprite_Icon.SetPositionXY(vStartingOffset + m_pConfig.Offset_ResourceIcon.V2);
            pResourceCost.SetButtonInfo(strResourceCode);

            // A free entry's icon is hidden but still contributes its box to the whole-area rect
            // below.
            if (bFree) {
                pResourceCost.Sprite_Icon.Hide();
                pResourceCost.ShowingIcon = false;
            }

            else if (m_onDown_Icon == null && m_onUp_Icon == null) {
                // With no callbacks the icon's collider is disabled, so it does not take input.
                pResourceCost.Sprite_Icon.DisableCollider();
            }

            // Rescale
            Vector2 vSize = pResourceCost.Sprite_Icon.GetSize();
            // A fixed scale wins over size limits, and the measured size is scaled to match.
            // Otherwise the natural size is clamped to whichever of the minimum and maximum are
            // set, and the icon is scaled to that size.
            if (m_pConfig.Scale_ResourceIcon != null) {
                pResourceCost.Sprite_Icon.SetScaleXY(m_pConfig.Scale_ResourceIcon.Float);
                vSize.Scale(pResourceCost.Sprite_Icon.GetScaleXY());
            }
            else {
                if (m_pConfig.MinSize_ResourceIcon != null) {
                    if (m_pConfig.MaxSize_ResourceIcon != null) {
                        vSize = vSize.GetClampedVector(m_pConfig.MinSize_ResourceIcon.V2, m_pConfig.MaxSize_ResourceIcon.V2);
                    }
                    else {
                        vSize = vSize.GetClampedVector(m_pConfig.MinSize_ResourceIcon.V2);
                    }
                }
                else if (m_pConfig.MaxSize_ResourceIcon != null) {
                    vSize = vSize.GetClampedVector(null, m_pConfig.MaxSize_ResourceIcon.V2);
                }
                pResourceCost.Sprite_Icon.SetScaleForSize(vSize);
            }

            // Sufficiency Decal
            if (bShowSufficientDecal && !string.IsNullOrEmpty(m_pConfig.Asset_Decal_SufficientResources)) {
                // At most one decal is created, chosen by the sufficiency flags, and only when its
                // asset name is non-empty. It is placed relative to the entry's starting offset.
                pResourceCost.Sprite_Decal_Sufficiency = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Decal_SufficientResources, 0, m_pRootOffsetObject.transform);
                pResourceCost.Sprite_Decal_Sufficiency.SetPositionXY(vStartingOffset + m_pConfig.Offset_Decal_SufficientResources.V2);
            }
            else if (bShowInsufficientDecal && !string.IsNullOrEmpty(m_pConfig.Asset_Decal_InsufficientResources)) {
                pResourceCost.Sprite_Decal_Sufficiency = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Decal_InsufficientResources, 0, m_pRootOffsetObject.transform);
                pResourceCost.Sprite_Decal_Sufficiency.SetPositionXY(vStartingOffset + m_pConfig.Offset_Decal_InsufficientResources.V2);
            }

            // Determine rect
            Vector2 vUpperLeftCorner = pResourceCost.Sprite_Icon.GetPositionXY() - vSize * 0.5f;
            Vector2 vLowerRightCorner = pResourceCost.Sprite_Icon.GetPositionXY() + vSize * 0.5f;
            // The icon box is centred on the icon, using the size after scaling or clamping.
            UpdateWholeAreaRect(vUpperLeftCorner, vLowerRightCorner);
            return pResourceCost;
        }

        // This algorithm takes the index based on how many items are in the row and the number of columns and returns the correct position offset to center the entire array
        Vector2 FindPositionForIndex_Algorithm(int iNumItemsPerRow, int iNumColumns, int iXIndex, int iYIndex) {
            // Centres one item within its row on x, and the rows as a block on y. Spacing is
            // truncated to whole units first.
            Vector2 vSpacing = m_pConfig.Spacing_Resources.V2;
            return new Vector2(0, 0) {
                x = FindPosition_Algorithm(iNumItemsPerRow, iXIndex, (int)vSpacing.x),
                y = FindPosition_Algorithm(iNumColumns, iYIndex, (int)vSpacing.y)
            };
        }

        int FindPosition_Algorithm(int iNumItems, int iIndex, int iSpacing) {
            // The first item starts half the total span before zero. For example, 3 items with
            // spacing 40 start at -40 and give -40, 0 and 40. The cast truncates toward zero, so 2
            // items with spacing 25 give -12 and 13.
            int iStartingAmountOffset = (int) (-(iSpacing * (iNumItems - 1)) * 0.5f);
            return iStartingAmountOffset + (iIndex * iSpacing);
        }

        void UpdateWholeAreaRect(Vector2 vUpperLeft, Vector2 vLowerRight) {
            // Only ever grows the rect to include the given box. It never shrinks, so CreateUI
            // must reset the rect before building entries.
            if (vUpperLeft.x < m_rWholeArea.xMin) {
                m_rWholeArea.xMin = vUpperLeft.x;
            }

            if (vUpperLeft.y < m_rWholeArea.yMin) {
                m_rWholeArea.yMin = vUpperLeft.y;
            }

            if (vLowerRight.x > m_rWholeArea.xMax) {
                m_rWholeArea.xMax = vLowerRight.x;
            }

            if (vLowerRight.y > m_rWholeArea.yMax) {
                m_rWholeArea.yMax = vLowerRight.y;
            }
        }
    }
}
