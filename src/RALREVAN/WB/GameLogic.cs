/*
 * Runs the game's startup, world switching and world teardown on top of the base game logic, and
 * holds the identity and social details of whichever world is loaded. SceneStartup and
 * InitializeComponents each create a worker RunLoop in m_pWorkerThread. Each hands batches of
 * loading to it while the main thread advances splash-screen work and other setup, then waits for
 * the worker to drain, shuts it down and nulls the field. VisitWorld and VisitWorldFromFile stop
 * watching the current world, then save and tear it down through LeaveCurrentWorld and
 * ShutdownWorld. They then run the overridable startup coroutines for the new world and enable
 * saving. A single instance is reachable through the static Get.
 */
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;
using static RALREVAN.ServerCommunication;
using RALREVAN.TK2D;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.WB
{
public abstract class GameLogic : RALREVAN.GameLogic
{
	/// <summary>
	/// Set by every constructor, so Get returns the most recently constructed instance.
	/// </summary>
	private static GameLogic s_instance;
	/// <summary>
	/// Null means the world has no player-owned ID, which IsInNPCWorld reports as true;
	/// IsInHomeWorld compares this value against TEMP_HOME_USERID.
	/// </summary>
	private UserId? m_pUserIDOfCurrentWorld = null;
	private string m_strCurrentWorldName = null;
	
	// The home world name might be different than the current world name when visitors fetch the name of the world.
	// If we need the world name to remain consistent for the purpose of the player's home world, use this.
	private string m_strHomeworldName = null;

	// A means of having the info about friends (XP) available
	private int m_iCurrentWorldXP = 0;
	/// <summary>
	/// Plain flags kept for whoever sets them through the UserIs properties; nothing else in this
	/// class reads them.
	/// </summary>
	private bool m_bIsFavorite;
	private bool m_bIsFollower;
	private bool m_bIsUserLiked;
	/// <summary>
	/// IsInHomeWorld is true only when the current world ID equals this value; it is protected and
	/// not readonly, so subclasses can reassign it.
	/// </summary>
	protected UserId TEMP_HOME_USERID = new UserId(ByteString.CopyFrom(new byte[12]));
	/// <summary>
	/// Visitee identity strings, set and read only through their _Visitee properties.
	/// </summary>
	private string m_strFacebookId;
	private string m_strGameCenterId;
	private string m_strGooglePlayId;

	/// <summary>
	/// Set only by FinishSceneStartup and never cleared here; IsSceneStartupComplete reports it.
	/// </summary>
	private bool m_bSceneStartupComplete = false;

	public GameLogic()
	{
		s_instance = this;
	}

	public static GameLogic Get
	{
		get
		{
			return s_instance;
		}
	}

	/// <summary>
	/// Clears the static instance when this object is finalized, if it is still the current one.
	/// </summary>
	~GameLogic()
	{
		if (ReferenceEquals(s_instance, this)) s_instance = null;
	}

	public UserId? UserIDOfCurrentWorld
	{
		get
		{
			return m_pUserIDOfCurrentWorld;
		}
		protected set
		{
			m_pUserIDOfCurrentWorld = value;
		}
	}

	public string CurrentWorldName
	{
		get
		{
			return m_strCurrentWorldName;
		}
		// The value is copied into HomeworldName only when IsInHomeWorld holds at that moment, so
		// UserIDOfCurrentWorld must be set before the name. For example, setting the home ID and
		// then "A" makes both names "A". Setting a visited world's ID and then "B" changes only
		// CurrentWorldName, and HomeworldName stays "A".
		set
		{
			m_strCurrentWorldName = value;
			if (IsInHomeWorld())
			{
				m_strHomeworldName = value;
			}
		}
	}
	public string HomeworldName
	{
		get
		{
			return m_strHomeworldName;
		}
	}

	public int CurrentWorldXP_Visitee
	{
		get
		{
			return m_iCurrentWorldXP;
		}
		set
		{
			m_iCurrentWorldXP = value;
		}
	}
	
	public bool UserIsFavorite
	{
		get 
		{
			return m_bIsFavorite;
		}
		set
		{
			m_bIsFavorite = value;
		}
	} 
	
	public bool UserIsFollower
	{
		get 
		{
			return m_bIsFollower;
		}
		set
		{
			m_bIsFollower = value;
		}
	}

	public bool UserIsLiked
	{
		get
		{
			return m_bIsUserLiked;
		}
		set
		{
			m_bIsUserLiked = value;
		}
	}

	public string FacebookId_Visitee
	{
		get
		{
			return m_strFacebookId;
		}
		set
		{
			m_strFacebookId = value;
		}
	}

	public string GameCenterId_Visitee
	{
		get
		{
			return m_strGameCenterId;
		}
		set
		{
			m_strGameCenterId = value;
		}
	}

	public string GooglePlayId_Visitee
	{
		get
		{
			return m_strGooglePlayId;
		}
		set
		{
			m_strGooglePlayId = value;
		}
	}

	/// <summary>
	/// True while the game is in the process of shutting down a world.
	/// Used to avoid updating or doing other things when it doesn't make sense.
	/// (Reset to false after all ShutdownWorld related activities have finished.)
	/// </summary>
	public bool ShuttingDown { get; protected set; }

	#region FUNCTIONS

	#region Public Functions

	/// <summary>
	/// True when you want to know if it's a normal home world in one of the accounts. 
	/// False for the user's own world w/ guest/anon account as well,
	/// or if we're visiting another world.
	/// </summary>
	public bool IsInHomeWorld()
	{
		// A null current ID never equals TEMP_HOME_USERID, so an NPC world is never reported as
		// the home world.
		return UserIDOfCurrentWorld == TEMP_HOME_USERID;
	}

	/// <summary>
	/// True when you want to know if it's a non-IP based world.
	/// </summary>
	public bool IsInNPCWorld()
	{
		// Also true after HandleShutdown, which resets the world ID to null.
		return !UserIDOfCurrentWorld.HasValue;
	}

	/// <summary>
	/// True after the initial scene has finished downloadng and starting.
	/// </summary>
	public bool IsSceneStartupComplete()
	{
		return m_bSceneStartupComplete;
	}

	/// <summary>
	/// Empty default; subclasses supply any resume work.
	/// </summary>
	public virtual IEnumerator ResumeFromSuspend()
	{
		yield break;
	}

	public virtual IEnumerator SceneStartup()
	{
		Profiler.maxNumberOfSamplesPerFrame = -1;
		
		RALREVANEngine pRALREVANEngine = RALREVANEngine.Get;
		if (RALREVAN.DebugOptions.Get.ShowFrameCounter) 
		{
			FrameCountTracker.Initialize();
		}
		
		if (RALREVAN.DebugOptions.Get.ShowCommandLineAtStartup)
		{
			CommandLine.Get.Show();
		}

		if (RALREVAN.TK2D.DebugOptions.Get.ShowConsoleWindowAtStartup)
		{
			pRALREVANEngine.StartCoroutine(TrackCoroutine(ConsoleWindowManager.Get.ShowAsSoonAsLoaded(), string.Empty));
		}
		RALREVANDebug.Get.RegisterLogger(ConsoleWindowManager.Get);
		
		// systemMemorySize is in megabytes, so a 1024 MB device gets 30 fps and a 2048 MB device
		// gets 60 fps; the cutoff is 1800.
		if(SystemInfo.systemMemorySize < 1800)
		{
			Application.targetFrameRate = 30;
		}
		else
		{
			Application.targetFrameRate = 60;
		}
		
		// Create the game thread and kick it off.
		m_pWorkerThread = (RALREVAN.DebugOptions.Get.DisableMultithreadedLoading ? (RunLoop)new DebugRunLoop() : new RunLoop());
		// DebugRunLoop is chosen when DisableMultithreadedLoading is on; either way the loop is
		// started before any task below is queued on it, and it is shut down and nulled at the end
		// of this coroutine.
		m_pWorkerThread.Start();

		RALREVAN.JSONData.Get.LoadSaveGameVersion();

		// The persisted data read here is also used by InitializeComponents, which takes
		// AnonymousPlayerId from it.
		PersistentDataManager.Get.ReadFromFileAndDeserialize();

		// The language is looked up once here and fed to the text system, the splash screen, the
		// main JSON load and the localized text manager, so all of them use the same language.
		string strLanguage = Device.GetCurrentLanguage();
		MTLTK2D.Get.Initialize(strLanguage);
		RALREVAN.TK2D.SplashIntro.Get.Language = strLanguage;
		RALREVAN.TK2D.SplashIntro.Get.ExecuteFirstStep();
		
		RALREVAN.JSONData.Get.LoadOtherNonVersionableFiles();
		AudioManager.Get.Initialize();
		AudioManager.Get.PlayLoopedAudio_FadeIn(AudioClipContexts.Get.SplashIntro, 1.0f);
		
		// Split settings and the input files finish loading before anything below reads CSV data
		// through InputFileManager.
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(SplitSettings.Get.Initialize(), string.Empty));
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(InputFileManager.Get.LoadAllFiles(), string.Empty));
		RALREVAN.JSONData.Get.LoadMasterAudioJSON();
		RALREVAN.TK2D.JSONData.Get.Initialize();
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.SplashIntro.Get.ExecuteQueuedUninterruptibleWork(), string.Empty));
		// LoadTreatmentSpecs receives the worker so it can queue work on it; the
		// WaitUntilEmptyCoroutine that follows makes sure that work is done before the JSON tasks
		// are queued.
		TreatmentSpecManager.Get.LoadTreatmentSpecs(m_pWorkerThread);

		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(m_pWorkerThread.WaitUntilEmptyCoroutine(), string.Empty));
		RunLoop.Task pTask = new RunLoop.SingleRunTask(() =>
		{
			RALREVAN.TK2D.JSONData.Get.LoadAllJSONs();
		});
		// The JSON load runs on the worker and is started without being awaited, so the splash
		// screen's queued work can advance on the main thread in the meantime.
		pRALREVANEngine.StartCoroutine(TrackCoroutine(m_pWorkerThread.RunTaskCoroutine(pTask, true), string.Empty));
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.SplashIntro.Get.ExecuteQueuedUninterruptibleWork(), string.Empty));

		Util.JSON.PrettyPrint = true;
		pTask = new RunLoop.SingleRunTask(() =>
		{
			RALREVAN.JSONData.Get.LoadAllJSONs(strLanguage);
		});
		pRALREVANEngine.StartCoroutine(TrackCoroutine(m_pWorkerThread.RunTaskCoroutine(pTask, true), string.Empty));
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.SplashIntro.Get.ExecuteQueuedUninterruptibleWork(), string.Empty));
		
		pTask = new RunLoop.SingleRunTask(() => {
			RALREVAN.WB.JSONData.Get.LoadAllJSONs();
		});
		pRALREVANEngine.StartCoroutine(TrackCoroutine(m_pWorkerThread.RunTaskCoroutine(pTask, true), string.Empty));
		// Localized text is built on the main thread from this CSV while the WB JSON task runs on
		// the worker; the next wait is the point after which the worker has no queued work left.
		Dictionary<string, List<Dictionary<string, string>>> dct_LocalizedTextCSVData = InputFileManager.Get.GetCSVData("CSV/LocalizedText.csv");
		
		LocalizedTextManager.Get.Initialize(dct_LocalizedTextCSVData, strLanguage);
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(m_pWorkerThread.WaitUntilEmptyCoroutine(), string.Empty));
		
		PlayerMarketCache.Get.ReadFromPersistence();
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.SplashIntro.Get.ExecuteQueuedUninterruptibleWork(), string.Empty));
		
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.SplashIntro.Get.ExecuteQueuedUninterruptibleWork(), string.Empty));
		
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(MTLTK2D.Get.InitializeAssetsFromScene(), string.Empty));
		
		// Blocks until the splash screen reports downloads finished, so the asset-bundle audio
		// clips and the profanity list are loaded only after that point.
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.SplashIntro.Get.Handle_WaitForDownloadingFinished(), string.Empty));
		
		AudioManager.Get.LoadClipsFromAssetBundle();
		ProfanityFilter.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Profanity.csv"));

		// These must be initialized after the JSONs.
		StandardWidgets.Get.Initialize(
			RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.SlicedButton_Normal,
			RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.SlicedButton_Pressed,
			RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons,
			JSONData.Get.FontMap_WB.TextConfig_SharedButtonText,
			RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Color_Button_Normal.ToColor(),
			RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Color_Button_Pressed.ToColor(),
			RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Color_Button_Highlighted.ToColor(),
			RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Color_Button_Disabled.ToColor());
		
		// The URL manager is set up from the server branch in the JSON data loaded above.
		URLManager.Get.Initialize(RALREVAN.JSONData.Get.Server.ServerBranch);
		yield return pRALREVANEngine.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.SplashIntro.Get.ExecuteQueuedUninterruptibleWork(), string.Empty));
		// Nothing has been queued on the worker since the last WaitUntilEmptyCoroutine, so it is
		// idle when it is shut down here.
		m_pWorkerThread.Shutdown(true, true);
		m_pWorkerThread = null;
	}
	
	public virtual void ShutdownWorld(bool bReturningToHomeWorld)
	{
		// ShuttingDown stays true for the whole teardown below and is reset only after the last
		// manager has shut down. bReturningToHomeWorld is forwarded to the resource, action,
		// social-help and NPC-world managers.
		ShuttingDown = true;

		MenuClickHandler.Get.Shutdown();
		BuildingArtManager.Get.Shutdown();
		DirectorScriptRunner.Get.Destroy();
		ResourceDooberManager.Get.DestroyAllDoobers();
		ToolManager.Get.DeactivateActiveTools();
		if (WorldView.Get.Created)
		{
			ToolManager.Get.Handle_TouchUpAtGridLocation(new Vector2(0,0));
		}
		CarManager.Get.Shutdown();

		PersonManager.Get.DestroyAllPeople();

		PeriodicEvents.Get.UnscheduleAllEvents();	// done around the same time because we don't want people new events to be scheduled after we turn this off

		MTXManager.Get.StopAllFunctions();

		WorldMapExpansionManager.Get.ClearUnlockedZoneIDs();

		ResourceManager.Get.Shutdown(bReturningToHomeWorld);
		ActionTracker_WB.Get.ClearActions(bReturningToHomeWorld, false);

		ResourceOrderBoardManager.Get.DestroyResourceOrderBoards();
		ResourceOrderSpawnManager.Get.ClearTimesSpawned();
		TimedCargoShipmentPortManager.Get.DestroyShipmentPorts();
		TimedCargoShipmentSpawner.Get.Shutdown();

		LevelUpManager.Get.ClearQueuedLevels();

		SocialMessageManager.Get.DestroyAllMessages();
		InteractiveDecorationStructureManager.Get.Shutdown();

		// Visited-world history survives a hop from one foreign world to another and is cleared
		// only on the way home.
		if (bReturningToHomeWorld)
		{
			VisitManager.Get.ClearVisitedWorlds();
		}

		WorldSurfaceManager.Get.DestroyAllSurfaces();
		FloatingTextManager.Get.DestroyAllText();
		FloatingTextPresentationManager.Get.DestroyAllText();
		InventoryPopupIndicator.Get.Destroy();

		BuildingConstructionHelpManager.Get.Shutdown();
		BuildingOrderHelpManager.Get.Shutdown();
		SocialHelpManager.Get.Shutdown(bReturningToHomeWorld);
		BuildingUpgradeManager.Get.Shutdown();

		NPCWorldManager.Get.Shutdown(bReturningToHomeWorld);

		BuildingStorageManager.Get.Shutdown();

		ProfanityFilter.Get.Shutdown();
		AnalyticDataManager.Get.Shutdown();
		SocialManager.Get.ForceClearCache();
		DooberTransactionManager.Get.Shutdown();

		PlayerMarketManager.Get.StopWatchingSaleInfos_Storefront();
		PlayerMarketManager.Get.Shutdown();
		BuildingOrderManager.Get.Shutdown();

		ProductionPipelineManager.Get.Shutdown();
		AudioManager.Get.Shutdown();
		RALREVAN.TK2D.SplashIntro.Get.Destroy();
		GameSaver.Get.Shutdown();

		WorldObjectManager.Get.Shutdown();
		ProductionStructureManager.Get.Destroy();

		ResourceLoadingManager.Get.UnloadSelectableDecalIcons();
		HUDEventManager.Get.Shutdown();

		ShuttingDown = false;
	}

	/// <summary>
	/// Passed into LoadExistingWorld so an overriding coroutine can report back through
	/// bErrorStartNewWorld, since a coroutine cannot return a value.
	/// </summary>
	public class LoadResult
	{
		public bool bErrorStartNewWorld;
	}

	/// <summary>
	/// Should be overridden by subclass
	/// </summary>
	public virtual IEnumerator LoadExistingWorld(LoadResult loadResult)
	{
		yield break;
	}
	
	public virtual IEnumerator StartUpSavedWorld(UserId? ulWorldId, bool bReturningHomeFromForeignWorld, RestartReason eRestartReason)
	{
		yield break;
	}
	
	public virtual IEnumerator StartUpSavedWorldFromFile(int iRestoreCodeMode, string strFilePath, bool bFromEditor = false)
	{
		yield break;
	}
	
	public virtual IEnumerator VisitWorld(UserId? ulWorldId, bool bReturningHomeFromForeignWorld)
	{
		// The listener manager receives null while in the home world and the current world's ID
		// otherwise.
		WorldListenerManager.Get.StopWatchingWorld(Get.IsInHomeWorld() ? null : Get.UserIDOfCurrentWorld);

		if (bReturningHomeFromForeignWorld)
		{
			// Leaving a foreign world for home forces a save and waits for the server's response
			// before any teardown starts.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameSaver.Get.ForceImmediateSave(GameSaver.YieldType.WaitForSaveResponse), string.Empty));
		}

		// Visit info is gathered while the current world is being left. Yielding on the stored
		// Coroutine afterwards waits for it if it is still running, so StartUpSavedWorld begins
		// only after both have finished.
		Coroutine cor_GatherInfo = RALREVANEngine.Get.StartCoroutine(TrackCoroutine(VisitManager.Get.GatherInfoForVisit(ulWorldId), string.Empty));
		// A null target ID makes LeaveCurrentWorld take its home path. If
		// bReturningHomeFromForeignWorld is also true, that path is a second forced save after the
		// one above.
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(LeaveCurrentWorld(!ulWorldId.HasValue), string.Empty));
		yield return cor_GatherInfo;
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(StartUpSavedWorld(ulWorldId, bReturningHomeFromForeignWorld, RestartReason.NotApplicable), string.Empty));

		// Save requests and execution are enabled only after the new world has started up, and the
		// visit is recorded only when the target has a player-owned ID.
		GameSaver.Get.EnableSave_Requests();
		GameSaver.Get.EnableSave_Execution();
		if (ulWorldId.HasValue)
		{
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(VisitManager.Get.TrackVisitToWorld(ulWorldId), string.Empty));
		}
	}

	public virtual IEnumerator VisitWorldFromFile(int iRestoreCodeMode, string strFilePath, bool bFromEditor = false)
	{
		// Same leave sequence as VisitWorld, but always through the non-home path, with no
		// visit-info gathering, and with a final NPCWorldManager.Visit call.
		WorldListenerManager.Get.StopWatchingWorld(Get.IsInHomeWorld() ? null : Get.UserIDOfCurrentWorld);
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(LeaveCurrentWorld(false), string.Empty));
		
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(StartUpSavedWorldFromFile(iRestoreCodeMode, strFilePath, bFromEditor), string.Empty));
		
		GameSaver.Get.EnableSave_Requests();
		GameSaver.Get.EnableSave_Execution();
		NPCWorldManager.Get.Visit();
	}
	
	// Called from the Editor
	public void VisitWorldFromFile_FromEditor(int iRestoreCodeMode, string strFilePath)
	{
		// Started directly on the engine without TrackCoroutine, unlike the other calls here, and
		// the caller does not wait for it.
		RALREVANEngine.Get.StartCoroutine(VisitWorldFromFile(iRestoreCodeMode, strFilePath, true));
	}

	/// <summary>
	/// Destroys the console window and sets the flag behind IsSceneStartupComplete; nothing in this
	/// class calls it, so it is left for subclasses to call.
	/// </summary>
	protected void FinishSceneStartup()
	{
		RALREVAN.TK2D.ConsoleWindowManager.Get.Destroy();
		m_bSceneStartupComplete = true;
	}

	protected virtual bool IsWorldObjectUpdatingAllowed()
	{
		return true;
	}
	#endregion

	#region Protected Functions
	/// <summary>
	/// One worker task runs a batch of manager initializers and is started without waiting.
	/// Meanwhile the main thread initializes the specs that define world objects. The two sides
	/// meet at the WaitUntilEmptyCoroutine before LoadScripts and again before the worker is shut
	/// down.
	/// </summary>
	protected virtual IEnumerator InitializeComponents()
	{
		m_pWorkerThread = (RALREVAN.DebugOptions.Get.DisableMultithreadedLoading ? (RunLoop)new DebugRunLoop() : new RunLoop());
		m_pWorkerThread.Start();

		// UseDevDebugMenu picks the dev or the test debug-button file.
		DebugMenuHandler.Get.Initialize(DebugOptions.Get.UseDevDebugMenu ? InputFiles.Get.TXT_DebugButtons_Dev.text : InputFiles.Get.TXT_DebugButtons_Test.text);

		RunLoop.Task pTask = new RunLoop.SingleRunTask(() => {

			SocialMessageManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Messages.csv"));
			PersonPathfinding.Initialize();
			FeaturesManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Features.csv"));
			GameUtility.Initialize(SpriteDepths.Get.NUM_MICRO_DEPTHS_PER_WORLD_OBJECT,
				JSONData.Get.Tuning_WB.DepthSeparationForDebugPedFlow);
			InspectorTuning.Get.Initialize();
			AchievementSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Achievements.csv"));
			AchievementManager.Get.Initialize();
			RALREVAN.TK2D.ConsoleWindowManager.Get.Initialize(SpriteDepths.Get.ConsoleWindow_MinDepth);
			RALREVAN.TK2D.DebugStats.Get.Initialize(SpriteDepths.Get.DebugStats);
			DirectorScriptRunner.Get.Initialize();
			QuestSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Quests.csv"));
			QuestManager.Get.CreateQuestsFromQuestSpecs();
			WorldView.Get.Initialize();
			WorldGridMath.Initialize();
			WorldMap.Get.Initialize(InputFileManager.Get.GetCSVDataByRow("CSV/Map.csv"));
			WorldMapUpgrade.Get.Initialize();
			WorldMapExpansionManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/MapExpansion.csv"));
			WorldSurfaceSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Surfaces.csv"));
			WorldSurfaceManager.Get.Initialize();
			AnalyticDataManager.Get.Initialize();
			VisitManager.Get.Initialize();
			MenuManager.Get.Initialize();
			ColorMapManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/ColorMap.csv"));
			HUDEventManager.Get.Initialize();
		});

		RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pWorkerThread.RunTaskCoroutine(pTask, true), string.Empty));
	

		// All of these must execute before all else, because they define what objects are in the world.
		RALREVAN.TK2D.SplashIntro.Get.StartingLoadingMilestone("WorldObjectSpecManager Initialize");
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.SplashIntro.Get.ExecuteQueuedUninterruptibleWork(), string.Empty));
		// WorldObjectSpecManager and PersonSpecManager are also given the worker, so their
		// initializers can queue more tasks on it alongside the batch above.
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WorldObjectSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Buildings.csv"), InputFileManager.Get.GetCSVData("CSV/StaticWorldObjects.csv"), m_pWorkerThread), string.Empty));
		RALREVAN.TK2D.SplashIntro.Get.StartingLoadingMilestone("PersonSpecManager Initialize");
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.SplashIntro.Get.ExecuteQueuedUninterruptibleWork(), string.Empty));
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(PersonSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Persons.csv"), m_pWorkerThread), string.Empty));
		StorageCapacityManager.Get.Initialize();
		ResourceOrderGenerationManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/ResourceOrderGeneration.csv"));
		ResourceSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Resources.csv"));
		BuildingProgressionManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/BuildingProgression.csv"));

		// The pipeline table is read once and passed to both pipeline passes, which bracket the
		// economy initialization.
		Dictionary<string, List<Dictionary<string, string>>> ppData = InputFileManager.Get.GetCSVData("CSV/ProductionPipeline.csv");
		ProductionPipelineManager.Get.Initialize(ppData);
		EconomyManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Economy.csv"));
		ProductionPipelineManager.Get.Initialize_PostEconomy(ppData);

		LandmarkSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Landmarks.csv"));
		// One levels table is shared by the requirement and reward managers.
		Dictionary<string, List<Dictionary<string, string>>> LevelsData = InputFileManager.Get.GetCSVData("CSV/UserLevels.csv");
		LevelRequirementsManager.Get.Initialize(LevelsData);
		LevelRewardsManager.Get.Initialize(LevelsData);
		DirectorScriptCharacterSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/DirectorScriptCharacters.csv"));
		// The scripts are read into the script runner's command indices, and the worker's task above initializes that runner.
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pWorkerThread.WaitUntilEmptyCoroutine(), string.Empty));
		DirectorScriptManager.Get.LoadScripts();

		GameSaver.Get.Initialize();
		GameRestorer.Get.Initialize();
		ToolManager.Get.Initialize();
		IdentityManager.Get.Initialize(PersistentDataManager.Get.Data.AnonymousPlayerId);
		RoadDataManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Roads.csv"));
		CarSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Cars.csv"));
		ResourceOrderBoardSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/ResourceOrderBoards.csv"));
		TimedCargoShipmentPortSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/TimedCargoShipmentPorts.csv"));
		DooberBehaviorSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/DooberBehaviors.csv"));
		MenuPreferencesManager.Get.Initialize();
		PathfinderDebugManager.Get.Initialize();
		InteractiveDecorationSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/InteractiveDecorations.csv"));
		VFXManager.Get.Initialize();
		PlayerMarketManager.Get.Initialize();
		BuildingStorageManager.Get.Initialize();
		ClearableSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Clearables.csv"));
		BuildingOrderManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/BuildingUpgradeManagers.csv"));
		InteractiveDecorationStructureManager.Get.Initialize();

		// This is the last thing to do, because it's a huge task that must be run
		// in the main thread and fills up half of a frame.
		RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_FramedAnimation.CreateAllClips();

		// Waits for anything the spec managers queued on the worker before shutting it down and
		// clearing the field.
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pWorkerThread.WaitUntilEmptyCoroutine(), string.Empty));
		m_pWorkerThread.Shutdown(true, true);
		m_pWorkerThread = null;
	}
	
	protected override IEnumerator HandleShutdown()
	{
		ShutdownWorld(true);
		// The world ID is cleared before the name, so IsInHomeWorld is already false when
		// CurrentWorldName becomes null and HomeworldName keeps its value.
		UserIDOfCurrentWorld = null;
		CurrentWorldName = null;
		yield return RALREVANEngine.Get.StartCoroutine(base.HandleShutdown());
	}
	#endregion
	
	#region Private Functions
	private IEnumerator LeaveCurrentWorld(bool bReturningToHomeWorld)
	{
		if (bReturningToHomeWorld)
		{
			// If we're returning home, we force a fresh save that won't get canceled because we need to send an updated "UserIDOfCurrentWorld" (==null).
			// Most subclasses shouldn't even care, but some need to adjust their temporary variables to home-world variables ie. Gold and Energy.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameSaver.Get.ForceImmediateSave(GameSaver.YieldType.WaitForSaveResponse), string.Empty));
		}
		else
		{
			// Returning home waits for the server's save response; otherwise the save only has to
			// be sent. When GameSaver can save right now, the save coroutine is started without
			// waiting and this method moves on after one frame. When it cannot, this method waits
			// for that save coroutine to finish.
			if (GameSaver.Get.CanSaveRightNow())
			{
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameSaver.Get.ForceImmediateSave(GameSaver.YieldType.WaitForSaveToBeSent), string.Empty));
				yield return CoroutineCaches.NextFrame;
			}
			else
			{
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameSaver.Get.ForceImmediateSave(GameSaver.YieldType.WaitForSaveToBeSent), string.Empty));
			}
		}
		// Teardown runs only after the save step above has been started or completed.
		ShutdownWorld(bReturningToHomeWorld);
	}
	#endregion
	#endregion
}
}
