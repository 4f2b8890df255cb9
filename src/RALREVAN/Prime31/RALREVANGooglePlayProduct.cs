namespace RALREVAN.Prime31 {
	using global::Prime31;
	using RALREVAN.MTX;

	/// <summary>
	/// Maps a Google SKU to the store's product model.
	/// </summary>
	public class RALREVANGooglePlayProduct : MTXProduct
	{
		public RALREVANGooglePlayProduct(GoogleSkuInfo product) : base()
		{
			this.CurrencyCode = product.priceCurrencyCode;
			// Micros are millionths of the currency unit: 1990000 gives "1.99". ToString uses the
			// current culture, so the decimal mark can differ.
			this.Price = (product.priceAmountMicros / 1000000.0).ToString();
			this.FormattedPrice = product.price;
			this.ProductId = product.productId;
			this.Description = product.description;

			string search = product.title;
			int startIndex = search.IndexOf('(');	// Not all Google Play definitions add this, but in case we see it, don't bother to include it in the display name.
			if (startIndex >= 0)
			{
				// Also drop the space before the bracket: "Gems (Game)" gives "Gems".
				if (startIndex > 0 && search[startIndex-1] == ' ')
					startIndex --;
				search = search.Substring(0, startIndex);
			}
			this.Title = search;
		}
	}
}
