/*
 * Holds the parsed world-layer JSON files in a singleton. LoadAllJSONs reads each file through
 * InputFileManager into a private field, and read-only properties hand the results out. The local
 * properties return null until LoadAllJSONs has run. Three properties forward to the base and TK2D
 * JSONData singletons, which are classes of the same name in other namespaces, so callers reach
 * those files through this object too.
 */
using UnityEngine;

namespace RALREVAN.WB
{
	public class JSONData : GameComponent
	{
		/// <summary>
		/// The finalizer clears this only if it still refers to the same instance, so a newer
		/// instance is kept.
		/// </summary>
		private static JSONData s_instance;
		
		public JSONData() { s_instance = this; }
		
		public static JSONData Get { get { return s_instance; } }
		
		~JSONData() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
		
		//-----------------------------------
		// Late WB assets and database files
		
		public JSON_AssetMap_WB AssetMap_WB { get { return m_AssetMap_WB; } }
		public JSON_FontMap_WB FontMap_WB { get { return m_FontMap_WB; } }
		public JSON_ScreenPositions_WB ScreenPositions_WB { get { return m_ScreenPositions_WB; } }
		public JSON_Tuning_WB Tuning_WB { get { return m_Tuning_WB; } }
		public JSON_Menus_WB Menus_WB { get { return m_Menus_WB; } }
		public JSON_AnimGraph AnimGraph { get { return m_AnimGraph; } }
		public JSON_AIStates AIStates { get { return m_AIStates; } }
		public JSON_QueueDisplays_WB QueueDisplays_WB { get { return m_QueueDisplays_WB; } }
		public JSON_NPCWorld_WB NPCWorld_WB { get { return m_NPCWorld_WB; } }
		public JSON_WorldMapUpgrade_WB WorldMapUpgrade_WB { get { return m_WorldMapUpgrade_WB; } }
		public JSON_Achievements Achievements { get { return m_Achievements; } }

		// The base and TK2D files the world layer reads through this class as well.
		public JSON_IAP_Base IAP_Base { get { return RALREVAN.JSONData.Get.IAP_Base; } }
		public JSON_BuildVersion BuildVersion { get { return RALREVAN.JSONData.Get.BuildVersion; } }
		public TK2D.JSON_ScreenPositions_TK2D ScreenPositions_TK2D { get { return TK2D.JSONData.Get.ScreenPositions_TK2D; } }
		
		/// <summary>
		/// Virtual so a subclass can load more files. Each call reassigns all eleven fields.
		/// </summary>
		public virtual void LoadAllJSONs()
		{
			// InventoryPopupIndicator reads its per-inventory popup configs from this asset map,
			// so loading must come before any popup is created.
			m_AssetMap_WB = InputFileManager.Get.GetJSONData<JSON_AssetMap_WB>("JSON/WB/AssetMap.txt");
			m_FontMap_WB = InputFileManager.Get.GetJSONData<JSON_FontMap_WB>("JSON/WB/FontMap.txt");
			m_ScreenPositions_WB = InputFileManager.Get.GetJSONData<JSON_ScreenPositions_WB>("JSON/WB/ScreenPositions.txt");
			m_Tuning_WB = InputFileManager.Get.GetJSONData<JSON_Tuning_WB>("JSON/WB/Tuning.txt");
			// Menus, NPCWorld and WorldMapUpgrades are read with GetJSONData_Simple rather than
			// GetJSONData.
			m_Menus_WB = InputFileManager.Get.GetJSONData_Simple<JSON_Menus_WB>("JSON/WB/Menus.txt");
			m_AnimGraph = InputFileManager.Get.GetJSONData<JSON_AnimGraph>("JSON/WB/AnimGraph.txt");
			m_AIStates = InputFileManager.Get.GetJSONData<JSON_AIStates>("JSON/WB/AIStates.txt");
			m_QueueDisplays_WB = InputFileManager.Get.GetJSONData<JSON_QueueDisplays_WB>("JSON/WB/QueueDisplays.txt");
			m_NPCWorld_WB = InputFileManager.Get.GetJSONData_Simple<JSON_NPCWorld_WB>("JSON/WB/NPCWorld.txt");
			m_WorldMapUpgrade_WB = InputFileManager.Get.GetJSONData_Simple<JSON_WorldMapUpgrade_WB>("JSON/WB/WorldMapUpgrades.txt");
			m_Achievements = InputFileManager.Get.GetJSONData<JSON_Achievements>("JSON/WB/Achievements.txt");
		}
		
		//-------------------------
		
		private JSON_AssetMap_WB m_AssetMap_WB;
		private JSON_FontMap_WB m_FontMap_WB;
		private JSON_ScreenPositions_WB m_ScreenPositions_WB;
		private JSON_Tuning_WB m_Tuning_WB;
		private JSON_Menus_WB m_Menus_WB;
		private JSON_AnimGraph m_AnimGraph;
		private JSON_AIStates m_AIStates;
		private JSON_QueueDisplays_WB m_QueueDisplays_WB;
		private JSON_NPCWorld_WB m_NPCWorld_WB;
		private JSON_WorldMapUpgrade_WB m_WorldMapUpgrade_WB;
		private JSON_Achievements m_Achievements;
	}
}
