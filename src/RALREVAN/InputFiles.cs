/*
 * Scene singleton exposing inspector-assigned TextAssets: build version, save game, server data,
 * scene load data and debug button lists.
 */
using UnityEngine;

namespace RALREVAN
{
	public sealed class InputFiles : BaseBehaviour
	{
		#region static
		private static InputFiles s_instance;
		public static InputFiles Get { get { return s_instance; } }

		private void Awake()    { s_instance = this; }
		private void OnDestroy(){ s_instance = null; }
		#endregion
	
		public TextAsset JSON_BuildVersion;
		public TextAsset JSON_SaveGame;
		public TextAsset JSON_Server;
		public TextAsset JSON_ServerSettings;
		public TextAsset JSON_SceneLoadData;

		public TextAsset TXT_DebugButtons_Dev;
		public TextAsset TXT_DebugButtons_Test;

		/// <summary>
		/// Copies the asset's text into a local string first and then unloads the asset with
		/// Resources.UnloadAsset, so the returned string outlives the asset.
		/// </summary>
		public string SceneLoadData
		{
			get
			{
				string json = JSON_SceneLoadData.text;
				Resources.UnloadAsset(JSON_SceneLoadData);
				return json;
			}
		}
	}
}
