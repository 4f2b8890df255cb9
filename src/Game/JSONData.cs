/*
 * Adds the game's own JSON tables to the shared JSON data singleton. LoadAllJSONs loads the base
 * tables first, then reads seven game files through the game's InputFileManager, and finally asks
 * another JSONData singleton to load its own tables. Every property here returns null until
 * LoadAllJSONs has run.
 */
using UnityEngine;

using RALREVAN.Util;

namespace Game
{
	public class JSONData : RALREVAN.WB2D.JSONData
	{
		private static JSONData s_instance;
		
		private JSON_AssetMap_Game m_AssetMap_Game;
		private JSON_ScreenPositions_Game m_ScreenPositions_Game;
		private JSON_Tuning_Game m_Tuning_Game;
		private JSON_WorldPositions_Game m_WorldPositions_Game;
		private JSON_Menus_Game m_Menus_Game;
		private JSON_ShipPathing_Game m_ShipPathing_Game;
		private JSON_RailroadTrains m_RailroadTrains_Game;

		public JSONData()
		{
			s_instance = this;
		}

		/// <summary>
		/// Hides the base Get, so callers reach this game-level instance along with its extra
		/// tables.
		/// </summary>
		public static new JSONData Get
		{
			get
			{
				return s_instance;
			}
		}

		~JSONData()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public JSON_AssetMap_Game AssetMap_Game
		{
			get
			{
				return m_AssetMap_Game;
			}
		}
		public JSON_ScreenPositions_Game ScreenPositions_Game
		{
			get
			{
				return m_ScreenPositions_Game;
			}
		}
		public JSON_Tuning_Game Tuning_Game
		{
			get
			{
				return m_Tuning_Game;
			}
		}
		public JSON_WorldPositions_Game WorldPositions_Game
		{
			get
			{
				return m_WorldPositions_Game;
			}
		}
		public JSON_Menus_Game Menus_Game
		{
			get
			{
				return m_Menus_Game;
			}
		}
		public JSON_ShipPathing_Game ShipPathing_Game
		{
			get
			{
				return m_ShipPathing_Game;
			}
		}

		public JSON_RailroadTrains RailroadTrains_Game
		{
			get
			{
				return m_RailroadTrains_Game;
			}
		}

		public override void LoadAllJSONs()
		{
			base.LoadAllJSONs();
			
			// Get here resolves to the game's InputFileManager, so that singleton must already be
			// constructed when loading starts.
			m_AssetMap_Game = InputFileManager.Get.GetJSONData<JSON_AssetMap_Game>("JSON/Game/AssetMap.txt");
			m_ScreenPositions_Game = InputFileManager.Get.GetJSONData<JSON_ScreenPositions_Game>("JSON/Game/ScreenPositions.txt");
			m_Tuning_Game = InputFileManager.Get.GetJSONData<JSON_Tuning_Game>("JSON/Game/Tuning.txt");
			m_WorldPositions_Game = InputFileManager.Get.GetJSONData<JSON_WorldPositions_Game>("JSON/Game/WorldPositions.txt");
			m_Menus_Game = InputFileManager.Get.GetJSONData<JSON_Menus_Game>("JSON/Game/Menus.txt");
			m_ShipPathing_Game = InputFileManager.Get.GetJSONData<JSON_ShipPathing_Game>("JSON/Game/ShipPathing.txt");
			// The railroad file is read with the simple loader, unlike the other six.
			m_RailroadTrains_Game = InputFileManager.Get.GetJSONData_Simple<JSON_RailroadTrains>("JSON/Game/RailroadTrains.txt");

			// This runs last, after every table in this class has been filled.
			Dalvatia.JSONData.Get.LoadAllJSONs();
		}
	}
}
