/*
 * Holds one player-market sale for UI use and converts it between its source formats. It can be
 * built from a server UserOffering, which sets no seller fields, or from an advertised
 * MarketOffering, which carries the seller and platform IDs. It can also be built from explicit
 * values or from the nested JSON record. The JSON record stores the sale and seller IDs as base64
 * strings. CreatePersistenceData encodes them, the JSON constructor decodes them, and Deserialize
 * reads the record from a SimpleJSON node, so a sale can be cached and rebuilt.
 */
using Google.Protobuf;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using static RALREVAN.ServerCommunication;
using RALREVAN.Util;
using SimpleJSON;
using UnityEngine;

namespace RALREVAN.WB
{
	/// <summary>
	/// Sale info record for use in a UI sense.
	/// </summary>
	public class PlayerMarketSaleInfo
	{
		public class JSON_PlayerMarketSaleInfo : JSON_BaseSimple
		{			
			public string SaleID = null;
			public uint MarketID;
			public uint Quantity = 0;	// 0 is the sold out quantity
			public uint Price;	// 0 is reserved for free, which can't be sold.
			public string SoldToName;
			public bool Advertised = false;
			
			public string SellerId;
			public string SellerName;
			public int SellerXp;

			public bool BoughtByNPC;

			public string FacebookId;
			public string GameCenterId;
			public string GooglePlayId;

			public string CustomData;
			
			public JSON_PlayerMarketSaleInfo(){}
			
			
			public override void Deserialize( JSONNode pNode )
			{
				SaleID = pNode["SaleID"];
				// Integer fields are read as int and cast to uint. In the default unchecked
				// context, a negative stored value wraps to a large number, for example -1 becomes
				// 4294967295.
				MarketID = (uint)pNode["MarketID"].AsInt;
				Quantity = (uint)pNode["Quantity"].AsInt;
				Price = (uint)pNode["Price"].AsInt;
				
				string soldTo = pNode["SoldToName"].Value;
				// A missing value or the literal text "null" leaves the field null, so Sold stays
				// false and the IDs are not decoded later.
				if( soldTo != null && soldTo != "null" ) { SoldToName = soldTo; }
				Advertised = pNode["Advertised"].AsBool;
				
				string id;
				id = pNode["SellerId"].Value;
				if( id != null && id != "null" ) { SellerId = id; }
				
				string name;
				name = pNode["SellerName"].Value;
				if( name != null && name != "null" ) { SellerName = name; }

				SellerXp = pNode["SellerXp"].AsInt;
				BoughtByNPC = pNode["BoughtByNPC"].AsBool;
				
				id = pNode["FacebookId"].Value;
				if( id != null && id != "null" ) { FacebookId = id; }
				
				id = pNode["GameCenterId"].Value;
				if( id != null && id != "null" ) { GameCenterId = id; }
				
				id = pNode["GooglePlayId"].Value;
				if( id != null && id != "null" ) { GooglePlayId = id; }

				id = pNode["CustomData"].Value;
				if( id != null && id != "null" ) { CustomData = id; }
			}
		}
		
		
		//
		// Construction
		public PlayerMarketSaleInfo()
		{
		}

		/// <summary>
		/// Seller fields are set to null, and SellerXp, BoughtByNPC and the platform IDs keep their
		/// defaults.
		/// </summary>
		public PlayerMarketSaleInfo( UserOffering pOffering )
		{
			SaleID = pOffering.Id;

			MarketID = pOffering.ItemId;
			CustomData = pOffering.ItemData;
			Quantity = pOffering.Quantity;
			Price = pOffering.Price;
			SoldToName = pOffering.SoldToName;
			Advertised = pOffering.Advertised;
			
			SellerId = null;
			SellerName = null;
		}
		
