/*
 * Specialises the player-market storefront for this game: raises the resource display while the
 * menu is open, logs analytics for slot and offering purchases, pushes a sold-items notification
 * and supplies game-specific entries and background tints. A purchase flows from
 * LogEvent_PurchasedOffering, which stores the action contexts, into LogPurchase, which splits the
 * cost into one hard-currency event and one event per soft currency. Every spend event reads its
 * contexts back from AnalyticDataManager, so the contexts must be assigned before any spend is
 * logged. A SocialItemPurchased event then records price, capacity and whether the seller is an
 * NPC, friend or stranger.
 */
using UnityEngine;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;
using UserInfoCache = RALREVAN.WB.UserInfoCache;

namespace Game
{
    public class Menu_PlayerMarket_Storefront : RALREVAN.WB.Menu_PlayerMarket_Storefront
    {
        private static Menu_PlayerMarket_Storefront s_instance;
        public Menu_PlayerMarket_Storefront() { s_instance = this; }

        public static Menu_PlayerMarket_Storefront Get
		{
			get
			{
				return s_instance;
			}
		}

		~Menu_PlayerMarket_Storefront() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        public override void Create(bool bCreatedFromTap)
        {
            // The base menu is built first, so the render layer is changed only once the
            // storefront exists.
            base.Create(bCreatedFromTap);

            // for the resource-display: show confirm-bar above overlay (RoadStore rollover-menu uses the same technique)
            if (GameLogic.Get.IsInHomeWorld())
            {
                HUD.Get.SetResourceDisplayRenderLayer(10);
            }
            else
            {
                HUD_Visiting.Get.SetResourceDisplayRenderLayer(10);
            }
        }

        public override void Destroy()
        {
            // Resets the layer on the HUD matching the current world, undoing the raise from
            // Create, before the base menu is torn down.
            if (GameLogic.Get.IsInHomeWorld())
            {
                HUD.Get.ResetResourceDisplayRenderLayer();
            }
            else
            {
                HUD_Visiting.Get.ResetResourceDisplayRenderLayer();
            }

            base.Destroy();
        }

        public override void LogEvent_PurchasedSlot(ResourceCollection pCost)
        {
            AnalyticsManager.HardCurrencySpend pHardCurrencySpend = new AnalyticsManager.HardCurrencySpend();

            AnalyticDataManager.Get.AssignLastActionData(
                "PurchasedSaleSlot",
                "PurchasedSaleSlot");

            // Here the remaining balance is read with false, while LogEvent_HardCurrencySpent
            // below reads it with true.
            pHardCurrencySpend.Amount_Left = ResourceManager.Get.GetResourceCount("hc", false);
            pHardCurrencySpend.Currency_Amount = -pCost.GetResourceCount("hc");
            pHardCurrencySpend.Currency_Name = ResourceSpecManager.Get.GetResourceSpec("hc").UniqueResourceCode;
            pHardCurrencySpend.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
            pHardCurrencySpend.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
            AnalyticsManager.Get.LogEvent_HardCurrencySpend(pHardCurrencySpend);
        }

        /// <summary>
        /// Builds a context such as "PurchasedOffering:&lt;code&gt;" from the offering's unique
        /// resource code.
        /// </summary>
        protected override string GetSecondaryContext(ResourceSpec pOffering)
        {
            return "PurchasedOffering:<NAME>".Replace(
                "<NAME>",
                pOffering.UniqueResourceCode
                );
        }

