/*
 * Static helpers for the world-building game layer: micro-depth spacing for draw order, marker
 * offsets on world objects, filtered and sorted resource lists, inventory capacity checks,
 * collecting production rewards, picking a direction suffix from a movement vector, finding a
 * nearby free grid cell, and cost conversion. Initialize must run before the micro-depth helpers,
 * since they read two static fields it sets. TryCollectRewardForProducingGood ties several helpers
 * together: it finds the produced resource, runs the capacity check, then either applies the
 * reward directly or spawns doobers, and fires notifications. GetSuffixFromDirection builds a
 * sorted angle list for GetSuffixFromAngle, which formats its choice through AngleToString.
 * PersonCollision moves a person's intended end point so it stops at or slides around the
 * collision circles and segments of nearby world objects.
 */
using RALREVAN.TK2D;
using RALREVAN.Util;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RALREVAN.WB
{
    public class GameUtility
    {
        /// <summary>
        /// Stays 0 until Initialize runs, so GetMicroDepthFromRelativeDepth returns 0 for every
        /// input before then.
        /// </summary>
        private static int s_iNumMicroDepthsPerWorldObject;
        /// <summary>
        /// Fraction of the micro-depth range used as a fixed starting offset; the remaining (1 -
        /// value) share is spread across relative depths.
        /// </summary>
        private static float s_fDepthSeparationForDebugPedFlow;

        /// <summary>
        /// One dictionary shared by every GetCost_Hurry call; each call overwrites the CONTEXT and
        /// TIME entries rather than building a new dictionary.
        /// </summary>
        private static Dictionary<string, object> s_dct_Params = new Dictionary<string, object>();

        /// <summary>
        /// Suffixes for the sixteen 22.5-degree steps, with keys compared through
        /// ValueComparers.s_FloatCompare; angles missing from this table are formatted by the
        /// fallback in AngleToString.
        /// </summary>
        static Dictionary<float, string> s_dct_fAngle_to_strAngle = new Dictionary<float, string>(ValueComparers.s_FloatCompare)
        {
            { 0.0f, "_0" },
            { 22.5f, "_22.5" },
            { 45.0f, "_45" },
            { 67.5f, "_67.5" },
            { 90.0f, "_90" },
            { 112.5f, "_112.5" },
            { 135.0f, "_135" },
            { 157.5f, "_157.5" },
            { 180.0f, "_180" },
            { 202.5f, "_202.5" },
            { 225.0f, "_225" },
            { 247.5f, "_247.5" },
            { 270.0f, "_270" },
            { 292.5f, "_292.5" },
            { 315.0f, "_315" },
            { 337.5f, "_337.5" },
        };

        /// <summary>
        /// Stores the spacing settings read by GetMicroDepthFromRelativeDepth and
        /// GetMicroDepthIncreaseToNextRelativeDepth; call it before either of those.
        /// </summary>
        public static void Initialize(int iNumMicroDepthsPerWorldObject, float fDepthSeparationForDebugPedFlow)
        {
            s_iNumMicroDepthsPerWorldObject = iNumMicroDepthsPerWorldObject;
            s_fDepthSeparationForDebugPedFlow = fDepthSeparationForDebugPedFlow;
        }
        /// <summary>
        /// When the debug option is off, the spec shows only while fewer than MaxCount objects with
        /// its UniqueWorldObjectID are placed and its appearance conditions are true.
        /// </summary>
        public static bool IsVisibleInMenu(WorldObjectSpec pSpec)
        {
            if (DebugOptions.Get.NoStructureRestrictions) return true;

            int iCount = WorldObjectManager.Get.GetCountOfSpecificWorldObject(pSpec.UniqueWorldObjectID);

            return iCount < pSpec.MaxCount && pSpec.ConditionsToAppear.TruthValue;
        }

        /// <summary>
        /// Applies exactly the same test as IsVisibleInMenu, so a spec is reported unlocked exactly
        /// when it is reported visible.
        /// </summary>
        public static bool IsUnlockedInMenu(WorldObjectSpec pSpec)
        {
            if (DebugOptions.Get.NoStructureRestrictions) return true;

            int iCount = WorldObjectManager.Get.GetCountOfSpecificWorldObject(pSpec.UniqueWorldObjectID);

            return iCount < pSpec.MaxCount && pSpec.ConditionsToAppear.TruthValue;
        }


        /// <summary>
        /// For iRelativeDepth from 0 to iMaxRelativeDepth the result rises linearly from N*sep up
        /// to just below N, where N is the micro-depth count and sep the separation; it never
        /// reaches N because the fraction stays below 1.
        /// </summary>
        public static float GetMicroDepthFromRelativeDepth(int iRelativeDepth, int iMaxRelativeDepth)
        {
            //The goal is to take the value of iRelativeDepth and almost evenly space it across the amount of microdepths
            //that a WorldObject or Person is allowed (right now, it's a total of s_iNumMicroDepthsPerWorldObject).
            //
            //Because of extra ped flow debugging UI, further away Persons need to have more space in-between microdepths.
            //s_fDepthSeparationForDebugPedFlow defines "how much more space exactly is added." For example,
            //if s_fDepthSeparationForDebugPedFlow = 1.0f, then there will simply be one microdepth between every Person and the next.
            //If s_fDepthSeparationForDebugPedFlow = 0.0f, then there will be an equal, but optimal, amount of microdepth space
            //between each Person.

            float fPartsOfRange = iRelativeDepth / (iMaxRelativeDepth + 1.0f);

            // Worked example with N = 10, sep = 0.5, max = 3: depth 0 gives 10*(0.5+0) = 5, depth
            // 1 gives fraction 1/4 and 10*(0.5+0.5*0.25) = 6.25, depth 3 gives 10*(0.5+0.5*0.75) =
            // 8.75.
            return s_iNumMicroDepthsPerWorldObject * (s_fDepthSeparationForDebugPedFlow + ((1.0f - s_fDepthSeparationForDebugPedFlow) * fPartsOfRange));
        }

        /// <summary>
        /// Because the mapping is linear, the gap between any two neighbouring depths equals
        /// N*(1-sep)/(max+1); with N = 10, sep = 0.5, max = 3 that is 1.25.
        /// </summary>
        public static float GetMicroDepthIncreaseToNextRelativeDepth(int iMaxRelativeDepth)
        {
            return GetMicroDepthFromRelativeDepth(1, iMaxRelativeDepth) - GetMicroDepthFromRelativeDepth(0, iMaxRelativeDepth);
        }

        /// <summary>
        /// Works on a new list built from the collection's codes, so removals leave pCollection
        /// unchanged; List.Remove drops only the first match and ignores codes that are absent, and
        /// with no exclusions every code is returned.
        /// </summary>
        public static List<string> GetResourceCodesExcept(ResourceCollection pCollection, params string[] ary_strResourceCodesExcluded)
        {
            List<string> lstReturn = new List<string>(pCollection.GetResourceCodes());
            foreach (string strExcludedCode in ary_strResourceCodesExcluded)
            {
                lstReturn.Remove(strExcludedCode);
            }
            return lstReturn;
        }

        /// <summary>
        /// Reads two accessory markers through WorldGridMath, honouring the object's flip: the
        /// ground marker's offset is returned directly and also serves as the base from which
        /// WorldView measures the height of the other marker.
        /// </summary>
        public static void GetGridLocationAndHeightForMarker(WorldObject pWorldObject, string strMarkerType,
                                                             string strMarkerType_Ground,
                                                             out Vector2 vGridOffset_Ground, out float fGridHeight)
        {
            vGridOffset_Ground = WorldGridMath.GetGridDisplacementFromAccessoryLocation(pWorldObject.GetArtSpec().AccessorySpecs, strMarkerType_Ground, pWorldObject.Flipped);

            Vector2 vGridOffset = WorldGridMath.GetGridDisplacementFromAccessoryLocation(pWorldObject.GetArtSpec().AccessorySpecs, strMarkerType, pWorldObject.Flipped);
            fGridHeight = WorldView.Get.GetGridHeight(vGridOffset_Ground, vGridOffset);
        }

        /// <summary>
        /// Finds the object whose footprint covers the position, falling back to the object
        /// occluding that cell, and then defers to the WorldObject overload above.
        /// </summary>
        public static void GetGridLocationAndHeightForMarker(Vector2 vPosition, string strMarkerType,
                                                             string strMarkerType_Ground,
                                                             out Vector2 vGridOffset_Ground, out float fGridHeight)
        {
            WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vPosition.ToV2I());
            if (pWorldObject == null)
            {
                //this is really bad, should not be able to do this
                pWorldObject = WorldObjectManager.Get.GetWorldObjectOccludingGridLocation(vPosition.ToV2I());
            }

            GetGridLocationAndHeightForMarker(pWorldObject, strMarkerType, strMarkerType_Ground, out vGridOffset_Ground, out fGridHeight);
        }

        /// <summary>
        /// Same flipped marker lookup as above but without any height; WorldGridMath returns zero
        /// when the marker is missing and (1.75, 1.75) when the accessory dictionary is null.
        /// </summary>
        public static void GetGridOffsetForMarker(WorldObject pWorldObject, string strMarkerType,
                                                  out Vector2 vGridOffset)
        {
            vGridOffset = WorldGridMath.GetGridDisplacementFromAccessoryLocation(pWorldObject.GetArtSpec().AccessorySpecs, strMarkerType, pWorldObject.Flipped);
        }


        /// <summary>
        /// Keeps resource specs in the given inventory; the seen filter is skipped when
        /// ShowAllGoods is on or bOnlyShowResourcesAlreadySeen is false, and the owned filter
        /// requires a count above 0 only when requested.
        /// </summary>
        public static List<string> GetVisibleResourcesForInventoryID(int iInventoryID, bool bOnlyShowResourcesAlreadySeen, bool bOnlyShowResourcesCurrentlyOwned)
        {
            List<string> lstVisibleResourcesForInventoryID = new List<string>();

            int iNumResourceSpecs = ResourceSpecManager.Get.GetNumResourceSpecs();
            for (int i = 0; i < iNumResourceSpecs; i++)
            {
                ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec(i);
                if (pResourceSpec.InventoryID == iInventoryID)
                {
                    if (DebugOptions.Get.ShowAllGoods || !bOnlyShowResourcesAlreadySeen || ResourceManager.Get.HasResourceBeenSeen(pResourceSpec.UniqueResourceCode))
                    {
                        if (!bOnlyShowResourcesCurrentlyOwned || ResourceManager.Get.GetResourceCount(pResourceSpec.UniqueResourceCode) > 0)
                        {
                            lstVisibleResourcesForInventoryID.Add(pResourceSpec.UniqueResourceCode);
                        }
                    }
                }
            }

            // Compares y's count against x's so the largest current counts come first; List.Sort
            // is not stable, so codes with equal counts have no guaranteed order.
            lstVisibleResourcesForInventoryID.Sort((string x, string y) =>
            {
                return ResourceManager.Get.GetResourceCount(y).CompareTo(ResourceManager.Get.GetResourceCount(x));
            });

            return lstVisibleResourcesForInventoryID;
        }

        /// <summary>
        /// Stricter than GetVisibleResourcesForInventoryID: the spec must have a MarketID other
        /// than -1 and be both seen and owned, with no debug override; the result is sorted by
        /// descending count in the same way.
        /// </summary>
        public static List<string> GetResourcesForMarket(int iInventoryID)
        {
            List<string> lstResourcesForMarket = new List<string>();

            int iNumResourceSpecs = ResourceSpecManager.Get.GetNumResourceSpecs();
            for (int i = 0; i < iNumResourceSpecs; i++)
            {
                ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec(i);
                if (pResourceSpec.InventoryID == iInventoryID &&
                    pResourceSpec.MarketID != -1 &&
                    ResourceManager.Get.HasResourceBeenSeen(pResourceSpec.UniqueResourceCode) &&
                    ResourceManager.Get.GetResourceCount(pResourceSpec.UniqueResourceCode) > 0)
                {
                    lstResourcesForMarket.Add(pResourceSpec.UniqueResourceCode);
                }
            }

            lstResourcesForMarket.Sort((string x, string y) =>
            {
                return ResourceManager.Get.GetResourceCount(y).CompareTo(ResourceManager.Get.GetResourceCount(x));
            });

            return lstResourcesForMarket;
        }

        /// <summary>
        /// All three must hold and are evaluated in order, stopping at the first failure: tiles
        /// buildable, no object in the rect other than pExemptObject, and every zone under the rect
        /// unlocked.
        /// </summary>
        public static bool IsAreaBuildableExpandedAndOpen(Vector2i vGridLocation, Vector2i vSize, WorldObject pExemptObject = null)
        {
            return  (WorldMap.Get.IsTileRectBuildable(vGridLocation, vSize)
                        && WorldObjectManager.Get.IsSpaceOpen(vGridLocation, vSize, pExemptObject)
                        && WorldMapExpansionManager.Get.AreZoneIDsUnlocked(WorldMap.Get.GetZoneIDsOfArea(vGridLocation, vSize)));
        }

        /// <summary>
        /// Uses the footprint side that matches the flip: a size of (3, 2) gives (3, 0) when
        /// unflipped and (2, 0) when flipped.
        /// </summary>
        public static Vector2 OffsetForBuildingGrabber(bool bFlipped, Vector2i vSize)
        {
            if (bFlipped)
            {
                return new Vector2(vSize.y, 0.0f);
            }
            else
            {
                return new Vector2(vSize.x, 0.0f);
            }
        }

        //Usually these two arguments will be the same, but for TileMap buildings they might differ
        public static void GetAtlasAndTextureForStructureAsset(string strAssetName, string strSubFolder, out string strTextureName, out string strAtlasName)
        {
            //if asset name was passed directly (or as schematic version)
            strTextureName = strAssetName;
            // First tries the asset name as a texture name on its own; a non-null atlas ends the
            // search.
            strAtlasName = MTLTK2D.Get.GetAtlasNameFromTextureName(strTextureName);

            //an object that can be found directly
            if (strAtlasName != null) return;

            //if it's a tilemap building, the actual texture will have the tilemap version name, since it's found
            //in a tilemap atlas, but the asset they pass will be the "core" Art asset or schematic name
            strTextureName = (strSubFolder + "/" + strAssetName);
            // Second attempt uses the sub-folder-qualified name plus an extra true flag; if this
            // also finds nothing, strAtlasName is left null for the caller to handle.
            strAtlasName = MTLTK2D.Get.GetAtlasNameFromTextureName(strTextureName, true);
        }

        /// <summary>
        /// Merges both angle sets, picks the nearest one to the direction, and, if the winner
        /// belongs to the flipped set, swaps its suffix through the tuning table and sets bFlipped;
        /// ary_fPossibleAngles must be non-null, while ary_fFlippedAngles may be null.
        /// </summary>
        public static string GetSuffixFromDirection(Vector2 vDirection, float[] ary_fPossibleAngles, float[] ary_fFlippedAngles, out bool bFlipped)
        {
            bFlipped = false;

            Vector2 vPlay = vDirection;
            // The direction's y component is negated before its angle is measured, so angles are
            // taken with the y axis reversed.
            vPlay.y = -vPlay.y;

            List<float> lst_fPossibleAnglesToUse = new List<float>(ary_fPossibleAngles);
            if (ary_fFlippedAngles != null)
            {
                lst_fPossibleAnglesToUse.AddRange(ary_fFlippedAngles);
            }
            // GetSuffixFromAngle walks neighbouring pairs, so the merged list has to be ascending
            // for its floor and ceiling search to work.
            lst_fPossibleAnglesToUse.Sort();

            float fPlayAngle = Math.ConvertVectorToAngleInDegrees(vPlay);
            string strFinalAngle = GetSuffixFromAngle(fPlayAngle, lst_fPossibleAnglesToUse);

            //could also get the index and see if it's past ary_fPossibleAngles.Length,
            //but this is akin to F.O.D.C.
            if (ary_fFlippedAngles != null)
            {
                for (int i = 0; i < ary_fFlippedAngles.Length; i++)
                {
                    // Compares formatted suffixes instead of indices; because both sides pass
                    // through AngleToString, an angle listed in both arrays is treated as flipped.
                    string strFlippedAngle = AngleToString(ary_fFlippedAngles[i]);
                    if (strFlippedAngle == strFinalAngle)
                    {
                        strFinalAngle = JSONData.Get.Tuning_WB.Persons.FlippedDirectionSuffixes[strFinalAngle];
                        bFlipped = true;
                        break;
                    }
                }
            }

            return strFinalAngle;
        }

        /// <summary>
        /// Expects a non-empty ascending list; an empty list makes the final index access throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetSuffixFromAngle(float fAngle, List<float> lst_fPossibleAngles)
        {
            if (lst_fPossibleAngles.Count > 1)
            {
                float fFloor, fCeiling;

                for (int i = 1; i < lst_fPossibleAngles.Count; i++)
                {
                    fFloor = lst_fPossibleAngles[i - 1];
                    fCeiling = lst_fPossibleAngles[i];
                    // Stops at the first entry above the angle and picks the closer of it and its
                    // predecessor, with ties going to the lower one: with [0, 90, 180, 270], 50
                    // gives "_90" because 40 < 50, and 45 gives "_0".
                    if (fAngle < fCeiling)
                    {
                        if (fCeiling - fAngle < fAngle - fFloor)
                            return AngleToString(lst_fPossibleAngles[i]);
                        else
                            return AngleToString(lst_fPossibleAngles[i - 1]);
                    }
                }



                // Past the last entry the search wraps, using the first angle plus 360 as the
                // ceiling: with [0, 90, 180, 270], 330 compares 30 against 60 and returns "_0".
                fFloor = lst_fPossibleAngles[lst_fPossibleAngles.Count - 1];
                fCeiling = 360.0f + lst_fPossibleAngles[0];

                if (fCeiling - fAngle < fAngle - fFloor)
                    return AngleToString(lst_fPossibleAngles[0]);
                else
                    return AngleToString(fFloor);
            }

            // With a single candidate it is returned whatever the input angle.
            return AngleToString(lst_fPossibleAngles[0]);
        }

        /// <summary>
        /// Scales the marker's flipped pixel offset by the world scale factor's x divided by 4, so
        /// a factor of 2 turns (8, 4) into (4, 2); a missing marker yields the origin.
        /// </summary>
        public static Vector2 GetBasePositionFromMarkerKey(BuildingObject pBuildingObject, string strMarkerKey, bool bFlipped)
        {
            var pSpec = pBuildingObject.GetArtSpec().AccessorySpecs.TryGetValueOrReturnDefault(strMarkerKey);
            if (pSpec != null)
            {
                return pSpec.GetPixelOffset(bFlipped).ToV2() *
                        JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x / 4.0f;
            }
            else
            {
                return new Vector2(0.0f, 0.0f);
            }
        }

        /// <summary>
        /// When bAllowLess is false the whole amount must fit; when it is true the method rejects
        /// only a full inventory and clamps. Example with current 90, max 100, adding 20: false
        /// rejects with 0 allowed, while true allows min(20, 10) = 10. A failed structure check
        /// later still returns false with iAmountAllowed already set.
        /// </summary>
        public static bool CheckIfInventoryFullOrUnavailable(int iInventoryID, long iResourceCountAdding, string strResourceCode, Vector2 vWorldObjectViewPosition, bool bCheckForStructure, bool bAllowLess, out long iAmountAllowed)
        {
            long lCurrentCapacity = StorageCapacityManager.Get.GetCurrentUsedSpace(iInventoryID);
            long lMaxCapacity = StorageCapacityManager.Get.GetMaxCapacity(iInventoryID);
            if (!bAllowLess ? (lCurrentCapacity + iResourceCountAdding > lMaxCapacity) : (lCurrentCapacity >= lMaxCapacity))
            {
                if (!SimulationManager.Get.ShouldIgnoreStorageFullFloatingText())
                {
                    // Message text comes from tuning, keyed by the inventory ID as a string, and
                    // the <COUNT>, <MAX> and <RESOURCE> placeholders are then filled in.
                    StringBuilder sbMsg = new StringBuilder(JSONData.Get.Tuning_WB.InventoryFullMessages[iInventoryID.ToString()].LocalizeKey());
                    sbMsg = sbMsg.Replace("<COUNT>", lCurrentCapacity.ToString()).Replace("<MAX>", lMaxCapacity.ToString());
                    sbMsg = sbMsg.Replace("<RESOURCE>", ResourceSpecManager.Get.GetResourceSpec(strResourceCode).TextKey_Name.LocalizeKey());

                    // The tutorial is told which inventory filled up before the text is shown.
                    TutorialManager.Get.SetInventoryIDForInventoryFullMessage(iInventoryID);
                    FloatingText pFT = FloatingTextPresentationManager.Get.PresentText("InventoryFull", sbMsg.ToString(), "InventoryFull", WorldView.Get.FloatingWorldTextRoot, SpriteDepths.Get.InGame_FloatingTextMinDepth);
                    pFT.SetPositionXY(vWorldObjectViewPosition);
                }

                iAmountAllowed = 0;

                return false;
            }
            else
            {
                // Clamps to the space left, so the result can be smaller than the requested amount
                // only when bAllowLess let the request through.
                iAmountAllowed = System.Math.Min(iResourceCountAdding, (lMaxCapacity - lCurrentCapacity));
            }

            if (bCheckForStructure)
            {
                // Looks up the status under the code "Inventory_<id>"; when no status exists, the
                // inventory counts as available.
                SpecialStructureStatus pSpecialStructureStatus = WorldObjectManager.Get.GetSpecialStructureStatus(GetSpecialStructureCodeForInventory(iInventoryID));
                if (pSpecialStructureStatus != null && pSpecialStructureStatus.GetNumStructuresFullyConstructed() == 0)
                {
                    // Unlike the full-inventory message, this one is shown regardless of
                    // ShouldIgnoreStorageFullFloatingText.
                    FloatingText pFT = FloatingTextPresentationManager.Get.PresentText("InventoryUnavailable", JSONData.Get.Tuning_WB.InventoryUnavailableMessages[iInventoryID.ToString()].LocalizeKey(), "InventoryUnavailable", WorldView.Get.FloatingWorldTextRoot);
                    pFT.SetPositionXY(vWorldObjectViewPosition);

                    return false;
                }
            }

            return true; //iAmountAllowed, which was given a value earlier, will now reflect how much is allowed to be put into the inventory
        }
        
        /// <summary>
        /// Returns the last code other than "xp" in enumeration order, or null when "xp" is the
        /// only code or the collection is empty.
        /// </summary>
        public static string GetSingleProducedResourceFromRewards(ResourceCollection pProductionRewards)
        {
            string strProducedResource = null;
            foreach (string strResourceCode in pProductionRewards.GetResourceCodes())
            {
                if (strResourceCode != "xp")
                {
                    strProducedResource = strResourceCode;
                }
            }

            return strProducedResource;
        }

        /// <summary>
        /// Runs the capacity check on the produced amount, optionally adds a bonus collection, then
        /// either applies the reward directly or spawns doobers, and finally notifies the event,
        /// random-event and metrics systems; returns false without granting anything when the
        /// inventory is full or unavailable.
        /// </summary>
        public static bool TryCollectRewardForProducingGood(ResourceCollection pProductionReward, BuildingObject pProductionBuilding)
        {
            string strProducedResource = GetSingleProducedResourceFromRewards(pProductionReward);
            // Read before any bonus is added, so the capacity check and the EventHandler
            // notification both use the pre-bonus amount.
            long lProducedResourceCount = pProductionReward.GetResourceCount(strProducedResource);

            //check if there's room
            bool bCanAfford = true;
            ProductionGoodSpec pPGSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strProducedResource);
            int iInventoryID = pPGSpec.InventoryID;

            long iAmountAllowed;
            // bCheckForStructure is true and bAllowLess false, so the whole amount must fit and
            // the storage structure must have at least one fully built instance.
            bCanAfford = GameUtility.CheckIfInventoryFullOrUnavailable(iInventoryID, lProducedResourceCount, pPGSpec.ID, pProductionBuilding.BaseView.GetParentObject().transform.GetLocalPositionXY(), true, false, out iAmountAllowed);

            if (!bCanAfford)
                return false;

            // The bonus is added to pProductionReward only after the capacity check has passed, so
            // bonus items are not counted against capacity.
            if (Math.Chance(pPGSpec.BonusResourceChance))
            {
                //adding in items from bonus
                ResourceCollection pBonusCollection = EconomyManager.Get.GetResourceCollection("BonusItem_HarvestedProductionGood", null);
                if (pBonusCollection != null)
                {
                    pProductionReward.AddResourceCollection(pBonusCollection);
                }
            }

            // When doobers are suppressed the transaction is applied immediately; otherwise the
            // doobers are created with a context string built below.
            if (SimulationManager.Get.ShouldSuppressDoobers())
            {
                ResourceManager.Get.ApplyTransaction(pProductionReward);
            }
            else
            {
                ProductionStructureSpec pPSSpec = ProductionPipelineManager.Get.GetProductionStructureSpec(pPGSpec.ProductionStructureID);

                var sb = RALREVAN.Util.Text.GetSharedStringBuilder();

                //this suffix done through string contains on access, both to be more general and to minimize the repetition of the data
                if (pPSSpec.IsSingleSlotProduction())
                {
                    sb.Append("ProductionGoodCollection_SingleSlot");
                }
                else
                {
                    sb.Append("ProductionGoodCollection_Queue");
                }

                // An optional per-good suffix is appended to the base context, for example
                // "ProductionGoodCollection_Queue" followed by the suffix.
                string strContextSuffix = JSONData.Get.Tuning_WB.ResourceDoobers.GetDooberContextSuffixForProductionGood(pPGSpec.ID);
                if (!string.IsNullOrEmpty(strContextSuffix))
                {
                    sb.Append(strContextSuffix);
                }

                ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(pProductionBuilding, pProductionReward, sb.ToString(), true);

            }

            // Both notifications fire on the suppressed and the doober paths alike.
            RandomEventManager.Get.Notify_GoodCollected(pPGSpec, pProductionBuilding);
            EventHandler.Get.Notify_GoodCollected(pPGSpec, pProductionBuilding, lProducedResourceCount);

            MetricsManager.Get.Notify_HarvestedProductionGood(pProductionBuilding, pProductionReward);

            return true;
        }

        /// <summary>
        /// Builds the special-structure code, so inventory 3 becomes "Inventory_3".
        /// </summary>
        public static string GetSpecialStructureCodeForInventory(int iInventoryID)
        {
            return new StringBuilder("Inventory_").Append(iInventoryID.ToString()).ToString();
        }

        /// <summary>
        /// Tests the start cell first, then walks square rings of radius 1 to 99 around it,
        /// returning the first cell that TestObjectAtLocation accepts; if no cell passes, the start
        /// location is returned unchanged.
        /// </summary>
        public static Vector2 GetClosestUnoccludedGridLocation(Vector2 vStartLocation)
        {
            //the object we start on could be a road, get the closest road point if so
            WorldObject pWorldObjectAtLocation = WorldObjectManager.Get.GetWorldObjectOccludingGridLocation(vStartLocation.ToV2I());

            //normal case
            Vector2 vOutputLocation;
            // Accepts a cell with no occluding object, or a road cell whose closest road point
            // falls in that same cell.
            if (TestObjectAtLocation(out vOutputLocation, vStartLocation, pWorldObjectAtLocation))
            {
                return vOutputLocation;
            }

            // Each ring covers four edges of 2z+1 cells starting at (z, -z) and moving
            // anticlockwise in grid terms, so every corner cell is tested twice.
            for (int z = 1; z < 100; z++)
            {
                int x, y;

                y = -z;
                for (x = z; x >= -z; x--)
                {
                    Vector2 vNewInput = vStartLocation + new Vector2(x, y);
                    pWorldObjectAtLocation = WorldObjectManager.Get.GetWorldObjectOccludingGridLocation(vNewInput.ToV2I());
                    if (TestObjectAtLocation(out vOutputLocation, vNewInput, pWorldObjectAtLocation))
                    {
                        return vOutputLocation;
                    }
                }

                x = -z;
                for (y = -z; y <= z; y++)
                {
                    Vector2 vNewInput = vStartLocation + new Vector2(x, y);
                    pWorldObjectAtLocation = WorldObjectManager.Get.GetWorldObjectOccludingGridLocation(vNewInput.ToV2I());
                    if (TestObjectAtLocation(out vOutputLocation, vNewInput, pWorldObjectAtLocation))
                    {
                        return vOutputLocation;
                    }
                }

                y = z;
                for (x = -z; x <= z; x++)
                {
                    Vector2 vNewInput = vStartLocation + new Vector2(x, y);
                    pWorldObjectAtLocation = WorldObjectManager.Get.GetWorldObjectOccludingGridLocation(vNewInput.ToV2I());
                    if (TestObjectAtLocation(out vOutputLocation, vNewInput, pWorldObjectAtLocation))
                    {
                        return vOutputLocation;
                    }
                }

                x = z;
                for (y = z; y >= -z; y--)
                {
                    Vector2 vNewInput = vStartLocation + new Vector2(x, y);
                    pWorldObjectAtLocation = WorldObjectManager.Get.GetWorldObjectOccludingGridLocation(vNewInput.ToV2I());
                    if (TestObjectAtLocation(out vOutputLocation, vNewInput, pWorldObjectAtLocation))
                    {
                        return vOutputLocation;
                    }
                }
            }

            // Reached only after all 99 rings fail.
            return vStartLocation;
        }

        /// <summary>
        /// Swaps the footprint's axes for flipped objects before centring: a (2, 3) object at (10,
        /// 10) that is flipped centres at (11.5, 11).
        /// </summary>
        public static Vector2 GetWorldObjectCenterGridPosition(WorldObject pWorldObject)
        {
            Vector2i vSize = pWorldObject.GetArtSpec().Size;
            if (pWorldObject.Flipped)
            {
                vSize = new Vector2i(vSize.y, vSize.x);
            }

            return WorldGridMath.GetCenterGridLocation(pWorldObject.GridLocation, vSize);
        }

        /// <summary>
        /// Overwrites the shared parameter dictionary and passes it to the "HurryCost" economy rule
        /// together with an extra true flag.
        /// </summary>
        public static ResourceCollection GetCost_Hurry(string strContext, int iTimeRemaining)
        {
            s_dct_Params["CONTEXT"] = strContext;
            s_dct_Params["TIME"] = iTimeRemaining;
            return EconomyManager.Get.GetResourceCollection("HurryCost", s_dct_Params, true);
        }

        /// <summary>
        /// Converts each needed resource into an alternate cost: "sc" is turned into a negative
        /// "hc" amount through the "Missing_sc_for_1000hc" rate, and every other resource uses its
        /// spec's AlternateCost scaled by the needed count.
        /// </summary>
        public static ResourceCollection GetAlternateCost(ResourceCollection pResourcesNeeded)
        {
            ResourceCollection pAlternateCost = new ResourceCollection();

            foreach (string strResourceCode in pResourcesNeeded.GetResourceCodes())
            {
                long lCount = pResourcesNeeded.GetResourceCount(strResourceCode);

                if (strResourceCode == "sc")
                {
                    ResourceCollection pMissingSCFor1000HC = EconomyManager.Get.GetResourceCollection("Missing_sc_for_1000hc", null);
                    long lAmountSCFor1000HC = pMissingSCFor1000HC.GetResourceCountOfOnlyResource();
                    // The rate collection gives the sc amount per 1000 hc; for example, 5000 means
                    // 5 sc per hc, so 12 sc needs CeilToInt(12 / 5) = 3 hc, always rounded up.
                    int iHCNeeded = UnityEngine.Mathf.CeilToInt(lCount / (lAmountSCFor1000HC / 1000.0f));

                    // The hc amount is stored as a negative count.
                    ResourceCollection pAdjust = new ResourceCollection("hc", -iHCNeeded);
                    pAlternateCost.AddResourceCollection(pAdjust);
                }
                else
                {
                    ResourceCollection pUnitCollection = new ResourceCollection(ResourceSpecManager.Get.GetResourceSpec(strResourceCode).AlternateCost);
                    // Multiplies the per-unit alternate cost by the needed count, rounding toward
                    // zero.
                    pUnitCollection.MultiplyResourceCountsByFactor(lCount, RoundType.CloserToZero);

                    pAlternateCost.AddResourceCollection(pUnitCollection);
                }
            }

            return pAlternateCost;
        }

        /// <summary>
        /// Constant floor of 1 for any sale value.
        /// </summary>
        public static long GetMinimumSaleValue()
        {
            return 1;
        }


        /// <summary>
        /// Returns true for an empty cell with the input unchanged, or for a road whose closest
        /// point, converted from road-local to world grid by adding the road's grid location, lies
        /// in the same integer cell as the input; every other case yields false and a zero output.
        /// </summary>
        static bool TestObjectAtLocation(out Vector2 vOutputLocation, Vector2 vInputLocation, WorldObject pWorldObjectAtLocation)
        {
            if (pWorldObjectAtLocation == null)
            {
                vOutputLocation = vInputLocation;
                return true;
            }

            if (pWorldObjectAtLocation is RoadObject)
            {
                Vector2 vResult = (pWorldObjectAtLocation as RoadObject).GetClosestPoint(vInputLocation).GridLocation + pWorldObjectAtLocation.GridLocation.ToV2();
                if (Math.SafeEquals(vResult.ToV2I(), vInputLocation.ToV2I()))
                {
                    vOutputLocation = vResult;
                    return true;
                }
            }

            vOutputLocation = Vector2.zero;
            return false;
        }

        /// <summary>
        /// Falls back to "_" plus the default float formatting for angles missing from the table,
        /// for example "_10" for 10; float.ToString() uses the current culture.
        /// </summary>
        public static string AngleToString(float fAngle)
        {
            string strOutput;
            if (s_dct_fAngle_to_strAngle.TryGetValue(fAngle, out strOutput))
            {
                return strOutput;
            }
            else
            {
                return "_" + fAngle.ToString();
            }
        }
    }

    /// <summary>
    /// Moves a person's intended end point so it does not pass through the ped-flow collision
    /// shapes of nearby world objects.
    /// </summary>
    public class PersonCollision
    {
        /// <summary>
        /// Upper bound on the number of resolution passes before giving up and returning the start
        /// point.
        /// </summary>
        const int MAX_COLLISION_ADJUST = 10;

        /// <summary>
        /// Each pass finds the collision nearest the start across all gathered objects, working in
        /// each object's local space; a circle slides the end point around the circle, while a
        /// segment moves the end point to the collision location. It gives up and returns the start
        /// when a primitive is chosen a second time or after ten passes, and returns the adjusted
        /// end once a pass finds no collision.
        /// </summary>
        public static Vector2 GetCollisionModifiedGridLocation(Vector2 vPos_Start, Vector2 vPos_End, float fRadius)
        {
            // Gathered once around the original end cell and not refreshed when later passes move
            // the end point.
            HashSet<WorldObject> hs_WorldObjectSet = WorldObjectManager.Get.GetSetOfWorldObjectsAtOrAdjacentToGridLocation(vPos_End.ToV2I());

            int iCollisionAdjustCount = 0;

            //prevent ourselves from testing against multiple points on the same segment or circle, wacky stuff happens when you do that
            List<CollisionPrimitive> lst_Primitives = new List<CollisionPrimitive>();

            while (true)
            {
                // Reset on every pass, so only collisions from the current start-to-end segment
                // compete.
                float fCurrentMinDistance = float.MaxValue;
                Vector2 vCurrentCollidingLocation = vPos_End;

                WorldObject pBestWorldObject = null;
                CollisionCircle pBestCollisionCircle = null;
                CollisionSegment pBestCollisionSegment = null;

                foreach (WorldObject pWorldObject in hs_WorldObjectSet)
                {
                    var pSpec = pWorldObject.GetArtSpec().WorldObjectPedFlowSpec;

                    if (pSpec != null)
                    {
                        Vector2 vPos_Start_Transformed = pWorldObject.WorldToLocal(vPos_Start);
                        Vector2 vPos_End_Transformed = pWorldObject.WorldToLocal(vPos_End);

                        var lst_CollisionCircles = pSpec.CollisionCircles;
                        if (lst_CollisionCircles != null)
                        {
                            foreach (CollisionCircle pCollisionCircle in lst_CollisionCircles)
                            {
                                // Skips only the primitive resolved in the previous pass; older
                                // primitives can still win, which then triggers the early return
                                // below.
                                if (lst_Primitives.Count > 0 && lst_Primitives[lst_Primitives.Count - 1] == pCollisionCircle)
                                    continue;

                                Vector2 vIntersectionLocation;
                                if (pCollisionCircle.ResolveCollision(vPos_Start_Transformed, vPos_End_Transformed, fRadius, out vIntersectionLocation))
                                {
                                    //basic distance score
                                    Vector2 vMovement = (vIntersectionLocation - vPos_Start_Transformed);
                                    // Circles are scored by the distance from the start to the
                                    // resolved location, while segments are scored by the distance
                                    // to the intersection point.
                                    float fCurrentCenterDistance = vMovement.magnitude;

                                    if (fCurrentCenterDistance < fCurrentMinDistance)
                                    {
                                        fCurrentMinDistance = fCurrentCenterDistance;
                                        vCurrentCollidingLocation = vIntersectionLocation;
                                        
                                        pBestWorldObject = pWorldObject;
                                        pBestCollisionCircle = pCollisionCircle;
                                    }
                                }
                            }
                        }

                        var lst_CollisionSegments = pSpec.CollisionSegments;
                        if (lst_CollisionSegments != null)
                        {
                            foreach (CollisionSegment pCollisionSegment in lst_CollisionSegments)
                            {
                                if (lst_Primitives.Count > 0 && lst_Primitives[lst_Primitives.Count - 1] == pCollisionSegment)
                                    continue;

                                Vector2 vIntersectionPoint;
                                Vector2 vIntersectionLocation;
                                if (pCollisionSegment.ResolveCollision(vPos_Start_Transformed, vPos_End_Transformed, fRadius, out vIntersectionPoint, out vIntersectionLocation))
                                {
                                    //basic distance score
                                    float fCurrentCenterDistance = (vIntersectionPoint - vPos_Start_Transformed).magnitude;

                                    if (fCurrentCenterDistance < fCurrentMinDistance)
                                    {
                                        fCurrentMinDistance = fCurrentCenterDistance;
                                        vCurrentCollidingLocation = vIntersectionLocation;

                                        pBestWorldObject = pWorldObject;
                                        pBestCollisionSegment = pCollisionSegment;
                                        // Clearing the circle lets a closer segment replace an
                                        // earlier circle; a closer circle found later still wins
                                        // because the circle is checked first below.
                                        pBestCollisionCircle = null;
                                    }
                                }
                            }
                        }
                    }
                }



                // No collision in this pass means the current end point is free, so the loop exits
                // and returns it.
                if (pBestWorldObject != null)
                {
                    //Setup the return value
                    Vector2 vPos_Start_Transformed = pBestWorldObject.WorldToLocal(vPos_Start);
                    Vector2 vPos_End_Transformed = pBestWorldObject.WorldToLocal(vPos_End);

                    if (pBestCollisionCircle != null)
                    {
                        //did we start right next to the circle?
                        if (lst_Primitives.Contains(pBestCollisionCircle))
                        {
                            return vPos_Start;
                        }

                        // The slide result replaces the end point in local space and is then
                        // converted back to world space.
                        vPos_End_Transformed = pBestCollisionCircle.GetPositionAroundCircle(vPos_Start_Transformed, vCurrentCollidingLocation, vPos_End_Transformed, fRadius);

                        vPos_End = pBestWorldObject.LocalToWorld(vPos_End_Transformed);
                        lst_Primitives.Add(pBestCollisionCircle);
                        
                    }
                    else if (pBestCollisionSegment != null)
                    {
                        if (lst_Primitives.Contains(pBestCollisionSegment))
                        {
                            return vPos_Start;
                        }

                        vPos_End_Transformed = vCurrentCollidingLocation;
                        vPos_End = pBestWorldObject.LocalToWorld(vPos_End_Transformed);
                        lst_Primitives.Add(pBestCollisionSegment);
                    }
                    
                }
                else
                {
                    break;
                }


                // Counts only passes that moved the end point; the tenth such pass returns the
                // start.
                iCollisionAdjustCount++;
                if (iCollisionAdjustCount >= MAX_COLLISION_ADJUST)
                {
                    //no location found that's free of collision, return that we couldn't find a better spot
                    return vPos_Start;
                }
            }

            // Reached only through the break, when the latest end point collides with nothing.
            return vPos_End;
        }
    }
}
