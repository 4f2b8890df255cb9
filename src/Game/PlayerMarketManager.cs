/*
 * Adds game-specific behaviour to the player market: the unlock level comes from the market's
 * landmark spec, the auction house banner and flag follow the storefront contents, and both sale
 * creation and sale collection are reported as analytics events with price ratios and inventory
 * figures.
 */
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.WB;

namespace Game
{
    public class PlayerMarketManager : RALREVAN.WB.PlayerMarketManager
    {
        private static PlayerMarketManager s_instance;

        public PlayerMarketManager()
        {
            s_instance = this;
        }

        ~PlayerMarketManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public static PlayerMarketManager Get
        {
            get { return s_instance; }
        }

        public override int GetRequiredLevel()
        {
            // The required level is the one set on the landmark whose ID is given as MarketID in
            // tuning.
            var strMarketID = JSONData.Get.Tuning_Game.PlayerMarketData.MarketID;
            var pSpec = LandmarkSpecManager.Get.GetLandmarkSpec(strMarketID);
            return pSpec.LevelUnlocked;
        }

        public override void StorefrontChangeHandler(int iSlotToAnimate = -1)
        {
            // The base handler runs first, then the auction house visuals are refreshed from the
            // storefront it leaves.
            base.StorefrontChangeHandler(iSlotToAnimate);

            var pBuilding = WorldObjectOrganizer.Get.GetLandmarkBuilding("AuctionHouse") as BuildingObject_Game;

            // Visuals update only when the "AuctionHouse" landmark exists as a BuildingObject_Game
            // and is restored.
            if (pBuilding != null && pBuilding.IsRestored())
            {
                bool bHasSales = false;
                bool bHasCollectible = false;
                int iCollectibleCount = 0;
                int iTotalCount = 0;

                var lst_pSaleInfos = GetSaleInfos_Storefront();
                // Null entries are empty slots; every filled slot counts toward the total, and
                // sold ones also count as collectible.
                if (lst_pSaleInfos != null)
                    for (int i = 0; i < lst_pSaleInfos.Count; i++)
                        if (lst_pSaleInfos[i] != null)
                        {
                            iTotalCount++;

                            bHasSales = true;
                            if (lst_pSaleInfos[i].Sold)
                            {
                                bHasCollectible = true;
                                iCollectibleCount++;
                            }
                        }

                var pView = pBuilding.BaseView as RALREVAN.WB2D.BuildingView_2D;

                var strVisualToShowID = JSONData.Get.Tuning_Game.AuctionHouse.BannerVisualID;
                var strSignVisualID = JSONData.Get.Tuning_Game.AuctionHouse.FlagVisualID;

                // The banner shows while at least one filled slot is unsold. Example: three filled
                // slots with one sold show it; two filled with both sold, or an empty storefront,
                // hide it.
                if (bHasSales && iCollectibleCount != iTotalCount)
                {
                    pBuilding.ShowVisuals(strVisualToShowID);
                    pView.PlayAnimationForVisuals(strVisualToShowID, JSONData.Get.Tuning_Game.AuctionHouse.BannerAnimation_Idle, true);
                }
                else
                {
                    pBuilding.HideVisuals(strVisualToShowID);
                }

                // The flag plays its collectible animation when any sale is waiting to be
                // collected, and its idle animation otherwise, including when the storefront is
                // empty.
                if (bHasCollectible)
                {
                    pView.PlayAnimationForVisuals(strSignVisualID, JSONData.Get.Tuning_Game.AuctionHouse.FlagAnimation_Collectible, true);
                }
                else
                {
                    pView.PlayAnimationForVisuals(strSignVisualID, JSONData.Get.Tuning_Game.AuctionHouse.FlagAnimation_Idle, true);
                }
            }
        }

