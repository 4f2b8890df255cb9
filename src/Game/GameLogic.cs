/*
 * Runs the game's scene lifecycle on top of a base game-logic class: one-time scene startup,
 * starting, loading or visiting a world, per-frame menu updates, and tearing a world down.
 * SceneStartup registers billing, loads CSV specs through InitializeComponents, builds the menu
 * list and logs in, draining the splash screen's queued work between stages. The new, saved and
 * loaded world entry points block touch, run the base loader, set up conditionals and then run
 * FinishWorldStartUp, which builds HUDs, people, cars and visuals, performs the initial save and
 * unblocks touch. Update, menu closing, orientation changes and ShutdownWorld all walk the shared
 * menu list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using BuildingOrderHelpManager = RALREVAN.WB2D.BuildingOrderHelpManager;
using IdentityManager = RALREVAN.WB.IdentityManager;
using WorldMapExpansionManager = RALREVAN.WB2D.WorldMapExpansionManager;
using RALREVAN.Analytics;


namespace Game
{
	// Handles any scene/gameplay code, offers a unity method hook into things like
	// Update(), Init(), etc
	public class GameLogic : RALREVAN.WB2D.GameLogic
	{
		/// <summary>
		/// Registers the newly built object as the globally reachable instance that Get returns.
		/// </summary>
		public GameLogic()
		{
			// Each instance made replaces the static instance. The finalizer clears it only while
			// it still refers to the finalized instance.
			s_instance = this;
		}                           
                             
		/// <summary>
		/// Returns the most recently constructed instance, or null once that instance has been
		/// finalized.
		/// </summary>
		public static GameLogic Get
		{
			get
			{
                return s_instance;
			}
		}
		
		/// <summary>
		/// Clears the shared instance only when it still points here, so finalizing an older
		/// instance never drops a newer one.
		/// </summary>
		~GameLogic()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}
        
        /// <summary>
        /// Exposes the live menu list itself, so a caller that adds to or removes from it changes
        /// what Update, ShutdownWorld and the other loops visit.
        /// </summary>
        public List<RALREVAN.TK2D.Menu_Base> AllMenuSingletons
        {
            get { return m_lst_pMenus; }
        }

        /// <summary>
        /// Adds no behavior of its own; it runs the base resume logic as a tracked coroutine and
        /// waits for it to finish.
        /// </summary>
        public override IEnumerator ResumeFromSuspend()
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.ResumeFromSuspend()));
        }

		/// <summary>
		/// One-time scene setup. Billing is registered before the base startup runs. Products are
		/// initialized only after components and the splash work have run. The splash screen's
		/// queued uninterruptible work is drained after each major stage, so work queued during a
		/// stage finishes before the next stage begins.
		/// </summary>
		public override IEnumerator SceneStartup()
		{
            AppFlow pAppFlow = AppFlow.Get;
            // Debug option prefabs are instantiated first, before any manager initialization that
            // later steps depend on.
            pAppFlow.DebugOptions_Monopoly.InstantiateFromPrefab();
            pAppFlow.DebugOptions_Game.InstantiateFromPrefab();
            pAppFlow.DebugOptions_TK2D.InstantiateFromPrefab();
            pAppFlow.DebugOptions_Base.InstantiateFromPrefab();

            // MTX
            MTXManager pMTXManager = MTXManager.Get;
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pMTXManager.RegisterBillingManager<RALREVAN.Prime31.GoogleIAPServiceManager>()));

			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.SceneStartup()));

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SplashIntro.Get.ExecuteQueuedUninterruptibleWork()));

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(InitializeComponents()));
            
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SplashIntro.Get.ExecuteQueuedUninterruptibleWork()));

            // Product setup follows InitializeComponents and the billing registration at the top,
            // so both are in place when it runs.
            pMTXManager.InitializeProducts();
            AdsManager.Get.RegisterManager<RALREVAN.GoogleAds.GoogleAdsService>();

			// menu prep
			CreateMenuSingletons();

			// Runs after CreateMenuSingletons, so the inventory menu is already in the menu list
			// when it is initialized.
			Menu_Inventory.Get.Initialize();

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SplashIntro.Get.ExecuteQueuedUninterruptibleWork()));

			// Login is the last stage; the final drain below flushes any splash work queued while
			// connecting.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectWithLogin()));

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SplashIntro.Get.ExecuteQueuedUninterruptibleWork()));
		}
		
		/// <summary>
		/// Does nothing while the engine is resuming. Otherwise it updates each menu in list order,
		/// the order CreateMenuSingletons added them.
		/// </summary>
		public override void Update(float fDeltaTime)
		{
			if (!RALREVANEngine.Get.Resuming)
			{
				// menus
				for (int i = 0, iCount = m_lst_pMenus.Count; i < iCount; i++)
				{
					m_lst_pMenus[i].Update(fDeltaTime);
				}
                // Pressing Delete raises a "Dev Error" through HandleError, which ends by creating
                // the reconnect menu. The key is ignored while the name-change menu is showing or
                // does not exist.
                if(Menu_ChangeName.Get != null && !Menu_ChangeName.Get.Showing && RALREVAN.Util.Input.GetKeyDown(KeyCode.Delete))
				{
					HandleError("Dev Error");
				}
			}
		}

        /// <summary>
        /// Closes every showing menu that asks to close when the world is clicked. All menus are
        /// tested before any is closed, so one menu closing cannot change which others qualify
        /// during the same pass.
        /// </summary>
        public IEnumerator Handle_CloseMenusDueToWorldInteraction()
        {
            // Collect all menus that need to be closed.
            List<RALREVAN.TK2D.Menu_Base> lst_pMenusToClose = new List<RALREVAN.TK2D.Menu_Base>();
            foreach(RALREVAN.TK2D.Menu_Base pMenu in m_lst_pMenus)
            {
                if(pMenu != null && pMenu.Showing && pMenu.ShouldCloseWhenWorldClicked())
                {
                    lst_pMenusToClose.Add(pMenu);
                }
            }

            // Close the menus.
            foreach (RALREVAN.TK2D.Menu_Base pMenu in lst_pMenusToClose)
            {
                // An inventory menu that is not already closing is being shut by a world click, so
                // the tutorial is told the vault was closed without a card being dragged out.
                Menu_Inventory pMenu_Inventory = pMenu as Menu_Inventory;
                if (pMenu_Inventory != null && pMenu_Inventory.IsClosing == false)
                {
                    TutorialManager.Get.Notify_ClosedVaultWithoutDraggingOutCard();
                }

                pMenu.Close();
            }
            yield break;
        }


        /// <summary>
        /// Tears down the current world. Saving is stopped before anything is destroyed. The view
        /// location is recorded and a final save is forced before the base shutdown. Managers are
        /// then shut down and the world identity cleared. Save requests are re-enabled at the end,
        /// but save execution stays off until PerformInitialSave re-enables it when a home world
        /// next starts.
        /// </summary>
        public override void ShutdownWorld(bool bReturningToHomeWorld)
        {
            GameSaver.Get.DisableSave_Requests();
            GameSaver.Get.DisableSave_Execution();

            // Stores the camera position and zoom before the world is destroyed, so the later
            // fly-in can pick a location from it.
            FlyInManager.Get.SaveCurrentViewLocationAndZoom();

            RALREVAN.WB.PersistentDataManager.Get.ForceImmediateSave();

            base.ShutdownWorld(bReturningToHomeWorld);

            // The flag stays set only for the teardown below and is cleared once blur shutdown
            // completes.
            ShuttingDown = true;

            CustomDooberPresentationManager.Get.CancelAllPresentations();

            // close any menus we have open or displaying
            foreach (RALREVAN.TK2D.Menu_Base pMenu in m_lst_pMenus)
            {
                // Every menu except the loading menu is destroyed. The loading menu survives, and
                // FinishWorldStartUp later checks whether it is showing to choose how to hand
                // control back.
                if (pMenu as Menu_Loading == null)
                {
                    pMenu.Destroy();
                }
            }

            PersonManager.Get.EnableUpdate = false;
            RailroadTrainManager.Get.DestroyAllTrains();
            CinematicSystem.Get.Shutdown();
            WorldObjectOrganizer.Get.ResetOrganizer();
            HUD.Get.Destroy();
            HUD_Visiting.Get.Destroy();
            BoardGamePresentation.Get.Destroy();
			CardInventory.Get.Shutdown();
            IncentivizedAdsManager.Get.DisableUpdate();
            ShipManager.Get.ClearShips();
            CollectibleManager.Get.ClearData();
            CommunityChestPresentation.Get.Destroy();
            FarmersMarketTruckManager.Get.Shutdown();
            HouseHotelProgressionManager.Get.ClearTrackedData();
            FreeParkingCarManager.Get.Shutdown();
            JailbirdJakeManager.Get.Shutdown();
            PartyManager.Get.Shutdown(bReturningToHomeWorld);
            Dalvatia.BoardManager.Get.Shutdown();
            HouseHotelProgressionDisplay.Get.DestroyDisplay();
            UtilitiesManager.Get.ClearTrackedData();
            TutorialManager.Get.Shutdown();
            MonorailManager.Get.Shutdown();
            TutorialMessageManager.Get.Shutdown();
            WorldView.Get.Shutdown();
            TuningChangeManager.Get.Shutdown();
            ResourceOrderGenerationManager.Get.Shutdown();
            CumulativeFreeParkingManager.Get.Shutdown();
            SkipButtonManager.Get.Shutdown();
            // The train manager gets DestroyAllTrains early in teardown and its own Shutdown here
            // at the end.
            RailroadTrainManager.Get.Shutdown();

			// Clearing these leaves no world identity set until the next world is started.
			UserIDOfCurrentWorld = null;
			CurrentWorldName = null;
            
            RALREVAN.BlurManager.Get.ShutdownBlur();
            ShuttingDown = false;

            // Only requests are re-enabled here; execution was disabled above and stays off.
            GameSaver.Get.EnableSave_Requests();
        }


        /// <summary>
        /// Waits frame by frame until the core sprite collection has loaded from resources, because
        /// everything after this point draws with it.
        /// </summary>
        public override IEnumerator LoadExistingWorld(RALREVAN.WB.GameLogic.LoadResult loadResult)
        {
            while(!RALREVAN.TK2D.MTLTK2D.Get.IsSpriteCollectionLoadedFromResources("Core_001"))
            {
                yield return CoroutineCaches.NextFrame;
            }

            // Touch stays blocked from here until FinishWorldStartUp unblocks it.
            m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.LoadExistingWorld(loadResult)));
			// When the base loader reports that a new world must be started instead, this path
			// stops without setting up conditionals or finishing startup.
			if (loadResult.bErrorStartNewWorld)
            {
				yield break;
			}

            SetUpConditionals();

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(FinishWorldStartUp(false, false, GameLogic.RestartReason.NotApplicable)));
		}


        /// <summary>
        /// Blocks touch, runs the base restore for the given world id, then finishes startup. The
        /// returning-home flag and restart reason are passed on so the fly-in location can depend
        /// on them.
        /// </summary>
        public override IEnumerator StartUpSavedWorld(RALREVAN.ServerCommunication.UserId? ulWorldId, bool bReturningHomeFromForeignWorld, RALREVAN.GameLogic.RestartReason eRestartReason)
        {
            m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.StartUpSavedWorld(ulWorldId, bReturningHomeFromForeignWorld, eRestartReason)));

            SetUpConditionals();
            
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(FinishWorldStartUp(false, bReturningHomeFromForeignWorld, eRestartReason)));
        }


        /// <summary>
        /// Same sequence as the other loaders, restoring from a file path; it is always finished as
        /// a non-new game with no restart reason.
        /// </summary>
        public override IEnumerator StartUpSavedWorldFromFile(int iRestoreCodeMode, string strFilePath, bool bFromEditor = false)
        {
            m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.StartUpSavedWorldFromFile(iRestoreCodeMode, strFilePath, bFromEditor)));

            SetUpConditionals();

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(FinishWorldStartUp(false, false, GameLogic.RestartReason.NotApplicable)));
        }


        /// <summary>
        /// Only blocks touch and defers to the base visit-from-file logic; no conditional setup or
        /// FinishWorldStartUp call happens here.
        /// </summary>
        public override IEnumerator VisitWorldFromFile(int iRestoreCodeMode, string strFilePath, bool bFromEditor = false)
        {
            m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.VisitWorldFromFile(iRestoreCodeMode, strFilePath, bFromEditor)));
        }


        /// <summary>
        /// Only blocks touch and runs the base visit for the given world id, waiting for it to
        /// finish.
        /// </summary>
        public override IEnumerator VisitWorld(RALREVAN.ServerCommunication.UserId? ulWorldId, bool bReturningHomeFromForeignWorld)
        {
            m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.VisitWorld(ulWorldId, bReturningHomeFromForeignWorld)));
        }


        /// <summary>
        /// Forwards the orientation change only to menus that are currently showing; hidden menus
        /// are not notified.
        /// </summary>
        public override void Notify_DeviceOrientationChanged()
        {
            foreach(RALREVAN.TK2D.Menu_Base pMenu in m_lst_pMenus)
            {
                if(pMenu.Showing)
                {
                    pMenu.Notify_DeviceOrientationChanged();
                }
            }
        }


        /// <summary>
        /// Runs the base initialization first, then loads each game spec table from its CSV file.
        /// The spec managers are ready before party, blur, social and metrics managers initialize.
        /// </summary>
        protected override IEnumerator InitializeComponents()
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.InitializeComponents()));
            
            Dalvatia.BoardTileSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/BoardTiles.csv"));
            CardSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Cards.csv"));
            CollectibleSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/MonopolyCollectibles.csv"));
            UtilitiesManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/UtilityStructures.csv"));
            ShipSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/Ships.csv"));
            RailroadTrainSpecManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/RailroadTrains.csv"));
            HouseHotelProgressionManager.Get.Initialize(InputFileManager.Get.GetCSVData("CSV/HouseHotelProgression.csv"));
            PartyManager.Get.Initialize();

            BlurManager.Get.Initialize();

            // Any pending local notifications are cancelled each time components initialize.
            RALREVANAppNotificationManager.Get.CancelAllLocalNotifications();

            RegisterSocialServices();

            PerPlayerDataManager.Get.Initialize();
            GameMetricsManager.Get.Initialize();
            PennysParcelsManager.Get.Initialize();
            ResourceOrderGenerationManager.Get.Initialize();
        }


        /// <summary>
        /// Builds a brand-new world. After the base creation and conditional setup, several
        /// managers get their new-game defaults before startup is finished with bNewGame set.
        /// </summary>
        protected override IEnumerator StartUpNewWorld()
        {
            m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.StartUpNewWorld()));

            SetUpConditionals();

            IncentivizedAdsManager.Get.InitializeForNewGame();
            FreeParkingCarManager.Get.InitializeForNewGame();
            JailbirdJakeManager.Get.InitializeForNewGame();
            SettingsManager.Get.InitializeForNewGame();
            GameMetricsManager.Get.InitializeForNewGame();

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(FinishWorldStartUp(true, false, GameLogic.RestartReason.NotApplicable)));
		}


        /// <summary>
        /// Lets the base error handling run to completion, then shows the reconnect menu with a
        /// false argument. HandleMissingTown uses the same menu with true.
        /// </summary>
        protected override IEnumerator HandleErrorImpl(string strError)
        {
            yield return RALREVANEngine.Get.StartCoroutine(base.HandleErrorImpl(strError));
            Menu_Reconnect.Get.Create(false);
        }


        /// <summary>
        /// Touch is unblocked and the loading menu closed before the base shutdown runs, so neither
        /// is left covering the screen.
        /// </summary>
        protected override IEnumerator HandleShutdown()
        {
            m_pTouchBlocker.UnblockTouch();
            Menu_Loading.Get.Close();
            yield return RALREVANEngine.Get.StartCoroutine(base.HandleShutdown());
        }


        /// <summary>
        /// Blocks touch and shows the loading menu before the base restart. FinishWorldStartUp
        /// later sees that menu showing and transitions it out.
        /// </summary>
        protected override IEnumerator HandleRestart(RALREVAN.GameLogic.RestartReason eRestartReason)
        {
            m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
            Menu_Loading.Get.Create();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.HandleRestart(eRestartReason)));
        }


        protected override IEnumerator HandleMissingTown()
        {
            yield return RALREVANEngine.Get.StartCoroutine(base.HandleMissingTown());
            Menu_Reconnect.Get.Create(true);
        }


        /// <summary>
        /// With exactly one button label a single-button alert is shown. Otherwise the first two
        /// labels are used and any further labels are ignored.
        /// </summary>
        protected override void ShowAlertWithTitleMessageAndButtons(string strTitle, string strMessage, params string[] ary_strButtons)
        {
            if (ary_strButtons.Length == 1)
            {
                Prime31.EtceteraAndroid.showAlert(strTitle, strMessage, ary_strButtons[0]);
            }
            else
            {
                Prime31.EtceteraAndroid.showAlert(strTitle, strMessage, ary_strButtons[0], ary_strButtons[1]);
            }
        }
        

        /// <summary>
        /// Subscribes the update-prompt handler to the alert button event; the handler removes
        /// itself on its first call.
        /// </summary>
        protected override void SetAlertButtonClickedEvent()
        {
            Prime31.EtceteraAndroidManager.alertButtonClickedEvent += OnClick_PromptForUpdateButton;
        }


        /// <summary>
        /// Shared tail of every world start. It builds the HUD, people, cars, text and visuals,
        /// positions the camera, hands control to the loading or splash screen, and plays the
        /// cinematic for new games. It then starts the initial save and, in the home world, logs
        /// into social services before enabling saving. Touch stays blocked throughout except for
        /// the deliberate unblocks around the splash wait and the cinematic, and it is unblocked
        /// for good near the end.
        /// </summary>
        private IEnumerator FinishWorldStartUp(bool bNewGame, bool bReturningHomeFromForeignWorld, GameLogic.RestartReason eRestartReason)
        {
			SocialHelpManager.Get.RegisterAllSocialHelpSystems();

            // Stays null unless a help-related feature is on. It is awaited just before
            // FinishSceneStartup, so the help-task check runs alongside the setup in between.
            Coroutine pCoroutine_HelpTasks = null;
            if (FeaturesManager.Get.IsAtLeastOneFeatureEnabled("Airport",
                                                               "ConstructionHelp", 
                                                               "HouseOrderHelp", 
                                                               "MarinaAndShipyard"))
            {
                pCoroutine_HelpTasks = RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialHelpManager.Get.CheckForHelpTasks()));
            }

            // The parties of the town (the player's own or the visited one) come from the server;
            // a computer-run town has none.
            if (FeaturesManager.Get.IsFeatureEnabled("Parties") && !RALREVAN.DebugOptions.Get.OfflineMode && !IsInNPCWorld())
            {
                SocialUserEventManager.Get.FetchUserEvents();
            }

            Resources.UnloadUnusedAssets();
            
            // True only until the end of this method, so analytics registration and the ad preload
            // happen on the first world start and not on later ones.
            if(m_bInitializing)
            {
                RegisterAnalyticsManagers();

                IncentivizedAdsManager.Get.PreloadAd();
            }
            
            if (IsInHomeWorld())
            {
                SocialMessageManager.Get.CheckSocialMessageWorldNames();
            }

            WorldObjectOrganizer.Get.InitHouseAndHotelInfoToMonopolyIslandAndEnableLiveUpdating();
            
            // When the tutorial overrides time of day, the clock starts at the new-player starting
            // time from tuning instead of the default.
            if (TutorialManager.Get.ShouldOverrideTimeOfDay())
            {
                int time = JSONData.Get.Tuning_WB.DayColorCycle.GetStartingTimeForNewPlayers();
                GameTimeManager.Get.Initialize(time);
			}
            else
			{
                GameTimeManager.Get.Initialize();
            }

            ObjectIntensityManager.Get.Enable();

            EconomyManager.Get.InitializeGlobalParameters();

            if(IsInHomeWorld())
            {
				// These suppress flags come from the save data and can turn off the HUD and the
				// debug button independently.
				RALREVAN.WB.SaveGameData saveGameData = RALREVAN.PersistentDataManager.Get.Data as RALREVAN.WB.SaveGameData;

                if (!saveGameData.OptoTest_SuppressHUD)
				{
                    HUD.Get.Create();
                }

                if (!saveGameData.OptoTest_SuppressDebugButton)
				{
                    HUD.Get.CreateDebugMenuButton();
                }
            }
            else
            {
                // Any world that is not home gets the visiting HUD instead of the main one.
                HUD_Visiting.Get.Create();
            }
            
            PersonManager.Get.CreateInitialRandomPedestrians();
			PersonManager.Get.UpdateSorting();
            PersonManager.Get.EnableUpdate = true;

            CarManager.Get.CreateInitialCars();

            NPCWorldManager.Get.InitializeForWorld(bNewGame);
			ProductionPipelineManager.Get.Initialize_PostStartup();

            SortedDictionary<int, HashSet<string>> dict_seenMessageFiles;
            // Also returns the seen message files by year-keyed sets. The tuning change check uses
            // them later, and only for a non-new home world without the loading menu.
            CardInventory.Get.Initialize(bNewGame, out dict_seenMessageFiles);

            MonorailManager.Get.StartMonorail();

            BuildingOrderManager.Get.InitializeForWorld();

            LevelUpManager.Get.Initialize(bNewGame);

			// Places one text item per configured world text entry, using the first two
			// WorldPosition values as the x and y of its world location.
			Dictionary<string, JSON_Tuning_WB2D.JSON_WorldText>.Enumerator pEnumerator_WorldText = JSONData.Get.Tuning_WB2D.WorldText.GetEnumerator();
			
			while (pEnumerator_WorldText.MoveNext())
			{
				KeyValuePair<string, JSON_Tuning_WB2D.JSON_WorldText> kvp = pEnumerator_WorldText.Current;
                WorldTextView.Get.CreateTextAtWorldLocation(kvp.Key, kvp.Value.TextConfig, new Vector2(kvp.Value.WorldPosition[0], kvp.Value.WorldPosition[1]));
            }
            
            RoadDecalManager.Get.InitializeDecals();

            // In the home world the expansion visuals are awaited before continuing. Elsewhere
            // they keep building in the background while object depths are resolved at once. With
            // the visuals suppressed, only depths are resolved.
            if (!((RALREVAN.WB.SaveGameData)RALREVAN.PersistentDataManager.Get.Data).OptoTest_SuppressExpansionVisuals)
            {
                Coroutine pCoroutine = RALREVANEngine.Get.StartCoroutine(WorldMapExpansionManager.Get.TrackCoroutine(WorldMapExpansionManager.Get.CreateExpansionVisuals()));
                if (IsInHomeWorld())
                {
                    yield return pCoroutine;
                }
                else
                {
                    WorldObjectManager.Get.ResolveAllObjectDepths();
                }
            }
            else
            {
                WorldObjectManager.Get.ResolveAllObjectDepths();
            }

            if (IsInHomeWorld())
            {
                if (bNewGame)
                {
                    // A brand-new home world starts with its tracked actions cleared.
                    RALREVAN.WB.ActionTracker_WB.Get.ClearActions(true);
                }

                IncentivizedAdsManager.Get.EnableUpdate();
            }

            // The tutorial resumes as its own coroutine and is not awaited.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(TutorialManager.Get.ResumeTutorial()));

			if (!((RALREVAN.WB.SaveGameData)RALREVAN.PersistentDataManager.Get.Data).OptoTest_SuppressFlyingObjects)
            {
				FlyingObjectManager.Get.BeginSpawning();
			}
            
            if (!RALREVAN.DebugOptions.Get.OfflineMode)
            {
                // The world and sales watching only starts when not in offline mode and is not
                // awaited.
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WatchWorldAndSales()));
            }

            if (bNewGame && !DebugOptions.Get.SkipCinematic)
            {
                CinematicSystem.Get.Load();
            }

            if (pCoroutine_HelpTasks != null)
            {
                yield return pCoroutine_HelpTasks;
            }
            // Runs only after the help-task check, when one was started, has completed.
            FinishSceneStartup();
            
            float fZoom;
            // The fly-in picks the camera center and zoom from the new-game, returning-home and
            // restart-reason inputs, and returns the zoom through the out parameter.
            Vector2 xyView = FlyInManager.Get.GetFlyInLocation(out fZoom, bNewGame, bReturningHomeFromForeignWorld, eRestartReason);

            WorldView.Get.SetWorldScale(fZoom);
            WorldView.Get.CenterView(xyView);
            
            // Waits one frame after moving the camera before the cinematic setup and visit
            // handling.
            yield return CoroutineCaches.NextFrame;

            if(bNewGame)
            {
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_InitializeCinematic()));
                yield return CoroutineCaches.NextFrame;
            }

            // The three visit flags are read here and then cleared below, so each applies only to
            // this arrival.
            if (VisitManager.Get.VisitOccurredThroughPlayerMarketListings())
            {
                ActionTracker.Get.TrackAction("VisitedWorldThroughPlayerMarketListings", 1L, true);
            }

            if (VisitManager.Get.ShouldOpenStorefrontOnArrival())
            {
                Menu_PlayerMarket_Storefront.Get.Create(false);
            }
            
            if (VisitManager.Get.ShouldOpenSocialMenuOnArrival())
            {
                Menu_Social.Get.Create(Menu_Social.Context.Visiting);
            }

            VisitManager.Get.SetVisitOccurredThroughPlayerMarketListings(false);
            VisitManager.Get.SetShouldOpenStorefrontOnArrival(false);
            VisitManager.Get.SetShouldOpenSocialMenuOnArrival(false);

            // The first camera's background is set to the tuned water color.
            RALREVAN.TK2D.MTLTK2D.Get.m_Cameras[0].backgroundColor = (Color)JSONData.Get.Tuning_Game.CameraBackgroundColorForWater.ToColor();
            
            if(GameLogic.Get.IsInHomeWorld())
            {
                BuildingOrderHelpManager.Get.CreateBubblesForExistingCompletedHelpTasks();
                BuildingConstructionHelpManager.Get.CreateBubblesForExistingCompletedHelpTasks();
                SocialMessageManager.Get.FinishRestoreMailbox();
			}

			// If the loading menu is up (for example after a restart), it is transitioned out.
			// Otherwise the splash screen waits for the player: touch is unblocked for that wait,
			// and the callback blocks it again when the player continues.
			if(Menu_Loading.Get.Showing)
            {
				yield return (RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Menu_Loading.Get.Handle_TransitionOut())));
			}
            else
            {
                if(IsInHomeWorld() && !bNewGame)
                {
                    TuningChangeManager.Get.GatherInfo(dict_seenMessageFiles);
                }

                m_pTouchBlocker.UnblockTouch();
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine
                (
                    SplashIntro.Get.Handle_WaitToContinue(bNewGame, delegate()
                    {
                        m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
                    })
                ));
            }

            // Fades out the splash music only if it is still looping.
            if (AudioManager.Get.IsLoopedAudioPlaying(RALREVAN.WB.AudioClipContexts.Get.SplashIntro))
            {
                AudioManager.Get.StopLoopedAudio_FadeOut(RALREVAN.WB.AudioClipContexts.Get.SplashIntro, JSONData.Get.Tuning_WB.Audio.FadeOutTime_SplashIntroMusic);
            }

            Coroutine pCoroutine_InitialSave = null;
            if (IsInHomeWorld())
            {
                // The initial save starts here but is only awaited after the social logins are
                // kicked off, so the two overlap.
                pCoroutine_InitialSave = RALREVANEngine.Get.StartCoroutine(TrackCoroutine(PerformInitialSave(bNewGame, GameRestorer.Get.UpgradedSaveVersionDuringRestore)));
            }

            // For a new game, touch is open only while the intro cinematic plays with its music
            // and is blocked again afterwards.
            if(bNewGame)
            {
				TutorialManager.Get.LogTutorialStep(TutorialStep.TutorialStep_01_0010_IntroMovieStart, false);

                m_pTouchBlocker.UnblockTouch();
                AudioManager.Get.PlayLoopedAudio(AudioClipContext.IntroMusic);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Cinematic()));

                AudioManager.Get.StopLoopedAudio_FadeOut(AudioClipContext.IntroMusic, JSONData.Get.Tuning_Game.Audio.FadeOutTime_IntroMusic_Startup);
                m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
            }
            
            AudioManager.Get.StartAmbientAudio();

            // World music fades in only if it is not already playing, so a restart does not
            // restart the track.
            if (!AudioManager.Get.IsLoopedAudioPlaying((int)AudioClipContext.WorldMusic))
            {
                AudioManager.Get.PlayLoopedAudio_FadeIn(AudioClipContext.WorldMusic, JSONData.Get.Tuning_Game.Audio.FadeInTime_WorldMusic_Startup);
            }

            // Clean-up can be absent; a null result means there is nothing to wait for.
            IEnumerator pCoroutine_ExecuteCleanUp = SplashIntro.Get.ExecuteCleanUp();
            if (pCoroutine_ExecuteCleanUp != null)
            {
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pCoroutine_ExecuteCleanUp));
            }

            SplashIntro.Get.Destroy();

            FreeParkingCarManager.Get.AllowSpawnOfCar();
            JailbirdJakeManager.Get.AllowSpawnOfPerson();

            m_pTouchBlocker.UnblockTouch();


            // In the home world the logins and initial save run first. Saving is only enabled
            // after the initial save finishes and the anonymous player id has been copied into the
            // save data.
            if(IsInHomeWorld())
            {
                UnityEngine.Debug.Log("Logging into social services");
                UnityEngine.Debug.Log("Logging into GooglePlay");
			    RALREVAN.Social.SocialResult pSocialResult_GooglePlay = new RALREVAN.Social.SocialResult();
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(IdentityManager.Get.LoginToAuthenticator(RALREVAN.Social.SocialServiceType.GooglePlay, pSocialResult_GooglePlay)));
                
                // A Facebook login is attempted only if that service already reports a logged-in
                // session. A Google Play login is always attempted in the home world.
                if (SocialServiceManager.Get.IsServiceLoggedIn(RALREVAN.Social.SocialServiceType.Facebook))
                {
				    RALREVAN.Social.SocialResult pSocialResult_Facebook = new RALREVAN.Social.SocialResult();
					RALREVANEngine.Get.StartCoroutine(TrackCoroutine(IdentityManager.Get.LoginToAuthenticator(RALREVAN.Social.SocialServiceType.Facebook, pSocialResult_Facebook)));
			    }

                yield return pCoroutine_InitialSave;

				RALREVAN.PersistentDataManager.Get.Data.AnonymousPlayerId = IdentityManager.Get.AnonymousIdString;
                RALREVAN.PersistentDataManager.Get.EnableSave();

				// Runs in the background. It waits for the storefront slots before confirming
				// pending transactions.
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(AttemptToConfirmAllUnconfirmedTransactionsWhenReady()));
                
                // Tuning changes are presented, or cleaned up without presentation, only for
                // returning players, never on a new game.
                if (!bNewGame)
                {
                    if(TuningChangeManager.Get.ShouldShow())
                    {
                        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(TuningChangeManager.Get.Present()));
                    }
                    else
                    {
                        TuningChangeManager.Get.CleanupForNoPresentation();
                    }
                }

                if (FeaturesManager.Get.IsFeatureEnabled("Mailbox") && !RALREVAN.DebugOptions.Get.OfflineMode)
                {
                    SocialMessageManager.Get.FetchMessages();
                }
            }

			// Session start and purchase startup run only on the first world start, before the
			// flag is cleared below.
			if (m_bInitializing)
			{
				AnalyticDataManager.Get.LogEvent_StartSession();
                MTXManager.Get.HandleStartupComplete();
            }
            
			m_bInitializing = false;
            HUD.Get.Notify_WorldStartupFinished();
            DirectorScriptRunner.Get.Notify_ManualContinue();

            // A save restored from a different version triggers a version-context save request.
            if (GameRestorer.Get.DidRestoreSaveGameSavedWithDifferentVersion())
            {
                GameSaver.Get.RequestSave((int)SaveGameContext.SaveUpgradeVersion);
            }
        }


        /// <summary>
        /// Starts watching sale updates for the storefront only after watching the current world
        /// has finished starting.
        /// </summary>
        private IEnumerator WatchWorldAndSales()
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WorldListenerManager.Get.StartWatchingCurrentWorld()));
            
            PlayerMarketManager.Get.WatchSaleInfos_Storefront(Menu_PlayerMarket_Storefront.Get.HandleSaleUpdate);
        }


        /// <summary>
        /// Polls once per frame until the storefront slots arrive from the server, then confirms
        /// pending transactions; with no server data it keeps waiting.
        /// </summary>
        private IEnumerator AttemptToConfirmAllUnconfirmedTransactionsWhenReady()
        {
            while(!PlayerMarketManager.Get.AreStorefrontSlotsPopulatedFromServer())
            {
                yield return CoroutineCaches.NextFrame;
            }

            ResourceManager.Get.AttemptToConfirmAllUnconfirmedTransactions();
        }


        /// <summary>
        /// Turns saving back on after ShutdownWorld disabled it. A new game writes its save
        /// contexts in two batches, each forced and awaited until the server responds, so the first
        /// batch is acknowledged before the second is requested. A restored save that was upgraded
        /// writes only the version context. Otherwise nothing is written here.
        /// </summary>
        private IEnumerator PerformInitialSave(bool bNewGame, bool bUpgradedSaveVersionDuringRestore)
        {
            GameSaver.Get.EnableSave_Requests();
            GameSaver.Get.EnableSave_Execution();

			// The visit manager is told saving is enabled before any save request below is made.
			VisitManager.Get.Notify_PostSaveEnabled();

            if (bNewGame)
            {
                GameSaver.Get.RequestSave((int)SaveGameContext.WorldObjects_Clearables, (int)SaveGameContext.WorldObjects_Roads, (int)SaveGameContext.Cars, (int)SaveGameContext.LevelUp, (int)SaveGameContext.Persons, (int)SaveGameContext.PlayerMarket, (int)SaveGameContext.ResourceOrders, (int)SaveGameContext.SaveUpgradeVersion, (int)SaveGameContext.Social, (int)SaveGameContext.Time, (int)SaveGameContext.Base_TrackedActions, (int)SaveGameContext.Transactions);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameSaver.Get.ForceImmediateSave(RALREVAN.GameSaver.YieldType.WaitForSaveResponse)));

                GameSaver.Get.RequestSave((int)SaveGameContext.WorldObjects_Static, (int)SaveGameContext.WorldObjects_Sorted, (int)SaveGameContext.AnalyticData, (int)SaveGameContext.Game, (int)SaveGameContext.Game_ForeignWorld, (int)SaveGameContext.Metrics, (int)SaveGameContext.Misc, (int)SaveGameContext.Misc_ForeignWorld, (int)SaveGameContext.QueueableActions, (int)SaveGameContext.Resources, (int)SaveGameContext.WorldObjects_Default, (int)SaveGameContext.WorldState);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameSaver.Get.ForceImmediateSave(RALREVAN.GameSaver.YieldType.WaitForSaveResponse)));
            }
            else if (bUpgradedSaveVersionDuringRestore)
            {
                GameSaver.Get.RequestSave((int)SaveGameContext.SaveUpgradeVersion);  //save file version
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameSaver.Get.ForceImmediateSave(RALREVAN.GameSaver.YieldType.WaitForSaveResponse)));
            }
        }


		/// <summary>
		/// Builds one instance of each menu and appends it to the shared list. The order of adds is
		/// the order Update, world-click closing, orientation changes and ShutdownWorld visit them.
		/// Each call appends another full set.
		/// </summary>
		private void CreateMenuSingletons()
		{
            m_lst_pMenus.Add(new HUD());
            m_lst_pMenus.Add(new HUD_Visiting());

			
			m_lst_pMenus.Add(new Menu_Achievements());
			m_lst_pMenus.Add(new Menu_Inventory());
			m_lst_pMenus.Add(new Menu_ChangeName());
            m_lst_pMenus.Add(new Menu_Loading());
			m_lst_pMenus.Add(new RALREVAN.TK2D.Menu_Debug());
            m_lst_pMenus.Add(new Menu_IncentivizedAds());
			m_lst_pMenus.Add(new Menu_Main());
			m_lst_pMenus.Add(new Menu_MapExpansion());
            m_lst_pMenus.Add(new Menu_Museum_Gallery());
			m_lst_pMenus.Add(new Menu_Museum_Sets());
			m_lst_pMenus.Add(new Menu_Museum_CollectibleInfo());
			m_lst_pMenus.Add(new Menu_NotEnoughResources());
			m_lst_pMenus.Add(new Menu_QuestDetails());
			m_lst_pMenus.Add(new Menu_Quests());
			m_lst_pMenus.Add(new Menu_Reconnect());
			m_lst_pMenus.Add(new Menu_ResourceStore());
			m_lst_pMenus.Add(new Menu_Social());
			m_lst_pMenus.Add(new Menu_Settings());
			m_lst_pMenus.Add(new Menu_LevelUp());
            m_lst_pMenus.Add(new Menu_PlayerMarket_Storefront());
            m_lst_pMenus.Add(new Menu_PlayerMarket_Listings());
            m_lst_pMenus.Add(new Menu_PlayerMarket_CreateSale());
            m_lst_pMenus.Add(new Menu_PlayerMarket_EditSale());
            m_lst_pMenus.Add(new Menu_ResolveMultipleWorlds());
            m_lst_pMenus.Add(new Menu_ResourceOrderBoard());
            m_lst_pMenus.Add(new Menu_TimedCargoShipmentPort());
            m_lst_pMenus.Add(new Menu_TimedCargoShipmentPort_SendAwayEarly());
            m_lst_pMenus.Add(new Menu_WorldEditor());
            m_lst_pMenus.Add(new Menu_FeatureTease());
            m_lst_pMenus.Add(new Menu_SpecialCurrency());
            m_lst_pMenus.Add(new Menu_Inbox());
            m_lst_pMenus.Add(new Menu_InboxMessage());
            m_lst_pMenus.Add(new Menu_Gifting());
            m_lst_pMenus.Add(new Menu_CommunityChestDisabled());
            m_lst_pMenus.Add(new Menu_SellBuilding());
            m_lst_pMenus.Add(new Menu_RoadTutorial());
            m_lst_pMenus.Add(new Menu_LandmarkRestore_Dependant());
            m_lst_pMenus.Add(new Menu_DecalSelection());
            m_lst_pMenus.Add(new Menu_FreeParkingCarReward());
            m_lst_pMenus.Add(new Menu_GoToJailReward());
            m_lst_pMenus.Add(new Menu_LikeNotification());
            m_lst_pMenus.Add(new Menu_UserInfo_Visitee());
            m_lst_pMenus.Add(new Menu_UserInfo_Visitor());
            m_lst_pMenus.Add(new Menu_UserInfo_NPC());
            m_lst_pMenus.Add(new RALREVAN.TK2D.Menu_SystemInfo());
            m_lst_pMenus.Add(new Dalvatia.Menu_BoardTileReward());
            m_lst_pMenus.Add(new Menu_FreeParkingPurse());
            m_lst_pMenus.Add(new Menu_TakeAChance());
            m_lst_pMenus.Add(new Menu_PickAChest());
            m_lst_pMenus.Add(new Dalvatia.Menu_PurchaseRoll());
            m_lst_pMenus.Add(new Menu_Tutorial_Harvest());
            m_lst_pMenus.Add(new Menu_Tutorial_Water());
            m_lst_pMenus.Add(new Menu_BuildingStorage());
			m_lst_pMenus.Add(new Menu_SaveYourStreak());
            m_lst_pMenus.Add(new Menu_WorldRecovery());
            m_lst_pMenus.Add(new Menu_ResourceDetails());
            m_lst_pMenus.Add(new Menu_NoPresources());
            m_lst_pMenus.Add(new Menu_AdvancedSettings());
            m_lst_pMenus.Add(new RALREVAN.TK2D.Menu_SplitTest());
            m_lst_pMenus.Add(new RALREVAN.TK2D.Menu_SplitOverride());
            m_lst_pMenus.Add(new Menu_WorldConfirmation());
            m_lst_pMenus.Add(new Dalvatia.Menu_PropertyTile());
            m_lst_pMenus.Add(new Dalvatia.Menu_GOTile());
            m_lst_pMenus.Add(new Dalvatia.Menu_RailroadTile());
            m_lst_pMenus.Add(new Dalvatia.Menu_SimpleBoardTile());
            m_lst_pMenus.Add(new Dalvatia.Menu_GoToJailTile());
            m_lst_pMenus.Add(new Menu_SimpleTaxRewardTile());
			m_lst_pMenus.Add(new Menu_FreeParkingCarReward_Locked());
            m_lst_pMenus.Add(new Menu_FacebookSignInCancelled());
			m_lst_pMenus.Add(new Menu_TuningChange());
			m_lst_pMenus.Add(new Menu_ManualWorldRecovery());
			m_lst_pMenus.Add(new RALREVAN.WB.Menu_Help());
            m_lst_pMenus.Add(new Menu_Penny_HireServices());
            m_lst_pMenus.Add(new Menu_Penny_ChooseSearchItem());
            m_lst_pMenus.Add(new Menu_Penny_PurchaseItem()); 
        }

		
		/// <summary>
		/// Registers the two social services with the manager; InitializeComponents calls this
		/// after the spec data loads.
		/// </summary>
		private void RegisterSocialServices()
		{
			SocialServiceManager.Get.RegisterSocialService<RALREVAN.Prime31.FacebookServiceManager>();
			SocialServiceManager.Get.RegisterSocialService<RALREVAN.Social.GooglePlayServiceManager>();
		}
		
		/// <summary>
		/// Picks the analytics managers by the server branch name. Each listed branch adds the same
		/// three managers and they differ only in the argument passed to one of them. An unlisted
		/// branch adds none, yet delegates are still registered below.
		/// </summary>
		private void RegisterAnalyticsManagers()
		{
			AnalyticsManager pAnalyticsManager = AnalyticsManager.Get;
            switch(RALREVAN.JSONData.Get.Server.ServerBranch)
			{
				case "purple":
				{
					pAnalyticsManager.AddManager<KochavaManager>();

					pAnalyticsManager.AddManager<RALREVAN.Analytics.FlurryManager>("YOUR_FLURRY_API_KEY_1");
                    pAnalyticsManager.AddManager<LocalyticsManager>();
					break;
				}
				case "red":
				{
					pAnalyticsManager.AddManager<KochavaManager>();

					pAnalyticsManager.AddManager<RALREVAN.Analytics.FlurryManager>("YOUR_FLURRY_API_KEY_1");
                    pAnalyticsManager.AddManager<LocalyticsManager>();
					break;
				}
				case "orange":
				{
					pAnalyticsManager.AddManager<KochavaManager>();

					pAnalyticsManager.AddManager<RALREVAN.Analytics.FlurryManager>("YOUR_FLURRY_API_KEY_1");
                    pAnalyticsManager.AddManager<LocalyticsManager>();
					break;
				}
				case "pink":
				{
					pAnalyticsManager.AddManager<KochavaManager>();

					pAnalyticsManager.AddManager<RALREVAN.Analytics.FlurryManager>("YOUR_FLURRY_API_KEY_2");
                    pAnalyticsManager.AddManager<LocalyticsManager>();
					break;
				}
				case "yellow":
				{
					pAnalyticsManager.AddManager<KochavaManager>();

					pAnalyticsManager.AddManager<RALREVAN.Analytics.FlurryManager>("YOUR_FLURRY_API_KEY_2");
                    pAnalyticsManager.AddManager<LocalyticsManager>();
					break;
				}
				case "green":
				{
					pAnalyticsManager.AddManager<KochavaManager>();

					pAnalyticsManager.AddManager<RALREVAN.Analytics.FlurryManager>("YOUR_FLURRY_API_KEY_3");
                    pAnalyticsManager.AddManager<LocalyticsManager>();
					break;
				}
			}

			pAnalyticsManager.RegisterDelegates();
		}

        /// <summary>
        /// Does nothing when the cinematic is skipped; otherwise it initializes the cinematic
        /// system ahead of playback.
        /// </summary>
        private IEnumerator Handle_InitializeCinematic()
        {
			if (DebugOptions.Get.SkipCinematic)
				yield break;
			
            CinematicSystem.Get.Initialize();
        }

		/// <summary>
		/// Waits for the cinematic to finish and then shuts the cinematic system down; returns at
		/// once when cinematics are skipped.
		/// </summary>
		private IEnumerator Handle_Cinematic()
		{
			if (DebugOptions.Get.SkipCinematic)
				yield break;
			
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(CinematicSystem.Get.Handle_WaitForCinematicFinish()));
			CinematicSystem.Get.Shutdown();
		}

		/// <summary>
		/// Unsubscribes first, so each SetAlertButtonClickedEvent subscription handles exactly one
		/// button click. Only the localized optional or required update button triggers the reload
		/// and the store page; any other button just dismisses.
		/// </summary>
		private void OnClick_PromptForUpdateButton(string strButton)
		{
			Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= OnClick_PromptForUpdateButton;

            JSON_Tuning_Base.JSON_PromptForUpdate jsonPrompt = RALREVAN.JSONData.Get.Tuning_Base.PromptForUpdate;
            if (strButton == jsonPrompt.TextKey_Optional_UpdateButton.LocalizeKey() ||
                strButton == jsonPrompt.TextKey_Required_UpdateButton.LocalizeKey())
			{
                // force handleerror to reload.
                ForceReload = true;

				// user elected to update
				Prime31.EtceteraAndroid.openReviewPageInPlayStore(false);
			}
		}


        /// <summary>
        /// Backing field for Get, set by the constructor and cleared by the finalizer.
        /// </summary>
        private static GameLogic s_instance = null;
        /// <summary>
        /// Every menu created by CreateMenuSingletons, shared by the per-frame update, closing and
        /// shutdown loops.
        /// </summary>
        List<RALREVAN.TK2D.Menu_Base> m_lst_pMenus = new List<RALREVAN.TK2D.Menu_Base>();
        /// <summary>
        /// Blocks input during world startup and restart; FinishWorldStartUp and HandleShutdown are
        /// what unblock it.
        /// </summary>
        RALREVAN.TK2D.TouchBlocker m_pTouchBlocker = new RALREVAN.TK2D.TouchBlocker();
    }
}
