using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
  /// <summary>
  /// 2D world flow. It logs in or creates a player, restores the saved town, home or visited, from
  /// the server or a file, then builds views and terrain.
  /// </summary>
  public abstract class GameLogic : RALREVAN.WB.GameLogic
  {
  #region -- Singleton
    private static GameLogic s_instance;
    public GameLogic()
    {
      // The last constructed instance becomes the one returned by the new Get, which hides the
      // base class Get.
      s_instance = this;
    }
    static GameLogic()
    {
      
    }
    public static new GameLogic Get
    {
      get { return s_instance; }
    }
    ~GameLogic()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }
  #endregion   

    
  #region -- Public Methods
    public override void ShutdownWorld(bool bReturningToHomeWorld)
    {
      base.ShutdownWorld(bReturningToHomeWorld);

      // ShuttingDown is raised only while these 2D pieces are torn down, then lowered again.
      this.ShuttingDown = true;
      FlyingObjectManager.Get.Shutdown();
      WorldTerrainView.Get.Destroy(WorldTerrainView.TerrainType.Terrain);
      WorldTerrainView.Get.Destroy(WorldTerrainView.TerrainType.Grid);
      WorldMapExpansionManager.Get.DestroyExpansionVisuals();
      BuildingUpgradePresentation.Get.Shutdown();
      // Forces a depth re-sort once objects are repopulated.
      WorldObjectManager.Get.MustReSort = true;
      this.ShuttingDown = false;
    }

    public override IEnumerator LoadExistingWorld(LoadResult loadResult)
    {
      // Set before the base load runs, so code inside it sees the home world as current.
      UserIDOfCurrentWorld = TEMP_HOME_USERID;

      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.LoadExistingWorld(loadResult), ""));

      if (IsInHomeWorld())
      {
        BuildVersionUpdateManager.Get.CheckForUpdates(this.OnRequiredUpdate, this.OnOptionalUpdate);
      }

      // login
      ServerCommunication.GenericResponse loginResult = new ServerCommunication.GenericResponse();
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(IdentityManager.Get.Login(loginResult), ""));
      // Response code 1 is treated as unrecoverable here. The caller is told to start a new world
      // instead of reporting an error. Any other nonzero code is reported.
      if (loginResult.responseCode != 0)
      {
        //hard errors
        if (loginResult.responseCode == 1)
        {
          loadResult.bErrorStartNewWorld = true;
          yield break;
        }
        else
        {
          HandleError(loginResult.message);
          yield break;
        }
      }

      // get time
      ServerCommunication.Response<Ralrevan.Gameserver.Base.Proto.TimeResponseData> timeResult = new ServerCommunication.Response<Ralrevan.Gameserver.Base.Proto.TimeResponseData>();
      // The time fetch runs alongside the game-state request. It is only awaited after game state
      // succeeds, so a game-state error is reported first.
      Coroutine corTime = RALREVANEngine.Get.StartCoroutine(TrackCoroutine(TimeManager.Get.FetchTimeFromServer(timeResult), ""));

      // get game state
      ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.GameStateList> gameStateResult = new ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.GameStateList>();
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.GetGameState(GameSaver.Get.GetAllContexts(), gameStateResult), ""));
      if (gameStateResult.responseCode != 0)
      {
        HandleError(gameStateResult.message);
        yield break;
      }

      yield return corTime;
      if (timeResult.responseCode != 0)
      {
        HandleError(timeResult.message);
        yield break;
      }

      // The test flag skips creating input and view. The as-cast assumes the save data is the WB
      // SaveGameData type.
      if (!(PersistentDataManager.Get.Data as RALREVAN.WB.SaveGameData).OptoTest_SuppressWorldView)
      {
        WorldInput.Get.Create();
        WorldView.Get.Create();
      }
      
      AudioManager.Get.InitializeAmbientAudio();

      // this should be before GameRestorer.Get.RestoreGame(), since GameRestorer.Get.RestoreGame()
      // is what restores the Road objects and other objects. If we set the objects to do some mustUdpate
      // that is set in their function OnPostRestore(), then it gets reset immediately after setting it.
      // So let's call ResetPrevInstanceID() first before that part of the data is restored.
      WorldObject.ResetPrevInstanceID();

      // Restores from the game-state list. A failed request has already exited above.
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameRestorer.Get.RestoreGame(gameStateResult.data.GameStates), ""));

      bool bSamePlatform;
      // A save written by a newer build stops the load. The same platform prompts a restart, and a
      // different platform points to the store upgrade.
      if ( IsInHomeWorld() && GameRestorer.Get.DidRestoreSaveGameSavedWithFutureVersion(out bSamePlatform))
      {
        OnRequiredUpdate(bSamePlatform ? PromptForUpdateContext.NoGoingBack_SamePlatform : PromptForUpdateContext.NoGoingBack_CrossPlatform);
        yield break;
      }

      // Sort
      /******/
      WorldObjectManager.Get.QuickSortSortablesByDepth();

      // Restore World Name
      /********************/
      ServerCommunication.GenericResponse restoreWorldNameResult = new ServerCommunication.GenericResponse();
      // Starting the coroutine and awaiting it at once makes this run in sequence.
      Coroutine corRestoreWorldName = RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.IdentityManager.Get.RestoreWorldName(restoreWorldNameResult), ""));

      yield return corRestoreWorldName;
      if (restoreWorldNameResult.responseCode != 0)
      {
        HandleError(restoreWorldNameResult.message);
        yield break;
      }

      // Copied only after the name restore succeeds.
      this.CurrentWorldName = RALREVAN.WB.IdentityManager.Get.WorldName;
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(FinishWorldLoad(), ""));
    }

    public override IEnumerator StartUpSavedWorld(ServerCommunication.UserId? ulWorldId, bool bReturningHomeFromForeignWorld, RestartReason eRestartReason)
    {
      // Only one of these two results is filled, depending on whether a foreign world id was
      // given.
      ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.GameStateList> result_Home_GetGameState = null;
      ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.GetTownInfoResponseData> result_Foreign_GetTownInfo = null;

      // visit if needed
      bool bForeignWorld = ulWorldId.HasValue;
      if (bForeignWorld)
      {
        // Reuses info gathered before the visit began, and fetches it only when none is cached.
        result_Foreign_GetTownInfo = RALREVAN.WB.VisitManager.Get.GetResult_Foreign_GetTownInfo();
        if (result_Foreign_GetTownInfo == null)
        {
          yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.VisitManager.Get.GatherInfoForVisit(ulWorldId), ""));
          result_Foreign_GetTownInfo = RALREVAN.WB.VisitManager.Get.GetResult_Foreign_GetTownInfo();
        }

        // Assumes GatherInfoForVisit always leaves a non-null result.
        if (result_Foreign_GetTownInfo.responseCode != 0)
        {
          HandleError(result_Foreign_GetTownInfo.message);
          yield break;
        }

        // A missing UserInfo means the visited town does not exist, so the visit is abandoned
        // through the shutdown path.
        if (result_Foreign_GetTownInfo.data.UserInfo == null)
        {
          yield return RALREVANEngine.Get.StartCoroutine(HandleMissingTown());
          yield break;
        }

        CurrentWorldName = result_Foreign_GetTownInfo.data.UserInfo.Name;
        // Xp is nullable. .Value throws if the server omits it.
        CurrentWorldXP_Visitee = (int)result_Foreign_GetTownInfo.data.UserInfo.Xp.Value;
        FacebookId_Visitee = result_Foreign_GetTownInfo.data.UserInfo.FacebookId;
        GameCenterId_Visitee = result_Foreign_GetTownInfo.data.UserInfo.GameCenterId;
        GooglePlayId_Visitee = result_Foreign_GetTownInfo.data.UserInfo.GooglePlayId;

        UserIsFavorite = result_Foreign_GetTownInfo.data.IsFavorite;
        UserIsFollower = result_Foreign_GetTownInfo.data.IsFollower;
        UserIsLiked = result_Foreign_GetTownInfo.data.IsLiked;

        // note -- UserIDOfCurrentWorld is set below
      }
      else
      {
        // if we were visiting before and are restarting, then the visit isn't done. we need to get the
        // world data from server
        result_Home_GetGameState = RALREVAN.WB.VisitManager.Get.GetResult_Home_GetGameState();
        if (result_Home_GetGameState == null)
        {
          yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.VisitManager.Get.GatherInfoForVisit(ulWorldId), ""));
          result_Home_GetGameState = RALREVAN.WB.VisitManager.Get.GetResult_Home_GetGameState();
        }

        if (result_Home_GetGameState.responseCode != 0)
        {
          HandleError(result_Home_GetGameState.message);
          yield break;
        }

        CurrentWorldName = RALREVAN.WB.IdentityManager.Get.WorldName;

        // in home world, you can't favorite/like yourself
        UserIsFavorite = UserIsFollower = UserIsLiked = false;
      }

      // CurrentWorldName and UserIDOfCurrentWorld must be set BEFORE obtaining build version information
      // because we need both the worldID and varID (things that vary per world) to get
      // that information.
      UserIDOfCurrentWorld = !ulWorldId.HasValue ? TEMP_HOME_USERID : ulWorldId.Value;

      if (IsInHomeWorld())
      {
        BuildVersionUpdateManager.Get.CheckForUpdates(this.OnRequiredUpdate, this.OnOptionalUpdate);
      }

      if (!(PersistentDataManager.Get.Data as RALREVAN.WB.SaveGameData).OptoTest_SuppressWorldView)
      {
        WorldInput.Get.Create();
        WorldView.Get.Create();
      }
      
      AudioManager.Get.InitializeAmbientAudio();

      // this should be before GameRestorer.Get.RestoreGame(), since GameRestorer.Get.RestoreGame()
      // is what restores the Road objects and other objects. If we set the objects to do some mustUdpate
      // that is set in their function OnPostRestore(), then it gets reset immediately after setting it.
      // So let's call ResetPrevInstanceID() first before that part of the data is restored.
      WorldObject.ResetPrevInstanceID();

      if (bForeignWorld)
      {
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameRestorer.Get.RestoreGame(result_Foreign_GetTownInfo.data.GameStates), ""));
      }
      else
      {
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameRestorer.Get.RestoreGame(result_Home_GetGameState.data.GameStates), ""));

        bool bSamePlatform;
        if (GameRestorer.Get.DidRestoreSaveGameSavedWithFutureVersion(out bSamePlatform))
        {
          OnRequiredUpdate(bSamePlatform ? PromptForUpdateContext.NoGoingBack_SamePlatform : PromptForUpdateContext.NoGoingBack_CrossPlatform);
          yield break;
        }
      }

      // Cached visit results are dropped only after a successful restore, so a restart before this
      // point reuses them.
      RALREVAN.WB.VisitManager.Get.ClearGatheredInfo();

      // Sort
      /******/
      WorldObjectManager.Get.QuickSortSortablesByDepth();

      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(FinishWorldLoad(), ""));
    }

    public override IEnumerator StartUpSavedWorldFromFile(int iRestoreCodeMode, string strFilePath, bool bFromEditor = false)
    {
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.StartUpSavedWorldFromFile(iRestoreCodeMode, strFilePath, bFromEditor), ""));

      // set member vars
      CurrentWorldName = JSONData.Get.NPCWorld_WB.TextKey_WorldName.LocalizeKey();
      // A file world has no server user id. It is shown as a favorite and uses the NPC world's
      // tuning name and XP.
      UserIDOfCurrentWorld = null;
      UserIsFavorite = true;
      UserIsLiked = NPCWorldManager.Get.IsTownLiked();
      CurrentWorldXP_Visitee = JSONData.Get.NPCWorld_WB.WorldXp;

      if (!(PersistentDataManager.Get.Data as RALREVAN.WB.SaveGameData).OptoTest_SuppressWorldView)
      {
        WorldInput.Get.Create();
        WorldView.Get.Create();
      }

      AudioManager.Get.InitializeAmbientAudio();
      WorldObject.ResetPrevInstanceID();

      // Views are created and instance ids reset before the restore, the same order as the server
      // paths.
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameRestorer.Get.RestoreGameFromFile(iRestoreCodeMode, strFilePath, bFromEditor), ""));

      // Sort
      /******/
      WorldObjectManager.Get.QuickSortSortablesByDepth();

      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(FinishWorldLoad(), ""));
    }
  #endregion


  #region -- Protected Methods
    protected override IEnumerator InitializeComponents()
    {
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.InitializeComponents(), ""));
     
      // Sorting must be set up before object managers that depend on sprite depths.
      Sorting.Get.Initialize(SpriteDepths.Get.InGame_WorldObject_FIRST, SpriteDepths.Get.NUM_MICRO_DEPTHS_PER_WORLD_OBJECT);
      StructureGrabber.Get.Initialize();
      WorldCuller.Get.Initialize(TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2);
      WorldObjectManager.Get.Initialize(IsWorldObjectUpdatingAllowed);
      FlyingObjectManager.Get.Initialize();
    }

    protected virtual IEnumerator StartUpNewWorld()
    {
      // The yield timer lets the long setup below spread over frames when a step runs too long.
      YieldTimer pYieldTimer = YieldTimer.NewYieldTimerForLoading();

      // A re-sort is forced because this path never calls QuickSortSortablesByDepth.
      WorldObjectManager.Get.MustReSort = true;

      // get anonymous player id
      ServerCommunication.Response<Ralrevan.Gameserver.Base.Proto.AuthData> playerIdResult = new ServerCommunication.Response<Ralrevan.Gameserver.Base.Proto.AuthData>();
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(IdentityManager.Get.CreateAnonymousPlayerId(playerIdResult), ""));
      if (playerIdResult.responseCode != 0)
      {
        HandleError(playerIdResult.message);
        yield break;
      }

      // Fetch Time
      /************/
      ServerCommunication.Response<Ralrevan.Gameserver.Base.Proto.TimeResponseData> timeResult = new ServerCommunication.Response<Ralrevan.Gameserver.Base.Proto.TimeResponseData>();
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(TimeManager.Get.FetchTimeFromServer(timeResult), ""));

      // record the moment of creation
      AnalyticDataManager.Get.SetMomentOfCreation();

      if (timeResult.responseCode != 0)
      {
        HandleError(timeResult.message);
        yield break;
      }

      // temporarily disable offline mode
      if (!RALREVAN.DebugOptions.Get.OfflineMode)
      {
        string strWorldName = string.Empty;
        strWorldName = JSONData.Get.Tuning_WB.NameChange.Default.LocalizeKey();

        ServerCommunication.GenericResponse setWorldNameResult = new ServerCommunication.GenericResponse();
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.IdentityManager.Get.UpdateUser(strWorldName, false, setWorldNameResult, ResourceManager.Get.GetResourceCount("xp"), ResourceManager.Get.GetResourceCount("sc"), ResourceManager.Get.GetResourceCount("hc")), ""));
        if (setWorldNameResult.responseCode != 0)
        {
          HandleError(setWorldNameResult.message);
          yield break;
        }
      }

      // CurrentWorldName = UserIDOfCurrentWorld must be set BEFORE obtaining build version information
      // because we need both the worldID and varID (things that vary per world) to get
      // that information. Whenever we go to a new world, it should always initialize these things
      // so that we don't then get the old information for the new world.
      UserIDOfCurrentWorld = TEMP_HOME_USERID;    // must be done before CheckForUpdates()

      if (IsInHomeWorld())
      {
        BuildVersionUpdateManager.Get.CheckForUpdates(this.OnRequiredUpdate, this.OnOptionalUpdate);
      }

      CurrentWorldName = RALREVAN.WB.IdentityManager.Get.WorldName;

      if (!(PersistentDataManager.Get.Data as RALREVAN.WB.SaveGameData).OptoTest_SuppressWorldView)
      {
        WorldInput.Get.Create();
        WorldView.Get.Create();
      }
      
      AudioManager.Get.InitializeAmbientAudio();

      //Disable Environment Condition(for now) to only do refresh conditions when 
      // creating the world map, or build contraptions
      WorldObjectSpecManager.Get.DisableRefreshConditionsToAppear();

      // build world world map (initializes with all the world objects and contraptions)
      if (!(PersistentDataManager.Get.Data as RALREVAN.WB.SaveGameData).OptoTest_SuppressWorldObjects)
      {
        // The roads are drawn once they all stand: no culling shows or hides them before that.
        WorldCuller.Get.DisableCulling();
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WorldMapInitializer.Get.InitializeForNewGame(), ""));
        WorldCuller.Get.EnableCulling();
      }

      //Reenable Environment Condition(for now) to only do refresh conditions when 
      // creating the world map, or build contraptions
      WorldObjectSpecManager.Get.EnableRefreshConditions();

      // initial resources
      ResourceManager.Get.InitializeForNewGame(ResourceSpecManager.Get.StartingResources);

      // a world just got built, update traffic
      RoadManager.Get.UpdateTrafficData(WorldObjectOrganizer.Get.Roads);

      if (pYieldTimer.IsTimeToYield())
      {
        yield return CoroutineCaches.NextFrame;
      }

      PersonFlowCrossingManager.Get.InitAllWalkableWorldObjects();

      if (pYieldTimer.IsTimeToYield())
      {
        yield return CoroutineCaches.NextFrame;
      }

      if (Game.DebugOptions.Get.RegenerateMap)
      {
        WorldTerrainView.Get.GenerateMapPrefabs();

        if (pYieldTimer.IsTimeToYield())
        {
          yield return CoroutineCaches.NextFrame;
        }
      }

      // Create World Terrain
      /**********************/
      if (!(PersistentDataManager.Get.Data as RALREVAN.WB.SaveGameData).OptoTest_SuppressTerrain)
      {
        WorldTerrainView.Get.Create(WorldTerrainView.TerrainType.Terrain);
        WorldTerrainView.Get.Create(WorldTerrainView.TerrainType.Grid);
        WorldTerrainView.Get.Hide(WorldTerrainView.TerrainType.Grid);
      }
    }
  
    /// <summary>
    /// Organizes the quests based on their status and refreshes the
    /// environment conditions of the world object specs.
    /// </summary>
    protected virtual void SetUpConditionals()
    {
      // Organize Quests Based On Status
      /**********************************/
      QuestManager.Get.OrganizeAllQuestsBasedOnStatusAndReturnModifiedList();

      // Environment Condition Check
      /*****************************/
      WorldObjectSpecManager.Get.RefreshConditions();
    }
    
    /// <summary>
    /// Reconnects after a restart, or connects and logs in while still initializing,
    /// then runs the base restart handling.
    /// </summary>
    protected override IEnumerator HandleRestart(RestartReason eRestartReason)
    {
      // After startup a restart reconnects and reloads the home world. While still initializing,
      // it runs a full login instead.
      if (!IsInitializing)
      {
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.ReconnectAfterLogin(eRestartReason), ""));
      }
      else
      {
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.ConnectWithLogin(), ""));
      }

      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.HandleRestart(eRestartReason), ""));
    }

    protected virtual IEnumerator ConnectWithLogin()
    {
      SplashIntro.Get.StartingLoadingMilestone("ConnectWithLogin");

      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SplashIntro.Get.ExecuteQueuedUninterruptibleWork(), ""));

      // login
      if (PersistentDataManager.Get.Data.AnonymousPlayerId != null)
      {
        GameLogic.LoadResult result = new GameLogic.LoadResult();
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.LoadExistingWorld(result), ""));

        if (result.bErrorStartNewWorld)
        {
          yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.StartUpNewWorld(), ""));
        }
      }
      else
      {
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.StartUpNewWorld(), ""));
      }
    }

    protected virtual IEnumerator ReconnectAfterLogin(RestartReason eRestartReason)
    {
      ServerCommunication.GenericResponse reconnectResult = new ServerCommunication.GenericResponse();
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.Reconnect(reconnectResult), ""));

      if (reconnectResult.responseCode == 0)
      {
        // Fetch Time
        /************/
        ServerCommunication.Response<Ralrevan.Gameserver.Base.Proto.TimeResponseData> timeResult = new ServerCommunication.Response<Ralrevan.Gameserver.Base.Proto.TimeResponseData>();
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(TimeManager.Get.FetchTimeFromServer(timeResult), ""));

        if (timeResult.responseCode != 0)
        {
          HandleError(timeResult.message);
          yield break;
        }

        // A null world id reloads the home world.
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.StartUpSavedWorld(null, false, eRestartReason), ""));
      }
      else
      {
        HandleError(reconnectResult.message);
        yield break;
      }
    }

    protected virtual IEnumerator HandleMissingTown()
    {
      yield return RALREVANEngine.Get.StartCoroutine(HandleShutdown());
    }
  #endregion


  #region -- State: SavedGameLoaded
    /// <summary>
    /// Shared final step for every load path. Traffic and walkables are set up before the terrain
    /// views are built, and map cleanup runs last.
    /// </summary>
    private IEnumerator FinishWorldLoad()
    {
      RoadManager.Get.UpdateTrafficData(WorldObjectOrganizer.Get.Roads);
      PersonFlowCrossingManager.Get.InitAllWalkableWorldObjects();

      if (DebugOptions.Get.RegenerateMap)
      {
        WorldTerrainView.Get.GenerateMapPrefabs();
      }

      if (!(PersistentDataManager.Get.Data as RALREVAN.WB.SaveGameData).OptoTest_SuppressTerrain)
      {
        WorldTerrainView.Get.Create(WorldTerrainView.TerrainType.Terrain);
        WorldTerrainView.Get.Create(WorldTerrainView.TerrainType.Grid);
        WorldTerrainView.Get.Hide(WorldTerrainView.TerrainType.Grid);
      }

      WorldMap.Get.Cleanup_PostWorldLoad();

      yield break;
    }
  #endregion
  }
}
