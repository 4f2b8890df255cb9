/*
 * Holds the TK2D data deserialized from JSON and exposes each set as a read-only property through
 * one instance reached via Get. Initialize must run before LoadAllJSONs: it captures the
 * scene-load text from InputFiles. LoadAllJSONs deserializes that text and drops it, then reads
 * the other files through InputFileManager. ReloadData runs the two steps in that order.
 */
using UnityEngine;

namespace RALREVAN.TK2D
{
	public sealed class JSONData : GameComponent
	{
		#region CONSTRUCTORS
		public JSONData() : base() { s_instance = this; }
		static JSONData() { }
		~JSONData() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
		#endregion

		#region STATIC
		static JSONData s_instance;
		public static JSONData Get { get { return s_instance; } }
		#endregion

		#region FIELDS
		JSON_AssetMap_TK2D m_AssetMap_TK2D;
		public JSON_AssetMap_TK2D AssetMap_TK2D{ get { return m_AssetMap_TK2D; } }
		
		JSON_KeyFramedAnimations_TK2D m_KeyFramedAnimations_TK2D;
		public JSON_KeyFramedAnimations_TK2D KeyFramedAnimations_TK2D{ get { return m_KeyFramedAnimations_TK2D; } }

		JSON_FontMap_TK2D m_FontMap_TK2D;
		public JSON_FontMap_TK2D FontMap_TK2D{ get { return m_FontMap_TK2D; } }
		
		JSON_NineGridBorders m_NineGridBorders;
		public JSON_NineGridBorders NineGridBorders{ get { return m_NineGridBorders; } }

		JSON_ScreenPositions_TK2D m_ScreenPositions_TK2D;
		public JSON_ScreenPositions_TK2D ScreenPositions_TK2D{ get { return m_ScreenPositions_TK2D; } }
		
		JSON_Tuning_TK2D m_Tuning_TK2D;
		public JSON_Tuning_TK2D Tuning_TK2D{ get { return m_Tuning_TK2D; } }
		
		JSON_Menus_TK2D m_Menus_TK2D;
		public JSON_Menus_TK2D Menus_TK2D{ get { return m_Menus_TK2D; } }
		
		JSON_LoadSceneData_TK2D m_LoadScene_TK2D;
		public JSON_LoadSceneData_TK2D LoadScene_TK2D{ get { return m_LoadScene_TK2D; } }

		/// <summary>
		/// Raw scene-load text, held only between Initialize and LoadAllJSONs and null afterwards.
		/// </summary>
		string m_strSceneLoadDataText;
		#endregion

		#region NESTED CLASSES
		#endregion

		#region INIT
		public void Initialize()
		{
			m_strSceneLoadDataText = InputFiles.Get.SceneLoadData;
		}
		#endregion

		#region FILES
		#endregion

		#region MANIPULATORS
		public void LoadAllJSONs()
		{
			RALREVAN.JSONData.Deserialize_NonVersionable( ref m_LoadScene_TK2D, m_strSceneLoadDataText );
			// Dropped after parsing, so a second LoadAllJSONs without a new Initialize passes null
			// to the deserializer.
			m_strSceneLoadDataText = null;

			m_AssetMap_TK2D							= InputFileManager.Get.GetJSONData< JSON_AssetMap_TK2D >( "JSON/TK2D/AssetMap.txt" );
			// Unlike the other files, key-framed animations are read through GetJSONData_Simple.
			m_KeyFramedAnimations_TK2D				= InputFileManager.Get.GetJSONData_Simple< JSON_KeyFramedAnimations_TK2D >( "JSON/TK2D/KeyFramedAnimations.txt" );
			m_FontMap_TK2D							= InputFileManager.Get.GetJSONData< JSON_FontMap_TK2D >( "JSON/TK2D/FontMap.txt" );
			m_NineGridBorders						= InputFileManager.Get.GetJSONData< JSON_NineGridBorders >( "JSON/TK2D/NineGridBorders.txt" );
			m_ScreenPositions_TK2D					= InputFileManager.Get.GetJSONData< JSON_ScreenPositions_TK2D >( "JSON/TK2D/ScreenPositions.txt" );
			m_Tuning_TK2D							= InputFileManager.Get.GetJSONData< JSON_Tuning_TK2D >( "JSON/TK2D/Tuning.txt" );
			m_Menus_TK2D							= InputFileManager.Get.GetJSONData< JSON_Menus_TK2D >( "JSON/TK2D/Menus.txt" );
		}
		/// <summary>
		/// Initialize comes first so LoadAllJSONs has fresh scene-load text; every property is then
		/// replaced with a newly read object.
		/// </summary>
		public void ReloadData()
		{
			Initialize();

			LoadAllJSONs();
		}
		#endregion
	}
}
