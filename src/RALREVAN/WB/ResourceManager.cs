/*
 * Extends the shared resource manager with three game-level behaviours: raising an "EarnSC" action
 * when positive "sc" amounts are added, answering the home-world check through GameLogic, and
 * confirming player-market transactions. Market transactions are tagged with a context string made
 * of a fixed prefix and a storefront slot index. The GetTransactionConfirmationContext methods
 * build these strings, and the private IsTransactionConfirmationContext methods parse the slot
 * back out. IsTransactionContextConfirmed then checks that slot in PlayerMarketManager's
 * storefront list against what the transaction expects, and passes every other context to the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class ResourceManager : RALREVAN.ResourceManager
    {
        private static ResourceManager s_instance;

        /// <summary>
        /// While this is true, AddResourceCount still changes counts but raises no EarnSC action;
        /// nothing in this class resets it.
        /// </summary>
        private bool m_bResourcesNotEarned;

        /// <summary>
        /// No prefix here is the start of another, because they differ before the trailing
        /// underscore, so each context string matches at most one parser.
        /// </summary>
        private static readonly string sc_strTransactionConfirmationContext_PlayerMarket_CreateSale = "PlayerMarket_CreateSale_";
        private static readonly string sc_strTransactionConfirmationContext_PlayerMarket_BuyItem_Cost = "PlayerMarket_BuyItem_Cost_";
        private static readonly string sc_strTransactionConfirmationContext_PlayerMarket_BuyItem_Item = "PlayerMarket_BuyItem_Item_";
        private static readonly string sc_strTransactionConfirmationContext_PlayerMarket_CollectSale = "PlayerMarket_CollectSale_";
        private static readonly string sc_strTransactionConfirmationContext_PlayerMarket_CancelSale_Cost = "PlayerMarket_CancelSale_Cost_";
        private static readonly string sc_strTransactionConfirmationContext_PlayerMarket_CancelSale_Item = "PlayerMarket_CancelSale_Item_";
        private static readonly string sc_strTransactionConfirmationContext_PlayerMarket_PlaceAd = "PlayerMarket_PlaceAd_";

        public ResourceManager()
            : base()
        {
            s_instance = this;
        }
        public static ResourceManager Get
        {
            get
            {
                return s_instance;
            }
        }
        ~ResourceManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// The public setter lets callers mark additions as not earned.
        /// </summary>
        public bool ResourcesNotEarned
        {
            get { return m_bResourcesNotEarned; }
            set { m_bResourcesNotEarned = value; }
        }

        public override void AddResourceCount(string strResourceCode, long iAmount, bool bAlwaysHomeWorld = false)
        {
            // The base add runs first and always, and the checks below only decide whether an
            // event is raised.
            base.AddResourceCount(strResourceCode, iAmount, bAlwaysHomeWorld);

            if  (ResourcesNotEarned == false)
            {
                // Look for SC earned
                if (strResourceCode == "sc")
                {
                    // For example, adding 50 "sc" raises EarnSC with 50, while adding -20 or 0
                    // raises nothing, so spending never counts as earning.
                    if (iAmount > 0)
                    {
                        EventHandler.Get.Notify_ActionOccurred("EarnSC", iAmount, false, false);
                    }
                }
            }
        }

        protected override bool IsInHomeWorld()
        {
            return GameLogic.Get.IsInHomeWorld();
        }

        protected override bool IsTransactionContextConfirmed(string strContext, ResourceCollection pTransaction)
        {
            int iSaleSlot;
            // Confirmed only when the slot holds a sale whose market ID matches the transaction's
            // single resource and whose quantity equals the amount removed. For example, a slot
            // with quantity 5 confirms a transaction of -5 of that resource, since -(long)5 == -5.
            if (IsTransactionConfirmationContext_PlayerMarket_CreateSale(strContext, out iSaleSlot))
            {
                List<PlayerMarketSaleInfo> arrSlots = PlayerMarketManager.Get.GetSaleInfos_Storefront();
                if (arrSlots != null)
                {
                    // The parsed slot must be a valid index into the storefront list, otherwise
                    // the List indexer throws ArgumentOutOfRangeException.
                    PlayerMarketSaleInfo pSlot = arrSlots[iSaleSlot];
                    if (pSlot != null)
                    {
                        // The transaction is expected to hold exactly one resource, which is read
                        // through GetOnlyResource and GetResourceCountOfOnlyResource.
                        ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec(pTransaction.GetOnlyResource());
                        if (pResourceSpec.MarketID == (long)pSlot.MarketID && pTransaction.GetResourceCountOfOnlyResource() == -(long)pSlot.Quantity)
                        {
                            return true;                    
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            // Confirmed only once the slot is empty (null); any sale still in it means not
            // confirmed.
            if (IsTransactionConfirmationContext_PlayerMarket_CollectSale(strContext, out iSaleSlot))
            {
                List<PlayerMarketSaleInfo> arrSlots = PlayerMarketManager.Get.GetSaleInfos_Storefront();
                if (arrSlots != null)
                {
                    PlayerMarketSaleInfo pSlot = arrSlots[iSaleSlot];
                    if (pSlot == null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
            // The cost half and the item half of a cancel share one rule: they are confirmed once
            // the slot is empty. With ||, the Item parser runs only if the Cost parser did not
            // match, so iSaleSlot holds the slot from whichever prefix matched.
            if (IsTransactionConfirmationContext_PlayerMarket_CancelSale_Cost(strContext, out iSaleSlot) ||
                IsTransactionConfirmationContext_PlayerMarket_CancelSale_Item(strContext, out iSaleSlot))
            {
                // Same storefront lookup as the other market branches; a null list means not
                // confirmed.
                List<PlayerMarketSaleInfo> arrSlots = PlayerMarketManager.Get.GetSaleInfos_Storefront();
                if (arrSlots != null)
                {
                    PlayerMarketSaleInfo pSlot = arrSlots[iSaleSlot];
                    if (pSlot == null)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            // Confirmed when the slot holds a sale whose Advertised flag is set; an empty slot is
            // not confirmed.
            if (IsTransactionConfirmationContext_PlayerMarket_PlaceAd(strContext, out iSaleSlot))
            {
                List<PlayerMarketSaleInfo> arrSlots = PlayerMarketManager.Get.GetSaleInfos_Storefront();
                if (arrSlots != null)
                {
                    PlayerMarketSaleInfo pSlot = arrSlots[iSaleSlot];
                    if (pSlot == null)
                    {
                        return false;
                    }
                    else
                    {
                        return pSlot.Advertised;
                    }
                }
                return false;
            }
            // BuyItem contexts have no parser here, so they reach this call along with every
            // non-market context.
            return base.IsTransactionContextConfirmed(strContext, pTransaction);
        }

        /// <summary>
        /// For example, slot 3 gives "PlayerMarket_CreateSale_3". The text comes from the builder
        /// returned by GetSharedStringBuilder and is turned into a string with ToString at once;
        /// the builder itself is not kept.
        /// </summary>
        public string GetTransactionConfirmationContext_PlayerMarket_CreateSale(int iSaleSlot)
        {
            StringBuilder sb = RALREVAN.Util.Text.GetSharedStringBuilder().Append(sc_strTransactionConfirmationContext_PlayerMarket_CreateSale).Append(iSaleSlot.ToString());
            return sb.ToString();
        }
        /// <summary>
        /// The remaining builders use the same prefix-plus-slot scheme, each with its own prefix.
        /// </summary>
        public string GetTransactionConfirmationContext_PlayerMarket_BuyItem_Cost(int iSaleSlot)
        {
            StringBuilder sb = RALREVAN.Util.Text.GetSharedStringBuilder().Append(sc_strTransactionConfirmationContext_PlayerMarket_BuyItem_Cost).Append(iSaleSlot.ToString());
            return sb.ToString();
        }
        public string GetTransactionConfirmationContext_PlayerMarket_BuyItem_Item(int iSaleSlot)
        {
            StringBuilder sb = RALREVAN.Util.Text.GetSharedStringBuilder().Append(sc_strTransactionConfirmationContext_PlayerMarket_BuyItem_Item).Append(iSaleSlot.ToString());
            return sb.ToString();
        }
        public string GetTransactionConfirmationContext_PlayerMarket_CollectSale(int iSaleSlot)
        {
            StringBuilder sb = RALREVAN.Util.Text.GetSharedStringBuilder().Append(sc_strTransactionConfirmationContext_PlayerMarket_CollectSale).Append(iSaleSlot.ToString());
            return sb.ToString();
        }
        public string GetTransactionConfirmationContext_PlayerMarket_CancelSale_Cost(int iSaleSlot)
        {
            StringBuilder sb = RALREVAN.Util.Text.GetSharedStringBuilder().Append(sc_strTransactionConfirmationContext_PlayerMarket_CancelSale_Cost).Append(iSaleSlot.ToString());
            return sb.ToString();
        }
        public string GetTransactionConfirmationContext_PlayerMarket_CancelSale_Item(int iSaleSlot)
        {
            StringBuilder sb = RALREVAN.Util.Text.GetSharedStringBuilder().Append(sc_strTransactionConfirmationContext_PlayerMarket_CancelSale_Item).Append(iSaleSlot.ToString());
            return sb.ToString();
        }
        public string GetTransactionConfirmationContext_PlayerMarket_PlaceAd(int iSaleSlot)
        {
            StringBuilder sb = RALREVAN.Util.Text.GetSharedStringBuilder().Append(sc_strTransactionConfirmationContext_PlayerMarket_PlaceAd).Append(iSaleSlot.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Parses the slot from the text after the prefix, so "PlayerMarket_CreateSale_3" gives 3
        /// and true. Any other context gives -1 and false. A matching prefix followed by
        /// non-numeric text makes int.Parse throw FormatException.
        /// </summary>
        private bool IsTransactionConfirmationContext_PlayerMarket_CreateSale(string strContext, out int iSaleSlot)
        {
            if (strContext.StartsWith(sc_strTransactionConfirmationContext_PlayerMarket_CreateSale))
            {
                iSaleSlot =  int.Parse(strContext.Substring(sc_strTransactionConfirmationContext_PlayerMarket_CreateSale.Length));
                return true;
            }
            iSaleSlot = -1;
            return false;
        }
        /// <summary>
        /// The parsers below follow the same rule, each with its own prefix.
        /// </summary>
        private bool IsTransactionConfirmationContext_PlayerMarket_CollectSale(string strContext, out int iSaleSlot)
        {
            if (strContext.StartsWith(sc_strTransactionConfirmationContext_PlayerMarket_CollectSale))
            {
                iSaleSlot =  int.Parse(strContext.Substring(sc_strTransactionConfirmationContext_PlayerMarket_CollectSale.Length));
                return true;
            }
            iSaleSlot = -1;
            return false;
        }
        private bool IsTransactionConfirmationContext_PlayerMarket_CancelSale_Cost(string strContext, out int iSaleSlot)
        {
            if (strContext.StartsWith(sc_strTransactionConfirmationContext_PlayerMarket_CancelSale_Cost))
            {
                iSaleSlot =  int.Parse(strContext.Substring(sc_strTransactionConfirmationContext_PlayerMarket_CancelSale_Cost.Length));
                return true;
            }
            iSaleSlot = -1;
            return false;
        }
        private bool IsTransactionConfirmationContext_PlayerMarket_CancelSale_Item(string strContext, out int iSaleSlot)
        {
            if (strContext.StartsWith(sc_strTransactionConfirmationContext_PlayerMarket_CancelSale_Item))
            {
                iSaleSlot =  int.Parse(strContext.Substring(sc_strTransactionConfirmationContext_PlayerMarket_CancelSale_Item.Length));
                return true;
            }
            iSaleSlot = -1;
            return false;
        }
        private bool IsTransactionConfirmationContext_PlayerMarket_PlaceAd(string strContext, out int iSaleSlot)
        {
            if (strContext.StartsWith(sc_strTransactionConfirmationContext_PlayerMarket_PlaceAd))
            {
                iSaleSlot =  int.Parse(strContext.Substring(sc_strTransactionConfirmationContext_PlayerMarket_PlaceAd.Length));
                return true;
            }
            iSaleSlot = -1;
            return false;
        }
    }
}
