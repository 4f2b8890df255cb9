/*
 * Game-specific placement tool that adds hotel-upgrade rules, a cancel animation and purchase
 * analytics to the base placement tool. Configure records whether the configured object is a hotel
 * upgrade. That flag then limits placement to a matching constructed hotel at the same cell and
 * flip, turns off flipping, swallows touch-down and click input, and supplies its own cannot-place
 * message. Cancelling a new placement animates a temporary view toward the card destination before
 * the base cancel runs. Purchases log hard and soft currency spending, and finished structures log
 * a classified structure-built event.
 */
namespace Game
{
    using System.Collections;
    using System.Collections.Generic;
    using RALREVAN;
    using RALREVAN.WB;
    using RALREVAN.WB2D;
    using UnityEngine;
    using LevelManager = RALREVAN.WB.LevelManager;
    using Util = RALREVAN.Util;

    /* \cond DOXYGEN_EXCLUDE */
    public class Tool_PlaceObject : RALREVAN.WB2D.Tool_PlaceObject
    {
        public Tool_PlaceObject()
            : base()
        {
        }

        public override void Configure(WorldObjectSpec pObjectSpec, Vector2i vInitialGridLocation, bool bChargeForPurchase, bool bIgnoreToolView = false)
        {
            // The hotel-upgrade flag is derived from CurrentObjectSpec after the base configure
            // runs, and it stays set until Deactivate clears it.
            base.Configure(pObjectSpec, vInitialGridLocation, bChargeForPurchase, bIgnoreToolView);

            string strID = CurrentObjectSpec.UniqueWorldObjectID;
            m_bIsHotelUpgrade = HouseHotelProgressionManager.Get.IsHotelUpgradeID(strID);
        }

        public override void Activate()
        {
            // One-shot first-action log naming the object being placed.
            if (AnalyticDataManager.Get.FirstAction == true)
            {
                AnalyticDataManager.Get.FirstAction = false;
                AnalyticDataManager.Get.LogEvent_FirstAction("PlacingObject", "Object:<NAME>"
                                                             .Replace("<NAME>", CurrentObjectSpec.UniqueWorldObjectID));
            }

            base.Activate();
        }

        public override bool CanObjectBePlacedAtCurrentLocation()
        {
            // If it is a hotel piece, it can only be placed on top of a hotel.
            if (m_bIsHotelUpgrade == true)
            {
                // The upgrade's prerequisite hotel ID names the only building type it may sit on.
                string strHotelID = HouseHotelProgressionManager.Get.GetPreRequisiteHotelID(CurrentObjectSpec.UniqueWorldObjectID);

                /// Place on Existing Object can place hotel piece on top of a finished hotel of the matching type.
                BuildingObject pBuilding = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(CurrentGridLocation) as BuildingObject;
                // All four must hold: a constructed building covers the current cell, it is
                // anchored exactly there rather than merely overlapping, it is flipped the same
                // way, and it is the prerequisite hotel type. A building whose footprint covers
                // the cell but is anchored elsewhere is rejected.
                if (pBuilding != null && pBuilding.IsConstructed() == true &&
                   pBuilding.GridLocation == CurrentGridLocation &&
                   pBuilding.Flipped == Flipped &&
                   pBuilding.BaseSpec.UniqueWorldObjectID == strHotelID)
                {
                    return true;
                }

                // Hotel pieces never fall back to the base placement rules.
                return false;
            }
            else
            {
                return base.CanObjectBePlacedAtCurrentLocation();
            }
        }

        public override void CancelPlacement()
        {
            // Only a new placement gets the fly-away effect; moving an existing object skips it.
            if (IsMovingPreExistingObject() == false)
            {
                // Create the effect and initialize at the last grid location of the active world object.
                WorldObjectView pWV = WorldObjectFactory.Get.CreateWorldObjectView(CurrentObjectSpec, null, true);
                pWV.SetViewPositionFromGridLocationAndFlipStatus(CurrentGridLocation, false);
                pWV.SetMacroSortingDepth(0, false);

                // Animate the view away and destroy it.
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_MoveObjectViewAndDestroy(pWV), string.Empty));
            }

