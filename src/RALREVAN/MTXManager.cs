/*
 * Wraps a pluggable IBillingService and drives in-app purchases through one status state machine
 * that all its methods share. RegisterBillingManager creates and initializes the service and waits
 * for InitializationComplete. InitializeProducts then fetches the catalog, HandleCatalogResponse
 * caches the products and asks the service for current transactions, and HandleStartupComplete
 * marks the manager Ready. BeginPurchase sets Pending and waits until PurchaseCompletedCallback
 * moves the state on; VerifyPurchase then checks the receipt with the server, grants resources,
 * records spending and history, and finalizes. Recent transaction ids and purchase history carry
 * across sessions through the restore-code read and write methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.MTX;
using RALREVAN.Prime31;
using RALREVAN.Util;

namespace RALREVAN
{
	// Wrapper class for the MTX Transaction Manager library

	public class MTXManager : GameComponent
	{
		/// <summary>
		/// Set by the most recently constructed instance and cleared by its finalizer only if no
		/// newer instance has replaced it; Get returns null before any construction.
		/// </summary>
		private static MTXManager s_instance = null;

		/// <summary>
		/// Products returned by the billing catalog, keyed by store product id and filled by
		/// HandleCatalogResponse; when ids repeat, the first product seen for an id is kept.
		/// </summary>
		protected Dictionary<string, MTXProduct> m_dct_strProductId_to_pMTXProduct = new Dictionary<string, MTXProduct>( );

		/// <summary>
		/// Created by RegisterBillingManager; most methods call through it without a null check, so
		/// registration must run first.
		/// </summary>
		protected IBillingService m_pBillingService = null;

		/// <summary>
		/// Filled by UpdateStoreRegion after billing initializes, and sent with every receipt
		/// verification.
		/// </summary>
		protected string m_strStoreRegion = null;

		/// <summary>
		/// Ids of the last NUM_TRACKED_TRANSACTIONS granted transactions, oldest first;
		/// PurchaseCompletedCallback treats any id found here as a duplicate.
		/// </summary>
		private List<string> m_strRecentTransactionIds = new List<string>( NUM_TRACKED_TRANSACTIONS );

		/// <summary>
		/// Set when a new purchase is accepted, read by VerifyPurchase, and cleared by
		/// FinalizeTransaction.
		/// </summary>
		protected MTXTransaction m_pCurrentTransaction = null;


		private const int NUM_TRACKED_TRANSACTIONS = 10;

		public MTXManager( )
		{
			s_instance = this;
		}

		~MTXManager( )
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static MTXManager Get
		{
			get { return s_instance; }
		}

		protected Dictionary<string, MTXProduct> ProductData
		{
			get { return m_dct_strProductId_to_pMTXProduct; }
		}

		/// <summary>
		/// Startup moves from Initializing to WaitingOnProducts, WaitingOnStartup and Ready, or to
		/// Unavailable when initialization fails; a purchase passes Pending, WaitingOnGrant and
		/// WaitingOnFinalize before returning to Ready.
		/// </summary>
		private MTXTransactionStatus m_eTransactionStatus = MTXTransactionStatus.Initializing;
		public MTXTransactionStatus TransactionState
		{
			get { return m_eTransactionStatus; }
		}

		public enum MTXRequestResult
		{
			Pending = 0,
			Success = 1,
			Fail_UnknownProductCode,
			Fail_DuplicateTransaction,
			Fail_APIError,
			Fail_BillingUnavailable,
		}
		
		/// <summary>
		/// Outcome of the last initialization or purchase request; Fail_BillingUnavailable also
		/// makes RestorePurchases, FinalizeTransaction and VerifyPurchase log and do nothing.
		/// </summary>
		private MTXRequestResult m_eRequestResult = MTXRequestResult.Pending;
		public MTXRequestResult RequestResult
		{
			get { return m_eRequestResult; }
		}

		public enum MTXTransactionStatus
		{
			Initializing = 0,
			WaitingOnProducts,
			Pending,
			WaitingOnGrant,
			WaitingOnFinalize,
			WaitingOnStartup,
			Ready,
			Unavailable
		}

		/// <summary>
		/// Whole dollars summed by VerifyPurchase, each purchase rounded up; saved with the
		/// analytics save context.
		/// </summary>
		private long m_iLifetimeCurrencySpent = 0;
		public long CurrencySpentOnIAP
		{
			get { return m_iLifetimeCurrencySpent; }
			set { m_iLifetimeCurrencySpent = value; }
		}

		private long m_iLifetimeIAPPurchases = 0;
		public long TotalIAPPurchases
		{
			get { return m_iLifetimeIAPPurchases; }
			set { m_iLifetimeIAPPurchases = value; }
		}

		/// <summary>
		/// Set when the verification server answers code 100 for a purchase.
		/// </summary>
		private bool m_bFlaggedAsCheater = false;
		public bool FlaggedAsCheater
		{
			get { return m_bFlaggedAsCheater; }
			set { m_bFlaggedAsCheater = value; }
		}

		/// <summary>
		/// Created on the first recorded purchase or when a restore code carries history; null
		/// until then.
		/// </summary>
		private TransactionHistory m_pTransactionHistory = null;

		public string StoreRegion
		{
			get { return m_strStoreRegion; }
		}


		/// <summary>
		/// Coroutine that polls once per frame until InitializationComplete moves the state off
		/// Initializing, so it never finishes if the service never calls back. The store region is
		/// fetched afterwards, whether initialization succeeded or failed.
		/// </summary>
		public IEnumerator RegisterBillingManager<T>( ) where T : IBillingService
		{
			m_pBillingService = System.Activator.CreateInstance<T>( );
			m_pBillingService.Initialize( new PurchaseCompletedCallback( PurchaseCompletedCallback ), new InitializationCompleteCallback( InitializationComplete ) );
			while( TransactionState == MTXTransactionStatus.Initializing ) {
				yield return CoroutineCaches.NextFrame;
			}
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( UpdateStoreRegion( ), string.Empty ) );
		}

		/// <summary>
		/// The default region is the device country code; because this is a coroutine, overrides
		/// may fetch the region asynchronously.
		/// </summary>
		public virtual IEnumerator UpdateStoreRegion( )
		{
			m_strStoreRegion = Device.GetCountryCode( );
			yield break;
		}

		/// <summary>
		/// Collects, from every entry of the IAP resource table, the product id listed for this
		/// app's bundle id, then asks the billing service for those products.
		/// </summary>
		public void InitializeProducts( )
		{
			var iapResources = JSONData.Get.IAP_Base.IAP_Resources.Values;
			List<string> productKeyList = new List<string>( );
			string companyIdentifier = Device.BundleId;
			foreach( var jsonProductsArray in iapResources ) {
				int length = jsonProductsArray.Length;
				var newSize = productKeyList.Count + length;
				if( newSize < productKeyList.Capacity )
					productKeyList.Capacity = newSize;
				for( int i = 0; i < length; ++i )
					productKeyList.Add( jsonProductsArray[ i ].ProductIds[ companyIdentifier ] );
			}

			// HandleCatalogResponse receives the result, so the state stays WaitingOnProducts
			// until the service answers.
			FetchCatalog( productKeyList.ToArray( ), HandleCatalogResponse );
		}

		protected void FetchCatalog( string[ ] productIdentifiers, CatalogRetrievedCallback funcCallback )
		{
			m_eTransactionStatus = MTXTransactionStatus.WaitingOnProducts;
			m_pBillingService.FetchCatalog( productIdentifiers, funcCallback );
		}

		/// <summary>
		/// Forwards to the service unless initialization failed; in that case the caller's callback
		/// is never invoked.
		/// </summary>
		public void RestorePurchases( RestoreCompletedCallback callback )
		{
			if( m_eRequestResult != MTXRequestResult.Fail_BillingUnavailable ) {
				m_pBillingService.RestorePurchasedProducts( callback );
			} else {
				Debug.LogErrorFormat( "BillingManager is not available! ({0})", m_eTransactionStatus );
			}
		}

		/// <summary>
		/// Called by the billing service, and by Editor_AutoPurchase, when a purchase finishes.
		/// While a purchase is Pending, an id already granted is finalized at once as a duplicate;
		/// any other transaction is stored and the state moves to WaitingOnGrant, which ends the
		/// wait in BeginPurchase. When no purchase is pending, the transaction goes to
		/// HandleRecoveredTransaction. Any error leaves the state Ready with Fail_APIError.
		/// </summary>
		protected void PurchaseCompletedCallback( MTXTransaction pTransaction, PurchaseError pError = null )
		{
			if( pError == null ) {
				if( m_eTransactionStatus == MTXTransactionStatus.Pending ) {
					// A repeat of one of the last ten granted ids: nothing is granted, and the
					// transaction is only finalized with the service.
					if( m_strRecentTransactionIds.Contains( pTransaction.TransactionIdentifier ) ) {
						// duplicate, have already processed this transaction
						m_eTransactionStatus = MTXTransactionStatus.WaitingOnFinalize;
						m_eRequestResult = MTXRequestResult.Fail_DuplicateTransaction;
						FinalizeTransaction( pTransaction );
					} else {
						m_pCurrentTransaction = pTransaction;
						m_eTransactionStatus = MTXTransactionStatus.WaitingOnGrant;
						m_eRequestResult = MTXRequestResult.Success;
					}
				} else {
					// No purchase is waiting, so the subclass hook decides what to do; the base
					// hook does nothing.
					RALREVANEngine.Get.StartCoroutine( TrackCoroutine( HandleRecoveredTransaction( pTransaction ), string.Empty ) );
				}
			} else {
				// HandleAPIError immediately overwrites this with Ready, which also releases a
				// waiting BeginPurchase.
				m_eTransactionStatus = MTXTransactionStatus.WaitingOnFinalize;
				HandleAPIError( pError.ToString( ) );
			}
		}

		/// <summary>
		/// Appends the id, then trims from the front so at most ten remain; an 11th id removes the
		/// oldest. A save is requested every time so the list survives a restart.
		/// </summary>
		private void AddRecentTransaction( MTXTransaction pTransaction )
		{
			m_strRecentTransactionIds.Add( pTransaction.TransactionIdentifier );
			if( m_strRecentTransactionIds.Count > NUM_TRACKED_TRANSACTIONS ) {
				m_strRecentTransactionIds.RemoveRange( 0, m_strRecentTransactionIds.Count - NUM_TRACKED_TRANSACTIONS );
			}
			GameSaver.Get.RequestSave( SaveGameContexts.Get.Transactions );
		}

		/// <summary>
		/// On success every product is cached by id with duplicates ignored, the service is asked
		/// for its current transactions, and the state waits in WaitingOnStartup for
		/// HandleStartupComplete. On error the state becomes Ready with Fail_APIError and the cache
		/// is left unchanged.
		/// </summary>
		protected void HandleCatalogResponse( List<MTXProduct> lst_pProducts, string error = null )
		{
			if( error == null ) {
				foreach( MTXProduct pProduct in lst_pProducts ) {
					string strProductId = pProduct.ProductId;
					if( !m_dct_strProductId_to_pMTXProduct.ContainsKey( strProductId ) ) {
						m_dct_strProductId_to_pMTXProduct.Add( strProductId, pProduct );
					}
				}
				m_pBillingService.GetAllCurrentTransactions( );
				m_eTransactionStatus = MTXTransactionStatus.WaitingOnStartup;
			} else {
				HandleAPIError( error );
			}
		}

		/// <summary>
		/// Closes a transaction with the service and returns the manager to Ready. It refuses to
		/// run while WaitingOnGrant, so a caller that has just granted the item first sets
		/// WaitingOnFinalize, as VerifyPurchase does.
		/// </summary>
		public void FinalizeTransaction( MTXTransaction transaction )
		{
			if( m_eRequestResult != MTXRequestResult.Fail_BillingUnavailable ) {
				if( m_eTransactionStatus != MTXTransactionStatus.WaitingOnGrant ) {
					m_pBillingService.FinalizeTransaction( transaction );
					m_pCurrentTransaction = null;
					m_eTransactionStatus = MTXTransactionStatus.Ready;
				} else {
					Debug.LogError( "Use ItemGranted to finalize a successful purchase!" );
				}
			} else {
				Debug.LogErrorFormat( "BillingManager is not available! ({0})", m_eTransactionStatus );
			}
		}

		/// <summary>
		/// Filled by VerifyPurchase because a coroutine cannot return a value. It stays Unknown
		/// when billing is unavailable, no receipt exists or the server code is unhandled.
		/// </summary>
		public class VerifyResult
		{
			public enum Result { VerificationSucceeded, VerificationFailed, VerificationIncomplete, Unknown }
			public Result result;
		}

		/// <summary>
		/// Coroutine that validates the current transaction. It refreshes the receipt, then sends
		/// the Google Play purchase data and signature, the item, region, price and build timestamp
		/// to the server. Code 0 records spending and history, grants the resources and waits for a
		/// save, then reports the grant, remembers the id and finalizes. Code 100 finalizes without
		/// granting. Code 101 leaves the transaction open.
		/// </summary>
		public IEnumerator VerifyPurchase( MTXProduct pProduct, ResourceCollection pItem, VerifyResult verifyResult )
		{
			verifyResult.result = VerifyResult.Result.Unknown;
			if( m_eRequestResult != MTXRequestResult.Fail_BillingUnavailable ) {
				// The receipt is read only after the refresh coroutine completes; a null receipt
				// ends verification with result Unknown.
				yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( m_pBillingService.RefreshReceipt( ), string.Empty ) );
				string strReciept = m_pBillingService.GetReciept( );
				if( strReciept != null ) {
					ServerCommunication.GenericResponse pResult = new ServerCommunication.GenericResponse();
					// The current transaction is read as the Google Play type to obtain its
					// purchase data and signature.
					RALREVANGooglePlayTransaction pGoogleTransaction = ( RALREVANGooglePlayTransaction )m_pCurrentTransaction;
					// Debug option: the signature is replaced with an empty one before sending.
					if( DebugOptions.Get.ForceInvalidIAPReceipt ) {
						pGoogleTransaction.Signature = Google.Protobuf.ByteString.Empty;
					}
					yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( ServerCommunication.Get.VerifyIapReceiptAndroid( pGoogleTransaction.PurchaseData, 
						                                                            pGoogleTransaction.Signature,
						                                                            pItem.ToString(), 
						                                                            m_strStoreRegion, 
						                                                            pProduct.CurrencyCode, 
						                                                            pProduct.Price,
						                                                            JSONData.Get.BuildVersion.VersionNumbers.Timestamp,
						                                                            pResult ), string.Empty ) );

					if( pResult.responseCode == 0 ) {
						ResourceCollection pResources_Unused;
						MTXProduct pProduct_Unused;
						JSON_IAP_Base.JSON_Product jProductData = null;
						ResolveProductIDToProductData( pProduct.ProductId, out pResources_Unused, out pProduct_Unused, out jProductData );
						// Spending is taken from the product's cost economy context as a count of
						// the resource "cents", not from the store price.
						long iCents = EconomyManager.Get.GetResourceCollection( jProductData.EconomyContext_Cost, null ).GetResourceCount( "cents" );
						// Rounded up to whole dollars: 499 cents gives 4.99 and then 5, while 500
						// cents gives exactly 5.
						int iUSDollars = Mathf.CeilToInt( iCents / 100f );
						m_iLifetimeCurrencySpent += iUSDollars;
						m_iLifetimeIAPPurchases += 1;
						GameSaver.Get.RequestSave( SaveGameContexts.Get.AnalyticData );

						RecordTransactionInHistory( pItem, iUSDollars );
						// Resources are applied and a save is awaited before ItemGranted, so the
						// grant is saved before the transaction is closed.
						yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( AddPurchaseToResources( pItem ), string.Empty ) );
						m_pBillingService.ItemGranted( m_pCurrentTransaction );
						AddRecentTransaction( m_pCurrentTransaction );

						// Required, because FinalizeTransaction refuses to run while the state is
						// still WaitingOnGrant.
						m_eTransactionStatus = MTXTransactionStatus.WaitingOnFinalize;
						FinalizeTransaction( m_pCurrentTransaction );
						verifyResult.result = VerifyResult.Result.VerificationSucceeded;
					} else if( pResult.responseCode == 100 ) {
						// item already granted
						m_bFlaggedAsCheater = true;
						GameSaver.Get.RequestSave( SaveGameContexts.Get.AnalyticData );

						// Uses the same closing steps as code 0, but records no resources,
						// spending or history; the result is VerificationFailed.
						m_pBillingService.ItemGranted( m_pCurrentTransaction );
						AddRecentTransaction( m_pCurrentTransaction );

						m_eTransactionStatus = MTXTransactionStatus.WaitingOnFinalize;
						FinalizeTransaction( m_pCurrentTransaction );
						verifyResult.result = VerifyResult.Result.VerificationFailed;
					} else if( pResult.responseCode == 101 ) {
						// The transaction stays current and the state stays WaitingOnGrant, so
						// verification can be run again.
						verifyResult.result = VerifyResult.Result.VerificationIncomplete;
					} else {
						Debug.LogErrorFormat( "Unhandled Verify IAP Receipt Response Code {0}", pResult.responseCode );
					}
				}
			} else {
				Debug.LogErrorFormat( "BillingManager is not available! ({0})", m_eTransactionStatus );
			}
		}

		/// <summary>
		/// Maps a resource code to the numeric type stored in history: "hc" gives 1, "mc" gives 2,
		/// and "sc" or any other code gives 0.
		/// </summary>
		protected virtual int GetResourceTypeCode( string strResourceCode )
		{
			switch( strResourceCode ) {
				case "sc":
				default:
					return 0;
				case "hc":
					return 1;
				case "mc":
					return 2;
			}
		}

		/// <summary>
		/// Writes one history entry per resource code, each stamped with the build timestamp and
		/// carrying the full dollar amount; a two-code collection bought for 5 dollars records 5
		/// twice. Counts are cast to int.
		/// </summary>
		public void RecordTransactionInHistory( ResourceCollection pTransaction, int iUSDollars )
		{
			m_pTransactionHistory = m_pTransactionHistory ?? new TransactionHistory();
			foreach( var iterator in pTransaction.GetResourceCodes() ) {
				m_pTransactionHistory.RecordTransaction( JSONData.Get.BuildVersion.VersionNumbers.Timestamp,
					GetResourceTypeCode( iterator ), ( int )pTransaction.GetResourceCount( iterator ), iUSDollars );
			}
		}

		/// <summary>
		/// The Conditional attribute removes calls to this method from builds where UNITY_EDITOR is
		/// not defined.
		/// </summary>
		[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
		public void Editor_AutoPurchase( MTXProduct product )
		{
			// Simulates the store callback; the transaction is handled as a purchase only if
			// BeginPurchase has already set Pending.
			MTXTransaction transaction = new MTXTransaction( product.ProductId, 1 );
			PurchaseCompletedCallback( transaction );
		}

		public virtual void StopAllFunctions( )
		{
			StopAllTrackedCoroutines( );
		}

		/// <summary>
		/// Before the catalog arrives, every id returns Fail_UnknownProductCode.
		/// </summary>
		public MTXRequestResult GetProduct( string strProductId, out MTXProduct pProduct )
		{
			if( m_dct_strProductId_to_pMTXProduct.TryGetValue( strProductId, out pProduct ) ) {
				return MTXRequestResult.Success;
			}

			return MTXRequestResult.Fail_UnknownProductCode;
		}

		/// <summary>
		/// Returns the live key collection of every cached product; the argument is not read.
		/// </summary>
		public ICollection<string> GetProductCodes( string ResourceKeys )
		{
			return m_dct_strProductId_to_pMTXProduct.Keys;
		}

		/// <summary>
		/// Coroutine that resets the result to Pending, starts the store purchase, then polls each
		/// frame until the callback or an API error moves the state off Pending; subclass hooks run
		/// before and after.
		/// </summary>
		public IEnumerator BeginPurchase( MTXProduct pProduct )
		{
			PurchaseProductBeginning( );

			m_eRequestResult = MTXRequestResult.Pending;
			m_eTransactionStatus = MTXTransactionStatus.Pending;
			m_pBillingService.PurchaseProduct( pProduct );

			while( TransactionState == MTXTransactionStatus.Pending ) {
				yield return CoroutineCaches.NextFrame;
			}

			PurchaseProductFinished( );
		}

		/// <summary>
		/// Parses a decimal price and scales it to hundredths, truncating toward zero.
		/// </summary>
		private long GetPriceValue( string strPrice )
		{
			float fPrice = float.Parse( strPrice );
			return ( long )( fPrice * 100 );
		}

		protected virtual void PurchaseProductBeginning( )
		{
			// Overloadable
		}

		protected virtual void PurchaseProductFinished( )
		{
			// Overloadable
		}

		/// <summary>
		/// Mode 1 writes nothing. Otherwise the recent ids are appended in order to the packet,
		/// which must be an MTXManagerData, and history is added only if it exists.
		/// </summary>
		public void WriteToRestoreCode( Google.Protobuf.IMessage pMessage, int iMode )
		{
			if( iMode == 1 ) {
				return;
			}

			var pTypedPacket = pMessage as MTXManagerData;
			for( int i = 0; i < m_strRecentTransactionIds.Count; ++i ) {
				pTypedPacket.RecentTransactions.Add( m_strRecentTransactionIds[ i ] );
			}

			if( null != m_pTransactionHistory ) {
				pTypedPacket.TransactionHistory = m_pTransactionHistory.WriteData( iMode );
			}
		}

		/// <summary>
		/// Mode 1 reads nothing. Otherwise the recent ids are replaced by the packet's list, and
		/// history is rebuilt only when the packet carries it; without it, the current history is
		/// kept.
		/// </summary>
		public void ReadFromRestoreCode( Google.Protobuf.IMessage pMessage, int iMode )
		{
			if( iMode == 1 ) {
				return;
			}

			var pTypedPacket = pMessage as MTXManagerData;
			m_strRecentTransactionIds.Clear( );
			for( int i = 0; i < pTypedPacket.RecentTransactions.Count; ++i ) {
				m_strRecentTransactionIds.Add( pTypedPacket.RecentTransactions[ i ] );
			}

			if( null != pTypedPacket.TransactionHistory ) {
				m_pTransactionHistory = new TransactionHistory( iMode, pTypedPacket.TransactionHistory );
			}
		}

		/// <summary>
		/// Expects the economy context to hold a single resource and returns its count.
		/// </summary>
		public long GetQuantityFromEconomyContext( string strContext )
		{
			ResourceCollection pResourceCollection = EconomyManager.Get.GetResourceCollection( strContext );
			return pResourceCollection.GetResourceCountOfOnlyResource( );
		}

		/// <summary>
		/// Final step of startup, after HandleCatalogResponse has set WaitingOnStartup.
		/// </summary>
		public void HandleStartupComplete( )
		{
			m_eTransactionStatus = MTXTransactionStatus.Ready;
		}

		/// <summary>
		/// Hook for transactions that arrive when no purchase is pending; the base does nothing, so
		/// such transactions are neither granted nor finalized here.
		/// </summary>
		protected virtual IEnumerator HandleRecoveredTransaction( MTXTransaction pTransaction )
		{
			yield break;
		}

		/// <summary>
		/// Billing service callback. An error sets Unavailable and Fail_BillingUnavailable, which
		/// blocks later calls and triggers a retry on focus; success moves to WaitingOnProducts.
		/// Either branch ends the wait in RegisterBillingManager.
		/// </summary>
		protected virtual void InitializationComplete( string error )
		{
			if( error != null ) {
				m_eRequestResult = MTXRequestResult.Fail_BillingUnavailable;
				m_eTransactionStatus = MTXTransactionStatus.Unavailable;
				Debug.LogErrorFormat( "Error during initializing {0} BillingService!\nError: {1}", m_pBillingService.Type, error );
			} else {
				m_eRequestResult = MTXRequestResult.Success;
				m_eTransactionStatus = MTXTransactionStatus.WaitingOnProducts;
			}
		}

		/// <summary>
		/// Applies the resources, then waits until a forced save gets its response.
		/// </summary>
		public virtual IEnumerator AddPurchaseToResources( ResourceCollection pResources )
		{
			ResourceManager.Get.ApplyTransaction( pResources, true );
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( GameSaver.Get.ForceImmediateSave( GameSaver.YieldType.WaitForSaveResponse ), string.Empty ) );
		}

		/// <summary>
		/// Returns true only if the id is in the cached catalog and some entry of the IAP resource
		/// table lists it for this bundle id. The matching entry's table key becomes the resource
		/// code, and its product economy context gives the quantity. When the id is cached but
		/// missing from the table, pProduct is still set while pResources is null and the result is
		/// false.
		/// </summary>
		public bool ResolveProductIDToProductData( string strProductId, out ResourceCollection pResources, out MTXProduct pProduct, out JSON_IAP_Base.JSON_Product jProductData )
		{
			jProductData = null;
			pProduct = null;
			if( m_dct_strProductId_to_pMTXProduct.TryGetValue( strProductId, out pProduct ) ) {
				//Loop over the Product_Id to Resource computation table 
				Dictionary<string, JSON_IAP_Base.JSON_Product[]> iapResources = JSONData.Get.IAP_Base.IAP_Resources;
				bool bFound = false;
				string strTransactionKey = null;
				string companyIdentifier = Device.BundleId;
				JSON_IAP_Base.JSON_Product jProduct = null;
				foreach( var valuePair in iapResources ) {
					JSON_IAP_Base.JSON_Product[] jProducts = valuePair.Value;
					int length = jProducts.Length;
					for( int i = 0; i < length; ++i ) {
						jProduct = jProducts[ i ];
						if( jProduct.ProductIds[ companyIdentifier ] == strProductId ) {
							bFound = true;
							strTransactionKey = valuePair.Key;
							jProductData = jProduct;
							// Breaks only the inner loop; bFound stops the outer one, and jProduct
							// keeps the matched entry.
							break;
						}
					}

					if( bFound )
						break;
				}

				if( bFound ) {
					long iQuantity = Get.GetQuantityFromEconomyContext( jProduct.EconomyContext_Product );
					pResources = new ResourceCollection( strTransactionKey, iQuantity );
					return true;
				}
			}

			pResources = null;
			return false;
		}

		/// <summary>
		/// Logs the error and returns to Ready with Fail_APIError, so a waiting BeginPurchase stops
		/// and a new request can start.
		/// </summary>
		void HandleAPIError( string error )
		{
			Debug.LogErrorFormat( "MTX ERROR: {0}", error );
			m_eTransactionStatus = MTXTransactionStatus.Ready;
			m_eRequestResult = MTXRequestResult.Fail_APIError;
		}

		/// <summary>
		/// When the app regains focus after a failed initialization, the service is initialized
		/// again, and InitializationComplete then updates the state.
		/// </summary>
		public override void OnApplicationFocus( bool bFocused )
		{
			if( bFocused ) {
				if( m_eRequestResult == MTXRequestResult.Fail_BillingUnavailable ) {
					// retry registration
					m_pBillingService.Initialize( new PurchaseCompletedCallback( PurchaseCompletedCallback ), new InitializationCompleteCallback( InitializationComplete ) );
				}
			}
		}
	}
}