		/// <summary>
		/// An advertised offering is taken as unsold and not advertised by this player, whatever
		/// the source says.
		/// </summary>
		public PlayerMarketSaleInfo( AdvertisementList.Types.MarketOffering pOffering )
		{
			SaleID = pOffering.Id;
			MarketID = pOffering.ItemId;
			CustomData = pOffering.ItemData;
			Quantity = pOffering.Quantity;
			Price = pOffering.Price;
			SoldToName = null;
			Advertised = false;
			
			SellerId = pOffering.SellerId;
			SellerName = pOffering.SellerName;
			SellerXp = (int)pOffering.SellerXp;
			
			FacebookId = pOffering.FacebookId;
			GameCenterId = pOffering.GameCenterId;
			GooglePlayId = pOffering.GooglePlayId;
		}
		
		public PlayerMarketSaleInfo( uint uiMarketID, uint uiQuantity, uint uiPrice, string strSellerName, int iSellerXp )
		{
			// The sale ID stays at its default until SetSaleID assigns one.
			SaleID = default(OfferingId);
			MarketID = uiMarketID;
			CustomData = null;
			Quantity = uiQuantity;
			Price = uiPrice;
			SoldToName = null;
			Advertised = false;
			
			SellerId = null;
			SellerName = strSellerName;
			SellerXp = iSellerXp;
		}
		
		public PlayerMarketSaleInfo( JSON_PlayerMarketSaleInfo pData )
		{
			// The sale and seller IDs are decoded from base64 only when present; otherwise SaleID
			// keeps its default and SellerId stays null.
			if( pData.SaleID != null ) { SaleID = ByteString.FromBase64( pData.SaleID ); }
			MarketID = pData.MarketID;
			CustomData = pData.CustomData;
			Quantity = pData.Quantity;
			Price = pData.Price;
			SoldToName = pData.SoldToName;
			Advertised = pData.Advertised;
			
			if( pData.SellerId != null ) { SellerId = ByteString.FromBase64( pData.SellerId ); }
			SellerName = pData.SellerName;
			SellerXp = pData.SellerXp;
			BoughtByNPC = pData.BoughtByNPC;
			
			FacebookId = pData.FacebookId;
			GameCenterId = pData.GameCenterId;
			GooglePlayId = pData.GooglePlayId;
		}


		//
		// Accessors
		public bool Sold { get { return !string.IsNullOrEmpty( SoldToName ); } }
		
		/// <summary>
		/// Produces the inverse of the JSON constructor, so passing the result back through it
		/// rebuilds the same field values.
		/// </summary>
		public JSON_PlayerMarketSaleInfo CreatePersistenceData()
		{
			JSON_PlayerMarketSaleInfo data = new JSON_PlayerMarketSaleInfo();
			
			data.SaleID = SaleID.id != null ? SaleID.id.ToBase64() : null ;
			data.MarketID = MarketID;
			data.Quantity = Quantity;
			data.Price = Price;
			data.SoldToName = SoldToName;
			data.Advertised = Advertised;
			
			// A null SellerId, or one with no bytes, is written as null, which the JSON
			// constructor reads back as a null SellerId.
			data.SellerId = SellerId.HasValue && SellerId.Value._id != null ? SellerId.Value._id.ToBase64() : null;
			data.SellerName = SellerName;
			data.SellerXp = SellerXp;
			data.BoughtByNPC = BoughtByNPC;
			
			data.FacebookId = FacebookId;
			data.GameCenterId = GameCenterId;
			data.GooglePlayId = GooglePlayId;

			data.CustomData = CustomData;
			
			return data;
		}


		//
		// Functions
		public void SetSaleID( OfferingId offeringId )
		{
			SaleID = offeringId;
		}
		
		#region Public Members (Data)
		
		public OfferingId		SaleID;
		public uint				MarketID;
		public uint				Quantity = 0;	// 0 is the sold out quantity
		public uint				Price;	// 0 is reserved for free, which can't be sold.
		public string			SoldToName;
		public bool				Advertised = false;
		                        
		/// <summary>
		/// Null when the sale was built from a UserOffering, from explicit values, or from JSON
		/// without a seller.
		/// </summary>
		public UserId?			SellerId;
		public string			SellerName;
		public int				SellerXp;
		
		public bool				BoughtByNPC;

		public string			FacebookId;
		public string			GameCenterId;
		public string			GooglePlayId;

		public string			CustomData;
		
		#endregion
	}
}
