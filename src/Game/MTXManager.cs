using System.Collections;
using System.Collections.Generic;

using UnityEngine;


namespace Game
{
	/// <summary>
	/// Game-side purchase manager that marks purchase rewards as not earned and serializes recovery
	/// of interrupted transactions.
	/// </summary>
	public class MTXManager : RALREVAN.MTXManager 
	{
		private static MTXManager s_instance = null;
		public MTXManager() : base()
		{
			s_instance = this;

		}


		~MTXManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}


		public static MTXManager Get { get { return s_instance; } }

		private enum RegionResult
		{
			Pending,
			Success,
			Failed,
		}

		RegionResult m_eRegionResult;

		private bool m_bRecoveringTransaction;

		public override IEnumerator UpdateStoreRegion ()
		{
			m_eRegionResult.GetHashCode(); //used to see compiles issues in third party code.

			yield return RALREVAN.RALREVANEngine.Get.StartCoroutine (base.UpdateStoreRegion ());

		}

		public override IEnumerator AddPurchaseToResources (RALREVAN.ResourceCollection pResources)
		{
			//  We need to determine the best way to resolve this.
			//  The simple/best way would be to have all of our resource gifts
			//  from purchases be backed by vcs, having them go through the
			//  normal resource gain pipeline. But we don't do that everywhere, 
			//  so I will have to keep a bool flag here.
			ResourceManager.Get.ResourcesNotEarned = true;

			yield return RALREVAN.RALREVANEngine.Get.StartCoroutine (TrackCoroutine (base.AddPurchaseToResources (pResources), string.Empty));

			ResourceManager.Get.ResourcesNotEarned = false;
		}

		public bool IsHandlingATransaction()
		{
			// Initializing, WaitingOnProducts, WaitingOnStartup and Ready count as not handling; every
			// other state counts as an active transaction.
			return TransactionState != RALREVAN.MTXManager.MTXTransactionStatus.Initializing && 
					(TransactionState != RALREVAN.MTXManager.MTXTransactionStatus.WaitingOnProducts) &&
					(TransactionState != RALREVAN.MTXManager.MTXTransactionStatus.WaitingOnStartup) &&
					TransactionState != RALREVAN.MTXManager.MTXTransactionStatus.Ready;
		}

		protected override IEnumerator HandleRecoveredTransaction(RALREVAN.MTX.MTXTransaction pTransaction)
		{
			// Recovery waits until the store reaches Ready, and then until game initialization has
			// finished.
			while (TransactionState != RALREVAN.MTXManager.MTXTransactionStatus.Ready) {
				// just wait
				yield return null;
			}

			RALREVAN.ResourceCollection pResources;
			RALREVAN.MTX.MTXProduct pProduct;
			RALREVAN.JSON_IAP_Base.JSON_Product jProductData;

			if (ResolveProductIDToProductData (pTransaction.ProductIdentifier, out pResources, out pProduct, out jProductData)) {
				while (GameLogic.Get.IsInitializing)
					yield return null;

				// Only one recovered transaction is verified at a time; others wait frame by frame
				// until the flag clears.
				while (m_bRecoveringTransaction)
					yield return RALREVAN.CoroutineCaches.NextFrame;
				
				m_bRecoveringTransaction = true;

				// Verification works on the current transaction field, which is why recoveries
				// must not overlap.
				m_pCurrentTransaction = pTransaction as RALREVAN.MTX.MTXTransaction;
				RALREVAN.MTXManager.VerifyResult pVerifyResult = new RALREVAN.MTXManager.VerifyResult ();
				
				yield return RALREVAN.RALREVANEngine.Get.StartCoroutine (TrackCoroutine(VerifyPurchase (pProduct, pResources, pVerifyResult), string.Empty));
				m_bRecoveringTransaction = false;
			}
			else
			{
				// A product ID that cannot be resolved is only logged; the transaction is not
				// verified.
				Debug.LogErrorFormat("Unable to resolve recovered Transaction.\nProductId: {0} TransactionId: {1}", 
					pTransaction.ProductIdentifier, pTransaction.TransactionIdentifier);
			}
		}

		protected override void InitializationComplete(string error = null)
		{
			base.InitializationComplete(error);
			if (error == null)
			{
				// An open store menu is rebuilt once initialization succeeds so its entries
				// reflect the loaded products.
				if (Menu_ResourceStore.Get != null && Menu_ResourceStore.Get.Showing == true)
				{
					Menu_ResourceStore.Get.CreatePurchaseEntriesDisplay();
				}
			}
		} 

	

		private void HandleRegionCatalogResponse(List<RALREVAN.MTX.MTXProduct> lst_pProducts, string error = null)
		{
			if (error == null)
			{
				if (lst_pProducts.Count > 0)
				{
					// The region is taken from the first product's country code; an empty list
					// counts as a failure.
					m_strStoreRegion = lst_pProducts[0].CountryCode;
					m_eRegionResult = RegionResult.Success;
				}
				else
				{
					Debug.LogError("Failed to find Region Product in catalog");
					m_eRegionResult = RegionResult.Failed;
				}
			}
			else
			{
				Debug.LogErrorFormat("Catalog Region request failed with error: {0}", error);
				m_eRegionResult = RegionResult.Failed;
			}
		}
	}
}
