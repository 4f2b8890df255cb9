/*
 * Adds game rules to the shared building object: tutorial gating of selection and taps, party
 * bubbles, hotel guest occupancy and rent, a tutorial or free indicator bubble, metrics reports
 * and local notifications. Most overrides let the base class do its work first and then add game
 * steps, or wrap it in a condition. The indicator is driven by shared flags. AddIndicator and
 * RemoveIndicator set what is wanted, UpdateImpl checks TutorialMessageManager each frame, and
 * UpdateIndicatorBubble creates and animates the bubble after a delay. Hotel rent depends on
 * m_iGuestOccupancy, which ResetResourceGeneration sets and WriteDerivedData and ReadDerivedData
 * save and load. Upgrade and help bubbles are destroyed through a coroutine that waits for their
 * hide animation to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using Google.Protobuf;
using VFXManager = RALREVAN.WB2D.VFXManager;
using Util = RALREVAN.Util;


namespace Game
{
    /// <summary>
    /// Game-level building. It wraps a base building and reaches the game's singleton managers
    /// (tutorial, parties, utilities, hotels, metrics, notifications) directly from its overrides.
    /// </summary>
    public class BuildingObject_Game : BuildingObject
    {
        /// <summary>
        /// Uses a direct cast, so reading this property throws InvalidCastException if BaseSpec is
        /// not a BuildingSpec_Game.
        /// </summary>
        public BuildingSpec_Game Spec_Game
        {
            get { return (BuildingSpec_Game)BaseSpec; }
        }

        /// <summary>
        /// The indicator that was requested through AddIndicator. It can be true while nothing is
        /// on screen yet, because display also needs TutorialMessageManager's approval in
        /// UpdateImpl and the appear delay in UpdateIndicatorBubble.
        /// </summary>
        public bool ShouldShowIndicator
        {
            get { return m_bShouldShowIndicator; }
        }
        public bool IsFreeIndicator
        {
            get { return m_bFreeIndicator; }
        }

        /// <summary>
        /// Base hotel guest count before any bonus. It is -1 until ResetResourceGeneration or
        /// ReadDerivedData sets it.
        /// </summary>
        public int GuestOccupancy
        {
            get { return m_iGuestOccupancy; }
        }


        /// <summary>
        /// Constructor for a newly placed building. Rent structures (generation time above zero)
        /// get the HouseMailbox decal and report construction start to metrics. Production
        /// structures report as well, and Activate runs last, after the decal data is in place.
        /// </summary>
        public BuildingObject_Game(BuildingSpec pBuildingSpec)
            : base(pBuildingSpec)
        {
            if (IsRentStructure())
            {
                // The null-coalescing keeps any collection the base constructor already made and
                // creates one otherwise. Adding to the HashSet when the ID is already there does
                // nothing.
                m_set_strSelectedDecal_VisualIDs         = m_set_strSelectedDecal_VisualIDs        ?? new HashSet<string>();
                m_set_strSelectedDecal_VisualIDs.Add("HouseMailbox");

                // Dictionary.Add throws ArgumentException if the "Mailbox" location already has a
                // mapping, so this relies on the base leaving that key unused.
                m_dct_strLocationIDInUse_to_strVisualIDs = m_dct_strLocationIDInUse_to_strVisualIDs ?? new Dictionary<string,string>();
                m_dct_strLocationIDInUse_to_strVisualIDs.Add("Mailbox", "HouseMailbox");

                GameMetricsManager.Get.Metrics.Notify_StartedRentStructureConstruction(this);
            }
            if(HasProductionStructure())
            {
                GameMetricsManager.Get.Metrics.Notify_StartedProductionStructureConstruction(this);
            }

            Activate();
        }
        /// <summary>
        /// Constructor for loading from world data in a given mode. No game state is set here, so
        /// m_iGuestOccupancy stays -1 until ReadDerivedData runs.
        /// </summary>
        public BuildingObject_Game(int iMode, WorldObjectData pData)
            : base(iMode, pData)
        {
        }
        /// <summary>
        /// Constructor from storage data. A building with resource generation restarts its cycle
        /// here. Because C# runs the override even from a constructor, a hotel also gets a new base
        /// occupancy through ResetResourceGeneration below.
        /// </summary>
        public BuildingObject_Game(BuildingStorageData pData)
            : base(pData)
        {
            if(GetResourceGeneration() != null)
            {
                ResetResourceGeneration(false);
            }
        }

        /// <summary>
        /// Unregisters a utility structure and takes down a requested indicator while the building
        /// still exists, then lets the base tear the rest down.
        /// </summary>
        public override void Destroy()
        {
            if (UtilitiesManager.Get.IsUtilityStructure(Spec.UniqueWorldObjectID))
            {
                UtilitiesManager.Get.RemoveUtilityStructure(Spec.UniqueWorldObjectID);
            }
            if (m_bShouldShowIndicator)
            {
                // RemoveIndicator also tells TutorialMessageManager to drop an indicator that is
                // on screen, so the manager is not left pointing at a destroyed building.
                RemoveIndicator();
            }
            base.Destroy();
        }

        /// <summary>
        /// Selection override. The L_Bank, L_Mailbox and L_Theater landmarks reach base selection
        /// only while the tutorial is unfinished and their own lock is off. Once the tutorial is
        /// finished these three never call base.Notify_Selected from here. Every other building is
        /// selected normally.
        /// </summary>
        public override void Notify_Selected()
        {
            if(Spec.UniqueWorldObjectID == "L_Bank")
            {
                if (!TutorialManager.Get.IsTutorialFinished() && !TutorialManager.Get.IsBankLocked())
                {
                    base.Notify_Selected();
                }
            }
            else if(Spec.UniqueWorldObjectID == "L_Mailbox")
            {
                if (!TutorialManager.Get.IsTutorialFinished() && !TutorialManager.Get.IsMailboxLocked())
                {
                    base.Notify_Selected();
                }
            }
            else if(Spec.UniqueWorldObjectID == "L_Theater")
            {
                if (!TutorialManager.Get.IsTutorialFinished() && !TutorialManager.Get.IsTheaterLocked())
                {
                    base.Notify_Selected();
                }
            }
            else
            {
                base.Notify_Selected();
            }

            // Runs whether or not base selection happened. Only the first upgrade bubble and the
            // first help-flag bubble are hidden, and Notify_Deselected shows the same two again.
            BubbleInfo pUpgradeBubbleInfo = GetBubbleInfoForFirstBubbleOfType((int)RALREVAN.WB.BubbleType.BuildingUpgrade);
            if (pUpgradeBubbleInfo != null)
            {
                BubbleView_2D_BuildingUpgradeBubble pBubbleView = pUpgradeBubbleInfo.BubbleView as BubbleView_2D_BuildingUpgradeBubble;
                pBubbleView.HideBubbleWithAnimation();
            }            

            // The same variable is reused for the help-flag bubble. The view is cast to
            // BubbleView_2D_HelpNeeded.
            pUpgradeBubbleInfo = GetBubbleInfoForFirstBubbleOfType((int)RALREVAN.WB.BubbleType.BuildingHelpFlag);
            if (pUpgradeBubbleInfo != null)
            {
                BubbleView_2D_HelpNeeded pBubbleView = pUpgradeBubbleInfo.BubbleView as BubbleView_2D_HelpNeeded;
                pBubbleView.HideBubbleWithAnimation();
            }
        }
        /// <summary>
        /// Undoes Notify_Selected: after base deselection, the first upgrade and help-flag bubbles
        /// play their show animation again.
        /// </summary>
        public override void Notify_Deselected()
        {
            base.Notify_Deselected();

            BubbleInfo pUpgradeBubbleInfo = GetBubbleInfoForFirstBubbleOfType((int)RALREVAN.WB.BubbleType.BuildingUpgrade);
            if (pUpgradeBubbleInfo != null)
            {
                BubbleView_2D_BuildingUpgradeBubble pBubbleView = pUpgradeBubbleInfo.BubbleView as BubbleView_2D_BuildingUpgradeBubble;
                pBubbleView.ShowBubbleWithAnimation();
            }

            pUpgradeBubbleInfo = GetBubbleInfoForFirstBubbleOfType((int)RALREVAN.WB.BubbleType.BuildingHelpFlag);
            if (pUpgradeBubbleInfo != null)
            {
                BubbleView_2D_HelpNeeded pBubbleView = pUpgradeBubbleInfo.BubbleView as BubbleView_2D_HelpNeeded;
                pBubbleView.ShowBubbleWithAnimation();
            }
        }

        /// <summary>
        /// Both party wrappers go through TryCollectBubble, so the tutorial gate and the per-type
        /// rules there apply to them too.
        /// </summary>
        public bool TryCollect_Bubble_PartyIcon(RALREVAN.WB.BubbleView pBubbleView)
        {
            return TryCollectBubble(pBubbleView);
        }

        public bool TryCollect_Bubble_PartyFavor(RALREVAN.WB.BubbleView pBubbleView)
        {
            return TryCollectBubble(pBubbleView);
        }

        /// <summary>
        /// Decides a bubble tap in a fixed order. The tutorial gate comes first. Next, a pending
        /// periodic rent bubble takes priority over whatever view was tapped. Then the tapped
        /// bubble's type is checked. Example: tapping a party favor bubble while a rent bubble is
        /// showing collects the rent, not the favor.
        /// </summary>
        public override bool TryCollectBubble(BubbleView pBubbleView)
        {
            if(!TutorialManager.Get.IsBuildingSelectable(this))
            {
                return false;
            }
            else if(GetBubbleInfoForFirstBubbleOfType((int)RALREVAN.WB.BubbleType.PeriodicResourceCollection) != null)
            {
                // The tapped view is replaced by the rent bubble's view, so base collection always
                // takes the rent first.
                return base.TryCollectBubble(GetBubbleInfoForFirstBubbleOfType((int)RALREVAN.WB.BubbleType.PeriodicResourceCollection).BubbleView);
            }
            else if(m_lst_pBubbleInfos != null)
            {
                // Finds the BubbleInfo whose view is the tapped one. Starter-person awards and
                // party icons are refused here. A party favor ends the party and counts as
                // collected without going to the base.
                foreach (BubbleInfo pBubbleInfo in m_lst_pBubbleInfos)
                {
                    if (pBubbleInfo.BubbleView == pBubbleView)
                    {
                        if (pBubbleInfo.BubbleType == (int)BubbleType.StarterPerson_Award)
                        {
                            return false;
                        }
                        if (pBubbleInfo.BubbleType == (int)BubbleType.PartyIcon)
                        {
                            return false;
                        }
                        if (pBubbleInfo.BubbleType == (int)BubbleType.PartyFavor)
                        {
                            // Ending the party is the whole effect of collecting a favor. The base
                            // collection path below is not reached for it.
                            PartyManager.Get.EndPartyAtBuilding(this);
                            return true;
                        }
                        if (pBubbleInfo.BubbleType == (int)BubbleType.PartyIcon)
                        {
                            return false;
                        }
                    }
                }
            }

            // Any bubble not handled above, including one not found in m_lst_pBubbleInfos, goes to
            // the base collection.
            return base.TryCollectBubble(pBubbleView);
        }

        /// <summary>
        /// Reports the landmark restore start to metrics only after the base has started the
        /// restore.
        /// </summary>
        public override void StartRestore()
        {
            base.StartRestore();
            GameMetricsManager.Get.Metrics.Notify_StartedLandmarkRestore(this);
        }

        /// <summary>
        /// The requirement and reward are read before base.StartUpgrade runs, so the
        /// fulfilled-order metric gets the values as they stand when the upgrade begins.
        /// </summary>
        public override void StartUpgrade()
        {
            ResourceCollection pResourceRequirement = GetResourceRequirementForUpgrade();
            ResourceCollection pResourceReward      = GetBuildingUpgradeReward();

            GameMetricsManager.Get.Metrics.Notify_FulfilledHouseOrder(this, pResourceRequirement, pResourceReward);

            base.StartUpgrade();
        }

        /// <summary>
        /// Becomes true at the end of UpdateVisuals_Delayed and is never set back to false in this
        /// class.
        /// </summary>
        public bool HasFinishedUpdatingVisualsAfterInitialDelay()
        {
            return m_bFinishedUpdatingVisualsAfterInitialDelay;
        }

        /// <summary>
        /// After a selecting tap in the home world, a finished party is ended and selection is
        /// cancelled, while a party still running keeps the selection. Built utility structures
        /// forward the tap to UtilitiesManager instead of being selected. Outside the home and NPC
        /// worlds, a building hosting an active party is selected.
        /// </summary>
        public override void HandleInput_TouchDown(out bool bObjectShouldBecomeSelected)
        {
            BuildingSpec_Game pGenericBuildingSpec = Spec as BuildingSpec_Game;
            // The base makes the first selection decision. The checks below only refine it.
            base.HandleInput_TouchDown(out bObjectShouldBecomeSelected);

            // Visiting, the base selects only a building that needs help; one hosting an active
            // party is selected too, below.
            if (bObjectShouldBecomeSelected || (!GameLogic.Get.IsInHomeWorld() && PartyManager.Get.IsHostingActiveParty(this)))
            {
                // Notify the script system that the player tapped on the building
                DirectorScriptRunner.Get.Notify_ManualContinue();

                if (GameLogic.Get.IsInHomeWorld())
                {
                    // In the home world, a party-capable building is selected on every tap unless
                    // its party has finished. Having no party at all counts as not finished, so
                    // the building is selected.
                    if (pGenericBuildingSpec.CanHostParties)
                    {
                        if (PartyManager.Get.IsFinishedHostingParty(this))
                        {
                            bObjectShouldBecomeSelected = false;
                            // A finished party is ended on the tap itself, and the building stays
                            // unselected.
                            PartyManager.Get.EndPartyAtBuilding(this);
                        }
                        else
                        {
                            bObjectShouldBecomeSelected = true;
                            return;
                        }
                    }
                    else if (UtilitiesManager.Get.IsUtilityStructure(pGenericBuildingSpec.UniqueWorldObjectID) && IsConstructed())
                    {
                        bObjectShouldBecomeSelected = false;
                        UtilitiesManager.Get.TappedUtilityStructure(pGenericBuildingSpec.UniqueWorldObjectID);
                        return;
                    }
                }
                else if (GameLogic.Get.IsInNPCWorld())
                {
                    // Do nothing
                }
                else if (PartyManager.Get.IsHostingActiveParty(this))
                {
                    bObjectShouldBecomeSelected = true;
                    return;
                }
            }
        }


        /// <summary>
        /// After the base restore, each landmark kind starts its own follow-up. Metrics are sent
        /// last for every restored building, using the restore reward from the landmark's spec.
        /// </summary>
        public override void FinishRestore()
        {
            base.FinishRestore();

            if(Spec.LandmarkStructure == "Mailbox")
            {
                SocialMessageManager.Get.FinishRestoreMailbox();
            }
            else if(Spec.LandmarkStructure == "Bank")
            {
                RoadDecalManager.Get.SwitchToPostRestore();

                // The Bank shows the achievement bubble right away if achievements completed while
                // it was unrestored, because Notify_AchievementRewardReady needs IsRestored to be
                // true.
                if (AchievementManager.Get.HasPendingCompletedAchievements())
                {
                    Notify_AchievementRewardReady();
                }
            }
            else if(Spec.LandmarkStructure == "AuctionHouse")
            {
                // The Auction House tells the player market that the storefront changed as soon as
                // it is restored.
                PlayerMarketManager.Get.StorefrontChangeHandler(-1);
            }

            GameMetricsManager.Get.Metrics.Notify_FinishedLandmarkRestore(this, LandmarkSpecManager.Get.GetLandmarkSpec(Spec.LandmarkStructure).RestoreReward);
        }
        /// <summary>
        /// The construction metric is skipped whenever the reward is suppressed. When sent, it
        /// carries the reward for this instance's object ID.
        /// </summary>
        public override void FinishConstruction(bool bSuppressConstructionReward = false, bool bSuppressBuildCompleteAction = false)
        {
            base.FinishConstruction(bSuppressConstructionReward, bSuppressBuildCompleteAction);

            if (!bSuppressConstructionReward)
            {
                GameMetricsManager.Get.Metrics.Notify_FinishedBuildingConstruction(this, Spec.GetConstructionReward(ObjectID_Instance));
            }
        }

        /// <summary>
        /// A building counts as a rent structure when its generation time is positive. A time of
        /// zero or less means it is not one.
        /// </summary>
        public bool IsRentStructure()
        {
            return (Spec.ResourceGenerationSpec.ResourceGenerationTime > 0);
        }

        /// <summary>
        /// Picks the construction timer's icon background by checking in order: house, hotel,
        /// landmark, production or Utility code, resource inventory code, and finally decoration.
        /// Example: a landmark that also has a production structure gets the landmark background
        /// because that check comes first.
        /// </summary>
        public override string GetTimerIconBack()
        {
            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(Spec.UniqueWorldObjectID))
            {
                return JSONData.Get.AssetMap_Game.Construction_Icon_Back_House;
            }
            else if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(Spec.UniqueWorldObjectID))
            {
                return JSONData.Get.AssetMap_Game.Construction_Icon_Back_Hotel;
            }
            else if (!string.IsNullOrEmpty(Spec.LandmarkStructure)) // Landmark
            {
                return JSONData.Get.AssetMap_Game.Construction_Icon_Back_Landmark;
            }
            else if (!string.IsNullOrEmpty(Spec.ProductionStructure) || Spec.SpecialStructureCodes.Contains("Utility"))   // Production Structures
            {
                return JSONData.Get.AssetMap_Game.Construction_Icon_Back_Production;
            }
            else
            {
                // Each inventory ID in the tuning is turned into a special-structure code. If this
                // spec holds any of those codes, it uses the production background.
                foreach (int iID in JSONData.Get.Tuning_Game.SpecialStructureCodes.ResourceInventoryStructures.IDs)
                {
                    if (Spec.SpecialStructureCodes.Contains(RALREVAN.WB.GameUtility.GetSpecialStructureCodeForInventory(iID)))
                    {
                        return JSONData.Get.AssetMap_Game.Construction_Icon_Back_Production;
                    }
                }
            }

            return JSONData.Get.AssetMap_Game.Construction_Icon_Back_Decoration;
        }

        /// <summary>
        /// Clickable only if the base, the tutorial and the feature flag all allow it. For a
        /// production building, InitialProductionStructureManager must also not have disabled its
        /// production structure. Short-circuiting means the lookup happens only when a production
        /// structure exists.
        /// </summary>
        public override bool IsInteractableByClicking()
        {
            return base.IsInteractableByClicking() && TutorialManager.Get.IsBuildingSelectable(this) && FeatureAvailable() && (!HasProductionStructure() || !InitialProductionStructureManager.Get.IsProductionStructureDisabled(ProductionStructureManager.Get.GetProductionStructure(UniqueProductionStructureInstanceID) as ProductionStructure));
        }

        public override void Notify_FinishTransition()
        {
            base.Notify_FinishTransition();

            // Once the Theater is restored, an ad is preloaded each time its transition ends.
            if (IsRestored() && Spec.LandmarkStructure == "Theater")
            {
                IncentivizedAdsManager.Get.PreloadAd(null);
            }

            // Only an idle utility structure reports the end of its transition to
            // UtilitiesManager.
            if (IsIdle() && UtilitiesManager.Get.IsUtilityStructure(BaseSpec.UniqueWorldObjectID))
            {
                UtilitiesManager.Get.Notify_WorldObjectFinishedTransition(this);
            }
        }

        /// <summary>
        /// Gives a clearable whose ID has a tuned offset a random animation start between 0 and
        /// that maximum. Copies of the same clearable then start at different points of the loop.
        /// </summary>
        public void OffsetAnimationIfClearable()
        {
            if (IsClearable() && JSONData.Get.Tuning_Game.Clearables.AnimationOffsets.ContainsKey(Spec.UniqueWorldObjectID))
            {
                float fMaxOffset = JSONData.Get.Tuning_Game.Clearables.AnimationOffsets[Spec.UniqueWorldObjectID];
                float fOffsetToUse = Util.Math.GetRandomValueInRange(0, fMaxOffset);
                (BaseView as BuildingView_2D).ForceUpdateAnimation(fOffsetToUse);
            }
        }

        /// <summary>
        /// A hotel's maximum rent is the total rent for its total occupancy: the base guest count
        /// plus whatever HouseHotelProgressionManager adds on top. Other buildings use the base
        /// maximum.
        /// </summary>
        public override ResourceCollection GetMaxGeneratedResources()
        {
            string strWorldObjectID = BaseSpec.UniqueWorldObjectID;

            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(strWorldObjectID))
            {
                return HouseHotelProgressionManager.Get.GetTotalHotelRent(strWorldObjectID, HouseHotelProgressionManager.Get.GetTotalOccupancy(strWorldObjectID, m_iGuestOccupancy));
            }
            else
            {
                return base.GetMaxGeneratedResources();
            }
        }

        /// <summary>
        /// Passes the stored base occupancy, which may still be -1, to HouseHotelProgressionManager
        /// to get the total.
        /// </summary>
        public int GetTotalOccupancy()
        {
            return HouseHotelProgressionManager.Get.GetTotalOccupancy(BaseSpec.UniqueWorldObjectID, m_iGuestOccupancy);
        }

        /// <summary>
        /// Splits hotel figures into base, bonus and total for display. Both rent collections must
        /// hold at least one resource, and only the first resource of each is read. Example: base 4
        /// guests, total 6, base rent 10 gives bonus 2 guests and bonus rent 20. Total rent comes
        /// from the manager.
        /// </summary>
        public void GetGuestInfo(out int iBaseGuestAmount, out long lBaseRentAmount, out int iBonusGuestAmount, out long lBonusRentAmount, out int iTotalGuestAmount, out long lTotalRentAmount)
        {
            string strWorldObjectID = BaseSpec.UniqueWorldObjectID;
            iBaseGuestAmount = GuestOccupancy;
            iTotalGuestAmount = GetTotalOccupancy();
            iBonusGuestAmount = iTotalGuestAmount - iBaseGuestAmount;

            Dictionary<string, float> dct_strResourceToBaseRent = HouseHotelProgressionManager.Get.GetBaseHotelRent(strWorldObjectID);
            ResourceCollection pMaxResourceProducedForOccupancy = HouseHotelProgressionManager.Get.GetTotalHotelRent(strWorldObjectID, iTotalGuestAmount);
            List<string> lst_strResources_Base  = new List<string>(dct_strResourceToBaseRent.Keys);
            List<string> lst_strResources_Total = new List<string>(pMaxResourceProducedForOccupancy.GetResourceCodes());

            // Casting the float rent to long truncates, so a base rent of 12.7 is reported as 12.
            lBaseRentAmount = (long)dct_strResourceToBaseRent[lst_strResources_Base[0]];
            lTotalRentAmount = pMaxResourceProducedForOccupancy.GetResourceCount(lst_strResources_Total[0]);
            // The bonus rent treats the base rent as a per-guest amount and multiplies it by the
            // bonus guest count. It is not taken from the total rent collection.
            lBonusRentAmount = iBonusGuestAmount * lBaseRentAmount;

            return;
        }

        /// <summary>
        /// Some landmarks depend on feature flags. Marina and Shipyard share one flag, and every
        /// other building uses the base check.
        /// </summary>
        public override bool FeatureAvailable()
        {
            if (Spec.LandmarkStructure == "Airport")
            {
                return FeaturesManager.Get.IsFeatureEnabled("Airport");
            }
            else if (Spec.LandmarkStructure == "Marina" || Spec.LandmarkStructure == "Shipyard")
            {
                return FeaturesManager.Get.IsFeatureEnabled("MarinaAndShipyard");
            }
            else if (Spec.LandmarkStructure == "Mailbox")
            {
                return FeaturesManager.Get.IsFeatureEnabled("Mailbox");
            }
            else if (Spec.LandmarkStructure == "FarmersMarket")
            {
                return FeaturesManager.Get.IsFeatureEnabled("FarmersMarket");
            }
            else
            {
                return base.FeatureAvailable();
            }
        }

        /// <summary>
        /// The achievement bubble appears only on a restored building in the home world, and never
        /// twice. The HUD event is enabled alongside it and disabled in
        /// Notify_AchievementRewardCollected.
        /// </summary>
        public void Notify_AchievementRewardReady()
        {
            if (GameLogic.Get.IsInHomeWorld() && IsRestored() && !IsShowingBubbleOfType((int)RALREVAN.WB.BubbleType.AchievementCompleted))
            {
                AddBubble(BubbleFactory.Get.CreateBubble_GenericBouncing((int)RALREVAN.WB.BubbleType.AchievementCompleted, this, OnClick_AchievementCompleted), false);
                HUDEventManager.Get.EnableEvent((int)RALREVAN.WB.HUDEventManager.EventType.AchievementUnlocked, this);
            }
        }

        public void Notify_AchievementRewardCollected()
        {
            // The bubble and HUD event stay while any completed achievement is still pending. They
            // are removed only after the last one is collected.
            if (!AchievementManager.Get.HasPendingCompletedAchievements() && IsShowingBubbleOfType((int)RALREVAN.WB.BubbleType.AchievementCompleted))
            {
                DestroyBubble(GetBubbleInfoForFirstBubbleOfType((int)RALREVAN.WB.BubbleType.AchievementCompleted), false);
                HUDEventManager.Get.DisableEvent((int)RALREVAN.WB.HUDEventManager.EventType.AchievementUnlocked, this);
            }
        }

        /// <summary>
        /// Collects rent with no animation. It reads the generated amount before resetting
        /// generation, because the reset starts a new cycle. It applies the rent, asks the random
        /// spawn manager for extra collectables, resets generation, removes the rent bubble and
        /// returns rent plus extras. For a hotel the reset also sets a new base occupancy.
        /// </summary>
        public ResourceCollection CollectRent_NoPresentation()
        {
            ResourceCollection pPendingCollectRent = GetGeneratedResources();
            ResourceManager.Get.ApplyTransaction(pPendingCollectRent, false);

            ResourceCollection pPendingObjectCollectable = RandomResourceSpawnManager.Get.Notify_PeriodicResourcesCollected(this);

            ResetResourceGeneration(false);

            BubbleInfo pUnlockedBubble = null;
            if (m_lst_pBubbleInfos != null)
            {
                // The loop keeps the last PeriodicResourceCollection bubble it finds, and only
                // that one is destroyed.
                for (int i = 0; i < m_lst_pBubbleInfos.Count; i++)
                {
                    if (m_lst_pBubbleInfos[i].BubbleType == (int)RALREVAN.WB.BubbleType.PeriodicResourceCollection)
                    {
                        pUnlockedBubble = m_lst_pBubbleInfos[i];
                    }
                }
            }

            if (pUnlockedBubble != null)
            {
                DestroyBubble(pUnlockedBubble, false);
            }

            // When there are extras, a new collection holding rent plus extras is returned.
            // Otherwise the rent collection itself is returned.
            if (pPendingObjectCollectable != null)
            {
                ResourceCollection res_total = new ResourceCollection(pPendingCollectRent);
                res_total.AddResourceCollection(pPendingObjectCollectable);
                return res_total;
            }
            else
            {
                return pPendingCollectRent;
            }
        }

        /// <summary>
        /// Brings party bubbles in line with PartyManager. At home a finished party shows a favor
        /// bubble. When visiting, an active party shows an icon. Both branches check
        /// IsShowingBubbleOfType first, so repeated calls add at most one bubble and remove one
        /// once the state clears.
        /// </summary>
        public void Notify_SocialUserEventChanged()
        {
            if (GameLogic.Get.IsInHomeWorld())
            {
                if (PartyManager.Get.IsFinishedHostingParty(this))
                {
                    if (!IsShowingBubbleOfType((int)BubbleType.PartyFavor))
                    {
                        AddBubble(BubbleFactory.Get.CreateBubble_PartyFavorIcon(this), false);
                    }
                }
                else if (IsShowingBubbleOfType((int)BubbleType.PartyFavor))
                {
                    BubbleInfo pBubbleInfo = GetBubbleInfoForFirstBubbleOfType((int)BubbleType.PartyFavor);
                    DestroyBubble(pBubbleInfo, false);
                }
            }
            else if (GameLogic.Get.IsInNPCWorld())
            {
                // Do nothing
            }
            else
            {
                if (PartyManager.Get.IsHostingActiveParty(this))
                {
                    if (!IsShowingBubbleOfType((int)BubbleType.PartyIcon))
                    {
                        AddBubble(BubbleFactory.Get.CreateBubble_PartyIcon(this), false);
                    }
                }
                else if (IsShowingBubbleOfType((int)BubbleType.PartyIcon))
                {
                    BubbleInfo pBubbleInfo = GetBubbleInfoForFirstBubbleOfType((int)BubbleType.PartyIcon);
                    DestroyBubble(pBubbleInfo, false);
                }
            }
        }

        /// <summary>
        /// Only records the request. UpdateImpl shows it once TutorialMessageManager agrees, and
        /// calling again overwrites the kind and context.
        /// </summary>
        public void AddIndicator(bool bFreeMessage, string strMessageContext)
        {
            m_bShouldShowIndicator = true;
            m_bFreeIndicator = bFreeMessage;
            m_strIndicatorMessageContext = strMessageContext;
        }

        /// <summary>
        /// Clears the request. Does nothing when no indicator was requested.
        /// </summary>
        public void RemoveIndicator()
        {
            if (!m_bShouldShowIndicator)
            {
                return;
            }

            bool bTriggerProductionStructureHelpCheck = false;
            // The manager is told only if the indicator actually got shown. A non-free (tutorial)
            // indicator also triggers a follow-up check on the production structure.
            if (m_bShowingIndicator)
            {
                if (m_bFreeIndicator)
                {
                    TutorialMessageManager.Get.RemoveFreeIndicator(m_strIndicatorMessageContext);
                }
                else
                {
                    TutorialMessageManager.Get.RemoveTutorialIndicator(m_strIndicatorMessageContext);
                    bTriggerProductionStructureHelpCheck = true;
                }
            }

            // The flags are cleared before CheckForFreeIndicator runs below, so an indicator
            // requested during that check is not wiped out. The bubble itself is destroyed on the
            // next UpdateImpl.
            m_bShouldShowIndicator = false;
            m_bFreeIndicator = false;
            m_strIndicatorMessageContext = null;

            m_bShowingIndicator = false;

            if (bTriggerProductionStructureHelpCheck)
            {
                if(HasProductionStructure())
                {
                    ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(UniqueProductionStructureInstanceID) as ProductionStructure;
                    pProductionStructure.CheckForFreeIndicator();
                }
            }
        }

        /// <summary>
        /// Builds "&lt;UniqueWorldObjectID&gt;_&lt;ObjectID_Instance&gt;" in the shared builder.
        /// Example: ID House_A and instance 12 give "House_A_12".
        /// </summary>
        public string GetObjectInstanceString()
        {
            StringBuilder pInstanceStringBuilder = Util.Text.GetSharedStringBuilder();
            pInstanceStringBuilder.AppendFormat("{0}_{1}", Spec.UniqueWorldObjectID, ObjectID_Instance);
            return pInstanceStringBuilder.ToString();
        }

        /// <summary>
        /// After base placement in a new game, a building that can produce registers its production
        /// structure with InitialProductionStructureManager.
        /// </summary>
        public override void PlaceForNewGame()
        {
            base.PlaceForNewGame();

            if (CanProduce())
            {
                ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(UniqueProductionStructureInstanceID) as ProductionStructure;
                InitialProductionStructureManager.Get.Notify_ProductionStructureAddedForNewGame(pProductionStructure);
            }
        }

        /// <summary>
        /// Forced upgrade rewards apply only while the tutorial uses forced orders. Otherwise null
        /// is returned, meaning no forced reward.
        /// </summary>
        public override ResourceCollection TryGetForcedUpgradeRewards()
        {
            if (TutorialManager.Get.ShouldUseForcedOrders())
            {
                return base.TryGetForcedUpgradeRewards();
            }
            else
            {
                return null;
            }
        }

        protected override void ShowDebugDescription(string strDebugDescription)
        {
            Vector2 vLocation = WorldGridMath.GetCenterGridLocation(GridLocation, GetArtSpec().Size);
            // The static counter is post-incremented, so each debug text gets its own key. The
            // first key ends in 0 and the counter grows across all instances.
            FloatingTextPresentationManager.Get.PresentText("Menu_Context_Building_Upgrade_Debug_OrderGenerated" + s_iDebugDescriptionCount++, strDebugDescription, "Menu_Context_Building_Upgrade_Debug_OrderGenerated", WorldView.Get.FloatingWorldTextRoot, WorldView.Get.GetWorldPositionFromGridLocation(vLocation));
        }

        /// <summary>
        /// Like TryGetForcedUpgradeRewards: forced requirements come from the base only while
        /// forced orders are on, and null otherwise.
        /// </summary>
        protected override ResourceCollection TryGetForcedUpgradeRequirementResources(bool bCheckCurrentOrderInsteadOfNextOrder = false)
        {
            if (TutorialManager.Get.ShouldUseForcedOrders())
            {
                return base.TryGetForcedUpgradeRequirementResources(bCheckCurrentOrderInsteadOfNextOrder);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The Mailbox and Bank landmark bubbles appear only after their director-script action has
        /// happened at least once. Every other building creates the bubble as the base decides.
        /// </summary>
        protected override void CreateLandmarkBubbleIfNecessary()
        {
            if (Spec.LandmarkStructure == "Mailbox")
            {
                if (ActionTracker.Get.GetNumberOfTimesActionHasOccurred("DS_Mailbox_AllowLandmarkBubble", false) > 0)
                {
                    base.CreateLandmarkBubbleIfNecessary();
                }
            }
            else if (Spec.LandmarkStructure == "Bank")
            {
                if (ActionTracker.Get.GetNumberOfTimesActionHasOccurred("DS_Bank_AllowLandmarkBubble", false) > 0)
                {
                    base.CreateLandmarkBubbleIfNecessary();
                }
            }
            else
            {
                base.CreateLandmarkBubbleIfNecessary();
            }
        }

        /// <summary>
        /// Game data wraps the serialized base data as bytes. Guest occupancy is persisted except
        /// in Lean mode, and the -1 "unset" value is never written, so reading back an absent
        /// field restores -1.
        /// </summary>
        protected override Google.Protobuf.IMessage WriteDerivedData(int iMode)
        {
            BuildingObject_GameData pBuildingObject_GameData = new BuildingObject_GameData();
            // The base message is nested as raw bytes. If the base returns null, BaseData stays
            // unset.
            IMessage pBaseData = base.WriteDerivedData(iMode);
            if (pBaseData != null)
            {
                pBuildingObject_GameData.BaseData = pBaseData.ToByteString();
            }
            if(iMode != (int)RestoreCodeMode.Lean)
            {
                // Writing only values other than -1 is what lets ReadDerivedData map an absent
                // field back to -1.
                if (m_iGuestOccupancy != -1)
                {
                    pBuildingObject_GameData.GuestOccupancy = m_iGuestOccupancy;
                }
            }
            return pBuildingObject_GameData;
        }

        /// <summary>
        /// Reverses WriteDerivedData. It parses the wrapper, hands the nested base bytes to the
        /// base reader, then reads occupancy.
        /// </summary>
        protected override void ReadDerivedData(int iMode, ByteString pBytes)
        {
            BuildingObject_GameData pBuildingObject_GameData = new BuildingObject_GameData();
            pBuildingObject_GameData.MergeFrom(pBytes);
            base.ReadDerivedData(iMode, pBuildingObject_GameData.BaseData);
            // In Lean mode the current m_iGuestOccupancy is left as it is and is not reset to -1.
            if (iMode != (int)RestoreCodeMode.Lean)
            {
                // GuestOccupancy is a nullable optional field. Null means it was not written and
                // maps to -1.
                m_iGuestOccupancy = pBuildingObject_GameData.GuestOccupancy != null ? pBuildingObject_GameData.GuestOccupancy.Value : -1;
            }
        }

        /// <summary>
        /// Each frame after the base update, the requested flag and the shown flag are compared. A
        /// requested but unshown indicator is shown once TutorialMessageManager allows it. A shown
        /// one is taken down when the manager stops allowing it. Free and tutorial indicators use
        /// separate manager calls, and the tutorial continue check takes no context.
        /// </summary>
        protected override void UpdateImpl(float fDeltaTime)
        {
            base.UpdateImpl(fDeltaTime);

            if (!m_bShowingIndicator)   // Check to see if we need to turn on the indicator
            {
                if (m_bShouldShowIndicator)
                {
                    if (m_bFreeIndicator)
                    {
                        if (TutorialMessageManager.Get.ShouldShowFreeIndicator(m_strIndicatorMessageContext))
                        {
                            m_bShowingIndicator = true;
                            TutorialMessageManager.Get.AddFreeIndicator(m_strIndicatorMessageContext);
                        }
                    }
                    else if (!m_bFreeIndicator)
                    {
                        if (TutorialMessageManager.Get.ShouldShowTutorialIndicator(m_strIndicatorMessageContext))
                        {
                            m_bShowingIndicator = true;
                            TutorialMessageManager.Get.AddTutorialIndicator(m_strIndicatorMessageContext);
                        }
                    }
                }
            }
            else    // We're currently showing, so check to see if we should turn it off
            {
                if (m_bShouldShowIndicator)
                {
                    if (m_bFreeIndicator)
                    {
                        if (!TutorialMessageManager.Get.ShouldContinueShowingFreeIndicator(m_strIndicatorMessageContext))
                        {
                            m_bShowingIndicator = false;
                            TutorialMessageManager.Get.RemoveFreeIndicator(m_strIndicatorMessageContext);
                        }
                    }
                    else if (!m_bFreeIndicator)
                    {
                        if (!TutorialMessageManager.Get.ShouldContinueShowingTutorialIndicator())
                        {
                            m_bShowingIndicator = false;
                            TutorialMessageManager.Get.RemoveTutorialIndicator(m_strIndicatorMessageContext);
                        }
                    }
                }
                else    // We no longer should be showing
                {
                    m_bShowingIndicator = false;
                }
            }

            // While shown, the bubble runs its delay and animation. Otherwise it is destroyed and
            // all timers reset, so the next show waits the full appear delay again.
            if (m_bShowingIndicator)
            {
                UpdateIndicatorBubble(fDeltaTime);
            }
            else
            {
                DestroyIndicatorBubble();
                m_bIndicatorVisible = false;
                m_fIndicatorAppearDelayTimer = 0.0f;
                m_fIndicatorAnimationTimer = 0.0f;
            }
        }

        /// <summary>
        /// Upgrade, help-needed and help-received bubbles are removed through a tracked coroutine
        /// that lets their hide animation finish. When the building itself is being destroyed, or
        /// for any other bubble type, base removal happens at once.
        /// </summary>
        protected override void DestroyBubble(BubbleInfo pBubbleInfo, bool bBuildingDestroyed = false)
        {
            BubbleView_2D_BuildingUpgradeBubble pUpgradeBubble = pBubbleInfo.BubbleView as BubbleView_2D_BuildingUpgradeBubble;
            if (!bBuildingDestroyed && pUpgradeBubble != null)  // Special case to handle the display animation
            {
                RALREVANEngine.Get.StartCoroutine(WorldObjectManager.Get.TrackCoroutine(DestroyBubbleAfterAnimation(pBubbleInfo), string.Empty));
                return;
            }
            else
            {
                BubbleView_2D_HelpNeeded pHelpNeededBubble = pBubbleInfo.BubbleView as BubbleView_2D_HelpNeeded;
                if (!bBuildingDestroyed && pHelpNeededBubble != null)  // Special case to handle the display animation
                {
                    RALREVANEngine.Get.StartCoroutine(WorldObjectManager.Get.TrackCoroutine(DestroyBubbleAfterAnimation(pBubbleInfo), string.Empty));
                    return;
                }
                else
                {
                    BubbleView_2D_HelpReceived pHelpReceivedBubble = pBubbleInfo.BubbleView as BubbleView_2D_HelpReceived;
                    if (!bBuildingDestroyed && pHelpReceivedBubble != null)  // Special case to handle the display animation
                    {
                        RALREVANEngine.Get.StartCoroutine(WorldObjectManager.Get.TrackCoroutine(DestroyBubbleAfterAnimation(pBubbleInfo), string.Empty));
                        return;
                    }
                }
            }

            base.DestroyBubble(pBubbleInfo);
        }

        /// <summary>
        /// Art level for a gameplay level. Any construction, upgrade or restore state uses the base
        /// mapping. A constructed rent structure is capped at GameUtility.GetMaxArtLevel, and any
        /// other state returns 1. Example: a base level of 9 with a cap of 6 gives 6.
        /// </summary>
        protected override int GetArtLevelForGameplayLevel(int iLevel)
        {
            if(IsConstructing())
            {
                return base.GetArtLevelForGameplayLevel(iLevel);
            }
            else if(IsWaitingForConstructionCompletion())
            {
                return base.GetArtLevelForGameplayLevel(iLevel);
            }
            else if(IsUpgrading())
            {
                return base.GetArtLevelForGameplayLevel(iLevel);
            }
            else if(IsRestoring())
            {
                return base.GetArtLevelForGameplayLevel(iLevel);
            }
            else if(IsWaitingForRestoreCompletion())
            {
                return base.GetArtLevelForGameplayLevel(iLevel);
            }
            else if(IsConstructed())
            {
                if(IsRentStructure())
                {
                    int iMaxArtLevelForBuildingSize = GameUtility.GetMaxArtLevel(this);
                    return Math.Min(iMaxArtLevelForBuildingSize, base.GetArtLevelForGameplayLevel(iLevel));
                }
                else
                {
                    return base.GetArtLevelForGameplayLevel(iLevel);
                }
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// No bubble can be collected automatically while the world editor menu is showing.
        /// </summary>
        protected override bool TryCollectFirstCollectibleBubble()
        {
            if(Menu_WorldEditor.Get.Showing)
            {
                return false;
            }

            return base.TryCollectFirstCollectibleBubble();
        }

        /// <summary>
        /// Rent collection presentation, step by step. It plays a one-shot coin animation on the
        /// bubble and waits for it to end. It finds the bubble's screen position, may spawn an
        /// explosion effect, creates rent doobers, runs the base collection, then fires events and
        /// metrics.
        /// </summary>
        protected override IEnumerator HandleResourceCollection(ResourceCollection pResources, BubbleInfo pBubbleInfo, bool bSuppressDoobers = false)
        {
            string[] ary_strAssetNames = JSONData.Get.AssetMap_Game.CoinHarvest_CollectionAnimations;
            BubbleView_2D pBubbleView_2D = pBubbleInfo.BubbleView as BubbleView_2D;
            // The first asset name is the decal's starting sprite, and offset and scale use tuning
            // index 0.
            tk2dSprite pCollectionAnimation = pBubbleView_2D.CreateDecal(ary_strAssetNames[0], JSONData.Get.Tuning_Game.BubbleViewBehaviors.CoinHarvest_CollectionAnimation.GetOffset(0), JSONData.Get.Tuning_Game.BubbleViewBehaviors.CoinHarvest_CollectionAnimation.GetScale(0));
            pBubbleView_2D.Button.Hide();
                        
            AudioManager.Get.PlayAudio(AudioClipContext.Rent_TapToCollect);

            // Create the animation sprite
            TK2DFactory.Get.CreateAnimatorForSprite(pCollectionAnimation);
            // The clip uses every asset name and plays once. IsPlaying in the loop below therefore
            // turns false when it ends, and the coroutine waits one frame at a time until then.
            tk2dSpriteAnimationClip pAnimClip = TK2DFactory.Get.CreateAnimationClip(null, ary_strAssetNames, tk2dSpriteAnimationClip.WrapMode.Once);

            pCollectionAnimation.GetAnimator().Play(pAnimClip);
            pCollectionAnimation.GetAnimator().ClipFps = JSONData.Get.AssetMap_Game.CoinHarvest_CollectionAnimationFPS;
            while (pCollectionAnimation.GetAnimator().IsPlaying(pAnimClip))
            {
                yield return CoroutineCaches.NextFrame;
            }

            AudioManager.Get.PlayAudio(AudioClipContext.Rent_Collection);

            Vector2 vBubblePos_Local = (pBubbleInfo.BubbleView as BubbleView_2D).RootObject.transform.GetLocalPositionXY();
            // A temporary object placed at the bubble root's origin is reparented to the TK2D
            // parent. Unity keeps its world position during SetParent by default, so its new local
            // position is the bubble's position in that parent's space.
            GameObject pGameObject = new GameObject();
            pGameObject.transform.SetParent((pBubbleInfo.BubbleView as BubbleView_2D).RootObject.transform);
            pGameObject.transform.SetPositionXY(0, 0);
            pGameObject.transform.SetParent(MTLTK2D.Get.ParentObject.transform);
            Vector2 vBubblePos_Screen = pGameObject.transform.GetLocalPositionXY();
            MTLTK2D.SafeDestroy(ref pGameObject);

            // The explosion is skipped on low-end devices or when EffectLimiter caps rent effects.
            // When created, it is registered with both managers.
            if (!GameLogic.Get.IsLowEndDevice() && !EffectLimiter.Get.ShouldLimitCollectRentEffect())
            {
                VFXManager.RALREVANParticleSystem pParticleSystem = VFXManager.Get.CreateVFX("ResourceCollection_Explosion", BaseView.GetParentObject().gameObject.transform, vBubblePos_Local);
                VFXManager.Get.RegisterVFX(pParticleSystem);
                EffectLimiter.Get.RegisterVFX_CollectRent(pParticleSystem);
            }


            // Create doobers
            CustomDooberPresentationManager.Get.CreatePresentation_RentCollection(pResources, vBubblePos_Screen);
            // The base collection is waited on with true for bSuppressDoobers, since the rent
            // doobers were already created above.
            yield return RALREVANEngine.Get.StartCoroutine(WorldObjectManager.Get.TrackCoroutine(base.HandleResourceCollection(pResources, pBubbleInfo, true)));


            // Event
            EventHandler.Get.Notify_ActionOccurred("CollectRent", pResources.GetResourceCount("sc"), false, false);
            EventHandler.Get.Notify_ActionOccurred("CollectRentInTime", pResources.GetResourceCount("sc"), false, true); // Check as a timed event

            // Metrics
            GameMetricsManager.Get.Metrics.Notify_CollectedRent(this, pResources);
        }

        /// <summary>
        /// Waits for the base's delayed visual update, then offsets clearable animations, then
        /// marks the delayed update as finished.
        /// </summary>
        protected override IEnumerator UpdateVisuals_Delayed()
        {
            yield return RALREVANEngine.Get.StartCoroutine(WorldObjectManager.Get.TrackCoroutine(base.UpdateVisuals_Delayed()));

            OffsetAnimationIfClearable();

            m_bFinishedUpdatingVisualsAfterInitialDelay = true;

            yield break;
        }

        /// <summary>
        /// Below LevelForHouseTierUpgrade, duplicate decal locations are prevented. At or above it,
        /// AddNewVisualIdAtLocation blocks each location as it fills. Example: with a tier level of
        /// 5, level 4 returns true and level 5 returns false.
        /// </summary>
        protected override bool PreventDuplicateDecalLocations()
        {
            return Level < JSONData.Get.Tuning_Game.LevelForHouseTierUpgrade;
        }

        protected override void AddNewVisualIdAtLocation(string strLocationId, string strVisualId)
        {
            base.AddNewVisualIdAtLocation(strLocationId, strVisualId);

            // The base adds the visual first. From the tier level upward the location is then
            // blocked, so it cannot be filled again.
            if (Level >= JSONData.Get.Tuning_Game.LevelForHouseTierUpgrade)
            {
                m_set_strBlockedLocationIds.Add(strLocationId);
            }
        }

        protected override ResourceCollection GetGeneratedResources()
        {
            // In the hotel branch, the amount does not depend on how far the generation timer has
            // run.
            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(BaseSpec.UniqueWorldObjectID))   // Hotels always resolve to their max rent
            {
                return GetMaxGeneratedResources();
            }

            return base.GetGeneratedResources();
        }

        /// <summary>
        /// After the base restarts generation, a hotel gets a new base occupancy. So every rent
        /// collection and every storage load sets the hotel's guest count again.
        /// </summary>
        protected override void ResetResourceGeneration(bool bFinishedConstructing)
        {
            base.ResetResourceGeneration(bFinishedConstructing);

            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(BaseSpec.UniqueWorldObjectID))
            {
                m_iGuestOccupancy = HouseHotelProgressionManager.Get.GetNewBaseOccupancyForHotel(BaseSpec.UniqueWorldObjectID);
            }
        }

        protected override void PerformLevelChanges()
        {
            // Plays the phase-change sound only when the level is exactly s_iArtLevelPhaseChange.
            if (Level == s_iArtLevelPhaseChange)
            {
                AudioManager.Get.PlayAudio(AudioClipContext.Building_PhaseChange);
            }
        }

        protected override bool ShouldPlayOnTouchAudio_Idle()
        {
            // Utility structures stay silent on an idle touch, since HandleInput_TouchDown
            // forwards their tap to UtilitiesManager.
            return base.ShouldPlayOnTouchAudio_Idle() && !UtilitiesManager.Get.IsUtilityStructure(Spec.UniqueWorldObjectID);
        }

        /// <summary>
        /// Schedules a completion notification for houses, hotels and non-landmark production
        /// structures. The delay is the completion moment minus now. It is sent only when that
        /// delay is positive and the player setting is on. Example: completion at 1000 and now 940
        /// give a delay of 60.
        /// </summary>
        protected override void LocalNotification_BuildingComplete()
        {
            RALREVANAppNotificationManager.NotificationData pNotificationData = new RALREVANAppNotificationManager.NotificationData();
            bool bCreateNotification = false;
            int iSecondsFromNowToNotify = 0;
            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(Spec.UniqueWorldObjectID))
            {
                iSecondsFromNowToNotify = Moment_PhaseComplete - TimeManager.Get.GetCurrentMoment();
                pNotificationData = new RALREVANAppNotificationManager.NotificationData(JSONData.Get.Tuning_WB.AppNotificationData.TextKey_HouseComplete.LocalizeKey().Replace("<NAME>", Spec.GetDisplayName()), iSecondsFromNowToNotify);
                bCreateNotification = true;
            }
            else if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(Spec.UniqueWorldObjectID))
            {
                iSecondsFromNowToNotify = Moment_PhaseComplete - TimeManager.Get.GetCurrentMoment();
                pNotificationData = new RALREVANAppNotificationManager.NotificationData(JSONData.Get.Tuning_WB.AppNotificationData.TextKey_HotelComplete.LocalizeKey().Replace("<NAME>", Spec.GetDisplayName()), iSecondsFromNowToNotify);
                bCreateNotification = true;
            }
            else if (!string.IsNullOrEmpty(Spec.ProductionStructure) && string.IsNullOrEmpty(Spec.LandmarkStructure))
            {
                iSecondsFromNowToNotify = Moment_PhaseComplete - TimeManager.Get.GetCurrentMoment();
                pNotificationData = new RALREVANAppNotificationManager.NotificationData(JSONData.Get.Tuning_WB.AppNotificationData.TextKey_ProductionStructureComplete.LocalizeKey().Replace("<NAME>", Spec.GetDisplayName()), iSecondsFromNowToNotify);
                bCreateNotification = true;
            }

            if (bCreateNotification && iSecondsFromNowToNotify > 0)
            {
                // The ID "<UniqueWorldObjectID>_<UniqueInstanceID>" is built the same way as in
                // LocalNotification_CancelBuildingComplete and LocalNotification_LandmarkRestore,
                // so a cancel finds the matching notification.
                StringBuilder pStringBuilder = Util.Text.GetSharedStringBuilder();
                pStringBuilder.Append("<NAME>_<ID>");
                pStringBuilder.Replace("<NAME>", Spec.UniqueWorldObjectID);
                pStringBuilder.Replace("<ID>", UniqueInstanceID.ToString());
                if (SettingsManager.Get.NotificationBuildingComplete)
                {
                    RALREVANAppNotificationManager.Get.LocalNotification(pNotificationData, pStringBuilder.ToString(), (int)LocalNotificationCategory.BuildingCompleted, false);
                }
            }
        }

        /// <summary>
        /// One shared "Rent_Ready" notification uses the longest time until collectible across all
        /// buildings with generation, this one included. It therefore fires when the last rent is
        /// ready. Example: times of 120, 300 and 45 give 300.
        /// </summary>
        protected override void LocalNotification_RentReady()
        {
            int iSecondsFromNowToNotify = GetResourceGeneration().GetTimeUntilCollectible();

            List<WorldObject> lst_pAllWorldObjects = WorldObjectManager.Get.AllWorldObjects;
            for (int i = 0; i < lst_pAllWorldObjects.Count; i++)
            {
                BuildingObject pBuildingObject = lst_pAllWorldObjects[i] as BuildingObject;
                if (pBuildingObject != null && pBuildingObject.GetResourceGeneration() != null)
                {
                    int iSecondsUntilThisObjectRent = pBuildingObject.GetResourceGeneration().GetTimeUntilCollectible();
                    if (iSecondsFromNowToNotify < iSecondsUntilThisObjectRent)
                    {
                        iSecondsFromNowToNotify = iSecondsUntilThisObjectRent;
                    }
                }
            }
            RALREVANAppNotificationManager.NotificationData pNotificationData = new RALREVANAppNotificationManager.NotificationData(JSONData.Get.Tuning_WB.AppNotificationData.TextKey_RentReady.LocalizeKey(), iSecondsFromNowToNotify);
            if (SettingsManager.Get.NotificationRentReady)
            {
                RALREVANAppNotificationManager.Get.LocalNotification(pNotificationData, "Rent_Ready", (int)LocalNotificationCategory.RentReady, false);
            }
        }

        protected override void LocalNotification_CancelBuildingComplete()
        {
            // Cancels by the same "<UniqueWorldObjectID>_<UniqueInstanceID>" ID that
            // LocalNotification_BuildingComplete scheduled.
            StringBuilder pStringBuilder = Util.Text.GetSharedStringBuilder();
            pStringBuilder.Append("<NAME>_<ID>");
            pStringBuilder.Replace("<NAME>", Spec.UniqueWorldObjectID);
            pStringBuilder.Replace("<ID>", UniqueInstanceID.ToString());
            RALREVANAppNotificationManager.Get.CancelLocalNotification(pStringBuilder.ToString());
        }

        protected override bool CanPlayResourceCollectionReadyAudio()
        {
            // The ready sound is also muted while GameLogic is still initializing.
            return base.CanPlayResourceCollectionReadyAudio() && !GameLogic.Get.IsInitializing;
        }

        protected override void LocalNotification_LandmarkRestore()
        {
            if (SettingsManager.Get.NotificationLandmarkRestored)
            {
                StringBuilder pStringBuilder = Util.Text.GetSharedStringBuilder();
                pStringBuilder.Append("<NAME>_<ID>");
                pStringBuilder.Replace("<NAME>", Spec.UniqueWorldObjectID);
                pStringBuilder.Replace("<ID>", UniqueInstanceID.ToString());

                // The delay is the completion moment minus now, passed as computed. The text fills
                // in the display name, and the ID uses the same format as the other building
                // notifications.
                RALREVANAppNotificationManager.NotificationData pNotificationData = new RALREVANAppNotificationManager.NotificationData(JSONData.Get.Tuning_WB.AppNotificationData.TextKey_LandmarkRestored.LocalizeKey().Replace("<NAME>", Spec.GetDisplayName()), Moment_PhaseComplete - TimeManager.Get.GetCurrentMoment());
                RALREVANAppNotificationManager.Get.LocalNotification(pNotificationData, pStringBuilder.ToString(), (int)LocalNotificationCategory.LandmarkRestored, false);
            }
        }

        public override bool AssetIsActive(WorldObjectArtAssetSpec pAsset)
        {
            // The monorail visual is always active on monorail-friendly specs. The Auction House
            // flag and banner are forced active only once it is restored. Before that they fall
            // through to the base check.
            if (Spec_Game.MonorailFriendly && pAsset.VisualID == JSONData.Get.Tuning_Game.Monorail.VisualID)
            {
                return true;
            }
            else if (Spec.LandmarkStructure == "AuctionHouse")
            {
                if (pAsset.VisualID == JSONData.Get.Tuning_Game.AuctionHouse.FlagVisualID || pAsset.VisualID == JSONData.Get.Tuning_Game.AuctionHouse.BannerVisualID)
                {
                    if (IsRestored())
                    {
                        return true;
                    }
                }
            }

            // House_Toggle visuals are active on every building, whatever the base says.
            if (pAsset.VisualID == "House_Toggle")
            {
                return true;
            }

            return base.AssetIsActive(pAsset);
        }


        /// <summary>
        /// Hides the bubble with its animation, checks IsHidden once per frame, then removes it. It
        /// calls base.DestroyBubble directly, because the override would start this same coroutine
        /// again for these bubble types.
        /// </summary>
        private IEnumerator DestroyBubbleAfterAnimation(BubbleInfo pBubbleInfo)
        {
            BubbleView_2D_BuildingUpgradeBubble pUpgradeBubble = pBubbleInfo.BubbleView as BubbleView_2D_BuildingUpgradeBubble;
            if (pUpgradeBubble != null)
            {
                pUpgradeBubble.HideBubbleWithAnimation();

                while (!pUpgradeBubble.IsHidden)
                {
                    yield return CoroutineCaches.NextFrame;
                }

                base.DestroyBubble(pBubbleInfo);

                yield break;
            }
            else
            {
                BubbleView_2D_HelpNeeded pHelpNeededBubble = pBubbleInfo.BubbleView as BubbleView_2D_HelpNeeded;
                if (pHelpNeededBubble != null)
                {
                    pHelpNeededBubble.HideBubbleWithAnimation();

                    while (!pHelpNeededBubble.IsHidden)
                    {
                        yield return CoroutineCaches.NextFrame;
                    }

                    base.DestroyBubble(pBubbleInfo);

                    yield break;
                }
                else
                {
                    BubbleView_2D_HelpReceived pHelpReceivedBubble = pBubbleInfo.BubbleView as BubbleView_2D_HelpReceived;
                    if (pHelpReceivedBubble != null)
                    {
                        pHelpReceivedBubble.HideBubbleWithAnimation();

                        while (!pHelpReceivedBubble.IsHidden)
                        {
                            yield return CoroutineCaches.NextFrame;
                        }

                        base.DestroyBubble(pBubbleInfo);

                        yield break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the indicator bubble only if none exists, so repeated calls from
        /// UpdateIndicatorBubble add one bubble at most.
        /// </summary>
        private void CreateIndicatorBubble()
        {
            if (m_pBubble_Indicator == null)
            {
                m_pBubble_Indicator = BubbleFactory.Get.CreateBubble_Indicator(this);
                AddBubble(m_pBubble_Indicator, false);
            }
        }
        /// <summary>
        /// Clearing the field after removal lets CreateIndicatorBubble make a fresh bubble next
        /// time.
        /// </summary>
        private void DestroyIndicatorBubble()
        {
            if (m_pBubble_Indicator != null)
            {
                DestroyBubble(m_pBubble_Indicator);
                m_pBubble_Indicator = null;
            }
        }
        /// <summary>
        /// Handles the indicator's delayed appearance and animation. It hides while the interact
        /// tool is active and ShouldIndicatorBubbleBeHiddenDueToBuildingInteraction agrees. While
        /// hidden that way, the appear delay stops counting but keeps its value. The bubble appears
        /// once the delay exceeds the tuned AppearDelay.
        /// </summary>
        private void UpdateIndicatorBubble(float fDeltaTime)
        {
            bool bHideIndicatorDueToBuildingInteraction = false;

            if(ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
            {
                bHideIndicatorDueToBuildingInteraction = ShouldIndicatorBubbleBeHiddenDueToBuildingInteraction();
            }


            // Turn the bubble on or off
            if (m_bIndicatorVisible)
            {
                if (bHideIndicatorDueToBuildingInteraction)
                {
                    // Hiding because of an interaction destroys the bubble and resets both timers,
                    // so it reappears only after the full delay.
                    DestroyIndicatorBubble();
                    m_bIndicatorVisible = false;
                    m_fIndicatorAnimationTimer = 0.0f;
                    m_fIndicatorAppearDelayTimer = 0.0f;
                }
            }
            else
            {
                if (bHideIndicatorDueToBuildingInteraction)
                {
                    // Do nothing
                }
                else
                {
                    m_fIndicatorAppearDelayTimer += fDeltaTime;
                    if (m_fIndicatorAppearDelayTimer > JSONData.Get.Tuning_Game.BuildingObjectFreeIndicator.AppearDelay)
                    {
                        CreateIndicatorBubble();
                        m_bIndicatorVisible = true;
                    }
                }
            }


            // Update the bubble bounce
            if (m_bIndicatorVisible)
            {
                // Each cycle lasts 3.5 seconds: 3 seconds holding an angle with bounce on, then
                // 0.5 seconds rotating with bounce off. Even cycles hold 0 and turn to 90, and odd
                // cycles hold 90 and turn back to 0. Example: timer 4.0 is cycle 1 at 0.5 seconds,
                // so it holds 90.
                m_fIndicatorAnimationTimer += fDeltaTime;

                BubbleView_2D pBubbleView_2D = m_pBubble_Indicator.BubbleView as BubbleView_2D;
                float fVertAngleTime = 3.0f;
                float fTransitionTime = 0.50f;
                float fFullCycleTime = fVertAngleTime + fTransitionTime;
                // Integer truncation counts whole cycles, and fCycleTime is the time into the
                // current one. Example: timer 3.25 is cycle 0 at 3.25 seconds, which is inside the
                // turn.
                int iFullCycleCount = (int)(m_fIndicatorAnimationTimer / fFullCycleTime);
                int iFullCycleMod2 = iFullCycleCount % 2;
                float fCycleTime = m_fIndicatorAnimationTimer - iFullCycleCount * fFullCycleTime;
                float fBounceStickAngle = 0.0f;

                if (iFullCycleMod2 == 0)
                {
                    if (fCycleTime < fVertAngleTime)
                    {
                        fBounceStickAngle = 0.0f;
                        pBubbleView_2D.EnableBounce();
                    }
                    else
                    {
                        // The turn time is scaled to 0..1, eased through MapToSinusoid, and scaled
                        // back to seconds. This matches the 0..fTransitionTime range that
                        // GetInterpolatedValue expects. Example: 3.25 seconds gives 0.25 seconds,
                        // which is 0.5 before easing.
                        fCycleTime -= fVertAngleTime;
                        fCycleTime /= fTransitionTime;
                        fCycleTime = Util.Math.MapToSinusoid(fCycleTime, 1.0f);
                        fCycleTime *= fTransitionTime;

                        fBounceStickAngle = Util.Math.GetInterpolatedValue(0.0f, 90.0f, 0.0f, fTransitionTime, fCycleTime);
                        pBubbleView_2D.DisableBounce();
                    }
                }
                else if (iFullCycleMod2 == 1)
                {
                    if (fCycleTime < fVertAngleTime)
                    {
                        fBounceStickAngle = 90.0f;
                        pBubbleView_2D.EnableBounce();
                    }
                    else
                    {
                        fCycleTime -= fVertAngleTime;
                        fCycleTime /= fTransitionTime;
                        fCycleTime = Util.Math.MapToSinusoid(fCycleTime, 1.0f);
                        fCycleTime *= fTransitionTime;

                        fBounceStickAngle = Util.Math.GetInterpolatedValue(90.0f, 0.0f, 0.0f, fTransitionTime, fCycleTime);
                        pBubbleView_2D.DisableBounce();
                    }
                }
                // The angle is applied on every visible frame, including the hold phases, so the
                // sprite ends at exactly 0 or 90.
                pBubbleView_2D.SetBounceAngleAndSpriteRotation(fBounceStickAngle);
            }
        }

        /// <summary>
        /// True when the interact tool is on this building. Also true while the tutorial is showing
        /// its order-help or order-trash presentation and the tool is on a house with an upgrade
        /// requirement, even if that house is a different building.
        /// </summary>
        private bool ShouldIndicatorBubbleBeHiddenDueToBuildingInteraction()
        {
            if (ToolManager.Get.GetTool<Tool_InteractWithObject>().WorldObject == this)
            {
                return true;
            }
            else if (TutorialManager.Get.ShouldShowPresentationForRequestingOrderHelp() || TutorialManager.Get.ShouldShowPresentationForTrashingOrder())
            {
                BuildingObject_Game pBuildingObject = ToolManager.Get.GetTool<Tool_InteractWithObject>().WorldObject as BuildingObject_Game;
                if(pBuildingObject != null)
                {
                    if(HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(pBuildingObject.Spec.UniqueWorldObjectID))
                    {
                        if(pBuildingObject.GetResourceRequirementForUpgrade() != null)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// The indicator's bubble. It is null whenever no indicator bubble exists.
        /// </summary>
        private BubbleInfo m_pBubble_Indicator;
        /// <summary>
        /// Set by AddIndicator and cleared by RemoveIndicator: the indicator is wanted.
        /// </summary>
        private bool m_bShouldShowIndicator;
        /// <summary>
        /// True while the indicator is registered with TutorialMessageManager. Drives whether
        /// UpdateIndicatorBubble runs.
        /// </summary>
        private bool m_bShowingIndicator;
        /// <summary>
        /// Picks the free or the tutorial set of TutorialMessageManager calls.
        /// </summary>
        private bool m_bFreeIndicator;
        /// <summary>
        /// Context passed to TutorialMessageManager on each add, check and remove.
        /// </summary>
        private string m_strIndicatorMessageContext;
        /// <summary>
        /// True once the appear delay has passed and the bubble exists.
        /// </summary>
        private bool m_bIndicatorVisible;
        /// <summary>
        /// Time since the bubble became visible. Drives the bounce and rotation cycle.
        /// </summary>
        private float m_fIndicatorAnimationTimer;
        /// <summary>
        /// Time counted toward AppearDelay. Paused while an interaction hides the indicator.
        /// </summary>
        private float m_fIndicatorAppearDelayTimer;

        /// <summary>
        /// -1 means occupancy is unset. WriteDerivedData skips it, and ReadDerivedData restores it
        /// when the field is absent.
        /// </summary>
        private int m_iGuestOccupancy = -1;

        private bool m_bFinishedUpdatingVisualsAfterInitialDelay;

        /// <summary>
        /// The only level that plays the phase-change sound in PerformLevelChanges.
        /// </summary>
        private static int s_iArtLevelPhaseChange = 7;

        /// <summary>
        /// Shared by all instances and never reset, so each debug text key stays unique.
        /// </summary>
        private static int s_iDebugDescriptionCount = 0;
    }
}
