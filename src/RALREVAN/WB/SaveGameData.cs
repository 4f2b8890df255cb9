/*
 * Extends the shared save data with world-builder state: the player-market update time and cached
 * sales, optimization-test switches, and the last camera view. Initialize gives an empty sales
 * cache. Deserialize replaces that cache with records read from the "CachedSales" array. Each sale
 * is kept as a JSON record rather than a PlayerMarketSaleInfo, so it can be rebuilt through that
 * class's JSON constructor.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SimpleJSON;

using RALREVAN.WB;

namespace RALREVAN.WB
{
	public class SaveGameData : RALREVAN.SaveGameData
	{
		#region Construction

		public override void Initialize()
		{
			base.Initialize();

			// Creating the list here means CachedSales is never null on a fresh save, even before
			// any data is loaded.
			CachedSales = new List<PlayerMarketSaleInfo.JSON_PlayerMarketSaleInfo>();
		}

		public override void Deserialize( JSONNode pNode )
		{
			// The base fields are read first, and then the fields this subclass adds.
			base.Deserialize( pNode );
			
			PlayerMarktet_LastUpdatedTime = pNode["PlayerMarktet_LastUpdatedTime"].AsInt;
			
			JSONArray pCachedSalesArray = pNode["CachedSales"].AsArray;
			// The list is sized to the array count, and each element is decoded with the sale
			// record's own Deserialize.
			CachedSales = new List<PlayerMarketSaleInfo.JSON_PlayerMarketSaleInfo>( pCachedSalesArray.Count );
			for( int i = 0; i < pCachedSalesArray.Count; ++i )
			{
				PlayerMarketSaleInfo.JSON_PlayerMarketSaleInfo entry = new PlayerMarketSaleInfo.JSON_PlayerMarketSaleInfo();
				
				entry.Deserialize( pCachedSalesArray[i] );
				CachedSales.Add( entry );
			}

			// Optimization Test
			OptoTest_SuppressDebugButton = pNode.GetBool_Optional( "OptoTest_SuppressDebugButton" );
			OptoTest_SuppressHUD = pNode.GetBool_Optional( "OptoTest_SuppressHUD" );
			OptoTest_SuppressWorldView = pNode.GetBool_Optional( "OptoTest_SuppressWorldView" );
			OptoTest_SuppressTerrain = pNode.GetBool_Optional( "OptoTest_SuppressTerrain" );
			OptoTest_SuppressWorldObjects = pNode.GetBool_Optional( "OptoTest_SuppressWorldObjects" );
			OptoTest_SuppressExpansionVisuals = pNode.GetBool_Optional( "OptoTest_SuppressExpansionVisuals" );
			OptoTest_SuppressFlyingObjects = pNode.GetBool_Optional( "OptoTest_SuppressFlyingObjects" );

			// Player View
			LastViewPositionX = pNode.GetFloat_Optional( "LastViewPositionX", 0.0f );
			LastViewPositionY = pNode.GetFloat_Optional( "LastViewPositionY", 0.0f );
			LastViewScale = pNode.GetFloat_Optional( "LastViewScale", 0.0f );
		}

		#endregion

		#region Public Members (Data)

		public int				PlayerMarktet_LastUpdatedTime;
		public List<PlayerMarketSaleInfo.JSON_PlayerMarketSaleInfo>		CachedSales;

		public bool OptoTest_SuppressDebugButton;
		public bool OptoTest_SuppressHUD;
		public bool OptoTest_SuppressWorldView;
		public bool OptoTest_SuppressTerrain;
		public bool OptoTest_SuppressWorldObjects;
		public bool OptoTest_SuppressExpansionVisuals;
		public bool OptoTest_SuppressFlyingObjects;

		public float LastViewPositionX;
		public float LastViewPositionY;
		public float LastViewScale;

		#endregion
	}
}
