/*
 * Adapts the Prime31 GoogleIAB plugin to IBillingService. Initialize stores the purchase and
 * initialization callbacks, starts the plugin and subscribes private handlers to its static
 * events. Requests then return at once, and their results arrive later through those handlers,
 * which route them to the stored callbacks. Once the plugin reports billing as unsupported,
 * m_strBillingError is set and FetchCatalog, PurchaseProduct and RestorePurchasedProducts answer
 * immediately with that error. Catalog fetches and restores both go through queryInventory and
 * share one success handler. Initialize must come before PurchaseProduct or any purchase event,
 * because the purchase callback is invoked without a null check.
 */
namespace RALREVAN.Prime31
{
    using global::Prime31;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using RALREVAN.MTX;

    public class GoogleIAPServiceManager : IBillingService
    {
        private InitializationCompleteCallback m_delInitializationCallback;
        private PurchaseCompletedCallback m_delItemPurchasedCallback;
        private CatalogRetrievedCallback m_delCatalogCallback;
        private RestoreCompletedCallback m_delRestoreCompletedCallback;
        /// <summary>
        /// Only HandleBillingNotSupported assigns this, and nothing in this class clears it, so a
        /// later Initialize still fails fast.
        /// </summary>
        private string m_strBillingError;

        public BillingServices Type
        {
            get
            {
                return BillingServices.GooglePlay;
            }
        }

        public void Initialize(PurchaseCompletedCallback purchaseCallback, InitializationCompleteCallback initializationCallback)
        {
            // Removing the handlers first keeps repeated Initialize calls from subscribing each
            // handler twice. Removal works on fresh delegates because delegate equality compares
            // target and method.
            this.Uninitialize();
            this.m_delItemPurchasedCallback = purchaseCallback;
            this.m_delInitializationCallback = initializationCallback;
            GoogleIAB.setAutoVerifySignatures(false);
            GoogleIAB.init(null);
            // These are static events, so they keep this instance reachable and receiving
            // callbacks until Uninitialize runs.
            GoogleIABManager.billingSupportedEvent += new Action(this.HandleBillingSupported);
            GoogleIABManager.billingNotSupportedEvent += new Action<string>(this.HandleBillingNotSupported);
            GoogleIABManager.queryInventorySucceededEvent += new Action<List<GooglePurchase>, List<GoogleSkuInfo>>(this.HandleQueryInventorySucceeded);
            GoogleIABManager.queryInventoryFailedEvent += new Action<string>(this.HandleQueryInventoryFailed);
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += new Action<string, string>(this.HandlePurchaseCompleteAwaitingVerification);
            GoogleIABManager.purchaseSucceededEvent += new Action<GooglePurchase>(this.HandlePurchaseSucceeded);
            GoogleIABManager.purchaseFailedEvent += new Action<string, int>(this.HandlePurchaseFailed);
            GoogleIABManager.consumePurchaseSucceededEvent += new Action<GooglePurchase>(this.HandleConsumePurchaseSucceeded);
            GoogleIABManager.consumePurchaseFailedEvent += new Action<string>(this.HandleConsumePurchaseFailed);
        }

        public void Uninitialize()
        {
            GoogleIABManager.billingSupportedEvent -= new Action(this.HandleBillingSupported);
            GoogleIABManager.billingNotSupportedEvent -= new Action<string>(this.HandleBillingNotSupported);
            GoogleIABManager.queryInventorySucceededEvent -= new Action<List<GooglePurchase>, List<GoogleSkuInfo>>(this.HandleQueryInventorySucceeded);
            GoogleIABManager.queryInventoryFailedEvent -= new Action<string>(this.HandleQueryInventoryFailed);
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= new Action<string, string>(this.HandlePurchaseCompleteAwaitingVerification);
            GoogleIABManager.purchaseSucceededEvent -= new Action<GooglePurchase>(this.HandlePurchaseSucceeded);
            GoogleIABManager.purchaseFailedEvent -= new Action<string, int>(this.HandlePurchaseFailed);
            GoogleIABManager.consumePurchaseSucceededEvent -= new Action<GooglePurchase>(this.HandleConsumePurchaseSucceeded);
            GoogleIABManager.consumePurchaseFailedEvent -= new Action<string>(this.HandleConsumePurchaseFailed);
        }

        public void FetchCatalog(string[] productIds, CatalogRetrievedCallback callback)
        {
            if (this.m_strBillingError != null)
            {
                callback(null, this.m_strBillingError);
            }
            else
            {
                // Only one catalog request can be pending. A second call before the reply replaces
                // the first callback, and the first is never invoked.
                this.m_delCatalogCallback = callback;
                GoogleIAB.queryInventory(productIds);
            }
        }

        public void PurchaseProduct(MTXProduct product)
        {
            if (this.m_strBillingError != null)
            {
                this.m_delItemPurchasedCallback(null, new PurchaseError(PurchaseErrorCode.BILLING_UNAVAILABLE, "Billing is not supported: " + this.m_strBillingError));
            }
            else
            {
                // A new GUID per purchase becomes the transaction's TransactionIdentifier in
                // RALREVANGooglePlayTransaction, so each purchase gets a unique id.
                string developerPayload = Guid.NewGuid().ToString();
                GoogleIAB.purchaseProduct(product.ProductId, developerPayload);
            }
        }