        public override void LogEvent_SaleCreated(PlayerMarketSaleInfo pSaleInfo, string strResourceSold, bool bSpentToAdvertise, long iMinPrice, long iMaxPrice)
        {
            var pEvent = new AnalyticsManager.SocialItem_PlacedForSale();
            var pSpec = ResourceSpecManager.Get.GetResourceSpec(strResourceSold);
            // The last-action label is "Resource:" followed by the localized resource name.
            AnalyticDataManager.Get.AssignLastActionData("ItemPlacedForSale", "Resource:<NAME>".Replace("<NAME>", pSpec.TextKey_Name.LocalizeKey()));

            // Inventory_Capacity gets the inventory's maximum, while Inventory_Remaining gets its
            // currently used space.
            var iCapacity = StorageCapacityManager.Get.GetMaxCapacity(pSpec.InventoryID);
            var iRemaining = StorageCapacityManager.Get.GetCurrentUsedSpace(pSpec.InventoryID);
            var iPrice = pSaleInfo.Price;

            var iSlotsFilled = 0;
            var lst_pSaleInfos_Storefront = Get.GetSaleInfos_Storefront();
            // Counts filled storefront slots; Slots_Total is the full slot count.
            for (int i = 0; i < lst_pSaleInfos_Storefront.Count; i++)
            {
                if (lst_pSaleInfos_Storefront[i] != null)
                    iSlotsFilled++;
            }
            var iTotalSlots = Get.NumStorefrontSlots;

            pEvent.Advertised = pSaleInfo.Advertised;
            pEvent.Amount_Remaining = ResourceManager.Get.GetResourceCount(strResourceSold);
            pEvent.Count_ForSale = pSaleInfo.Quantity;
            pEvent.Inventory_Capacity = iCapacity;
            pEvent.Inventory_Remaining = iRemaining;
            pEvent.ItemID = pSpec.TextKey_Name.LocalizeKey();
            // The ratio of sale price to iMaxPrice, passed through Math.Round with 0.05f; a price
            // of 60 against a maximum of 200 gives a raw ratio of 0.3.
            pEvent.MaxPriceRatio = Math.Round((float)iPrice / iMaxPrice, 0.05f);
            pEvent.Price = pSaleInfo.Price;
            pEvent.Slots_Filled = iSlotsFilled;
            pEvent.Slots_Total = iTotalSlots;
            pEvent.SpentToAdvertise = bSpentToAdvertise;

            AnalyticsManager.Get.LogEvent_SocialItemPlacedForSale(pEvent);
        }

        public override void LogEvent_CollectedSale(PlayerMarketSaleInfo pSaleInfo)
        {
            var pSpec = ResourceSpecManager.Get.GetResourceSpecFromMarketID(pSaleInfo.MarketID);

            AnalyticDataManager.Get.AssignLastActionData("CollectedSale", "Resource:<NAME>".Replace("<NAME>", pSpec.TextKey_Name.LocalizeKey()));

            // The ratio sets the price above the minimum sale value against the span from that
            // minimum to the full market value of the quantity. Example: MaxMarketValue 10,
            // Quantity 5 and minimum 5 give a span of 45; a price of 32 gives 27 / 45 = 0.6.
            var baseRatio = GameUtility.GetMinimumSaleValue();
            // The span is computed in uint arithmetic.
            var ratio = ((uint)(pSpec.MaxMarketValue) * pSaleInfo.Quantity);
            ratio = ratio - (uint)baseRatio;
            var priceAboveBase = pSaleInfo.Price - baseRatio;

            var pEvent = new AnalyticsManager.SocialSaleCollected();
            pEvent.Advertised = pSaleInfo.Advertised;
            pEvent.Count_ForSale = pSaleInfo.Quantity;
            pEvent.ItemID = pSpec.UniqueResourceCode;
            pEvent.MaxPriceRatio = Math.Round(priceAboveBase / (float)ratio, 0.05f);
            pEvent.Price = pSaleInfo.Price;

            var strRelationshipValue = string.Empty;

            // Any buyer other than an NPC is reported as "Stranger".
            if (pSaleInfo.BoughtByNPC)
            {
                strRelationshipValue = "NPC";
            }
            else
            {
                strRelationshipValue = "Stranger";
            }

            pEvent.Relationship = strRelationshipValue;

            AnalyticsManager.Get.LogEvent_SocialSaleCollected(pEvent);
        }
    }
}