            // The base cancel runs after the animation starts, for both new and moved objects.
            base.CancelPlacement();
        }

        public override bool CanSell()
        {
            // If the object being moved is one the tutorial marks as unsellable, selling is
            // blocked outright; otherwise the base rules and the minimum sell level must both
            // pass.
            if (IsMovingPreExistingObject() == true &&
                TutorialManager.Get.DisallowSellingBuilding(CurrentObjectSpec.UniqueWorldObjectID, PreExistingObject.ObjectID_Instance) == true)
            {
                return false;
            }

            // Level comes from xp; e.g. with a required level of 10, level 9 cannot sell and level
            // 10 can.
            int iLevel = LevelManager.Get.GetLevel("xp", false);
            return base.CanSell() && iLevel >= JSONData.Get.Tuning_Game.RequiredLevelToSellBuildings;
        }

        public override bool CanFlip()
        {
            // Placement requires matching the hotel's flip state, so hotel pieces cannot be
            // flipped.
            if (m_bIsHotelUpgrade == true)
            {
                return false;
            }
            else
            {
                return base.CanFlip();
            }
        }

        public override string GetCannotPlaceText()
        {
            if (m_bIsHotelUpgrade == true)
            {
                string strHotelID = HouseHotelProgressionManager.Get.GetPreRequisiteHotelID(CurrentObjectSpec.UniqueWorldObjectID);

                /// Place on Existing Object can place hotel piece on top of a finished hotel of the matching type.
                WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(CurrentGridLocation);
                // Uses the same anchor, flip and type tests as CanObjectBePlacedAtCurrentLocation,
                // but checks neither construction nor that the object is a building.
                if (pWorldObject != null && pWorldObject.GridLocation == CurrentGridLocation && 
                   pWorldObject.Flipped == Flipped &&
                   pWorldObject.BaseSpec.UniqueWorldObjectID == strHotelID)
                {
                    return null;
                }

                return JSONData.Get.Menus_Game.Context_PlaceObject.TextKey_NotPlacedOnHotel.LocalizeKey();
            }
            else
            {
                return base.GetCannotPlaceText();
            }
        }

        public override bool Handle_TouchDownAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            // For hotel pieces, touch-down is consumed without calling the base handler.
            if (m_bIsHotelUpgrade == true)
            {
                return true;
            }
            else
            {
                return base.Handle_TouchDownAtGridLocation_WhenActive(vTouchLocation, vPreciseGridLocation);
            }
        }

        public override bool Handle_TouchMoveAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll)
        {
            return base.Handle_TouchMoveAtGridLocation_WhenActive(vTouchLocation, vPreciseGridLocation, out bAllowUserControlledWorldViewMovement, out bAllowWorldViewAutoScroll);
        }

        public override bool Handle_TouchUpAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
        {
            return base.Handle_TouchUpAtGridLocation_WhenActive(vTouchLocation, vPreciseGridLocation);
        }

        public override bool Handle_TouchClickAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
        {
            if (m_bIsHotelUpgrade == true)
            {
                // Allow no in-game clicking on a hotel upgrade piece.
                return false;
            }
            else
            {
                return base.Handle_TouchClickAtGridLocation_WhenActive(vTouchLocation, vPreciseGridLocation);
            }
        }

        public override void Deactivate()
        {
            // Reset flags.
            m_bIsHotelUpgrade = false;

            base.Deactivate();

            // Close BSM Storage in this tool is just deactivated.
            if (Menu_BuildingStorage.Get.Showing == true)
            {
                Menu_BuildingStorage.Get.Close();
            }
        }

        private IEnumerator Handle_MoveObjectViewAndDestroy(WorldObjectView pWorldObjectView)
        {
            /// Local Variables
            /// 
            var vStartScale = Vector2.one;
            // Scale shrinks uniformly from 1 to the tuned minimum on both axes.
            var vEndScale = new Vector2(JSONData.Get.Tuning_Game.BuildingView.PlacementCancel_MinScale, JSONData.Get.Tuning_Game.BuildingView.PlacementCancel_MinScale);
            var vStartPos = pWorldObjectView.GetParentObject().transform.GetLocalPositionXY();
            // The end point is the tuned offset plus the world position of the card destination's
            // screen position, so the view flies toward the card area.
            var vEndPos = JSONData.Get.ScreenPositions_Game.BuildingView.Offset_EndPos_CardCancel.V2;
            vEndPos += WorldView.Get.GetWorldPositionFromScreenPosition(JSONData.Get.ScreenPositions_Game.Views.Card.Destination_Cards.V2);
            // Progress runs from 0 to 1 over the tuned movement time.
            var pProg = new Progressor_0to1(JSONData.Get.Tuning_Game.BuildingView.PlacementCancel_MovementTime);


            /// Do Business
            /// 
            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);
                // Linear progress is reshaped into an accelerate-then-decelerate curve by the
                // tuned exponent, and both position and scale are lerped with that eased value.
                float fProgress = Util.Math.MapToSinusoid(pProg.Progress,
                                                          JSONData.Get.Tuning_Game.BuildingView.PlacementCancel_MovementExponent,
                                                          Util.Math.SinusoidShape.AccelAndDecel);
                pWorldObjectView.GetParentObject().transform.SetPositionXY(Vector2.Lerp(vStartPos, vEndPos, fProgress));
                pWorldObjectView.GetParentObject().transform.SetScaleXY(Vector2.Lerp(vStartScale, vEndScale, fProgress));

                // One step per frame; the loop body runs at least once, and the view is destroyed
                // once progress finishes.
                yield return CoroutineCaches.NextFrame;
            } while (pProg.Finished == false);
            RALREVANEngine.SafeDestroy(ref pWorldObjectView);
        }

        protected override void LogEvent_PlacedObject(ResourceCollection pCost, WorldObjectSpec pSpec)
        {
			// The purchase is recorded as the last action, so the spend events below pick up its
			// contexts.
			AnalyticDataManager.Get.AssignLastActionData("PurchasedObject","Card:<NAME>"
				.Replace("<NAME>",pSpec.UniqueWorldObjectID));
			
            // Check if distinct types of currency were spent.	
            // Hard Currency
            List<string> lstResourceCodes = new List<string>(pCost.GetResourceCodes());
            // Hard currency is logged separately when the cost includes an hc entry.
            if (lstResourceCodes.Contains("hc"))
            {
                LogEvent_HardCurrencySpent(pCost);
            }

            // Soft Currencies
            List<string> lstSoftCurrencyCodes = new List<string>();

            var strBuyWithSCKey = "sc";

            // NOTE: The following is added since we need to collect data for when the airline tickets are used as buyable currency for places
            var airlineTicketCode1 = "AirlineTicket1";
            var airlineTicketCode2 = "AirlineTicket2";
            var airlineTicketCode3 = "AirlineTicket3";
            var airlineTicketCode4 = "AirlineTicket4";
            // Soft currency covers sc and the four airline ticket codes, and each code present in
            // the cost gets its own spend event; e.g. a cost in sc and AirlineTicket2 logs two
            // events, in list order.
            var buyableSelectionCodes = new List<string>
            {
                strBuyWithSCKey,
                airlineTicketCode1,
                airlineTicketCode2,
                airlineTicketCode3,
                airlineTicketCode4
            };

            foreach (var resourceCode in buyableSelectionCodes)
            {
                if (!lstResourceCodes.Contains(resourceCode)) continue;
                lstSoftCurrencyCodes.Add(resourceCode);
            }

            // No soft-currency event is sent when none of those codes appear.
            if (lstSoftCurrencyCodes.Count > 0)
            {
                LogEvent_SoftCurrencySpent(pCost, lstSoftCurrencyCodes);
            }
        }

        protected override void LogEvent_StructureBuilt(BuildingObject pBuilding, long lAlternateCostSpent)
        {
            BuildingSpec pSpec = pBuilding.Spec;
            // Get the card just in case.
            List<string> lstCardIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pSpec.UniqueWorldObjectID);
            // The first card ID mapped to the object is used, and its inventory type drives the
            // Decoration category below.
            CardSpec pCard = CardSpecManager.Get.GetCardSpec(lstCardIDs[0]);

            // Send the event.
            AnalyticsManager.StructureBuilt kData;
            kData = new AnalyticsManager.StructureBuilt();
            // Number owned is the count of world objects with this ID at the time the event is
            // built.
            kData.Number_Owned = WorldObjectOrganizer.Get.GetWorldObjectsWithID(pSpec.UniqueWorldObjectID).Count;
            kData.Spent_To_Complete = lAlternateCostSpent;
            kData.StructureID = pSpec.UniqueWorldObjectID;

            string strStructureType = null;
            // Categories are tested in order and the first match wins; e.g. a hotel that also has
            // a production structure is still Hotel, and a building that matches none leaves the
            // type null.
            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(pSpec.UniqueWorldObjectID))
            {
                strStructureType = "House";
            }
            else if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(pSpec.UniqueWorldObjectID))
            {
                strStructureType = "Hotel";
            }
            else if (string.IsNullOrEmpty(pSpec.ProductionStructure) == false)
            {
                strStructureType = "Production";
            }
            else if (UtilitiesManager.Get.IsUtilityStructure(pSpec.UniqueWorldObjectID))
            {
                strStructureType = "Utility";
            }
            else if (InteractiveDecorationStructureManager.Get.IsInteractiveDecorationStructure(pBuilding.UniqueInteractiveDecorationInstanceID) == true)
            {
                strStructureType = "InteractiveDecoration";
            }
            else if (pCard.InventoryType == CardInventoryType.Decorations)
            {
                strStructureType = "Decoration";
            }
            else if (pSpec.SpecialStructureCodes.Contains("PennysParcels") == true)
            {
                strStructureType = "Penny";
            }

            kData.StructureType = strStructureType;

            AnalyticsManager.Get.LogEvent_StructureBuilt(kData);
        }

        protected override bool FeatureAvailable_ConstructionHelp()
        {
            // Construction help is available only when the ConstructionHelp feature flag is
            // enabled.
            return FeaturesManager.Get.IsFeatureEnabled("ConstructionHelp");
        }

        private void LogEvent_SoftCurrencySpent(ResourceCollection pCost, List<string> lst_strSoftCurrencyCodes)
        {
            for (int i = 0; i < lst_strSoftCurrencyCodes.Count; i++)
            {
                string strCurrency = lst_strSoftCurrencyCodes[i];

                AnalyticsManager.SoftCurrencySpend kData;
                kData = new AnalyticsManager.SoftCurrencySpend();
                kData.Amount_Left = ResourceManager.Get.GetResourceCount(strCurrency, false);
                // The cost count is negated so spending appears as a negative amount.
                kData.Currency_Amount = -pCost.GetResourceCount(strCurrency);
                kData.Currency_Name = strCurrency;
                kData.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
                kData.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;

                AnalyticsManager.Get.LogEvent_SoftCurrencySpend(kData);
            }
        }

        private void LogEvent_HardCurrencySpent(ResourceCollection pCost)
        {
            AnalyticsManager.HardCurrencySpend kData;
            kData = new AnalyticsManager.HardCurrencySpend();
            kData.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
            kData.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
            // The currency name comes from the hc resource spec's unique code rather than the
            // literal.
            ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec("hc");
            kData.Currency_Name = pResourceSpec.UniqueResourceCode;
            kData.Currency_Amount = -pCost.GetResourceCount("hc");
            // Amount left is read with the second argument true, unlike the soft-currency path,
            // which passes false.
            kData.Amount_Left = ResourceManager.Get.GetResourceCount("hc", true);

            AnalyticsManager.Get.LogEvent_HardCurrencySpend(kData);
        }

        /// <summary>
        /// Set in Configure and cleared in Deactivate; when true, every hotel-upgrade branch above
        /// replaces the base behaviour.
        /// </summary>
        private bool m_bIsHotelUpgrade = false;
    }
    /* \endcond */
}
