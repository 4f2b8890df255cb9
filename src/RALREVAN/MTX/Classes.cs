/*
 * Plain data holders for in-app purchases: an error code with its reason, a transaction naming a
 * product and a quantity, and a product with its display text and price. Each class only stores
 * its fields and formats them in ToString.
 */
namespace RALREVAN.MTX
{
    #region Config Classes
    public class PurchaseError
    {
        public PurchaseErrorCode code;
        public string reason;

        public PurchaseError(PurchaseErrorCode code, string reason)
        {
            this.code = code;
            this.reason = reason;
        }

        public override string ToString()
        {
            return string.Format("Purchase Error {0}: {1}", code, reason);
        }
    }
    #endregion

    #region Data Classes

    public class MTXTransaction
    {
        public string ProductIdentifier;
        public string TransactionIdentifier;
        public int Quantity;

        /// <summary>
        /// Lets derived classes create an instance without a product; the fields then keep their
        /// default values.
        /// </summary>
        protected MTXTransaction()
        {
        }

        public MTXTransaction(string productIdentifier, int quantity)
        {
            ProductIdentifier = productIdentifier;
            Quantity = quantity;
        }

        public override string ToString()
        {
            // Neither constructor sets TransactionIdentifier, so it prints as empty until
            // something assigns it.
            return string.Format("Store Transaction {0}: {1} x {2}", TransactionIdentifier, Quantity, ProductIdentifier);
        }
    }

    public class MTXProduct
    {
        #region old fields
        public string CountryCode;
        public string CurrencyCode;
        public string Price;
        #endregion

        public string FormattedPrice;
        public string ProductId;
        public string Title;
        public string Description;
        /// <summary>
        /// Keeps the value 1 when the parameterless constructor is used.
        /// </summary>
        public int Quantity = 1;

        public MTXProduct()
        {
        }

        public MTXProduct(string productIdentifier, int quantity)
        {
            ProductId = productIdentifier;
            Quantity = quantity;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", ProductId, FormattedPrice);
        }
    }
    #endregion
}
