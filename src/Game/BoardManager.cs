/*
 * Specializes the Dalvatia board manager. It decides which tiles the player may land on from the
 * tile name and the xp level, and reports how many houses or a hotel each property tile has by
 * inspecting placed world buildings. It also stores its state as BoardManagerData in
 * GameContextData.
 */
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Game
{
	public class BoardManager : Dalvatia.BoardManager
	{
		private static BoardManager s_instance;
		
		public BoardManager()
		{
			s_instance = this;
		}

		static BoardManager()
		{
		}

		public static BoardManager Get
		{
			get { return s_instance; }
		}
		
		~BoardManager()			
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		protected override bool IsUserAllowedToLandOnTile(string strTile)
		{
			// Tiles whose name starts with "Chest" are always refused, and tiles absent from the
			// level-requirement table are always allowed. All others need an xp level at least
			// equal to the requirement: a requirement of 5 refuses level 4 and accepts level 5.
			if (strTile.StartsWith("Chest"))
			{
				return false;
			}
			if (!Dalvatia.JSONData.Get.BoardGame.BoardTilesLevelRequirements.ContainsKey(strTile))
			{
				return true;
			}
			return LevelManager.Get.GetLevel("xp") >= Dalvatia.JSONData.Get.BoardGame.BoardTilesLevelRequirements[strTile];
		}

		protected override Dictionary<string, PropertyTileInfo> GatherHouseAndHotelPropertyInfo()
		{
			Dictionary<string, PropertyTileInfo> propertyInfoByTileID = new Dictionary<string, PropertyTileInfo>();

			foreach (KeyValuePair<string, string> tileProgression in Dalvatia.BoardTileSpecManager.Get.TileID_to_HouseHotelProgID)
			{
				string tileID = tileProgression.Key;
				string progressionID = tileProgression.Value;
				propertyInfoByTileID.Add(tileID, new PropertyTileInfo());

				string houseIDForProgressionID = HouseHotelProgressionManager.Get.GetHouseIDForProgressionID(progressionID);
				string hotelIDForProgressionID = HouseHotelProgressionManager.Get.GetHotelIDForProgressionID(progressionID);

				// A placed hotel counts as one hotel and leaves NumHouses at its default; houses
				// are counted only when no hotel has been placed.
				if (HouseHotelProgressionManager.Get.HasHotelBeenPlaced(hotelIDForProgressionID))
				{
					propertyInfoByTileID[tileID].NumHotels = 1;
				}
				else
				{
					int numberConstructed = 0;
					foreach(var pWorldObject in WorldObjectOrganizer.Get.GetWorldObjectsWithID(houseIDForProgressionID))
					{
						// The cast assumes every world object with the house id is a
						// BuildingObject; any other type throws an InvalidCastException.
						var pBuilding = (BuildingObject)pWorldObject;
						if (pBuilding.IsConstructed()) 
						{
							numberConstructed++;
						}
					}
					string houseProgressionID = HouseHotelProgressionManager.Get.GetProgressionIDForHouseID(houseIDForProgressionID);
					// The constructed-house count is capped at the set size, so 5 built with 4 per
					// set reports 4.
					propertyInfoByTileID[tileID].NumHouses = Mathf.Min(HouseHotelProgressionManager.Get.GetNumHousesPerSet(houseProgressionID), numberConstructed);
				}
			}
			return propertyInfoByTileID;
		}

		protected override void RequestSave()
		{
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}

		protected override ByteString ReadDataFromContext(IMessage pMessage)
		{
			GameContextData pData = pMessage as GameContextData;
			return pData.BoardManagerData;
		}

		protected override void WriteDataToContext(IMessage pMessage, ByteString pBytes)
		{
			GameContextData pData = pMessage as GameContextData;
			pData.BoardManagerData = pBytes;
		}
	}
}
