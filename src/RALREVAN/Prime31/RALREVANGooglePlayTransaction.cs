/*
 * Wraps a GooglePurchase as an MTXTransaction. It keeps the raw purchase JSON and the decoded
 * signature bytes, and uses the developer payload as the transaction id.
 */
namespace RALREVAN.Prime31 {
	using global::Prime31;
	using RALREVAN.MTX;
	using Google.Protobuf;

	public class RALREVANGooglePlayTransaction : MTXTransaction
	{
		public string PurchaseData;
		public ByteString Signature;

		public RALREVANGooglePlayTransaction(GooglePurchase transaction) : base()
		{
			this.PurchaseData = transaction.originalJson;
			// The signature arrives base64-encoded and is stored as raw bytes.
			this.Signature = ByteString.FromBase64(transaction.signature);

			this.ProductIdentifier = transaction.productId;

			this.TransactionIdentifier = transaction.developerPayload;
			// Each Google purchase counts as one unit.
			this.Quantity = 1;
		}
	}
}