        public void RestorePurchasedProducts(RestoreCompletedCallback callback)
        {
            // The callback is stored before the billing check, so on the error path it is both
            // called now and still set afterwards.
            this.m_delRestoreCompletedCallback = callback;
            if (this.m_strBillingError != null)
            {
                callback(null, "Billing is not supported: " + this.m_strBillingError);
            }
            else
            {
                // With no product list, only the purchases half of the reply matters;
                // HandleQueryInventorySucceeded turns those into transactions for this callback.
                GoogleIAB.queryInventory(null);
            }
        }

        public void ItemGranted(MTXTransaction transaction)
        {
        }

        public void FinalizeTransaction(MTXTransaction pTransaction)
        {
            // Consumption is reported to HandleConsumePurchaseSucceeded and
            // HandleConsumePurchaseFailed, which do nothing, so the caller gets no confirmation
            // either way.
            GoogleIAB.consumeProduct(pTransaction.ProductIdentifier);
        }

        public void GetAllCurrentTransactions()
        {
            // Not implemented.
        }

        public IEnumerator RefreshReceipt()
        {
            // Not implemented.
            yield break;
        }

        /// <summary>
        /// Google purchases carry their proof in RALREVANGooglePlayTransaction.PurchaseData and
        /// Signature, not in a receipt string.
        /// </summary>
        public string GetReciept()
        {
            return string.Empty;
        }

        /// <summary>
        /// A null error tells the initialization callback that billing is available.
        /// </summary>
        private void HandleBillingSupported()
        {
            if (this.m_delInitializationCallback != null)
            {
                this.m_delInitializationCallback(null);
            }
        }

        private void HandleBillingNotSupported(string error)
        {
            // The error is stored before the callback runs, so any FetchCatalog or PurchaseProduct
            // called from inside the callback already sees billing as unavailable.
            this.m_strBillingError = error;
            if (this.m_delInitializationCallback != null)
            {
                this.m_delInitializationCallback(error);
            }
        }

        /// <summary>
        /// Serves up to three consumers from one reply. For example, with a catalog request
        /// pending, no restore pending and two owned purchases, the catalog callback gets the
        /// products and the purchase callback then runs twice. If neither request is pending, the
        /// owned purchases are still replayed.
        /// </summary>
        private void HandleQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            if (this.m_delCatalogCallback != null)
            {
                List<MTXProduct> results = new List<MTXProduct>();
                foreach (GoogleSkuInfo skuInfo in skus)
                {
                    results.Add(new RALREVANGooglePlayProduct(skuInfo));
                }
                this.m_delCatalogCallback(results, null);
                // Cleared after the call so that one reply answers exactly one request.
                this.m_delCatalogCallback = null;
            }

            if (this.m_delRestoreCompletedCallback != null)
            {
                List<MTXTransaction> list2 = new List<MTXTransaction>();
                foreach (GooglePurchase purchase in purchases)
                {
                    list2.Add(new RALREVANGooglePlayTransaction(purchase));
                }
                this.m_delRestoreCompletedCallback(list2, null);
                this.m_delRestoreCompletedCallback = null;
            }
            else
            {
                // Without a pending restore, every purchase still owned is delivered again as a
                // completed purchase. Any inventory query therefore also recovers purchases that
                // were not yet consumed.
                foreach (GooglePurchase purchase2 in purchases)
                {
                    this.m_delItemPurchasedCallback(new RALREVANGooglePlayTransaction(purchase2), null);
                }
            }
        }

        /// <summary>
        /// Both pending callbacks receive the same error. The purchase callback is not told.
        /// </summary>
        private void HandleQueryInventoryFailed(string error)
        {
            if (this.m_delCatalogCallback != null)
            {
                this.m_delCatalogCallback(null, error);
                this.m_delCatalogCallback = null;
            }
            if (this.m_delRestoreCompletedCallback != null)
            {
                this.m_delRestoreCompletedCallback(null, error);
                this.m_delRestoreCompletedCallback = null;
            }
        }

        private void HandlePurchaseCompleteAwaitingVerification(string purchaseData, string signature)
        {
            // Not implemented.
        }

        private void HandlePurchaseSucceeded(GooglePurchase purchase)
        {
            this.m_delItemPurchasedCallback(new RALREVANGooglePlayTransaction(purchase), null);
        }

        private void HandlePurchaseFailed(string error, int response)
        {
            // Only the message reaches the caller, as PURCHASE_FAILED; the integer response code
            // is not passed on.
            this.m_delItemPurchasedCallback(null, new PurchaseError(PurchaseErrorCode.PURCHASE_FAILED, error));
        }

        private void HandleConsumePurchaseSucceeded(GooglePurchase purchase)
        {
            // Not implemented.
        }

        private void HandleConsumePurchaseFailed(string error)
        {
            // Not implemented.
        }
    }
}
