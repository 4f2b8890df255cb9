/*
 * Sets up TK2D sprites and UI for the current Unity scene and serves them afterwards. Initialize
 * reads the JSON configuration, picks a target-resolution profile that fits the screen size,
 * memory, DPI and texture compression, and builds a parent object that is scaled and offset so the
 * target area sits centred on the screen with letterbox bars around it. InitializeAssetsFromScene
 * must run after Initialize: it downloads the manifest and the preloaded asset bundles, retrying
 * after a reconnect dialog, then loads and merges the profile's scene and caches its sprite
 * collections. It finishes by loading auto-load atlases from Resources and dropping the
 * initialization data. From then on the atlas-name and texture-name maps answer sprite lookups, a
 * render-layer stack tracks the layer for new widgets, and orientation changes swap the stored
 * width and height before the parent object is repositioned.
 */
namespace RALREVAN.TK2D
{
	// Prime31 Includes
	using global::Prime31;

	// UnityEngine Includes
	using UnityEngine;
	using SceneManagement = UnityEngine.SceneManagement;

	// System Includes
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	// Project Includes
	using AssetBundles;

#pragma warning disable 0649

	/// <summary>
	/// Code to initialize and destroy all the assets and components for TK2D in the current scene.
	/// </summary>
	[ExecuteInEditMode]
	public sealed class MTLTK2D : BaseBehaviour
	{
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public class Result
		{
			public bool Finished = false;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		/// <summary>
		/// The Unity layers that widgets are pushed onto with PushRenderLayer, from the HUD (the
		/// layer pushed by Initialize) up to the debug menus drawn over everything.
		/// </summary>
		public enum RenderLayer
		{
			/// <summary>
			/// The later members count up from here, so Menu is 9 and Debug is 15; Initialize
			/// pushes 8, the value of Game_HUD, as the starting layer.
			/// </summary>
			Game_HUD = 8,
			Menu,
			Menu_2,
			Menu_3,
			PopUpMenu,
			InAppPurchaseButtons,
			UI_Overlay,
			Debug,
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private enum CompressionType
		{
			/// <summary>
			/// The member names matter more than their values: ToString of the chosen member names
			/// the asset-bundle manifest folder and selects resolution restrictions, and Default's
			/// name is always passed as a second restriction key next to the detected one.
			/// </summary>
			ASTC = 0,
			DXT,
			ATC,
			ETC2,
			PVRTC,
			ETC,
			Default,
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private static MTLTK2D s_instance = null;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		[SerializeField]
		[UnityEngine.HeaderAttribute("TK2D Prefabs")]
		private GameObject m_SpritePrefab = null;

		[SerializeField]
		private GameObject m_SlicedSpritePrefab = null;

		[SerializeField]
		private GameObject m_ClippedSpritePrefab = null;

		[SerializeField]
		private GameObject m_SpriteFromTexturePrefab = null;

		[SerializeField]
		private GameObject m_ButtonPrefab = null;

		[SerializeField]
		private GameObject m_SlicedButtonPrefab = null;

		[SerializeField]
		private GameObject m_MaskWithColliderPrefab = null;

		[SerializeField]
		private GameObject m_MaskWithoutColliderPrefab = null;

		[SerializeField]
		private GameObject m_ScrollableAreaPrefab = null;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public TextAsset ConfigurationFile = null;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public List<TextAsset> AtlasConfigFiles = new List<TextAsset>();
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public List<Camera> m_Cameras = new List<Camera>();
		/// <summary>
		/// Set in Start to the first entry of m_Cameras, and used by ScreenToWorldPoint; it stays
		/// null outside play mode.
		/// </summary>
		private Camera m_MainCamera = null;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private GameObject m_pParentObject = null;
		/// <summary>
		/// A single helper object created on first use and reused by every GetGlobalPosition call,
		/// which reparents it each time.
		/// </summary>
		private GameObject m_pGameObject_GlobalPositionHelper = null;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private string m_strProfileName = null;
		/// <summary>
		/// Copied from the chosen resolution profile in StartInitialization; it selects which atlas
		/// configs DetermineSpriteCollectionsToLoadAtStartup reads from each JSON_AtlasConfigData.
		/// </summary>
		private string m_strAtlasKey = null;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private Dictionary<string, string> m_dct_strTextureName_to_strAtlasName = new Dictionary<string, string>();
		/// <summary>
		/// Filled from the merged scene, from Resources loads and from manual loads; a key can be
		/// mapped to a collection that Unity has since destroyed, which
		/// IsSpriteCollectionLoadedFromResources treats as not loaded.
		/// </summary>
		private Dictionary<string, tk2dSpriteCollectionData> m_dct_strAtlasName_to_pSpriteCollection = new Dictionary<string, tk2dSpriteCollectionData>();
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private Stack<int> m_stack_iRenderLayer = new Stack<int>();
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private int m_iScreenWidth_Initial = 0;
		private int m_iScreenHeight_Initial = 0;
		/// <summary>
		/// The Current values equal the Initial ones while the device is in its starting
		/// orientation and are the swapped Initial values otherwise, as set in
		/// Notify_DeviceOrientationChanged.
		/// </summary>
		private int m_iScreenWidth_Current = 0;
		private int m_iScreenHeight_Current = 0;

		/// <summary>
		/// Screen size expressed in target units: one dimension equals the target and the other is
		/// stretched to keep the screen's aspect ratio.
		/// </summary>
		private int m_iScaledDeviceWidth_Initial = 0;
		private int m_iScaledDeviceHeight_Initial = 0;
		private int m_iScaledDeviceWidth_Current = 0;
		private int m_iScaledDeviceHeight_Current = 0;

		/// <summary>
		/// Target size expressed in screen pixels after uniform scaling to fit inside the screen;
		/// the gap between this and the screen size is the letterbox.
		/// </summary>
		private int m_iScaledTargetWidth_Initial = 0;
		private int m_iScaledTargetHeight_Initial = 0;
		private int m_iScaledTargetWidth_Current = 0;
		private int m_iScaledTargetHeight_Current = 0;

		/// <summary>
		/// Taken directly from the chosen profile's TargetResolution array, with index 0 as width
		/// and index 1 as height.
		/// </summary>
		private int m_iTargetWidth_Initial = 0;
		private int m_iTargetHeight_Initial = 0;
		private int m_iTargetWidth_Current = 0;
		private int m_iTargetHeight_Current = 0;

		/// <summary>
		/// The first enabled debug override found by Initialize; its width and height replace the
		/// real screen size, and its profile name, memory and DPI can steer
		/// ChooseResolutionProfile.
		/// </summary>
		private RALREVAN.DebugOptions.ScreenResolutionOverride m_pOverrideDeviceProfile = null;
		/// <summary>
		/// Orientation at Initialize; Notify_DeviceOrientationChanged compares against it to decide
		/// whether the stored sizes must be swapped.
		/// </summary>
		private bool m_bLandscape_Initial = false;

		/// <summary>
		/// Computed in StartInitialization as the override scale plus the target-fit scale minus
		/// one; stays (1, 1) until then.
		/// </summary>
		private Vector2 m_vResolutionScale = Vector2.one;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private CompressionType? m_eCompressionType = null;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private string m_strAssetBundleManifestPath = null;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private JSON_ConfigurationData m_jConfigData = null;
		/// <summary>
		/// One parsed entry per AtlasConfigFiles item, in the same order; read at startup and
		/// cleaned in CleanupInitializationData.
		/// </summary>
		private JSON_AtlasConfigData[] m_ary_jAtlasConfigData = null;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private const string Data_Extension = ".bytes";
		/// <summary>
		/// Both extensions are appended only for asset-database style paths; GetFilePaths leaves
		/// them off for Resources.Load paths.
		/// </summary>
		private const string Texture_Extension = ".png";
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private List<JSON_AtlasConfigData.AtlasConfig> m_lst_pAtlasConfigsToAddToSceneFile = new List<JSON_AtlasConfigData.AtlasConfig>();
		/// <summary>
		/// Filled by DetermineSpriteCollectionsToLoadAtStartup: SceneFile-scope configs go to the
		/// first list, auto-load Resources-scope configs to the second, which
		/// LoadAutoLoadAtlases_OutsideOfSceneFile consumes.
		/// </summary>
		private List<JSON_AtlasConfigData.AtlasConfig> m_lst_pAtlasConfigsToLoad_OutsideOfSceneFile = new List<JSON_AtlasConfigData.AtlasConfig>();
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private Dictionary<string, string> m_dct_strAtlasName_to_strLanguageToLoad_LanguageIndependent = new Dictionary<string, string>();
		/// <summary>
		/// Both maps go from a base atlas name to the language whose variant is loaded;
		/// CleanupInitializationData sets both to null, so they are usable only during startup.
		/// </summary>
		private Dictionary<string, string> m_dct_strAtlasName_to_strLanguageToLoad_LanguageDependent = new Dictionary<string, string>();
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private string m_strLanguage = null;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private bool m_bFromEditorTool = false;
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private Dictionary<string, bool> m_dct_strAtlasName_to_bAddedTexturesToLookupDictionary = new Dictionary<string, bool>();
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		[System.Serializable]
		public struct TMProFontPrefab
		{
			public string Name;
			public GameObject Prefab;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public List<TMProFontPrefab> TMProFonts = new List<TMProFontPrefab>();
		/// <summary>
		/// Built once in Initialize from TMProFonts; Dictionary.Add makes a repeated font Name, or
		/// a second Initialize call, throw ArgumentException.
		/// </summary>
		private Dictionary<string, GameObject> m_dct_strFontName_to_TMProPrefab = new Dictionary<string, GameObject>();
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public static MTLTK2D Get
		{
			get
			{
				return s_instance;
			}        
		}
		void Awake()
		{
			// The most recently awakened instance becomes the one returned by Get.
			s_instance = this;
		}
		void OnDestroy()
		{
			// Clears the shared reference even if another instance had replaced it after this one
			// woke.
			s_instance = null;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public GameObject SpritePrefab
		{
			get
			{
				return m_SpritePrefab;
			}
		}
		public GameObject SlicedSpritePrefab
		{
			get
			{
				return m_SlicedSpritePrefab;
			}
		}
		public GameObject ClippedSpritePrefab
		{
			get
			{
				return m_ClippedSpritePrefab;
			}
		}
		public GameObject SpriteFromTexturePrefab
		{
			get
			{
				return m_SpriteFromTexturePrefab;
			}
		}
		public GameObject ButtonPrefab
		{
			get
			{
				return m_ButtonPrefab;
			}
		}
		public GameObject SlicedButtonPrefab
		{
			get
			{
				return m_SlicedButtonPrefab;
			}
		}
		public GameObject MaskWithColliderPrefab
		{
			get
			{
				return m_MaskWithColliderPrefab;
			}
		}
		public GameObject MaskWithoutColliderPrefab
		{
			get
			{
				return m_MaskWithoutColliderPrefab;
			}
		}
		public GameObject ScrollableAreaPrefab
		{
			get
			{
				return m_ScrollableAreaPrefab;
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public int ScreenWidth
		{
			get
			{
				return m_iScreenWidth_Current;
			}        
		}
		public int ScreenHeight
		{
			get
			{
				return m_iScreenHeight_Current;
			}        
		}
		public int ScaledDeviceWidth
		{
			get
			{
				return m_iScaledDeviceWidth_Current;
			}        
		}
		public int ScaledDeviceHeight
		{
			get
			{
				return m_iScaledDeviceHeight_Current;
			}        
		}
		public int TargetWidth
		{
			get
			{
				return m_iTargetWidth_Current;
			}        
		}
		public int TargetHeight
		{
			get
			{
				return m_iTargetHeight_Current;
			}        
		}
		public string ProfileName
		{
			get
			{
				return m_strProfileName;
			}        
		}
		public Vector2 ResolutionScale
		{
			get
			{
				return m_vResolutionScale;
			}        
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public GameObject ParentObject
		{
			get
			{
				return m_pParentObject;
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public int CurrentRenderLayer
		{
			get
			{
				// Peek throws InvalidOperationException on an empty stack, and the stack is empty
				// until Initialize runs or after every pushed layer has been popped.
				return m_stack_iRenderLayer.Peek();
			}        
		}
		public int RenderLayerStackDepth
		{
			get
			{
				return m_stack_iRenderLayer.Count;
			}        
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public List<string> AtlasNames
		{
			get
			{
				// Returns a new list copied from the keys, so callers can change it without
				// affecting the map.
				return new List<string>(m_dct_strAtlasName_to_pSpriteCollection.Keys);
			}        
		}
		public bool FromEditorTool
		{
			get
			{
				return m_bFromEditorTool;
			}
			set
			{
				m_bFromEditorTool = value;
			}
		}
		public string AssetBundleManifestPath
		{
			get
			{
				return m_strAssetBundleManifestPath;
			}        
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private void GetFilePaths(JSON_AtlasConfigData.AtlasConfig jAtlasConfig, bool bResourcesLoad, out string strDataTextFilePath, out string strTextureFilePath)
		{
			// Resources.Load takes paths relative to a Resources folder with no extension, so the
			// "Assets/" root and the file extensions are added only when bResourcesLoad is false.
			string strRoot = !bResourcesLoad ? "Assets/" : string.Empty;
			string strDataExt = !bResourcesLoad ? Data_Extension : string.Empty;
			string strTextureExt = !bResourcesLoad ? Texture_Extension : string.Empty;

			if (jAtlasConfig.AtlasPath_Texture != null)
			{
				// Explicit paths in the config win; with AtlasPath_Data "UI/Icons_Data" and a
				// Resources load, the data path becomes "TexturePackerAtlases/UI/Icons_Data".
				strDataTextFilePath = string.Format("{0}TexturePackerAtlases/{1}{2}", strRoot, jAtlasConfig.AtlasPath_Data, strDataExt);
				strTextureFilePath = string.Format("{0}TexturePackerAtlases/{1}{2}", strRoot, jAtlasConfig.AtlasPath_Texture, strTextureExt);
			}
			else
			{
				// Convention-based layout: an atlas named Shop loaded from Resources gives
				// "TexturePackerAtlases/Shop/Data_Shop" and
				// "TexturePackerAtlases/Shop/Texture_Shop", and otherwise
				// "Assets/TexturePackerAtlases/Shop/Data_Shop.bytes" and the matching ".png".
				strDataTextFilePath		= string.Format("{0}TexturePackerAtlases/{1}/Data_{2}{3}",		strRoot, jAtlasConfig.AtlasName, jAtlasConfig.AtlasName, strDataExt);
				strTextureFilePath		= string.Format("{0}TexturePackerAtlases/{1}/Texture_{2}{3}",	strRoot, jAtlasConfig.AtlasName, jAtlasConfig.AtlasName, strTextureExt);
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public void Initialize(string strLanguage)
		{
			// Set Up Configuration Data
			//------------------------------------
			m_jConfigData = Util.JSON.DeserializeString<JSON_ConfigurationData>(ConfigurationFile.text);
			// ConfigurationFile must be assigned before this call, and AtlasConfigFiles may be
			// empty; after CleanupInitializationData both are null, so Initialize cannot run
			// again.
			m_jConfigData.PostReadOrganize();

			int AtlasConfigCount = AtlasConfigFiles.Count;
			m_ary_jAtlasConfigData = new JSON_AtlasConfigData[AtlasConfigCount];
			// Keeps the parsed configs in the same order as the source TextAssets.
			for (int i = 0; i < AtlasConfigCount; ++i)
			{
				m_ary_jAtlasConfigData[i] = Util.JSON.DeserializeString<JSON_AtlasConfigData>(AtlasConfigFiles[i].text);
				m_ary_jAtlasConfigData[i].PostReadOrganize();
			}
			//------------------------------------

			// Render Layers
			//------------------------------------
			m_stack_iRenderLayer.Push(0);
			//------------------------------------

			// Compare screen dimentions to supported screen resolutions
			//------------------------------------
			m_iScreenWidth_Initial = Screen.width;
			m_iScreenHeight_Initial = Screen.height;
			// Screen.width and Screen.height are captured together with the orientation, so the
			// Initial sizes describe the landscape or portrait state recorded here.
			m_bLandscape_Initial = DeviceOrientationHandler.IsLandscape;
			
			m_strLanguage = strLanguage;

			// Override device dimentions if re-profiling
			//------------------------------------
			foreach (RALREVAN.DebugOptions.ScreenResolutionOverride pOverride in RALREVAN.DebugOptions.Get.ScreenResolutionOverrides)
			{
				// Only the first enabled override counts; its width and height stand in for the
				// screen from here on, while Screen.width and Screen.height still feed the root
				// scale in StartInitialization.
				if (pOverride.Enabled)
				{
					m_iScreenWidth_Initial = pOverride.Width;
					m_iScreenHeight_Initial = pOverride.Height;
					m_pOverrideDeviceProfile = pOverride;
					break;
				}
			}
			//------------------------------------

			// Set the current informtion.
			//	NOTE : These are the default settings which get changed upon an orientation change
			//------------------------------------
			m_iScreenWidth_Current = m_iScreenWidth_Initial;
			// These must be set before ChooseBestResolution, because StartInitialization reads the
			// screen sizes to derive the scaled sizes.
			m_iScreenHeight_Current = m_iScreenHeight_Initial;

			// Chooses the profile and fills the target, scaled and profile fields;
			// PositionParentObject below divides by the target sizes this sets.
			ChooseBestResolution();
			//------------------------------------

			// Set the render layer
			//------------------------------------

			if (m_stack_iRenderLayer.Count > 0)
			{
				// Removes the temporary layer pushed earlier, so the stack holds exactly one layer
				// when Initialize returns.
				m_stack_iRenderLayer.Clear();
			}
			// The base layer 8 is the Game_HUD value of RenderLayer.
			PushRenderLayer(8);
			
			//------------------------------------

			// Cache tmpro fonts to prefabs.
			//------------------------------------
			foreach (MTLTK2D.TMProFontPrefab pPrefab in this.TMProFonts)
			{
				// Each font name maps to its prefab for GetTMProFontPrefab.
				this.m_dct_strFontName_to_TMProPrefab.Add(pPrefab.Name, pPrefab.Prefab);
			}
			//------------------------------------

			// Create the parent of all components in the scene.
			//------------------------------------
			CreateParentObject();
			//------------------------------------

			// Position the parent object to "fit" the screen dimentions
			//------------------------------------
			PositionParentObject();
			//------------------------------------
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public bool IsInitialized()
		{
			// Becomes true once Initialize has pushed its first layer, and becomes false again if
			// PopRenderLayer empties the stack.
			return m_stack_iRenderLayer.Count > 0;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public IEnumerator InitializeAssetsFromScene()
		{
			// Needs m_strAtlasKey and m_strLanguage, so Initialize must have completed first.
			DetermineSpriteCollectionsToLoadAtStartup();

			// Wait for the cache to be ready
			while (!Caching.ready)
			{
				// Polls once per frame until Unity's asset-bundle cache reports ready.
				yield return null;
			}

			DetermineCompressionType();
			// The manifest path is the compression name; for ETC2 the folder passed on is "ETC2/".
			m_strAssetBundleManifestPath = m_eCompressionType.ToString();

			string strManifestPath = m_strAssetBundleManifestPath + "/";

			// A non-empty debug server override replaces the configured asset server.
			if (!string.IsNullOrEmpty(RALREVAN.DebugOptions.Get.AssetBundleServerOverride))
			{
				AssetBundleManager.SetSourceAssetBundleURL(RALREVAN.DebugOptions.Get.AssetBundleServerOverride, false, strManifestPath);
			}
			else
			{
				// The asset URL comes from the server entry selected by the current server branch.
				string strSourceURL = RALREVAN.JSONData.Get.ServerSettings.Servers[RALREVAN.JSONData.Get.Server.ServerBranch].URL_Assets;

				AssetBundleManager.SetSourceAssetBundleURL(strSourceURL, true, strManifestPath);
			}
			
			// Initialize AndroidAssetBundleManager (which loads and saves the asset bundle manifest object.)
			while (true)
			{
				// Retries without limit: after each failed manifest download a reconnect dialog is
				// shown, and the next attempt starts only after the user dismisses it.
				AssetBundleLoadOperation pManifestLoadOperation = AssetBundleManager.Initialize(m_strAssetBundleManifestPath);

				yield return pManifestLoadOperation;

				if (pManifestLoadOperation.Error == null)
				{
					break;
				}
				else
				{
					Debug.LogWarning("Failed to download manifest asset bundle: " + pManifestLoadOperation.Error);
					yield return RALREVANEngine.Get.StartCoroutine(PromptConnectionLost());
				}
			}

			//--------------------------------------------
			// Load assets
			//--------------------------------------------

			List<JSON_Tuning_TK2D.JSON_AssetBundlesConfig.JSON_PreloadedAssetBundleConfig> lst_pPreloadedBundlesConfigs = JSONData.Get.Tuning_TK2D.AssetBundlesConfig.PreloadedAssetBundles;
			// One slot for each preloaded bundle plus one for the profile's scene bundle; the
			// progress fraction is divided by this count.
			int iNumBundles = lst_pPreloadedBundlesConfigs.Count + 1;
			int iCurrentBundle = 0;
			bool bIsDownloadingAtLeastOne = false;

			List<AssetBundleLoadOperation> lst_pLoadOperations = new List<AssetBundleLoadOperation>(iNumBundles);

			string strRuntimeAssetBundle = null;
			for (int i = 0; i < lst_pPreloadedBundlesConfigs.Count; ++i)
			{
				string strAssetBundleName = lst_pPreloadedBundlesConfigs[i].AssetBundleName.String;
				string strAssetToPreload = lst_pPreloadedBundlesConfigs[i].PreloadedAsset;

				// When several configs are flagged as the runtime bundle, the last one wins.
				if (lst_pPreloadedBundlesConfigs[i].IsRuntimeAssetsBundle)
				{
					strRuntimeAssetBundle = strAssetBundleName;
				}

				AssetBundleLoadOperation pLoadAssetOperation;
				while (true)
				{
					// The call returns an operation at once; if it reports neither an error nor an
					// active download, the asset is taken to be available and the loop ends.
					pLoadAssetOperation = AssetBundleManager.LoadAssetAsync<Texture2D>(strAssetBundleName, strAssetToPreload);

					if (!pLoadAssetOperation.Downloading && pLoadAssetOperation.Error == null)
					{
						break;
					}
					else
					{
						// The download-start notice is sent once, on the first bundle that needs a
						// download or fails.
						if (!bIsDownloadingAtLeastOne)
						{
							bIsDownloadingAtLeastOne = true;
							AssetBundleHelper.Get.HandleStartedDownloading();
						}

						while (pLoadAssetOperation.Downloading)
						{
							// Overall progress counts finished bundles plus the current fraction;
							// with 3 preloaded bundles (4 in all), bundle 1 at 0.5 reports (1 +
							// 0.5) / 4 = 0.375.
							AssetBundleHelper.Get.UpdateAssetBundleDownloadProgress((iCurrentBundle + pLoadAssetOperation.DownloadProgress) / iNumBundles);
							yield return null;
						}

						if (pLoadAssetOperation.Error == null)
						{
							break;
						}
						else
						{
							// On failure the bundle is unloaded, the reconnect dialog is awaited,
							// and the outer loop requests the same asset again.
							Debug.LogWarning("Failed to download asset bundle: " + pLoadAssetOperation.Error);
							AssetBundleManager.UnloadAssetBundle(strAssetBundleName);
							yield return RALREVANEngine.Get.StartCoroutine(PromptConnectionLost());
						}
					}
				}
				lst_pLoadOperations.Add(pLoadAssetOperation);

				iCurrentBundle++;
			}

			// The scene bundle name is the lower-cased profile name, and the scene inside it is
			// named exactly as the profile.
			string strBundleName = m_strProfileName.ToLower();

			AssetBundleLoadOperation pBundleLevelRequest;
			while (true)
			{
				// Same retry pattern as the preloaded bundles, using the last progress slot, since
				// iCurrentBundle equals the preloaded count here.
				pBundleLevelRequest = AssetBundleManager.LoadLevelAsync(strBundleName, m_strProfileName, true);

				if (!pBundleLevelRequest.Downloading && pBundleLevelRequest.Error == null)
				{
					break;
				}
				else
				{
					if (!bIsDownloadingAtLeastOne)
					{
						bIsDownloadingAtLeastOne = true;
						AssetBundleHelper.Get.HandleStartedDownloading();
					}

					while (pBundleLevelRequest.Downloading)
					{
						AssetBundleHelper.Get.UpdateAssetBundleDownloadProgress((iCurrentBundle + pBundleLevelRequest.DownloadProgress) / iNumBundles);
						yield return null;
					}

					if (pBundleLevelRequest.Error == null)
					{
						break;
					}
					else
					{
						Debug.LogWarning("Failed to download level asset bundle: " + pBundleLevelRequest.Error);
						AssetBundleManager.UnloadAssetBundle(strBundleName);
						yield return RALREVANEngine.Get.StartCoroutine(PromptConnectionLost());
					}
				}
			}

			lst_pLoadOperations.Add(pBundleLevelRequest);

			// No bundle needed a download, so the cache-loading notice is sent instead of the
			// download one.
			if (!bIsDownloadingAtLeastOne)
			{
				AssetBundleHelper.Get.HandleStartedLoadingFromCache();
			}

			// Yields each operation in order so that every load, including any already finished,
			// is complete before anything is unloaded.
			for (int i = 0; i < lst_pLoadOperations.Count; ++i)
			{
				yield return lst_pLoadOperations[i];
			}

			if (bIsDownloadingAtLeastOne)
			{
				AssetBundleHelper.Get.HandleFinishedDownloading();
			}
			else
			{
				AssetBundleHelper.Get.HandleFinishedLoadingFromCache();
			}

			// Only the scene bundle is unloaded here; the preloaded bundles stay loaded for
			// ResourceLoadingManager.
			AssetBundleManager.UnloadAssetBundle(strBundleName);

			// Unload those assets
			foreach (AssetBundleLoadOperation kvp in lst_pLoadOperations)
			{
				// The assets loaded by the operations are released with Resources.UnloadAsset once
				// all loads have finished.
				Resources.UnloadAsset(kvp.Asset);
			}

			//--------------------------------------------

			// Initialize the ResourceLoadingManager
			ResourceLoadingManager.Get.InitializeRuntimeBundles(strRuntimeAssetBundle);

			// Add scene contents to the root object of the current scene
			SceneManagement.SceneManager.MergeScenes(SceneManagement.SceneManager.GetSceneByName(m_strProfileName), SceneManagement.SceneManager.GetActiveScene());
			
			// Cache all the asset references 
			JSON_LoadSceneData_TK2D pJsonData = JSONData.Get.LoadScene_TK2D;

			// MergeScenes above moved the profile scene's objects into the active scene, so they
			// can be found below; a profile name missing from PlatformName_to_AssetData throws
			// KeyNotFoundException.
			JSON_LoadSceneData_TK2D.JSON_AssetData pAssetData = pJsonData.PlatformName_to_AssetData[m_strProfileName];

			string[] ary_strAtlasNames = pAssetData.AtlasNames;
			int nNumNames = ary_strAtlasNames.Length;
			for (int i = 0; i < nNumNames; ++i)
			{
				string strAtlasName = ary_strAtlasNames[i];
				// GameObject.Find returns only active objects, so each listed atlas must be an
				// active object named exactly as the atlas in the merged scene, or the
				// GetComponent call below throws on null.
				GameObject pGameObject = GameObject.Find(strAtlasName);
				tk2dSpriteCollectionData pSpriteCollection = pGameObject.GetComponent<tk2dSpriteCollectionData>();
			
				m_dct_strAtlasName_to_pSpriteCollection.Add(strAtlasName, pSpriteCollection);
			}

			Dictionary<string, string> dct_strTextureName_to_strAtlasName = pAssetData.TextureNames_to_AtlasNames;
			// Entries added earlier by Resources or manual loads are carried into the scene's map;
			// a texture name present in both makes Add throw ArgumentException.
			List<string> lst_strExistingTextureNames = m_dct_strTextureName_to_strAtlasName.Keys.ToList();
			int nNumTextures = lst_strExistingTextureNames.Count;
			for (int i = 0; i < nNumTextures; ++i)
			{
				string strTextureName = lst_strExistingTextureNames[i];
				dct_strTextureName_to_strAtlasName.Add(strTextureName, m_dct_strTextureName_to_strAtlasName[strTextureName]);
			}
			// The scene's dictionary object, now holding both sets of entries, becomes the lookup
			// map used from here on.
			m_dct_strTextureName_to_strAtlasName = dct_strTextureName_to_strAtlasName;

			pJsonData.ClearJsonData();

			// Load atlases that need to be loaded outside of the scene file.
			yield return RALREVANEngine.Get.StartCoroutine(LoadAutoLoadAtlases_OutsideOfSceneFile());

			// Sprite Collections references are all cached at this point, we don't need the initialization data anymore.
			yield return RALREVANEngine.Get.StartCoroutine(CleanupInitializationData());
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public Vector3 ScreenToWorldPoint(Vector2 vScreenPos, tk2dUIItem pUIItem)
		{
			// The depth passed is the item's z minus the camera's z, so the returned point lies in
			// the item's z plane when the camera faces along +z.
			return m_MainCamera.ScreenToWorldPoint(new Vector3(vScreenPos.x, vScreenPos.y, pUIItem.transform.position.z - m_MainCamera.transform.position.z));
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public IEnumerator LoadSpriteCollectionFromResources(JSON_AtlasConfigData.AtlasConfig jAtlasConfig)
		{
			// Work is split across frames: after each costly step the coroutine yields one frame
			// whenever the timer says so.
			YieldTimer pYieldTimer = YieldTimer.NewYieldTimerForLoading();

			tk2dSpriteCollectionData pData = null;

			string strDataTextFilePath;
			string strTextureFilePath;
			// Uses Resources-style paths, with no root folder and no extension.
			GetFilePaths(jAtlasConfig, true, out strDataTextFilePath, out strTextureFilePath);

			TextAsset pDataTextFile				= Resources.Load(strDataTextFilePath) as TextAsset;
			if (pYieldTimer.IsTimeToYield()) { yield return CoroutineCaches.NextFrame; }
			
			Texture pTexture			= Resources.Load(strTextureFilePath) as Texture;
			if (pYieldTimer.IsTimeToYield()) { yield return CoroutineCaches.NextFrame; }
			
			// The collection is built at 1 pixel per meter, with anchors from the configuration
			// file.
			pData										= tk2dSpriteCollectionData.CreateFromTexturePacker(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), pDataTextFile.text, pTexture, m_jConfigData.Anchors);
			if (pYieldTimer.IsTimeToYield()) { yield return CoroutineCaches.NextFrame; }

			// Additive blending takes precedence; the color-multiply shader applies only when
			// blending is off and a ColorProfile is set.
			if (jAtlasConfig.AdditiveBlending)
			{
				string strAdditiveColorMultiplyShaderPath = "tk2d/AdditiveColorMultiply";
				OverrideShader(pData, strAdditiveColorMultiplyShaderPath);
			}
			else if (jAtlasConfig.ColorProfile != null)
			{
				string strColorMultiplyShaderPath = "tk2d/ColorMultiply";
				OverrideShader(pData, strColorMultiplyShaderPath);
			}

			// Unlike the string overload, this uses Add, so loading an atlas name that is already
			// mapped throws ArgumentException.
			m_dct_strAtlasName_to_pSpriteCollection.Add(jAtlasConfig.AtlasName, pData);
			if (pYieldTimer.IsTimeToYield()) { yield return CoroutineCaches.NextFrame; }

			// Texture names are added only the first time this atlas name is seen; see
			// AddToTextureLookupDictionary.
			AddToTextureLookupDictionary(jAtlasConfig.AtlasName, pData);
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public IEnumerator LoadSpriteCollectionFromResources(string strSpriteCollection_Base)
		{
			YieldTimer pYieldTimer = YieldTimer.NewYieldTimerForLoading();

			// An already mapped and still alive collection makes this a no-op, so repeated calls
			// are cheap.
			if (IsSpriteCollectionLoadedFromResources(strSpriteCollection_Base))
			{
				yield break;
			}

			tk2dSpriteCollectionData pData = null;

			// Resolves the language- and profile-specific atlas name, falling back to English.
			string strSpriteCollectionNameForPlatform = GetSpriteCollectionNameForPlatform(strSpriteCollection_Base);

			// TexturePacker atlases follow the Data_ and Texture_ naming under
			// TexturePackerAtlases; other atlases are loaded by name through tk2dSystem.
			if (m_jConfigData.Atlases[strSpriteCollection_Base].UseTexturePackerAtlas)
			{
				string strDataTextFilePath		= "TexturePackerAtlases/" + strSpriteCollectionNameForPlatform + "/Data_" + strSpriteCollectionNameForPlatform;
				TextAsset pDataTextFile			= Resources.Load(strDataTextFilePath) as TextAsset;
				if (pYieldTimer.IsTimeToYield()) { yield return CoroutineCaches.NextFrame; }
				
				string strTextureFilePath		= "TexturePackerAtlases/" + strSpriteCollectionNameForPlatform + "/Texture_" + strSpriteCollectionNameForPlatform;
				Texture pTexture				= Resources.Load(strTextureFilePath) as Texture;
				if (pYieldTimer.IsTimeToYield()) { yield return CoroutineCaches.NextFrame; }
				
				pData							= tk2dSpriteCollectionData.CreateFromTexturePacker(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), pDataTextFile.text, pTexture, m_jConfigData.Anchors);
				if (pYieldTimer.IsTimeToYield()) { yield return CoroutineCaches.NextFrame; }
			}
			else
			{
				pData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(strSpriteCollectionNameForPlatform);
				if (pYieldTimer.IsTimeToYield()) { yield return CoroutineCaches.NextFrame; }
			}

			// Same shader rule as the config-based overload, read from the configuration file
			// entry instead.
			if (m_jConfigData.Atlases[strSpriteCollection_Base].UseAdditiveBlending)
			{
				string strAdditiveColorMultiplyShaderPath = "tk2d/AdditiveColorMultiply";
				OverrideShader(pData, strAdditiveColorMultiplyShaderPath);
			}
			else if (m_jConfigData.Atlases[strSpriteCollection_Base].ColorProfile != null)
			{
				string strColorMultiplyShaderPath = "tk2d/ColorMultiply";
				OverrideShader(pData, strColorMultiplyShaderPath);
			}
			// The indexer replaces any stale entry, such as one whose collection was destroyed,
			// instead of throwing.
			m_dct_strAtlasName_to_pSpriteCollection[strSpriteCollection_Base] = pData;
			if (pYieldTimer.IsTimeToYield()) { yield return CoroutineCaches.NextFrame; }

			// Keyed by the base name, so texture lookups return the base name rather than the
			// platform-specific one.
			AddToTextureLookupDictionary(strSpriteCollection_Base, pData);
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public void UnloadSpriteCollectionFromResources(string strSpriteCollection_Base)
		{
			tk2dSpriteCollectionData pSpriteCollectionData;
			if (m_dct_strAtlasName_to_pSpriteCollection.TryGetValue(strSpriteCollection_Base, out pSpriteCollectionData))
			{
				// Releases the textures before the collection object is destroyed; texture-name
				// entries and the added flag for this atlas are left in place, so a reload does
				// not add them again.
				pSpriteCollectionData.UnloadTextures();
				m_dct_strAtlasName_to_pSpriteCollection.Remove(strSpriteCollection_Base);

				DestroyObject(pSpriteCollectionData.gameObject);
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public bool IsSpriteCollectionLoadedFromResources(string strSpriteCollection)
		{
			tk2dSpriteCollectionData pSpriteCollectionData;
			// A mapped but destroyed collection compares equal to null in Unity, so it counts as
			// not loaded.
			return m_dct_strAtlasName_to_pSpriteCollection.TryGetValue(strSpriteCollection, out pSpriteCollectionData) && pSpriteCollectionData != null;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public IEnumerator WaitForSpriteCollectiontoLoadFromResources(string strAtlas)
		{
			// Polls once per frame and only ends after another load maps the atlas; nothing here
			// starts that load.
			while (!IsSpriteCollectionLoadedFromResources(strAtlas))
			{
				yield return CoroutineCaches.NextFrame;
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public void PushRenderLayer(int iRenderLayer)
		{
			// Callers are expected to pair each push with a PopRenderLayer; popping an empty stack
			// throws InvalidOperationException.
			m_stack_iRenderLayer.Push(iRenderLayer);
		}
		public void PopRenderLayer()
		{
			m_stack_iRenderLayer.Pop();
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public GameObject CreateEmptyGameObject(string strName, GameObject pParentObject = null)
		{
			// With no parent given, the object goes under the scaled, letterboxed parent object
			// created in Initialize.
			if (pParentObject == null)
			{
				pParentObject = this.ParentObject;
			}

			GameObject pGameObject = new GameObject(strName);
			// The result is an object with a RectTransform placed under the parent, at unit local
			// scale, x and y of 0 and depth 0.
			GameObject.Destroy(pGameObject.GetComponent<Transform>());
			RectTransform pRectTransform = pGameObject.AddComponent<RectTransform>();

			pRectTransform.SetParent(pParentObject.transform);
			pRectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			pRectTransform.SetPositionXY(0.0f, 0.0f);
			pRectTransform.SetLocalDepth(0.0f);
			
			return pGameObject;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public Vector2 GetGlobalPosition(Transform pTransform)
		{
			// The helper is created lazily and kept for later calls; if Unity destroys it, the
			// null check creates a new one.
			if (m_pGameObject_GlobalPositionHelper == null)
			{
				m_pGameObject_GlobalPositionHelper = new GameObject();
			}

			// SetParent keeps the world position by default, so after the helper is zeroed under
			// pTransform and moved under the parent object, its local x and y give that point in
			// the parent object's space.
			m_pGameObject_GlobalPositionHelper.transform.SetParent(pTransform);
			m_pGameObject_GlobalPositionHelper.transform.SetPositionXY(Vector2.zero);
			m_pGameObject_GlobalPositionHelper.transform.SetParent(Get.ParentObject.transform);

			Vector2 vPosition = m_pGameObject_GlobalPositionHelper.transform.GetLocalPositionXY();

			return vPosition;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public int GetTextureIDFromTextureName(string strAtlasName, string strTextureName)
		{
			// With no atlas name, the atlas is found from the texture name; a texture that is in
			// several atlases maps to an empty name, so the caller must pass the atlas for such
			// textures.
			PopulateAtlasNameIfNecessary(ref strAtlasName, strTextureName);

			return GetAtlasDataFromAtlasName(strAtlasName).GetSpriteIdByName(strTextureName);
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public bool IsAtlasWithTextureNameLoaded(string strTextureName)
		{
			string strAtlasName = m_dct_strTextureName_to_strAtlasName.TryGetValueOrReturnDefault(strTextureName);

			// Returns false both for unknown textures and for textures found in more than one
			// atlas, since those map to an empty string.
			bool bLoaded = !string.IsNullOrEmpty(strAtlasName);

			return bLoaded;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public string GetAtlasNameFromTextureName(string strTextureName, bool bAssertIfNotFound = true)
		{
			string strAtlasName;

			// Returns null for unknown textures and an empty string for textures found in several
			// atlases; bAssertIfNotFound does not change the result.
			strAtlasName = m_dct_strTextureName_to_strAtlasName.TryGetValueOrReturnDefault(strTextureName);

			return strAtlasName;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public static void SafeDestroy(ref Button pButton)
		{
			if (pButton != null)
			{
				// The collider is disabled at once, while DestroyObject only takes effect later in
				// the frame.
				pButton.DisableCollider();

				// The caller's reference is set to null through ref, so a second call does
				// nothing.
				DestroyObject(pButton.gameObject);
				pButton = null;
			}
		}
		/// <summary>
		/// Destroys the whole GameObject that holds the component, not only the component.
		/// </summary>
		public static void SafeDestroy<T>(ref T pObject) where T : MonoBehaviour
		{
			if (pObject != null)
			{
				DestroyObject(pObject.gameObject);
				pObject = null;
			}
		}
		public static void SafeDestroy(ref GameObject pObject)
		{
			if (pObject != null)
			{
				DestroyObject(pObject);
				pObject = null;
			}
		}
		public static void SafeDestroyAndClear<T>(List<T> lst_pObjects) where T : MonoBehaviour
		{
			if (lst_pObjects != null)
			{
				// Null or already destroyed entries are skipped, and the list is emptied
				// afterwards in every case.
				foreach (T pObject in lst_pObjects)
				{
					if (pObject != null)
					{
						DestroyObject(pObject.gameObject);
					}
				}

				lst_pObjects.Clear();
			}
		}
		public static void SafeDestroyAndClear<K,V>(Dictionary<K,V> dct_pObjects) where V : MonoBehaviour
		{
			if (dct_pObjects != null)
			{
				// Every value's GameObject is destroyed before the dictionary is cleared; keys are
				// not touched.
				foreach (KeyValuePair<K, V> kvp in dct_pObjects)
				{
					if (kvp.Value != null)
					{
						V pObject = kvp.Value;
						DestroyObject(pObject.gameObject);
					}
				}

				dct_pObjects.Clear();
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public void AddAtlasNameAndSpriteCollection(string strAtlasName, tk2dSpriteCollectionData pAtlasData)
		{
			// Add throws ArgumentException if the atlas name is already mapped.
			m_dct_strAtlasName_to_pSpriteCollection.Add(strAtlasName, pAtlasData);
			AddToTextureLookupDictionary(strAtlasName, pAtlasData);
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public tk2dSpriteCollectionData GetAtlasDataFromAtlasName(string strAtlasName)
		{
			tk2dSpriteCollectionData pSpriteCollectionData = null;
			try
			{
				// A missing key, or a null name, raises an exception that the empty catch
				// swallows, so callers get null.
				pSpriteCollectionData = m_dct_strAtlasName_to_pSpriteCollection[strAtlasName];
			}
			catch
			{
			}

			return pSpriteCollectionData;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public JSON_ConfigurationData.CollectionData GetCollectionDataFromAtlasName(string strAtlasName)
		{
			JSON_ConfigurationData.CollectionData pCollectionData = null;
			try
			{
				// Returns null when the name is not in the configuration; after
				// CleanupInitializationData the result depends on what that cleanup leaves in
				// Atlases.
				pCollectionData = m_jConfigData.Atlases[strAtlasName];
			}
			catch
			{
			}
			
			return pCollectionData;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public Vector2 AnchorToV2(tk2dBaseSprite.Anchor eAnchor)
		{
			// Maps an anchor to fractions of width and height with y growing downward: Upper is 0,
			// Middle 0.5, Lower 1; unknown values fall back to the upper-left (0, 0).
			switch (eAnchor)
			{
				case tk2dBaseSprite.Anchor.UpperLeft:		return new Vector2(0.0f, 0.0f);
				case tk2dBaseSprite.Anchor.MiddleLeft:		return new Vector2(0.0f, 0.5f);
				case tk2dBaseSprite.Anchor.LowerLeft:		return new Vector2(0.0f, 1.0f);

				case tk2dBaseSprite.Anchor.UpperCenter:		return new Vector2(0.5f, 0.0f);
				case tk2dBaseSprite.Anchor.MiddleCenter:	return new Vector2(0.5f, 0.5f);
				case tk2dBaseSprite.Anchor.LowerCenter:		return new Vector2(0.5f, 1.0f);

				case tk2dBaseSprite.Anchor.UpperRight:		return new Vector2(1.0f, 0.0f);
				case tk2dBaseSprite.Anchor.MiddleRight:		return new Vector2(1.0f, 0.5f);
				case tk2dBaseSprite.Anchor.LowerRight:		return new Vector2(1.0f, 1.0f);

				default:									return new Vector2(0.0f, 0.0f);
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public void PositionParentObject()
		{
			// The target-to-screen scale per axis; for a 1280x720 target fitted into a 2400x1080
			// screen both are 1920 / 1280 = 1080 / 720 = 1.5.
			float fScaleX = (float)m_iScaledTargetWidth_Current / (float)m_iTargetWidth_Current;
			float fScaleY = (float)m_iScaledTargetHeight_Current / (float)m_iTargetHeight_Current;

			float fWidthDifferential	= m_iScreenWidth_Current - m_iScaledTargetWidth_Current;
			// Half the spare width, rounded down; in the example 2400 - 1920 = 480 gives fX = 240,
			// and an odd spare of 481 would give 240 on the left and 241 on the right.
			float fX					= Mathf.FloorToInt(0.5f * fWidthDifferential);

			float fHeightDifferential	= m_iScreenHeight_Current - m_iScaledTargetHeight_Current;
			float fY					= Mathf.FloorToInt(0.5f * fHeightDifferential);

			// With y measured upward, the parent's origin lands at the top-left corner of the
			// centred target area; in the example it sits at (240, 1080).
			m_pParentObject.transform.localPosition	= new Vector3(fX, m_iScreenHeight_Current - fY, 0);
			m_pParentObject.transform.localScale	= new Vector3(fScaleX, fScaleY, 1.0f);

			// Spare width gets left and right bars; in the example the vectors are (0,0),
			// (240,1080), (2160,0) and (240,1080).
			if (fWidthDifferential > 0.0f)
			{
				LetterBoxManager.Get.RefreshLetterBoxSprites( new Vector2(0.0f, 0.0f),
															  new Vector2(fX, m_iScreenHeight_Current),
															  new Vector2(m_iScreenWidth_Current - (fWidthDifferential - fX), 0.0f),
															  new Vector2(fWidthDifferential - fX, m_iScreenHeight_Current));
			}
			else if (fHeightDifferential > 0.0f)
			{
				// Spare height gets top and bottom bars; for a 1080x2400 screen and a 720x1280
				// target, the scaled target is 1080x1920 and the vectors are (0,0), (1080,240),
				// (0,-2160) and (1080,240).
				LetterBoxManager.Get.RefreshLetterBoxSprites( new Vector2(0.0f, 0.0f),
															  new Vector2(m_iScreenWidth_Current, fY),
															  new Vector2(0.0f, -(m_iScreenHeight_Current - (fHeightDifferential - fY))),
															  new Vector2(m_iScreenWidth_Current, fHeightDifferential - fY));
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public void Notify_DeviceOrientationChanged()
		{
			// Switch Width & Height
			//------------------------------------
			if (m_bLandscape_Initial == DeviceOrientationHandler.IsLandscape)
			{
				// Back in the starting orientation, every Current value is restored from its
				// Initial value.
				m_iScreenWidth_Current = m_iScreenWidth_Initial;
				m_iScreenHeight_Current = m_iScreenHeight_Initial;

				m_iScaledDeviceWidth_Current = m_iScaledDeviceWidth_Initial;
				m_iScaledDeviceHeight_Current = m_iScaledDeviceHeight_Initial;

				m_iScaledTargetWidth_Current = m_iScaledTargetWidth_Initial;
				m_iScaledTargetHeight_Current = m_iScaledTargetHeight_Initial;

				m_iTargetWidth_Current = m_iTargetWidth_Initial;
				m_iTargetHeight_Current = m_iTargetHeight_Initial;
			}
			else
			{
				// In the other orientation, each width takes the Initial height and each height
				// takes the Initial width, so 2400x1080 becomes 1080x2400.
				m_iScreenWidth_Current = m_iScreenHeight_Initial;
				m_iScreenHeight_Current = m_iScreenWidth_Initial;

				m_iScaledDeviceWidth_Current = m_iScaledDeviceHeight_Initial;
				m_iScaledDeviceHeight_Current = m_iScaledDeviceWidth_Initial;

				m_iScaledTargetWidth_Current = m_iScaledTargetHeight_Initial;
				m_iScaledTargetHeight_Current = m_iScaledTargetWidth_Initial;

				m_iTargetWidth_Current = m_iTargetHeight_Initial;
				m_iTargetHeight_Current = m_iTargetWidth_Initial;
			}
			//------------------------------------

			// Reposition the parent object to "fit" the screen dimentions
			//------------------------------------
			if (m_pParentObject == null)
			{
				// The sizes are still updated before Initialize has created the parent object;
				// only the repositioning is skipped.
				return;
			}

			PositionParentObject();
			//------------------------------------
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public string LoadSpriteCollectionManually(string strDataFilePath, string strTextureFilePath, bool bUseAnchors = false)
		{
			TextAsset pDataTextAsset		= Resources.Load(strDataFilePath) as TextAsset;
			
			Texture pTexture				= Resources.Load(strTextureFilePath) as Texture;

			// The data path doubles as the atlas name, so the same path loaded twice throws in
			// AddAtlasNameAndSpriteCollection.
			return LoadSpriteCollectionManually(pDataTextAsset, pTexture, strDataFilePath, bUseAnchors);
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public string LoadSpriteCollectionManually(string strAssetBundleName, string strDataFilePath, string strTextureFilePath, bool bUseAnchors = false)
		{
			TextAsset pDataTextAsset		= AssetBundleManager.LoadAsset(strAssetBundleName, strDataFilePath) as TextAsset;
			
			Texture pTexture				= AssetBundleManager.LoadAsset(strAssetBundleName, strTextureFilePath) as Texture;

			// The collection is registered under the data path within the bundle.
			return LoadSpriteCollectionManually(pDataTextAsset, pTexture, strDataFilePath, bUseAnchors);
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public string LoadSpriteCollectionManually(TextAsset pDataTextFile, Texture pTexture, string strAtlasName, bool bUseAnchors = false)
		{
			List<string[]> lst_strAnchors;
			if (bUseAnchors)
			{
				// Anchors from the configuration are applied only when asked for; otherwise an
				// empty list is passed.
				lst_strAnchors = m_jConfigData.Anchors;
			}
			else
			{
				lst_strAnchors = new List<string[]>();
			}

			// Built at 1 pixel per meter, like the other TexturePacker loads.
			tk2dSpriteCollectionData data		= tk2dSpriteCollectionData.CreateFromTexturePacker(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), pDataTextFile.text, pTexture, lst_strAnchors);

			// The collection's name matches its map key.
			data.name = strAtlasName;
			AddAtlasNameAndSpriteCollection(strAtlasName, data);

			return strAtlasName;
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public GameObject GetTMProFontPrefab(string strFont)
		{
			// Returns null for fonts not cached in Initialize.
			return this.m_dct_strFontName_to_TMProPrefab.TryGetValueOrReturnDefault(strFont);
		}
		//----------------------------------------------------------------------
		// PRIVATE METHODS
		//----------------------------------------------------------------------
		#region PRIVATE METHODS
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		void Start()
		{
			// The class runs in edit mode, so camera setup happens only in play mode.
			if (Application.isPlaying)
			{
				foreach (Camera pCamera in m_Cameras)
				{
					tk2dUICamera pUICamera = pCamera.gameObject.GetComponent<tk2dUICamera>();
					// Each camera must carry a tk2dUICamera component and takes the raycast mask
					// from tk2dUIManager.
					pUICamera.AssignRaycastLayerMask(tk2dUIManager.Instance.raycastLayerMask);

					// The first camera in m_Cameras becomes the main camera for
					// ScreenToWorldPoint.
					if (m_MainCamera == null)
					{
						m_MainCamera = pCamera;
					}
				}
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private void StartInitialization(JSON_ConfigurationData.TargetResolutionSpec pTargetResolutionSpec)
		{
			// Calculate the target resolutions relative to the device' information.
			//------------------------------------
			m_iTargetWidth_Initial = pTargetResolutionSpec.TargetResolution[0];
			// Precondition: the Initial screen sizes are already set, since every scaled value
			// below is derived from them.
			m_iTargetHeight_Initial = pTargetResolutionSpec.TargetResolution[1];

			float fWidthScale = (float)m_iScreenWidth_Initial / (float)m_iTargetWidth_Initial;
			float fHeightScale = (float)m_iScreenHeight_Initial / (float)m_iTargetHeight_Initial;
			// The smaller factor decides which side fits exactly; a 2400x1080 screen and a
			// 1280x720 target give width 1.875 and height 1.5, so the height fits.
			if (fHeightScale < fWidthScale)
			{
				// Height-bound case from the example: scaled device width is round(2400 / 1.5) =
				// 1600 by 720, and scaled target width is round(1280 * 1080 / 720) = 1920 by 1080.
				m_iScaledDeviceWidth_Initial = Mathf.RoundToInt((float)m_iScreenWidth_Initial / fHeightScale);
				m_iScaledDeviceHeight_Initial = m_iTargetHeight_Initial;

				m_iScaledTargetWidth_Initial = Mathf.RoundToInt((float)m_iTargetWidth_Initial * (float)m_iScreenHeight_Initial / (float)m_iTargetHeight_Initial);
				m_iScaledTargetHeight_Initial = m_iScreenHeight_Initial;
			}
			else
			{
				// Width-bound case: a 1080x2400 screen and a 720x1280 target give a scaled device
				// size of 720 by round(2400 / 1.5) = 1600 and a scaled target size of 1080 by
				// 1920.
				m_iScaledDeviceWidth_Initial = m_iTargetWidth_Initial;
				m_iScaledDeviceHeight_Initial = Mathf.RoundToInt((float)m_iScreenHeight_Initial / fWidthScale);

				m_iScaledTargetWidth_Initial = m_iScreenWidth_Initial;
				m_iScaledTargetHeight_Initial = Mathf.RoundToInt((float)m_iTargetHeight_Initial * (float)m_iScreenWidth_Initial / (float)m_iTargetWidth_Initial);
			}
			//------------------------------------

			// Set the current informtion.
			//	NOTE : These are the default settings which get changed upon an orientation change
			//------------------------------------
			m_iScaledDeviceWidth_Current = m_iScaledDeviceWidth_Initial;
			m_iScaledDeviceHeight_Current = m_iScaledDeviceHeight_Initial;

			m_iTargetWidth_Current = m_iTargetWidth_Initial;
			m_iTargetHeight_Current = m_iTargetHeight_Initial;

			m_iScaledTargetWidth_Current = m_iScaledTargetWidth_Initial;
			m_iScaledTargetHeight_Current = m_iScaledTargetHeight_Initial;
			//------------------------------------

			// Set the screen key
			//------------------------------------
			Util.Screen.ScreenKeys = pTargetResolutionSpec.ScreenKeys;
			//------------------------------------

			// Calculate the resolution scale
			//------------------------------------
			float fScaleX = (float)Screen.width / (float)m_iScreenWidth_Initial;
			// Without a debug override these factors are 1; an override of 1200x540 on a 2400x1080
			// screen gives 2, so the root below is scaled to fill the real screen.
			float fScaleY = (float)Screen.height / (float)m_iScreenHeight_Initial;

			m_vResolutionScale = new Vector2(fScaleX, fScaleY);
			// The two factors are added, not multiplied: with no override and a 1.5 fit the result
			// is 1 + 1.5 - 1 = 1.5, while an override factor of 2 with the same fit gives 2.5.
			m_vResolutionScale.x += ((float)m_iScaledTargetWidth_Current / m_iTargetWidth_Current - 1.0f);
			m_vResolutionScale.y += ((float)m_iScaledTargetHeight_Current / m_iTargetHeight_Current - 1.0f);

			// This component's own transform carries the override scale, and the parent object
			// beneath it carries the target-fit scale.
			base.transform.localScale = new Vector3(fScaleX, fScaleY, 1.0f);
			base.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
			//------------------------------------

			// Set up miscellaneous information
			//------------------------------------
			m_strProfileName = pTargetResolutionSpec.ProfileName;
			// The profile name later selects the scene bundle, the scene to merge and the
			// per-platform atlas names.
			m_strAtlasKey = pTargetResolutionSpec.AtlasKey;
			//------------------------------------
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private void ChooseBestResolution()
		{
			// Works on a copy, so the mirrored specs added next do not grow the configuration's
			// own list.
			List<JSON_ConfigurationData.TargetResolutionSpec> lst_pTargetResolutionSpecs = new List<JSON_ConfigurationData.TargetResolutionSpec>(m_jConfigData.TargetResolutions);

			// Finish filling the target resolution list.
			//-------------------------------
			SetUpTargetResolutions(lst_pTargetResolutionSpecs);
			//-------------------------------

			// Choose resolution profile
			//-------------------------------
			ChooseResolutionProfile(lst_pTargetResolutionSpecs);
			//-------------------------------

			// Set the current inforation
			//-------------------------------
			// NOTE : The current information is set in StartInitialization()
			//-------------------------------
		}
		//--------------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------------
		private void SetUpTargetResolutions(List<JSON_ConfigurationData.TargetResolutionSpec> lst_pTargetResolutionSpecs)
		{
			int nNumTargetResolutionSpecs = lst_pTargetResolutionSpecs.Count;
			// The count is read before the loop, so only the original specs are mirrored and the
			// list doubles exactly: 3 specs become 6.
			for (int i = 0; i < nNumTargetResolutionSpecs; ++i)
			{
				JSON_ConfigurationData.TargetResolutionSpec pTargetResolutionSpecOppositeOrientation = JSON_ConfigurationData.TargetResolutionSpec.CreateTargetResolutionSpecOfOppositeOrientation(lst_pTargetResolutionSpecs[i]);
				lst_pTargetResolutionSpecs.Add(pTargetResolutionSpecOppositeOrientation);
			}
		}
		//--------------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------------
		private void ChooseResolutionProfile(List<JSON_ConfigurationData.TargetResolutionSpec> lst_pTargetResolutionSpecs)
		{
			// Restrictions are always looked up under the Android platform key.
			string strPlatform = "Android";

			// A named override profile wins outright when some spec carries that name; otherwise
			// selection continues with the normal rules.
			if (m_pOverrideDeviceProfile != null && !string.IsNullOrEmpty(m_pOverrideDeviceProfile.OverrideProfileName))
			{
				foreach (JSON_ConfigurationData.TargetResolutionSpec pTargetSpec in lst_pTargetResolutionSpecs)
				{
					if (m_pOverrideDeviceProfile.OverrideProfileName == pTargetSpec.ProfileName)
					{
						StartInitialization(pTargetSpec);
						return;
					}
				}
			}
			
			// Override memory and DPI replace the device values only when they are positive.
			int nDeviceMemory = SystemInfo.systemMemorySize;
			int nDPI = Mathf.RoundToInt(Screen.dpi);
			if (m_pOverrideDeviceProfile != null)
			{
				if (m_pOverrideDeviceProfile.SystemMemory > 0)
				{
					nDeviceMemory = m_pOverrideDeviceProfile.SystemMemory;
				}
				if (m_pOverrideDeviceProfile.DPI > 0)
				{
					nDPI = m_pOverrideDeviceProfile.DPI;
				}
			}

			// The fit scale of each spec is the smaller of its width and height ratios; 1920x1080
			// against 1280x720 gives 1.5, and against 2560x1440 gives 0.75.
			Dictionary<JSON_ConfigurationData.TargetResolutionSpec, float> dct_pScalePerSpec = new Dictionary<JSON_ConfigurationData.TargetResolutionSpec, float>();
			foreach (JSON_ConfigurationData.TargetResolutionSpec pTargetSpec in lst_pTargetResolutionSpecs)
			{
				float fWidthScale	= (float)m_iScreenWidth_Initial / pTargetSpec.TargetResolution[0];
				float fHeightScale	= (float)m_iScreenHeight_Initial / pTargetSpec.TargetResolution[1];
				float fMinimumScale = Mathf.Min(fWidthScale, fHeightScale);

				dct_pScalePerSpec.Add(pTargetSpec, fMinimumScale);
			}

			// The compression result is cached, so the later call in InitializeAssetsFromScene
			// reuses it.
			DetermineCompressionType();
			string strCompressionType = m_eCompressionType.ToString();

			List<JSON_ConfigurationData.TargetResolutionSpec> lst_pPerspectiveSpecs = new List<JSON_ConfigurationData.TargetResolutionSpec>();
			// Pass 0 also drops specs whose fit scale exceeds MaxAllowedScale; pass 1 runs only
			// when pass 0 kept nothing, and it accepts those specs as well.
			for (int pass = 0; pass < 2; ++pass)
			{
				foreach (JSON_ConfigurationData.TargetResolutionSpec pTargetSpec in lst_pTargetResolutionSpecs)
				{
					// The detected compression and Default are both passed as restriction keys; a
					// spec with no matching restrictions is skipped.
					JSON_ConfigurationData.TargetResolutionSpec.JSON_Restrictions pRestrictions = pTargetSpec.GetRestrictions(strPlatform, new string[] {strCompressionType, CompressionType.Default.ToString() });

					// Memory and DPI ranges are inclusive at both ends: index 0 is the minimum and
					// index 1 the maximum.
					if (pRestrictions == null || nDeviceMemory < pRestrictions.SystemMemoryRange[0] || nDeviceMemory > pRestrictions.SystemMemoryRange[1] || nDPI < pRestrictions.DPIRange[0] || nDPI > pRestrictions.DPIRange[1])
					{
						continue;
					}

					if (pass == 0 && dct_pScalePerSpec[pTargetSpec] > pRestrictions.MaxAllowedScale)
					{
						continue;
					}

					lst_pPerspectiveSpecs.Add(pTargetSpec);
					// A spec matching the screen exactly is chosen at once, but only after it has
					// passed the filters.
					if (m_iScreenWidth_Initial == pTargetSpec.TargetResolution[0] && m_iScreenHeight_Initial == pTargetSpec.TargetResolution[1])
					{
						StartInitialization(pTargetSpec);
						return;
					}
				}

				// A non-empty pass ends the search; after an empty pass 0 the list is still empty
				// when pass 1 starts.
				if (lst_pPerspectiveSpecs.Count > 0)
				{
					break;
				}
			}

			// The candidates' aspect ratio label closest to the screen's ratio wins; for 1920x1080
			// (1.778), a 1280x720 spec beats a 1024x768 one (1.333), and ties keep the first spec
			// found.
			float fPerspectiveAR = (float)m_iScreenWidth_Initial / m_iScreenHeight_Initial;
			string strClosestPerspective = null;
			float fDifference = float.MaxValue;
			foreach (JSON_ConfigurationData.TargetResolutionSpec pSpec in lst_pPerspectiveSpecs)
			{
				float fSpecPerspectiveAR = (float)pSpec.TargetResolution[0] / pSpec.TargetResolution[1];
				float fThisDifference = Mathf.Abs(fPerspectiveAR - fSpecPerspectiveAR);
				if (fThisDifference < fDifference)
				{
					fDifference = fThisDifference;
					strClosestPerspective = pSpec.ARLabel;
				}
			}

			// Within the winning label, the preferred spec is the largest fit scale not above
			// MaxPreferredScale; if none qualifies, the largest fit scale overall is used.
			float fPreferredScale = float.MinValue;
			JSON_ConfigurationData.TargetResolutionSpec pPreferredSpec = null;
			float fFarthestScale = float.MinValue;
			JSON_ConfigurationData.TargetResolutionSpec pFarthestSpec = null;
			foreach (JSON_ConfigurationData.TargetResolutionSpec pTargetSpec in lst_pPerspectiveSpecs)
			{
				if (pTargetSpec.ARLabel != strClosestPerspective)
				{
					continue;
				}

				float fScale = dct_pScalePerSpec[pTargetSpec];
				if (fScale > fFarthestScale)
				{
					fFarthestScale = fScale;
					pFarthestSpec = pTargetSpec;
				}

				JSON_ConfigurationData.TargetResolutionSpec.JSON_Restrictions pRestrictions = pTargetSpec.GetRestrictions(strPlatform, new string[] { strCompressionType, CompressionType.Default.ToString() });
				// Restrictions cannot be null here, since each candidate passed the null check
				// above; with scales 1.5 and 0.75 and a MaxPreferredScale of 1.2, 0.75 is
				// preferred.
				if (fScale <= pRestrictions.MaxPreferredScale && fScale > fPreferredScale)
				{
					fPreferredScale = fScale;
					pPreferredSpec = pTargetSpec;
				}
			}

			// If no spec survived either pass, neither call runs, and the profile name and target
			// sizes keep their defaults.
			if (pPreferredSpec != null)
			{
				StartInitialization(pPreferredSpec);
			}
			else if (pFarthestSpec != null)
			{
				StartInitialization(pFarthestSpec);
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private void DetermineSpriteCollectionsToLoadAtStartup()
		{
			// JSON_AtlasConfigData
			//---------------------------------
			foreach (JSON_AtlasConfigData jAtlasConfig in m_ary_jAtlasConfigData)
			{
				// Only configs listed under this profile's atlas key are considered; a file
				// without that key adds nothing.
				JSON_AtlasConfigData.AtlasConfig[] ary_jAtlasConfigs = jAtlasConfig.AtlasConfigs.TryGetValueOrReturnDefault(m_strAtlasKey);
				if (ary_jAtlasConfigs != null)
				{
					foreach (JSON_AtlasConfigData.AtlasConfig pAtlasConfig in ary_jAtlasConfigs)
					{
						switch (pAtlasConfig.AtlasScope)
						{
							case JSON_AtlasConfigData.AtlasScope.SceneFile:
							{
								m_lst_pAtlasConfigsToAddToSceneFile.Add(pAtlasConfig);
							}
							break;

							case JSON_AtlasConfigData.AtlasScope.Resources:
							{
								if(pAtlasConfig.AutoLoad)
								{
									m_lst_pAtlasConfigsToLoad_OutsideOfSceneFile.Add(pAtlasConfig);
								}
							}
							break;

							// Asset-bundle and Other scopes are not queued here; the continue
							// moves on to the next config.
							case JSON_AtlasConfigData.AtlasScope.AssetBundle:
							case JSON_AtlasConfigData.AtlasScope.Other:
							{
								continue;
							}
						}
					}
				}
			}
			//---------------------------------

			// JSON_ConfigurationData
			//---------------------------------
			foreach (KeyValuePair<string, JSON_ConfigurationData.CollectionData> kvp in m_jConfigData.Atlases)
			{
				if (kvp.Value.LoadAtStartup)
				{
					// An atlas with a single language entry is recorded as language-independent
					// under English.
					if (kvp.Value.Map_Language_to_Platform_to_AtlasName.Count == 1)
					{
						m_dct_strAtlasName_to_strLanguageToLoad_LanguageIndependent.Add(kvp.Key, "English");
					}
					else
					{
						// With several languages, the current one is used if it has an entry, and
						// English otherwise.
						bool bStoreAsLanguageDependent = false;
						foreach (KeyValuePair<string, Dictionary<string, string>> kvp2 in kvp.Value.Map_Language_to_Platform_to_AtlasName)
						{
							if (kvp2.Key == m_strLanguage)
							{
								bStoreAsLanguageDependent = true;
								m_dct_strAtlasName_to_strLanguageToLoad_LanguageDependent.Add(kvp.Key, m_strLanguage);
								break;
							}
						}

						if (!bStoreAsLanguageDependent)
						{
							m_dct_strAtlasName_to_strLanguageToLoad_LanguageDependent.Add(kvp.Key, "English");
						}
					}
				}
			}
			//---------------------------------
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private void AddToTextureLookupDictionary(string strAtlasName, tk2dSpriteCollectionData pSpriteCollection)
		{
			// The added-flag map makes this idempotent per atlas name; the null check allows the
			// map to be absent, in which case every call adds the textures.
			bool bMonitor = m_dct_strAtlasName_to_bAddedTexturesToLookupDictionary != null;
			if (bMonitor)
			{
				if (m_dct_strAtlasName_to_bAddedTexturesToLookupDictionary.ContainsKey(strAtlasName))
				{
					return;
				}
			}

			foreach (tk2dSpriteDefinition d in pSpriteCollection.spriteDefinitions)
			{
				if(d.name != null && d.name.Length > 0)
				{
					string strExistingAtlasName = string.Empty;
					// A texture name seen in a second atlas is remapped to an empty string, which
					// marks it as ambiguous; it stays that way for any later atlases too.
					if (m_dct_strTextureName_to_strAtlasName.TryGetValue(d.name, out strExistingAtlasName))
					{
						// Entries already marked ambiguous are left as they are.
						if (strExistingAtlasName != string.Empty)
						{
							m_dct_strTextureName_to_strAtlasName[d.name] = string.Empty;
						}
					}
					else
					{
						m_dct_strTextureName_to_strAtlasName[d.name] = strAtlasName;
					}
				}
			}

			// The flag is set only after all definitions have been processed.
			if (bMonitor)
			{
				m_dct_strAtlasName_to_bAddedTexturesToLookupDictionary[strAtlasName] = true;
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private void CreateParentObject()
		{
			// Object creation
			//------------------------------------
			m_pParentObject = new GameObject();
			// Created under this component so it inherits the root scale set in
			// StartInitialization.
			m_pParentObject.name = "Parent Object";
			//------------------------------------

			// Parent Settings.
			//------------------------------------
			m_pParentObject.transform.SetParent(this.transform);
			//------------------------------------
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private void PopulateAtlasNameIfNecessary(ref string strAtlasName, string strTextureName)
		{
			// A null or empty atlas name triggers the lookup; an ambiguous texture returns an
			// empty name, which is kept as the result.
			if (strAtlasName == null || strAtlasName == string.Empty)
			{
				try
				{
					strAtlasName = m_dct_strTextureName_to_strAtlasName[strTextureName];
				}
				catch
				{
					// A missing texture, or a null key, is reported with the texture name instead
					// of the dictionary's own exception.
					throw new System.Exception("Could not find texture \"" + strTextureName + "\" in texture to atlas lookup dictionary");
				}
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private string GetSpriteCollectionNameForPlatform(string strSpriteCollection_Base)
		{
			// Needs the base atlas name in the configuration; an unknown name throws
			// KeyNotFoundException.
			Dictionary<string, Dictionary<string, string>> dct_Language_to_Platform_to_AtlasName = m_jConfigData.Atlases[strSpriteCollection_Base].Map_Language_to_Platform_to_AtlasName;

			Dictionary<string, string> dct_Platform_to_AtlasName = null;

			if (m_strLanguage != null)
			{
				dct_Platform_to_AtlasName = dct_Language_to_Platform_to_AtlasName.TryGetValueOrReturnDefault(m_strLanguage);
			}

			// Falls back to English when no language is set or the current one has no entry.
			if (dct_Platform_to_AtlasName == null)
			{
				dct_Platform_to_AtlasName = dct_Language_to_Platform_to_AtlasName.TryGetValueOrReturnDefault("English");
			}
        
			// Throws KeyNotFoundException if the language map has no entry for the current
			// profile.
			return dct_Platform_to_AtlasName[m_strProfileName];
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private void OverrideShader(tk2dSpriteCollectionData pData, string strShaderPath)
		{
			// The texture in use is kept, taken from the existing material when there is one and
			// otherwise from the first texture.
			Texture pTexture = null;
			if (pData.material != null)
			{
				pTexture = pData.material.mainTexture;
			}
			else
			{
				pTexture = pData.textures[0];
			}

			// One new material made from the named shader replaces the collection's material list.
			pData.material = new Material(Shader.Find(strShaderPath));
			pData.material.mainTexture = pTexture;
			pData.materials = new Material[] { pData.material };

			// Every sprite definition is pointed at the new material, so all sprites in the
			// collection render with the replacement shader.
			foreach (tk2dSpriteDefinition pDef in pData.spriteDefinitions)
			{
				pDef.material = pData.material;
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private IEnumerator LoadAutoLoadAtlases_OutsideOfSceneFile()
		{
			// Language-dependent atlases are loaded one after another through the string overload,
			// which returns early for atlases already loaded from the scene.
			foreach(KeyValuePair<string, string> kvp in m_dct_strAtlasName_to_strLanguageToLoad_LanguageDependent)
			{
				yield return RALREVANEngine.Get.StartCoroutine(Get.LoadSpriteCollectionFromResources(kvp.Key));
			}

			// Auto-load Resources atlases are loaded after that, each waited on before the next
			// starts.
			foreach (JSON_AtlasConfigData.AtlasConfig jAtlasConfig in m_lst_pAtlasConfigsToLoad_OutsideOfSceneFile)
			{
				yield return RALREVANEngine.Get.StartCoroutine(Get.LoadSpriteCollectionFromResources(jAtlasConfig));
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private IEnumerator CleanupInitializationData()
		{
			// Drops the references to the configuration sources; after this the text assets are no
			// longer referenced from here.
			ConfigurationFile = null;
			AtlasConfigFiles = null;

			m_jConfigData.CleanupInitializationData();
			foreach (JSON_AtlasConfigData jAtlasConfigData in m_ary_jAtlasConfigData)
			{
				jAtlasConfigData.CleanupInitializationData();
			}

			// The startup language maps are no longer needed once the auto-load atlases are in.
			m_dct_strAtlasName_to_strLanguageToLoad_LanguageIndependent = null;
			m_dct_strAtlasName_to_strLanguageToLoad_LanguageDependent = null;

			// One frame passes before Resources.UnloadUnusedAssets, and the coroutine finishes
			// only after that unload completes.
			yield return null;
			yield return Resources.UnloadUnusedAssets();
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private void DetermineCompressionType()
		{
			// Detection runs once; the result is reused for the manifest path and for restriction
			// lookups.
			if (m_eCompressionType.HasValue == false)
			{
				// The first supported format in the order ETC2, ASTC, DXT, ATC, PVRTC wins, and
				// ETC is used when none of these is supported.
				if (SystemInfo.SupportsTextureFormat(TextureFormat.ETC2_RGBA8))
				{
					m_eCompressionType = CompressionType.ETC2;
				}
				else if (SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_RGBA_4x4))
				{
					m_eCompressionType = CompressionType.ASTC;
				}
				else if (SystemInfo.SupportsTextureFormat(TextureFormat.DXT1))
				{
					m_eCompressionType = CompressionType.DXT;
				}
				else if (SystemInfo.SupportsTextureFormat(TextureFormat.ATC_RGBA8))
				{
					m_eCompressionType = CompressionType.ATC;
				}
				else if (SystemInfo.SupportsTextureFormat(TextureFormat.PVRTC_RGBA4))
				{
					m_eCompressionType = CompressionType.PVRTC;
				}
				else
				{
					m_eCompressionType = CompressionType.ETC;
				}
			}
		}
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private IEnumerator PromptConnectionLost()
		{
			var pConfig = JSONData.Get.Menus_TK2D.ReconnectDialog;
			var strTitle = pConfig.TextKey_Title.LocalizeKey();
			var strMessage = pConfig.TextKey_Message.LocalizeKey();
			var strButton = pConfig.TextKey_Button.LocalizeKey();

			var bDone = false;
			// Either a button press or a cancel sets the captured flag that ends the wait below.
			System.Action<string> buttonClickedEvent = ( string strSelectedButton ) => { bDone = true; };
			System.Action cancelledEvent = () => { bDone = true; };

			// The handlers are attached before the alert is shown, so an immediate response is not
			// missed.
			EtceteraAndroidManager.alertButtonClickedEvent += buttonClickedEvent;
			EtceteraAndroidManager.alertCancelledEvent += cancelledEvent;

			EtceteraAndroid.showAlert(strTitle, strMessage, strButton);

			// Polls once per frame until the dialog is dismissed; no timeout applies.
			while (bDone == false)
			{
				yield return null;
			}

			// The handlers are removed so that later alerts do not reach this finished coroutine.
			EtceteraAndroidManager.alertButtonClickedEvent -= buttonClickedEvent;
			EtceteraAndroidManager.alertCancelledEvent -= cancelledEvent;
		}
		//----------------------------------------------------------------------
		#endregion // PRIVATE METHODS
	}
}
