/*
 * Runs resource payments as coroutines. If the player can afford the cost, it is charged, or only
 * checked, at once. Otherwise the missing resources are computed, and the player is either sent to
 * the hc store or shown a not-enough-resources menu that offers an alternate cost. The outcome is
 * written into a caller-owned ResourceTransactionResult, which holds its final values once the
 * coroutine ends. Subclasses can make missing resources free or replace the menu flow through two
 * virtual hooks.
 */
namespace RALREVAN.WB
{
    using RALREVAN;
    using RALREVAN.TK2D;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class ResourceTransactionManager : GameComponent
    {
        /// <summary>
        /// Holds the most recently constructed instance.
        /// </summary>
        private static ResourceTransactionManager s_instance;

        public ResourceTransactionManager()
        {
            s_instance = this;
        }

        ~ResourceTransactionManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Charging entry point: it passes true so the cost is applied on success.
        /// </summary>
        public IEnumerator AttemptResourceTransactionOrOfferAlternateTransaction(ResourceCollection pResources_Required, string strHCDescriptionContext, ResourceTransactionResult pResult, string strSecondaryContext, bool bResourceStoreAlwaysOnTop = false)
        {
            return this.CheckCostOrGetAlternate(pResources_Required, strHCDescriptionContext, pResult, true, strSecondaryContext, bResourceStoreAlwaysOnTop);
        }

        /// <summary>
        /// If hc itself is missing, no alternate is offered. The store opens only when the IAP
        /// feature is enabled, and the coroutine ends with pResult untouched, so State stays
        /// Failed.
        /// </summary>
        private IEnumerator CheckCostOrGetAlternate(ResourceCollection pResources_Required, string strHCDescriptionContext, ResourceTransactionResult pResult, bool bChargeTransaction = true, string strSecondaryContext = null, bool bResourceStoreAlwaysOnTop = false)
        {
            if (ResourceManager.Get.CanAffordTransaction(pResources_Required, true))
            {
                if (bChargeTransaction)
                {
                    ResourceManager.Get.ApplyTransaction(pResources_Required, true);
                }
                // Set in check-only mode too, recording what would be charged.
                pResult.ChargedTransaction = pResources_Required;
                pResult.State = TransactionResults.Success;
                pResult.UsedAlternateTransaction = false;
            }
            else
            {
                ResourceCollection pResources_Missing = ResourceManager.Get.GetResourcesNeededToCompleteTransaction(pResources_Required, true);
                foreach (string strResourceCode in pResources_Missing.GetResourceCodes())
                {
                    if (strResourceCode == "hc")
                    {
                        if (FeaturesManager.Get.IsFeatureEnabled("IAP"))
                        {
                            Menu_ResourceStore.Get.Create("hc", "MissingResources", strSecondaryContext, bResourceStoreAlwaysOnTop);
                        }
                        yield break;
                    }
                }
                ResourceCollection pResources_AlternateCost = GameUtility.GetAlternateCost(pResources_Missing);
                // The free hook replaces the alternate cost with zero hc.
                if (this.AreMissingResourcesFree(strHCDescriptionContext))
                {
                    pResources_AlternateCost = new ResourceCollection("hc", 0L);
                }
                // Yielding the nested coroutine makes this one wait until the menu flow finishes.
                yield return this.CheckCost_DisplayMenu(pResources_Required, strHCDescriptionContext, pResult, bChargeTransaction, strSecondaryContext, bResourceStoreAlwaysOnTop, pResources_Missing, pResources_AlternateCost);
            }
        }

        /// <summary>
        /// Check-only entry point: it passes false, so success fills pResult without applying the
        /// cost.
        /// </summary>
        public IEnumerator CheckTransactionOrOfferAlternate(ResourceCollection pResources_Required, string strHCDescriptionContext, ResourceTransactionResult pResult, string strSecondaryContext, bool bResourceStoreAlwaysOnTop = false)
        {
            return this.CheckCostOrGetAlternate(pResources_Required, strHCDescriptionContext, pResult, false, strSecondaryContext, bResourceStoreAlwaysOnTop);
        }

        /// <summary>
        /// Hook for subclasses; the base version never makes missing resources free.
        /// </summary>
        protected virtual bool AreMissingResourcesFree(string strContext)
        {
            return false;
        }

        /// <summary>
        /// Virtual so subclasses can replace the menu flow; it receives the missing resources and
        /// their alternate cost already computed.
        /// </summary>
        protected virtual IEnumerator CheckCost_DisplayMenu(ResourceCollection pResources_Required, string strHCDescriptionContext, ResourceTransactionResult pResult, bool bChargeTransaction, string strSecondaryContext, bool bResourceStoreAlwaysOnTop, ResourceCollection pResources_Missing, ResourceCollection pResources_AlternateCost)
        {
            Vector2 vPos;
            DooberTransactionManager.DooberTransactionCreationSpec pCreationSpec;
            Menu_NotEnoughResources.Get.Create(strHCDescriptionContext, pResources_Missing, pResources_AlternateCost, strSecondaryContext);
            // Polls once per frame until the menu closes or a purchase is tapped; closing without
            // a purchase ends in Cancelled.
            while (Menu_NotEnoughResources.Get.Showing && !Menu_NotEnoughResources.Get.WasPurchaseTapped())
            {
                yield return CoroutineCaches.NextFrame;
            }
            if (Menu_NotEnoughResources.Get.WasPurchaseTapped())
            {
                Menu_NotEnoughResources.Get.LogEvent_PurchasedMissingResources();
                Menu_NotEnoughResources.Get.Close();
                if (Menu_NotEnoughResources.Get.IsNotEnoughFree(strHCDescriptionContext))
                {
                    // A second free check, made by the menu, zeroes only the hc part of the
                    // alternate cost.
                    pResources_AlternateCost.SetResourceCount("hc", 0L);
                }
                if (ResourceManager.Get.CanAffordTransaction(pResources_AlternateCost, true))
                {
                    // The charged total copies the alternate cost, then adds the required and
                    // missing collections resource by resource.
                    pResult.ChargedTransaction = new ResourceCollection(pResources_AlternateCost);
                    pResult.ChargedTransaction.AddResourceCollection(pResources_Required);
                    pResult.ChargedTransaction.AddResourceCollection(pResources_Missing);
                    if (bChargeTransaction)
                    {
                        ResourceManager.Get.ApplyTransaction(pResult.ChargedTransaction, true);
                    }
                    pResult.State = TransactionResults.Success;
                    pResult.UsedAlternateTransaction = true;
                    // Stores the absolute count of the alternate cost's single resource.
                    pResult.AlternateCostSpent = Math.Abs(pResources_AlternateCost.GetResourceCountOfOnlyResource());
                    vPos = Menu_NotEnoughResources.Get.GetDooberTransactionPosition();
                    // The doober starts from the menu's screen position and shows the alternate
                    // cost as spent.
                    pCreationSpec = new DooberTransactionManager.DooberTransactionCreationSpec(pResources_AlternateCost, vPos, 0.3f, "Upgrade Doober End", "Upgrade Doober Shadow", "SpentHC_Screen", DooberTransaction.DooberPositionType.Screen);
                    DooberTransactionManager.Get.CreateDooberTransaction(pCreationSpec, null, null, null, null);
                }
                else if (FeaturesManager.Get.IsFeatureEnabled("IAP"))
                {
                    // Opens the store for the first resource code of the alternate cost; State
                    // stays Failed.
                    Menu_ResourceStore.Get.Create(new List<string>(pResources_AlternateCost.GetResourceCodes())[0], "MissingResources", strSecondaryContext, bResourceStoreAlwaysOnTop);
                }
                else
                {
                    // Without IAP, only this flag changes and State stays Failed.
                    pResult.UsedAlternateTransaction = true;
                }
            }
            else
            {
                pResult.State = TransactionResults.Cancelled;
            }
        }

        public static ResourceTransactionManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public enum TransactionResults
        {
            Success,
            Failed,
            Cancelled
        }

        /// <summary>
        /// Defaults describe a failed transaction with no alternate used, so any path that returns
        /// early reports Failed.
        /// </summary>
        public class ResourceTransactionResult
        {
            public ResourceCollection ChargedTransaction;
            public bool UsedAlternateTransaction = false;
            public long AlternateCostSpent = 0L;

            public ResourceTransactionManager.TransactionResults State = ResourceTransactionManager.TransactionResults.Failed;
        }
    }
}