        protected override void LogEvent_PurchasedOffering(ResourceCollection pCost, PlayerMarketSaleInfo pSaleInfo)
        {
            // The offering spec is resolved from the sale's market ID, so the event names the
            // resource rather than the sale.
            ResourceSpec pOffering = ResourceSpecManager.Get.GetResourceSpecFromMarketID(pSaleInfo.MarketID);

            // The context uses the localized display name, while the spend and item events below
            // use UniqueResourceCode.
            AnalyticDataManager.Get.AssignLastActionData(
                "PurchasedSale",
                "Resource:<NAME>".Replace("<NAME>", pOffering.TextKey_Name.LocalizeKey()));

            // LogPurchase reads the contexts assigned just above, so this call must stay after
            // AssignLastActionData.
            LogPurchase(pCost, pOffering.UniqueResourceCode);

            // Capacity and remaining space are read for the offering's own inventory, e.g. a
            // maximum of 100 with 60 used gives 40 remaining.
            int iMaxCapacity = StorageCapacityManager.Get.GetMaxCapacity(pOffering.InventoryID, true);
            int iRemainingSpace = iMaxCapacity - StorageCapacityManager.Get.GetCurrentUsedSpace(pOffering.InventoryID, true);

            // The price ratio measures how far the price sits between the absolute minimum sale
            // value and the full market value of the whole quantity. For example, MaxMarketValue
            // 10, Quantity 5 and minimum 5 give a denominator of 45. A price of 27 gives 22 / 45,
            // about 0.49, before rounding with a 0.05 step, and a price of 50 gives exactly 1.
            long lAbsoluteMinPrice = RALREVAN.WB.GameUtility.GetMinimumSaleValue();
            uint iDenominator = (uint)pOffering.MaxMarketValue * pSaleInfo.Quantity;
            iDenominator -= (uint)lAbsoluteMinPrice;

            long lPricePointFromAbsoluteMin = pSaleInfo.Price - lAbsoluteMinPrice;
            AnalyticsManager.SocialItemPurchased pEvent = new AnalyticsManager.SocialItemPurchased();

            pEvent.Advertised = pSaleInfo.Advertised;
            pEvent.Count_ForSale = pSaleInfo.Quantity;
            pEvent.Price = pSaleInfo.Price;
            pEvent.Inventory_Capacity = iMaxCapacity;
            pEvent.Inventory_Remaining = iRemainingSpace;
            pEvent.ItemID = pOffering.UniqueResourceCode;
            pEvent.MaxPriceRatio = RALREVAN.Util.Math.Round((float)lPricePointFromAbsoluteMin / (float)iDenominator, 0.05f);
            
            string strRelationship = null;

            // A sale with no seller ID is treated as an NPC sale; otherwise the seller is a friend
            // only if their ID matches an entry in the cached friends list.
            if (!pSaleInfo.SellerId.HasValue)
            {
                strRelationship = "NPC";
            }
            else
            {
                List<UserInfo> pFriends = UserInfoCache.Get.Friends;

                bool bIsFriend = false;
                // Linear scan that stops at the first matching friend ID.
                for (int i = 0; i<pFriends.Count; ++i)
                {
                    if (pFriends[i].Id == pSaleInfo.SellerId.Value._id)
                    {
                        bIsFriend = true;
                        break;
                    }
                }

                if (bIsFriend)
                {
                    strRelationship = "Friend";
                }
                else
                {
                    strRelationship = "Stranger";
                }
            }

            pEvent.Relationship = strRelationship;

            AnalyticsManager.Get.LogEvent_SocialItemPurchased(pEvent);
        }

        protected override void PushNotification_PurchasedOffering()
        {
            // Pushes an app notification with the localized items-sold text from tuning data; no
            // sale details are added.
            RALREVANAppNotificationManager.NotificationData pData = new RALREVANAppNotificationManager.NotificationData(
                JSONData.Get.Tuning_WB.AppNotificationData.TextKey_ItemsSold.LocalizeKey());

            RALREVANAppNotificationManager.Get.PushNotification(pData);
        }

        protected override RALREVAN.WB.MenuEntry_Storefront_StoreSlot CreateEntry(ScrollableMenu pScrollableMenu)
        {
            // Returns this game's storefront slot entry so the base menu builds game-specific
            // slots.
            return new MenuEntry_Storefront_StoreSlot(pScrollableMenu);
        }

        protected override void ModifyBackgroundDisplay(long iXP, tk2dSlicedSprite pSprite, JSON_Menus_WB.JSON_PlayerMarket_Storefront.JSON_UserChangeConfig pConfig)
        {
            // Same level-based tint as the listings menu, derived from the XP passed in.
            int iLevel = RALREVAN.LevelRequirementsManager.Get.GetLevelForExperience(iXP, "xp");
            pSprite.SetColor(GameUtility.GetColorForLevel("Menu_XP_Background", iLevel));
        }

        /// <summary>
        /// Splits one purchase cost into analytics events. One hard-currency event is logged if
        /// "hc" is present, and one soft-currency event is logged per soft code present.
        /// </summary>
        private void LogPurchase(ResourceCollection pCost, string strResourceCode)
        {
            // Copied into a List so Contains can be used on the cost's resource codes.
            List<string> lstResourceCodes = new List<string>(pCost.GetResourceCodes());

            if (lstResourceCodes.Contains("hc"))
            {
                LogEvent_HardCurrencySpent(pCost);
            }

            List<string> lst_strSoftCurrencyCodes = new List<string>();

            // Only these five codes count as soft currency; cost codes outside this list and other
            // than "hc" produce no spend event.
            string[] lst_strPossibleSoftCurrencyCodes = { "sc", "AirlineTicket1", "AirlineTicket2", "AirlineTicket3", "AirlineTicket4" };
            int iPossibleSoftCurrencyCodeTotal = lst_strPossibleSoftCurrencyCodes.Length;

            // Codes are collected in this array's order, so events come out in that order whatever
            // the order in the cost.
            for (int i = 0; i < iPossibleSoftCurrencyCodeTotal; ++i)
            {
                if (lstResourceCodes.Contains(lst_strPossibleSoftCurrencyCodes[i]))
                {
                    lst_strSoftCurrencyCodes.Add(lst_strPossibleSoftCurrencyCodes[i]);
                }
            }

            // Skips the soft-currency method when nothing matched, e.g. a cost of only "hc".
            if (lst_strSoftCurrencyCodes.Count > 0)
            {
                LogEvent_SoftCurrencySpent(pCost, lst_strSoftCurrencyCodes);
            }
        }

        private void LogEvent_SoftCurrencySpent(ResourceCollection pCost, List<string> lst_strSoftCurrencyCodes)
        {

            // One event per code, each with that code's cost negated and the player's current
            // balance of it.
            for (int i = 0; i < lst_strSoftCurrencyCodes.Count; ++i)
            {
                string strSoftCurrencyCode = lst_strSoftCurrencyCodes[i];

                AnalyticsManager.SoftCurrencySpend pSoftCurrencySpend = new AnalyticsManager.SoftCurrencySpend();

                pSoftCurrencySpend.Amount_Left = ResourceManager.Get.GetResourceCount(strSoftCurrencyCode);
                pSoftCurrencySpend.Currency_Amount = -pCost.GetResourceCount(strSoftCurrencyCode);
                pSoftCurrencySpend.Currency_Name = strSoftCurrencyCode;
                pSoftCurrencySpend.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
                pSoftCurrencySpend.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;

                AnalyticsManager.Get.LogEvent_SoftCurrencySpend(pSoftCurrencySpend);

            }
        }

        /// <summary>
        /// Logs the "hc" part of the cost as a negative amount, using the contexts most recently
        /// assigned in AnalyticDataManager.
        /// </summary>
        private void LogEvent_HardCurrencySpent(ResourceCollection pCost)
        {
            AnalyticsManager.HardCurrencySpend pHardCurrencySpend = new AnalyticsManager.HardCurrencySpend();

            pHardCurrencySpend.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
            pHardCurrencySpend.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;

            ResourceSpec pHardCurrencySpec = ResourceSpecManager.Get.GetResourceSpec("hc");

            pHardCurrencySpend.Currency_Name = pHardCurrencySpec.UniqueResourceCode;
            pHardCurrencySpend.Currency_Amount = -pCost.GetResourceCount("hc");
            pHardCurrencySpend.Amount_Left = ResourceManager.Get.GetResourceCount("hc", true);

            AnalyticsManager.Get.LogEvent_HardCurrencySpend(pHardCurrencySpend);
        }
    }
}
