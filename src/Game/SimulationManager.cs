/*
 * Runs an automated, fast-forwarded playthrough of the loaded world until the XP level reaches a
 * target. The run can repeat for several iterations, with the world reloaded between them.
 * StartSimulation turns off presentation, builds the caches and starts Simulate as a coroutine.
 * Simulate's inner loop does one action per pass, in a fixed priority order, and restarts from the
 * top after each action; when no action is possible, it moves the debug clock to the next pending
 * event. Card, order, clearable and building caches are rebuilt by SetupIteration and kept in step
 * as actions change the world. SimulationProductionHandler receives house and resource orders so
 * it can choose what to produce and what to auction, and GameMetrics is told about every action
 * and writes its data once all iterations end.
 */
using System.Collections;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;
using LevelManager = RALREVAN.WB.LevelManager;
using WorldMapExpansionManager = RALREVAN.WB2D.WorldMapExpansionManager;

namespace Game
{
    /// <summary>
    /// Derives from the engine's SimulationManager and stores itself as the static instance in its
    /// constructor, so Get returns the most recently constructed object.
    /// </summary>
    public class SimulationManager : RALREVAN.WB.SimulationManager
    {
        /// <summary>
        /// Bounds of the placement scan in GetNewGridLocationToPlaceStructure. The end values are
        /// exclusive and each step adds -1, so rows run from 239 down to 72 and columns from 191
        /// down to 96.
        /// </summary>
        private const int START_GRID_LOCATION_X = 191;
        private const int START_GRID_LOCATION_Y = 239;
        private const int END_GRID_LOCATION_X = 95;
        private const int END_GRID_LOCATION_Y = 71;
        private const int GRID_SEARCH_DIR_X = -1;
        private const int GRID_SEARCH_DIR_Y = -1;

        /// <summary>
        /// Assigned by the constructor and cleared by the finalizer only while it still points at
        /// the instance being finalized.
        /// </summary>
        private static SimulationManager s_instance;

        /// <summary>
        /// XP level that ends an iteration; Simulate compares with &gt;=, so reaching or passing it
        /// both stop the inner loop.
        /// </summary>
        private int m_iDesiredLevel;
        /// <summary>
        /// Decremented once per finished iteration; while it stays above zero the world is reset
        /// and another iteration runs.
        /// </summary>
        private int m_iNumSimulationsRemaining;
        /// <summary>
        /// True while Handle_ResetWorld reloads the world; Simulate waits one frame at a time until
        /// SetupIteration sets it back to false.
        /// </summary>
        private bool m_bResettingWorld;
        /// <summary>
        /// Last XP level Simulate has seen. It is used to report each gained level separately and
        /// to check landmark LevelUnlocked values.
        /// </summary>
        private int m_iCachedLevel;
        /// <summary>
        /// When true, Simulate yields a frame after every time jump so progress can be watched;
        /// otherwise it yields only on level-ups and after every 10000 actions.
        /// </summary>
        private bool m_bLiveUpdate;
        /// <summary>
        /// Constructed, upgradeable, non-landmark buildings; RefreshHouseOrders builds house orders
        /// from this list only.
        /// </summary>
        private List<BuildingObject> m_lst_pUpgradeableBuildings;
        /// <summary>
        /// Buildings that have a resource generator; rent scans and ClearPeople walk this list.
        /// </summary>
        private List<BuildingObject> m_lst_pRentBuildings;
        /// <summary>
        /// Buildings with a production structure, whether or not they are constructed yet; harvest
        /// scans walk this list.
        /// </summary>
        private List<BuildingObject> m_lst_pProductionStructureBuildings;
        /// <summary>
        /// Production structure cards earned but not yet built, grouped by the moment
        /// RefreshCardTimers first saw them. Because the dictionary is sorted, its first key is the
        /// oldest group, and only that group's first entry is ever offered for building.
        /// </summary>
        private SortedDictionary<int, List<CardInfo>> m_dct_iMomentUnlocked_to_lst_strProductionStructureCardID_and_iIndex;
        /// <summary>
        /// Rent structure cards earned but not yet built, grouped by their positive placement cost,
        /// so the first key is the cheapest group.
        /// </summary>
        private SortedDictionary<long, List<CardInfo>> m_dct_iPlacementCost_to_lst_strRentStructureCardID_and_iIndex;
        /// <summary>
        /// Per card ID, how many instances (placed plus available) have already been added to the
        /// two card dictionaries, so RefreshCardTimers adds only the newly earned ones.
        /// </summary>
        private Dictionary<string, int> m_dct_strCardID_to_iNumTracked;
        /// <summary>
        /// Zone picked by DetermineNextZoneIDToUnlock, or -1 when no locked zone borders an
        /// unlocked one.
        /// </summary>
        private int m_iNextZoneIDToUnlock;
        /// <summary>
        /// Expand cost of that zone. It is null when there is no target, which makes
        /// FindExpansionZoneIDToUnlock return -1 and makes auctioning fall back to the expansion
        /// item list.
        /// </summary>
        private ResourceCollection m_pCostOfNextZoneUnlock;
        /// <summary>
        /// Clearables in unlocked zones, grouped by the tool resource needed to clear them;
        /// ClearClearable drops a group once it is empty.
        /// </summary>
        private Dictionary<string, List<BuildingObject>> m_dct_strClearableToolID_to_lst_pClearables;
        /// <summary>
        /// Production structure ID mapped to the world object IDs of buildings using it. Entries
        /// are added by AddBuildingToCaches and dropped only when SetupIteration clears the map.
        /// </summary>
        private Dictionary<string, List<string>> m_dct_strProductionStructureID_to_lst_strWorldObjectIDs;
        /// <summary>
        /// House order data per building, used for lookup; m_lst_pSortedHousesWithOrders holds the
        /// same objects in priority order.
        /// </summary>
        private Dictionary<BuildingObject, SimulationHouseOrderData> m_dct_pBuilding_to_pOrderData;
        private List<SimulationHouseOrderData> m_lst_pSortedHousesWithOrders;
        /// <summary>
        /// Resource order data keyed by the order's index on the simulation order board; the sorted
        /// list below holds the same objects in priority order.
        /// </summary>
        private Dictionary<int, SimulationResourceOrderData> m_dct_iResourceOrderIndex_to_pOrderData;
        private List<SimulationResourceOrderData> m_lst_pSortedResourceOrders;
        /// <summary>
        /// MomentFillable values of board orders that were not yet fillable when last read.
        /// Simulate scans this set to decide when to re-read the board and how far time may jump.
        /// </summary>
        private HashSet<int> m_set_iMomentsResourceOrdersBecomeFillable;
        /// <summary>
        /// Rebuilt by SetupIteration after the order caches are cleared, then filled by the order
        /// refreshes that follow.
        /// </summary>
        private SimulationProductionHandler m_pSimulationProductionHandler;
        private GameMetrics m_pMetrics;
        /// <summary>
        /// Set to true when a simulation starts and never cleared in this class; read through
        /// ShouldDisableCumulativeFreeParking.
        /// </summary>
        private bool m_bDisableCumulativeFreeParking;

        /// <summary>
        /// Most recently constructed instance, or null once that instance's finalizer has run.
        /// </summary>
        public static SimulationManager Get
        {
            get { return s_instance; }
        }

        #region Overrides

        public SimulationManager()
        {
            s_instance = this;
        }

        ~SimulationManager()
        {
            // Clears the static accessor when the finalizer runs, unless a newer instance has
            // replaced it.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #endregion Overrides

        #region Publics

        /// <summary>
        /// Entry point for a run. iAttentionSpan is only passed on to GameMetrics. The method sets
        /// debug flags and suppressions, prepares the first iteration, then starts Simulate on the
        /// engine's coroutine runner and returns before any simulation step runs.
        /// </summary>
        public void StartSimulation(int iDesiredLevel, int iNumSimulations, int iAttentionSpan, bool bLiveUpdate = false)
        {
            m_iDesiredLevel = iDesiredLevel;
            m_iNumSimulationsRemaining = iNumSimulations;
            m_bLiveUpdate = bLiveUpdate;

            // Metrics must exist before SetupIteration, which calls Notify_StartingIteration on
            // them.
            m_pMetrics = new GameMetrics(iDesiredLevel, iNumSimulations, iAttentionSpan, true);

            // Collections are allocated only here; SetupIteration just clears them, so it must not
            // run before this point.
            m_lst_pUpgradeableBuildings = new List<BuildingObject>();
            m_lst_pRentBuildings = new List<BuildingObject>();
            m_lst_pProductionStructureBuildings = new List<BuildingObject>();
            m_dct_iMomentUnlocked_to_lst_strProductionStructureCardID_and_iIndex = new SortedDictionary<int, List<CardInfo>>();
            m_dct_iPlacementCost_to_lst_strRentStructureCardID_and_iIndex = new SortedDictionary<long, List<CardInfo>>();
            m_dct_strCardID_to_iNumTracked = new Dictionary<string, int>();
            m_dct_strClearableToolID_to_lst_pClearables = new Dictionary<string, List<BuildingObject>>();
            m_dct_strProductionStructureID_to_lst_strWorldObjectIDs = new Dictionary<string, List<string>>();
            m_dct_pBuilding_to_pOrderData = new Dictionary<BuildingObject, SimulationHouseOrderData>();
            m_lst_pSortedHousesWithOrders = new List<SimulationHouseOrderData>();
            m_dct_iResourceOrderIndex_to_pOrderData = new Dictionary<int, SimulationResourceOrderData>();
            m_lst_pSortedResourceOrders = new List<SimulationResourceOrderData>();
            m_set_iMomentsResourceOrdersBecomeFillable = new HashSet<int>();

			// These debug options are set globally, and nothing in this class resets them when the
			// simulation ends.
			DebugOptions.Get.SuppressLevelUpPresentation = true;
            DebugOptions.Get.BuildingUpgradesAreInstantaneous = true;
            RALREVAN.DebugOptions.Get.DisableAnalyticsLogs = true;

			RALREVAN.TK2D.DebugOptions.Get.InstantDoobers = true;
			RALREVAN.TK2D.DebugOptions.Get.SkipTapToContinue = true;

			RALREVAN.DebugOptions.Get.SuppressVFX = true;
            RALREVAN.TK2D.DebugOptions.Get.SkipTapToContinue = true;

            // Inherited suppression switches. Simulate turns most of them off again after the last
            // iteration and briefly lifts resource-update and building-phase ignoring around
            // level-ups and phase completions.
            StartIgnoringResourceUpdates();
            StartSuppressingBuildingVisualUpdates();
            StartIgnoringResidentCreation();
            StartIgnoringProductionPresentation();
            StartIgnoringResourceOrderPresentation();
            StartIgnoringStorageFullFloatingText();
            StartIgnoringBuildingPhaseChange();
            StartSuppressingDoobers();
            StartSuppressingConstructionHelpTasks();

            m_bDisableCumulativeFreeParking = true;

            // Runs synchronously before the coroutine starts, so Simulate's first pass already
            // sees filled caches and order data.
            SetupIteration();
            
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Simulate(), string.Empty));
        }

        /// <summary>
        /// Manual time step triggered by the T key in Update. It rescans every building and the
        /// order board directly rather than the caches, finds the next pending moment of each event
        /// kind (-1 when there is none), and lets AdvanceTime jump to the earliest one in the
        /// future.
        /// </summary>
        public void AdvanceTimeToEarliestAction()
        {
            int iMomentOfEarliestRentCollection = -1;
            int iMomentOfEarliestConstructionCompletion = -1;
            int iMomentOfEarliestLandmarkRestoreCompletion = -1;
            int iMomentOfEarliestGoodProduction = -1;
            int iMomentOfEarliestRailroadOrder = -1;

            List<BuildingObject> lstBuildings = WorldObjectOrganizer.Get.Buildings;
            for (int iBuilding = 0; iBuilding < lstBuildings.Count; iBuilding++)
            {
                BuildingObject pBuilding = lstBuildings[iBuilding];

                BuildingResourceGenerator pRentGenerator = pBuilding.GetResourceGeneration();
                // Rent that is already collectible is due now, not in the future, so only
                // constructed buildings with rent still pending are considered.
                if (pBuilding.IsConstructed() && pRentGenerator != null && pRentGenerator.AreResourcesCollectible() == false)
                {
                    int iTimeUntilCollectible = pRentGenerator.GetTimeUntilCollectible();
                    // Turns the remaining time into an absolute moment so it can be compared with
                    // the phase and production moments.
                    int iMoment = TimeManager.Get.GetFutureMomentFromNow(iTimeUntilCollectible);

                    if (iMomentOfEarliestRentCollection == -1 || iMoment < iMomentOfEarliestRentCollection)
                    {
                        iMomentOfEarliestRentCollection = iMoment;
                    }
                }

				// Construction and restore completion use the same Moment_PhaseComplete field and
				// differ only in the building state that is checked.
				if(pBuilding.IsConstructing())
				{
					if(iMomentOfEarliestConstructionCompletion == -1 || pBuilding.Moment_PhaseComplete < iMomentOfEarliestConstructionCompletion)
					{
						iMomentOfEarliestConstructionCompletion = pBuilding.Moment_PhaseComplete;
					}
				}

                if (pBuilding.IsRestoring())
				{
					if (iMomentOfEarliestLandmarkRestoreCompletion == -1 || pBuilding.Moment_PhaseComplete < iMomentOfEarliestLandmarkRestoreCompletion)
					{
						iMomentOfEarliestLandmarkRestoreCompletion = pBuilding.Moment_PhaseComplete;
					}
				}

				if (pBuilding.HasProductionStructure() && pBuilding.IsConstructed())
				{
					ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(pBuilding.UniqueProductionStructureInstanceID) as ProductionStructure;
					// Only a queue with a started action that is not yet complete gives a future
					// moment, and slot 0 is the one whose completion moment is read.
					if (pProductionStructure != null && pProductionStructure.ActionQueue.GetFirstActionThatIsStarted() != -1 && pProductionStructure.ActionQueue.HasActionReadyToComplete() == false)
					{
						int iMoment = pProductionStructure.GetMomentOfProductionCompletion(0);
					
						if (iMomentOfEarliestGoodProduction == -1 || iMoment < iMomentOfEarliestGoodProduction)
						{
							iMomentOfEarliestGoodProduction = iMoment;
						}
					}
				}
            }

			// With no order boards there are no railroad orders to wait for, so the board lookup
			// is skipped.
			if(ResourceOrderBoardManager.Get.GetAllOrderBoards().Count > 0)
			{
				ResourceOrderBoard pBoard = ResourceOrderBoardManager.Get.GetOrderBoard(SimulationResourceOrderData.s_strOrderBoardContext);
				for (int iOrder = 0; iOrder < pBoard.GetNumOrders(); iOrder++)
				{
					ResourceOrder pOrder = pBoard.GetOrder(iOrder);
					// Orders that are already fillable are not future events; only those still
					// waiting affect the time jump.
					if (!TimeManager.Get.HasMomentBeenReached(pOrder.MomentFillable))
					{
						if(iMomentOfEarliestRailroadOrder == -1 || pOrder.MomentFillable < iMomentOfEarliestRailroadOrder)
						{
							iMomentOfEarliestRailroadOrder = pOrder.MomentFillable;
						}
					}
				}
			}

			// Called through the static accessor rather than this instance; the returned advance
			// is discarded here.
			Get.AdvanceTime(iMomentOfEarliestRentCollection, iMomentOfEarliestConstructionCompletion, iMomentOfEarliestLandmarkRestoreCompletion, iMomentOfEarliestGoodProduction, iMomentOfEarliestRailroadOrder);
        }

		/// <summary>
		/// Returns the live cache list, so callers see later additions and removals.
		/// </summary>
		public List<BuildingObject> GetProductionStructures()
		{
			return m_lst_pProductionStructureBuildings;
		}

		/// <summary>
		/// Looks up the world object IDs recorded by AddBuildingToCaches for the given production
		/// structure ID.
		/// </summary>
		public List<string> GetWorldObjectIDsForProductionStructureID(string strProductionStructureID)
		{
			return Extensions_Containers.TryGetValueOrReturnDefault(m_dct_strProductionStructureID_to_lst_strWorldObjectIDs, strProductionStructureID);
		}

		/// <summary>
		/// Keeps the base per-frame update and adds the T key as a manual jump to the next pending
		/// event.
		/// </summary>
		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			if (RALREVAN.Util.Input.GetKeyDown(KeyCode.T))
			{
				AdvanceTimeToEarliestAction();
			}
		}

		/// <summary>
		/// Estimates how much of an order the current holdings cover, weighting each resource by
		/// its production time. Order counts are negative, so negating them gives the amount owed.
		/// Example: an order owes 4 A (10 each) and 2 B (30 each), and 1 A and 2 B are held. Total
		/// = 40 + 60 = 100, remaining = 3 × 10 = 30, and the result is 1 − 0.3 = 0.7. Holding more
		/// than is owed adds nothing.
		/// </summary>
		public float GetProgressThroughOrder(ResourceCollection pOrder)
		{
			long iTotalTime = 0;
			long iRemainingTime = 0;
			foreach (string strResourceCode in pOrder.GetResourceCodes())
			{
				long iNumOwed = -pOrder.GetResourceCount(strResourceCode);
				long iNumHeld = ResourceManager.Get.GetResourceCount(strResourceCode);

				int iTimeToGenerate = ProductionPipelineManager.Get.GetEstimatedProductionTimeToGenerateResource(strResourceCode);

				iTotalTime += iNumOwed * iTimeToGenerate;
				if(iNumHeld < iNumOwed)
				{
					iRemainingTime += (iNumOwed - iNumHeld) * iTimeToGenerate;
				}
			}
			return 1 - ((float)iRemainingTime / (float)iTotalTime);
		}

		/// <summary>
		/// Reports the flag set by StartSimulation.
		/// </summary>
		public bool ShouldDisableCumulativeFreeParking()
		{
			return m_bDisableCumulativeFreeParking;
		}

		#endregion Publics

		#region Privates

		/// <summary>
		/// Prepares one iteration. It clears every cache, then rebuilds them in dependency order.
		/// Card counts are recorded before card timers, so cards already placed in the save are not
		/// queued. Building caches come before ClearPeople, which walks the rent list. The
		/// production handler is created before both order refreshes, which feed it, and goods are
		/// sorted once both kinds of orders are in.
		/// </summary>
		private void SetupIteration()
		{
			// Releases Simulate from its wait after a world reset.
			m_bResettingWorld = false;
			HUD.Get.SetShowDisplayLevel(true);

			m_dct_iMomentUnlocked_to_lst_strProductionStructureCardID_and_iIndex.Clear();
			m_dct_iPlacementCost_to_lst_strRentStructureCardID_and_iIndex.Clear();
			m_dct_strCardID_to_iNumTracked.Clear();
			m_dct_strProductionStructureID_to_lst_strWorldObjectIDs.Clear();
			m_dct_pBuilding_to_pOrderData.Clear();
			m_lst_pSortedHousesWithOrders.Clear();
			m_dct_iResourceOrderIndex_to_pOrderData.Clear();
			m_lst_pSortedResourceOrders.Clear();
			m_set_iMomentsResourceOrdersBecomeFillable.Clear();
			// Dropped here and recreated below, after the building and clearable caches are
			// rebuilt and before any order is handed to it.
			m_pSimulationProductionHandler = null;

			TrackInitialCards();
			// Utility goods are topped up each iteration, because a reset reloads the world.
			GivePlayerLotsOfResources();
			RefreshBuildingCaches();
			RefreshCardTimers();
			GatherAllClearables();
			// Must follow RefreshBuildingCaches, because it clears residents through the rent
			// building list.
			ClearPeople();
			DetermineNextZoneIDToUnlock();
			m_pSimulationProductionHandler = new SimulationProductionHandler();
            RefreshResourceOrders();
			RefreshHouseOrders();
			m_pSimulationProductionHandler.SortProductionGoods();

			// Audio is disabled at the start of every iteration and enabled again only after the
			// last one.
			AudioManager.Get.DisableAudioGroup(AudioGroupContexts.Get.Music);
			AudioManager.Get.DisableAudioGroup(AudioGroupContexts.Get.SFX);

			m_pMetrics.Notify_StartingIteration();
		}

		/// <summary>
		/// Frame-by-frame variant that clears one clearable or unlocks one zone per frame and never
		/// ends on its own. Number keys grant resources: keys 1 to 5 add one of each clearable
		/// tool, and keys 6 to 8 add five of each expansion item.
		/// </summary>
		private IEnumerator Simulate_ExpansionsAndClearables()
		{
			while (true)
			{
				if (Input.GetKeyDown(KeyCode.Alpha1))
				{
					ResourceManager.Get.AddResourceCount("ClearableTool01", 1);
				}
				if (Input.GetKeyDown(KeyCode.Alpha2))
				{
					ResourceManager.Get.AddResourceCount("ClearableTool02", 1);
				}
				if (Input.GetKeyDown(KeyCode.Alpha3))
				{
					ResourceManager.Get.AddResourceCount("ClearableTool03", 1);
				}
				if (Input.GetKeyDown(KeyCode.Alpha4))
				{
					ResourceManager.Get.AddResourceCount("ClearableTool04", 1);
				}
				if (Input.GetKeyDown(KeyCode.Alpha5))
				{
					ResourceManager.Get.AddResourceCount("ClearableTool05", 1);
				}
				if (Input.GetKeyDown(KeyCode.Alpha6))
				{
					ResourceManager.Get.AddResourceCount("Stock", 5);
				}
				if (Input.GetKeyDown(KeyCode.Alpha7))
				{
					ResourceManager.Get.AddResourceCount("Bond", 5);
				}
				if (Input.GetKeyDown(KeyCode.Alpha8))
				{
					ResourceManager.Get.AddResourceCount("Contract", 5);
				}

				// Clearing is tried before expansion, and at most one action is done per frame.
				WorldObject pClearable = FindClearableToClear();
				if (pClearable != null)
				{
					ResourceCollection pReward = ClearClearable(pClearable);
					m_pMetrics.Notify_ClearedClearable(pClearable, pReward);
					yield return CoroutineCaches.NextFrame;
					continue;
				}

				int iZoneID = FindExpansionZoneIDToUnlock();
				if (iZoneID >= 0)
				{
					UnlockExpansionZone(iZoneID);
					m_pMetrics.Notify_UnlockedExpansionZone(iZoneID, WorldMapExpansionManager.Get.GetExpandReward(iZoneID));
					// A newly unlocked zone can hold more clearables, so the tool groups are
					// rebuilt.
					GatherAllClearables();
					yield return CoroutineCaches.NextFrame;
					continue;
				}

				yield return CoroutineCaches.NextFrame;
			}
		}

		/// <summary>
		/// Main simulation coroutine. The outer loop runs one iteration per pass. The inner loop
		/// does at most one action per pass in a fixed priority order, and each action ends with
		/// continue, so higher-priority actions are reconsidered after every change to the world.
		/// When nothing can be done, time jumps to the next known event.
		/// </summary>
		private IEnumerator Simulate()
		{
            // Saving is enabled only long enough for one forced save of the starting state; after
            // that it is disabled, so nothing the simulation does is written.
            RALREVAN.DebugOptions.Get.DisableSave = false;

			GameSaver.Get.RequestSave_All();
			// Waits until the save has been sent before any world state changes.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameSaver.Get.ForceImmediateSave(RALREVAN.GameSaver.YieldType.WaitForSaveToBeSent), string.Empty));

            RALREVAN.DebugOptions.Get.DisableSave = true;

            // Actions done since the last frame yield. At 10000 a yield is forced so the engine
            // keeps running frames during long stretches without level-ups.
            int iActionsCompletedSinceLastYieldThisLevel = 0;
			// Inventory IDs whose harvest failed during the current pass. The set is emptied at
			// the top of each pass and drained by auctioning.
			HashSet<int> set_iFullInventories = new HashSet<int>();
			while (true)
			{
				// A reset coroutine is reloading the world, so this loop waits until
				// SetupIteration finishes.
				if (m_bResettingWorld)
				{
					yield return CoroutineCaches.NextFrame;
					continue;
				}

				// Starts true so card timers are refreshed before the first build check of an
				// iteration.
				bool bUnlockedCardsPotentiallyChanged = true;
				bool bRefreshHouseOrders = false;
				bool bRefreshResourceOrders = false;
				m_iCachedLevel = LevelManager.Get.GetLevel("xp");

				// Cached next-event moments; -1 means unknown, which forces a rescan. A cached
				// moment lets the matching scan be skipped until the clock reaches it.
				int iMomentOfEarliestRentCollection = -1;
				int iMomentOfEarliestConstructionCompletion = -1;
				int iMomentOfEarliestLandmarkRestoreCompletion = -1;
				int iMomentOfEarliestGoodProduction = -1;
				int iMomentOfEarliestRailroadOrder = -1;
				BuildingObject pBuildingObject_EarliestRentCollection = null;
				BuildingObject pBuildingObject_EarliestConstructionCompletion = null;
				BuildingObject pBuildingObject_EarliestLandmarkRestoreCompletion = null;
				BuildingObject pBuildingObject_EarliestGoodProduction = null;

				while (true)
				{
					int iCurrentLevel = -1;

					BuildingObject pBuildingObject = null;
					CardSpec pCardSpec = null;
					int iZoneID = -1;

					set_iFullInventories.Clear();

					iCurrentLevel = LevelManager.Get.GetLevel("xp");
					// Each gained level is reported separately. Example: cached 5 and current 7
					// reports 6 and then 7.
					if (iCurrentLevel != m_iCachedLevel)
					{
						for (int iLevel = m_iCachedLevel + 1; iLevel <= iCurrentLevel; iLevel++)
						{
							m_pMetrics.Notify_LeveledUp(iLevel);
						}

						m_iCachedLevel = iCurrentLevel;
						// A new level can unlock cards and railroad orders, so both are refreshed
						// on later steps of this pass.
						bUnlockedCardsPotentiallyChanged = true;
						bRefreshResourceOrders = true;

						HUD.Get.UpdateXPDisplay(false, true);
						// Setting "sc" to its own value while resource updates are briefly not
						// ignored lets that one update through; ignoring resumes right after.
						StopIgnoringResourceUpdates();
						ResourceManager.Get.SetResourceCount("sc", ResourceManager.Get.GetResourceCount("sc"));
						StartIgnoringResourceUpdates();

						// Production goods unlocked at the new level become candidates for the
						// handler.
						m_pSimulationProductionHandler.AddNewlyUnlockedProductionGoods(m_iCachedLevel);

						yield return CoroutineCaches.NextFrame;

						iActionsCompletedSinceLastYieldThisLevel = 0;
					}

					// Same HUD refresh and yield as a level-up, triggered purely by the action
					// count.
					if (iActionsCompletedSinceLastYieldThisLevel >= 10000)
					{
						HUD.Get.UpdateXPDisplay(false, true);
						StopIgnoringResourceUpdates();
						ResourceManager.Get.SetResourceCount("sc", ResourceManager.Get.GetResourceCount("sc"));
						StartIgnoringResourceUpdates();

						yield return CoroutineCaches.NextFrame;

						iActionsCompletedSinceLastYieldThisLevel = 0;
					}

					// Checked after the level bookkeeping, so the final level-up is reported
					// before the iteration ends.
					if (iCurrentLevel >= m_iDesiredLevel)
					{
						break;
					}

					int iCurrentMoment = TimeManager.Get.GetCurrentMoment();

					// Priority order from here: clearables, expansion, depot, warehouse, rent,
					// construction, restore, harvest, restore start, production build, house
					// build, railroad order, house order, queue production, auction, and finally a
					// time jump.
					WorldObject pClearable = FindClearableToClear();
					if (pClearable != null)
					{
						ResourceCollection pReward = ClearClearable(pClearable);
						m_pMetrics.Notify_ClearedClearable(pClearable, pReward);
						iActionsCompletedSinceLastYieldThisLevel++;
						// A clear reward can contain production goods, which changes house order
						// progress.
						bRefreshHouseOrders = true;
						continue;
					}

					iZoneID = FindExpansionZoneIDToUnlock();
					if (iZoneID >= 0)
					{
						UnlockExpansionZone(iZoneID);
						m_pMetrics.Notify_UnlockedExpansionZone(iZoneID, WorldMapExpansionManager.Get.GetExpandReward(iZoneID));
						iActionsCompletedSinceLastYieldThisLevel++;
						// A new zone can contain clearables, which then win on the next pass.
						GatherAllClearables();
						continue;
					}

					// Storage is upgraded whenever affordable: inventory 0 through UpgradeDepot
					// and inventory 1 through UpgradeWarehouse.
					if (CanDepotBeUpgraded())
					{
						UpgradeDepot();
						m_pMetrics.Notify_UpgradedDepot(StorageCapacityManager.Get.GetMaxCapacity(0));
						iActionsCompletedSinceLastYieldThisLevel++;
						continue;
					}

					if (CanWarehouseBeUpgraded())
					{
						UpgradeWarehouse();
						m_pMetrics.Notify_UpgradedWarehouse(StorageCapacityManager.Get.GetMaxCapacity(1));
						iActionsCompletedSinceLastYieldThisLevel++;
						continue;
					}

					// Same pattern for each timed check. A cached moment at or after 0 skips the
					// scan until the current moment reaches it. Once it is reached, or when it is
					// unknown, the scan reports readiness and also refreshes the cached moment and
					// building. Example: cached 500 at moment 450 gives no scan; at moment 500 the
					// scan runs.
					bool bReadyToCollectRent = false;
					if (iMomentOfEarliestRentCollection >= 0)
					{
						bReadyToCollectRent = iCurrentMoment >= iMomentOfEarliestRentCollection;
						if (bReadyToCollectRent)
						{
							bReadyToCollectRent = IsBuildingReadyToCollectRent(out pBuildingObject_EarliestRentCollection, out iMomentOfEarliestRentCollection);
						}
					}
					else
					{
						bReadyToCollectRent = IsBuildingReadyToCollectRent(out pBuildingObject_EarliestRentCollection, out iMomentOfEarliestRentCollection);
					}

					if (bReadyToCollectRent)
					{
						ResourceCollection pResources = CollectRent(pBuildingObject_EarliestRentCollection);
						m_pMetrics.Notify_CollectedRent(pBuildingObject_EarliestRentCollection, pResources);
						iActionsCompletedSinceLastYieldThisLevel++;
						// Reset after collecting so the next pass rescans, since other buildings
						// may be due at the same moment.
						iMomentOfEarliestRentCollection = -1;
						pBuildingObject_EarliestRentCollection = null;
						continue;
					}

					bool bReadyToCompleteConstruction = false;
					if (iMomentOfEarliestConstructionCompletion >= 0)
					{
						bReadyToCompleteConstruction = iCurrentMoment >= iMomentOfEarliestConstructionCompletion;
						if (bReadyToCompleteConstruction)
						{
							bReadyToCompleteConstruction = IsBuildingReadyToFinishConstruction(out pBuildingObject_EarliestConstructionCompletion, out iMomentOfEarliestConstructionCompletion);
						}
					}
					else
					{
						bReadyToCompleteConstruction = IsBuildingReadyToFinishConstruction(out pBuildingObject_EarliestConstructionCompletion, out iMomentOfEarliestConstructionCompletion);
					}

					if (bReadyToCompleteConstruction)
					{
						FinishConstruction(pBuildingObject_EarliestConstructionCompletion);
						m_pMetrics.Notify_FinishedBuildingConstruction(pBuildingObject_EarliestConstructionCompletion, pBuildingObject_EarliestConstructionCompletion.Spec.GetConstructionReward(pBuildingObject_EarliestConstructionCompletion.ObjectID_Instance));
						iActionsCompletedSinceLastYieldThisLevel++;
						// A finished building can change which cards are unlocked.
						bUnlockedCardsPotentiallyChanged = true;

						// A finished building with an upgrade requirement now has a house order to
						// track. The rent cache is reset so the next pass rescans rent with this
						// building included.
						if (pBuildingObject_EarliestConstructionCompletion.GetResourceRequirementForUpgrade() != null)
						{
							bRefreshHouseOrders = true;
							iMomentOfEarliestRentCollection = -1;
							pBuildingObject_EarliestRentCollection = null;
						}

						iMomentOfEarliestConstructionCompletion = -1;
						pBuildingObject_EarliestConstructionCompletion = null;
						continue;
					}

					bool bReadyToFinishRestore = false;
					if (iMomentOfEarliestLandmarkRestoreCompletion >= 0)
					{
						bReadyToFinishRestore = iCurrentMoment >= iMomentOfEarliestLandmarkRestoreCompletion;
						if (bReadyToFinishRestore)
						{
							bReadyToFinishRestore = IsLandmarkReadyToFinishRestore(out pBuildingObject_EarliestLandmarkRestoreCompletion, out iMomentOfEarliestLandmarkRestoreCompletion);
						}
					}
					else
					{
						bReadyToFinishRestore = IsLandmarkReadyToFinishRestore(out pBuildingObject_EarliestLandmarkRestoreCompletion, out iMomentOfEarliestLandmarkRestoreCompletion);
					}

					if (bReadyToFinishRestore)
					{
						FinishLandmarkRestore(pBuildingObject_EarliestLandmarkRestoreCompletion);
						m_pMetrics.Notify_FinishedLandmarkRestore(pBuildingObject_EarliestLandmarkRestoreCompletion, LandmarkSpecManager.Get.GetLandmarkSpec(pBuildingObject_EarliestLandmarkRestoreCompletion.Spec.LandmarkStructure).RestoreReward);

						// A restored landmark with an order board context can make new railroad
						// orders available.
						if(string.IsNullOrEmpty(pBuildingObject_EarliestLandmarkRestoreCompletion.Spec.OrderBoardContext) == false)
						{
							bRefreshResourceOrders = true;
						}

						iActionsCompletedSinceLastYieldThisLevel++;
						iMomentOfEarliestLandmarkRestoreCompletion = -1;
						pBuildingObject_EarliestLandmarkRestoreCompletion = null;
						continue;
					}

					bool bReadyToHarvestGood = false;
					int iInventoryID = -1;

					if (iMomentOfEarliestGoodProduction >= 0)
					{
						bReadyToHarvestGood = iCurrentMoment >= iMomentOfEarliestGoodProduction;
						if (bReadyToHarvestGood)
						{
							bReadyToHarvestGood = IsProductionStructureReadyForHarvest(out pBuildingObject_EarliestGoodProduction, out iMomentOfEarliestGoodProduction, out iInventoryID);
						}
					}
					else
					{
						bReadyToHarvestGood = IsProductionStructureReadyForHarvest(out pBuildingObject_EarliestGoodProduction, out iMomentOfEarliestGoodProduction, out iInventoryID);
					}

					// A harvest can fail and return null. The good's inventory is then marked full
					// and the pass continues to the lower-priority actions, so auctioning can free
					// space later.
					if (bReadyToHarvestGood)
					{
						ResourceCollection pGoodAndBonusReward = HarvestFromProductionStructure(pBuildingObject_EarliestGoodProduction);
						if (pGoodAndBonusReward != null)
						{
							m_pMetrics.Notify_HarvestedProductionGood(pBuildingObject_EarliestGoodProduction, pGoodAndBonusReward);
							iActionsCompletedSinceLastYieldThisLevel++;
							iMomentOfEarliestGoodProduction = -1;
							pBuildingObject_EarliestGoodProduction = null;
							bRefreshHouseOrders = true;
							continue;
						}
						else
						{
							set_iFullInventories.Add(iInventoryID);
						}
					}

					// Landmark restores are started before any new buildings are placed.
					pBuildingObject = GetLandmarkReadyToStartRestore();
					if (pBuildingObject != null)
					{
						StartLandmarkRestore(pBuildingObject);
						m_pMetrics.Notify_StartedLandmarkRestore(pBuildingObject);
						iActionsCompletedSinceLastYieldThisLevel++;
						continue;
					}

					// Card timers are rebuilt only after something that can change unlocked cards.
					if (bUnlockedCardsPotentiallyChanged)
					{
						RefreshCardTimers();
						bUnlockedCardsPotentiallyChanged = false;
					}

					// Production structures are built before houses and hotels; each build resets
					// the construction cache so the new site is scanned.
					pCardSpec = GetProductionStructureReadyToBuild();
					if (pCardSpec != null)
					{
						BuildingObject pBuilding = BuildProductionStructure(pCardSpec);
						m_pMetrics.Notify_StartedProductionStructureConstruction(pBuilding);
						iActionsCompletedSinceLastYieldThisLevel++;
						iMomentOfEarliestConstructionCompletion = -1;
						pBuildingObject_EarliestConstructionCompletion = null;
						continue;
					}

					pCardSpec = GetHouseOrHotelReadyToBuild();
					if (pCardSpec != null)
					{
						BuildingObject pBuilding = BuildHouseOrHotel(pCardSpec);
						m_pMetrics.Notify_StartedRentStructureConstruction(pBuilding);
						iActionsCompletedSinceLastYieldThisLevel++;
						bUnlockedCardsPotentiallyChanged = true;
						iMomentOfEarliestConstructionCompletion = -1;
						pBuildingObject_EarliestConstructionCompletion = null;
						continue;
					}

					// Recomputed on every pass from the pending set. Moments already reached
					// trigger a board re-read instead of being waited for.
					iMomentOfEarliestRailroadOrder = -1;
					foreach(int iMomentFillable in m_set_iMomentsResourceOrdersBecomeFillable)
					{
						if(TimeManager.Get.HasMomentBeenReached(iMomentFillable))
						{
							bRefreshResourceOrders = true;
						}
						else if(iMomentOfEarliestRailroadOrder == -1 || iMomentFillable < iMomentOfEarliestRailroadOrder)
						{
							iMomentOfEarliestRailroadOrder = iMomentFillable;
						}
					}
					if(bRefreshResourceOrders)
					{
						RefreshResourceOrders();
					}
					if(bRefreshHouseOrders)
					{
						RefreshHouseOrders();
					}
					// Goods are re-sorted after either kind of order refresh, because both feed
					// the handler's priorities.
					if(bRefreshResourceOrders || bRefreshHouseOrders)
					{
						m_pSimulationProductionHandler.SortProductionGoods();
						bRefreshResourceOrders = false;
						bRefreshHouseOrders = false;
					}
					
					// Railroad orders come before house orders; fulfilling one changes holdings,
					// so both order lists are refreshed.
					int iResourceOrderIndex = FindFulfillableResourceOrder();
					if(iResourceOrderIndex != -1)
					{
						ResourceCollection pCost;
						ResourceCollection pReward;
						FulfillResourceOrder(iResourceOrderIndex, out pCost, out pReward);
						m_pMetrics.Notify_FulfilledRailroadOrder(iResourceOrderIndex, pCost, pReward);
						iActionsCompletedSinceLastYieldThisLevel++;
						bRefreshHouseOrders = true;
						bRefreshResourceOrders = true;
						continue;
					}

					pBuildingObject = FindBuildingWithFulfillableOrder();
					if (pBuildingObject != null)
					{
						// The cost is read before the upgrade, because upgrading changes the
						// building's next requirement.
						ResourceCollection pCost = pBuildingObject.GetResourceRequirementForUpgrade();
						ResourceCollection pReward = FulfillHouseOrder(pBuildingObject);
						m_pMetrics.Notify_FulfilledHouseOrder(pBuildingObject, pCost, pReward);
						iActionsCompletedSinceLastYieldThisLevel++;
						bRefreshHouseOrders = true;
						continue;
					}

					ProductionGoodSpec pBestProductionGoodSpec;
					// The handler chooses both the structure and the good to queue; null means
					// nothing is worth queuing.
					pBuildingObject = FindIdleProductionStructure(out pBestProductionGoodSpec);
					if (pBuildingObject != null)
					{
						string strResourceQueued = QueueBestProductionGood(pBuildingObject, pBestProductionGoodSpec);
						m_pMetrics.Notify_QueuedProductionGood(pBuildingObject, strResourceQueued);
						iActionsCompletedSinceLastYieldThisLevel++;
						iMomentOfEarliestGoodProduction = -1;
						pBuildingObject_EarliestGoodProduction = null;
						bRefreshHouseOrders = true;
						continue;
					}

					// Auctioning runs only after every other action failed this pass. It sells
					// from each full inventory and combines the sales for the metrics.
					if (set_iFullInventories.Count > 0)
					{
						ResourceCollection pAuction = new ResourceCollection();
						foreach (int iEachInventoryID in set_iFullInventories)
						{
							pAuction.AddResourceCollection(PlaceAuctionForUndesirableItem(iEachInventoryID));
						}

						m_pMetrics.Notify_AuctionedExcessItem(pAuction);
						iActionsCompletedSinceLastYieldThisLevel++;
						bRefreshHouseOrders = true;
						continue;
					}

					// Nothing could be done, so time jumps to the nearest future event. The
					// returned amount is 0 when no known event lies ahead.
					int iTimeAdvanced = AdvanceTime(iMomentOfEarliestRentCollection, iMomentOfEarliestConstructionCompletion, iMomentOfEarliestLandmarkRestoreCompletion, iMomentOfEarliestGoodProduction, iMomentOfEarliestRailroadOrder);
					m_pMetrics.Notify_TimeAdvanced(iTimeAdvanced);

					if (m_bLiveUpdate)
					{
						yield return CoroutineCaches.NextFrame;
					}
				}

				// The inner loop is left only through the level check above.
				m_pMetrics.Notify_FinishedIteration();

				// The reset runs as its own coroutine; the next outer pass waits on
				// m_bResettingWorld until it finishes.
				m_iNumSimulationsRemaining--;
				if (m_iNumSimulationsRemaining > 0)
				{
					ResetWorldForNextSimulation();
					continue;
				}
				break;
			}

			// Reached after the last iteration: audio and most suppressions are lifted, then
			// metrics are finalized and written.
			AudioManager.Get.EnableAudioGroup(AudioGroupContexts.Get.Music);
			AudioManager.Get.EnableAudioGroup(AudioGroupContexts.Get.SFX);

			StopIgnoringBuildingPhaseChange();
            StopIgnoringStorageFullFloatingText();
			StopIgnoringProductionPresentation();
			StopIgnoringResidentCreation();
			StopIgnoringResourceUpdates();
			StopSuppressingBuildingVisualUpdates();
			StopSuppressingDoobers();
            StopSuppressingConstructionHelpTasks();

			m_pMetrics.Notify_FinishedAllIterations();
			m_pMetrics.WriteData();
		}

		/// <summary>
		/// Records the placed count of every production and rent card, so RefreshCardTimers only
		/// queues copies earned beyond what the loaded save already placed.
		/// </summary>
		private void TrackInitialCards()
		{
			foreach (CardSpec pSpec in CardSpecManager.Get.ProductionStructureCardSpecs)
			{
				m_dct_strCardID_to_iNumTracked[pSpec.CardID] = CardInventory.Get.GetNumCardsPlaced(pSpec);
			}

			foreach (CardSpec pSpec in CardSpecManager.Get.RentStructureCardSpecs)
			{
				m_dct_strCardID_to_iNumTracked[pSpec.CardID] = CardInventory.Get.GetNumCardsPlaced(pSpec);
			}
		}

		/// <summary>
		/// Sets every production good in the "Utilities" category to 1000000000, so those goods
		/// never limit production.
		/// </summary>
		private void GivePlayerLotsOfResources()
		{
			foreach (string each in ProductionPipelineManager.Get.GetProductionGoodIDs())
			{
				ProductionGoodSpec pSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(each);
				if (pSpec.Category == "Utilities")
				{
					ResourceManager.Get.SetResourceCount(each, 1000000000);
				}
			}
		}

		/// <summary>
		/// Rebuilds the three building lists from all buildings in the world.
		/// </summary>
		private void RefreshBuildingCaches()
		{
			m_lst_pRentBuildings.Clear();
			m_lst_pUpgradeableBuildings.Clear();
			m_lst_pProductionStructureBuildings.Clear();

			foreach (BuildingObject pBuildingObject in WorldObjectOrganizer.Get.Buildings)
			{
				AddBuildingToCaches(pBuildingObject);
			}
		}

		private bool IsRentBuilding(BuildingObject pBuildingObject)
		{
			return pBuildingObject.GetResourceGeneration() != null;
		}

		/// <summary>
		/// Landmarks are left out even when upgradeable; they are handled through restores.
		/// </summary>
		private bool IsUpgradeableBuilding(BuildingObject pBuildingObject)
		{
			return
				pBuildingObject.IsConstructed() &&
				pBuildingObject.CanUpgrade() &&
				pBuildingObject.IsLandmark() == false;
		}

		private bool IsProductionStructureBuilding(BuildingObject pBuildingObject)
		{
			return pBuildingObject.HasProductionStructure();
		}

		/// <summary>
		/// A building joins each list at most once. Upgradeability is judged when the call is made,
		/// so an unfinished building is added later, when FinishConstruction calls this again. The
		/// structure-ID map is extended only when the building first enters the production list.
		/// </summary>
		private void AddBuildingToCaches(BuildingObject pBuildingObject)
		{
			if (IsRentBuilding(pBuildingObject) && !m_lst_pRentBuildings.Contains(pBuildingObject))
			{
				m_lst_pRentBuildings.Add(pBuildingObject);
			}

			if (IsUpgradeableBuilding(pBuildingObject) && !m_lst_pUpgradeableBuildings.Contains(pBuildingObject))
			{
				m_lst_pUpgradeableBuildings.Add(pBuildingObject);
			}

			if (IsProductionStructureBuilding(pBuildingObject) && !m_lst_pProductionStructureBuildings.Contains(pBuildingObject))
			{
				m_lst_pProductionStructureBuildings.Add(pBuildingObject);
				ProductionStructure pPS = ProductionStructureManager.Get.GetProductionStructure(pBuildingObject.UniqueProductionStructureInstanceID) as ProductionStructure;
				// Records the building's world object ID under the ID of the production structure
				// it uses.
				Extensions_Containers.TryGetValueOrInsertAndReturnNew(m_dct_strProductionStructureID_to_lst_strWorldObjectIDs, pPS.Spec.ProductionStructureID).Add(pBuildingObject.Spec.UniqueWorldObjectID);
			}
		}

		/// <summary>
		/// Only the three lists are updated here; the structure-ID map and any house order for the
		/// building stay as they are.
		/// </summary>
		private void RemoveBuildingFromCaches(BuildingObject pBuildingObject)
		{
			m_lst_pRentBuildings.Remove(pBuildingObject);
			m_lst_pUpgradeableBuildings.Remove(pBuildingObject);
			m_lst_pProductionStructureBuildings.Remove(pBuildingObject);
		}

		/// <summary>
		/// Queues build entries for newly earned cards. For production cards, available = unlocked
		/// − placed. When the tracked count is below placed + available, one entry is added per
		/// missing instance index under the current moment. Example: placed 1, unlocked 3, tracked
		/// 1 gives earned 3 and adds indexes 1 and 2.
		/// </summary>
		private void RefreshCardTimers()
		{
			foreach (CardSpec pCardSpec in CardSpecManager.Get.ProductionStructureCardSpecs)
			{
				int iCardsPlaced = CardInventory.Get.GetNumCardsPlaced(pCardSpec);
				int iCardsUnlocked = CardInventory.Get.GetNumCardsUnlocked(pCardSpec);
				int iCards = iCardsUnlocked - iCardsPlaced;
				if (iCards > 0)
				{
					int iTrackedNumCards = Extensions_Containers.TryGetValueOrReturnDefault(m_dct_strCardID_to_iNumTracked, pCardSpec.CardID);
					int iNumCardsEarned = iCardsPlaced + iCards;
					if (iTrackedNumCards < iNumCardsEarned)
					{
						for (int iAdd = iTrackedNumCards; iAdd < iNumCardsEarned; iAdd++)
						{
							// Each instance is priced from the object ID at its index, clamped to
							// the last entry, so instances beyond the list reuse the last object's
							// cost.
							ResourceCollection pCost = RALREVAN.WB2D.WorldObjectSpecManager.Get.GetBuildingSpec(pCardSpec.ObjectIDs[System.Math.Min(iAdd, pCardSpec.ObjectIDs.Length - 1)]).GetNextPurchaseTransaction();

							List<CardInfo> lstCardEntries = Extensions_Containers.TryGetValueOrInsertAndReturnNew(m_dct_iMomentUnlocked_to_lst_strProductionStructureCardID_and_iIndex, TimeManager.Get.GetCurrentMoment());
							CardInfo pCardEntry = new CardInfo();
							pCardEntry.CardSpec = pCardSpec;
							pCardEntry.InstanceIndex = iAdd;
							pCardEntry.Cost = pCost;
							lstCardEntries.Add(pCardEntry);
						}

						m_dct_strCardID_to_iNumTracked[pCardSpec.CardID] = iNumCardsEarned;
					}
				}
			}

			// Rent cards use the inventory count instead, and every new copy is priced from the
			// first object ID. Example: placed 2, in inventory 1, tracked 2 gives earned 3 and
			// adds index 2.
			foreach (CardSpec pCardSpec in CardSpecManager.Get.RentStructureCardSpecs)
			{
				int iCardsInInventory = CardInventory.Get.GetNumCardsInInventory(pCardSpec);
				if (iCardsInInventory > 0)
				{
					int iTrackedNumCards = Extensions_Containers.TryGetValueOrReturnDefault(m_dct_strCardID_to_iNumTracked, pCardSpec.CardID);
					int iCardsPlaced = CardInventory.Get.GetNumCardsPlaced(pCardSpec);
					int iNumCardsEarned = iCardsPlaced + iCardsInInventory;
					if (iTrackedNumCards < iNumCardsEarned)
					{
						ResourceCollection pCost = RALREVAN.WB2D.WorldObjectSpecManager.Get.GetBuildingSpec(pCardSpec.ObjectIDs[0]).GetNextPurchaseTransaction();

						// The cost's single count is negative, so negating it gives a positive
						// key, and ascending key order puts the cheapest group first.
						long iKey = -pCost.GetResourceCountOfOnlyResource();
						for (int iAdd = iTrackedNumCards; iAdd < iNumCardsEarned; iAdd++)
						{
							List<CardInfo> lstCardEntries = Extensions_Containers.TryGetValueOrInsertAndReturnNew(m_dct_iPlacementCost_to_lst_strRentStructureCardID_and_iIndex, iKey);
							CardInfo pCardEntry = new CardInfo();
							pCardEntry.CardSpec = pCardSpec;
							pCardEntry.InstanceIndex = iAdd;
							pCardEntry.Cost = pCost;
							lstCardEntries.Add(pCardEntry);
						}

						m_dct_strCardID_to_iNumTracked[pCardSpec.CardID] = iNumCardsEarned;
					}
				}
			}
		}

		/// <summary>
		/// Creates order data for upgradeable buildings that have a requirement and no data yet,
		/// and updates progress on existing data. It then re-sorts all house orders, sets each
		/// order's priority to its new position, and hands only the newly created orders to the
		/// handler.
		/// </summary>
		private void RefreshHouseOrders()
		{
			HashSet<SimulationHouseOrderData> set_pNewData = new HashSet<SimulationHouseOrderData>();
			for (int iBuilding = 0; iBuilding < m_lst_pUpgradeableBuildings.Count; iBuilding++)
			{
				BuildingObject pBuilding = m_lst_pUpgradeableBuildings[iBuilding];
				ResourceCollection pCost = pBuilding.GetResourceRequirementForUpgrade();
				if (pCost != null)
				{
					if (!m_dct_pBuilding_to_pOrderData.ContainsKey(pBuilding))
					{
						SimulationHouseOrderData pOrderData = AddNewHouseOrder(pBuilding);
						set_pNewData.Add(pOrderData);
					}
					else
					{
						m_dct_pBuilding_to_pOrderData[pBuilding].UpdateProgressThroughOrder();
					}
				}
			}
			m_lst_pSortedHousesWithOrders.Sort();

			for (int iOrderData = 0; iOrderData < m_lst_pSortedHousesWithOrders.Count; iOrderData++)
			{
				SimulationHouseOrderData pOrderData = m_lst_pSortedHousesWithOrders[iOrderData];
				pOrderData.SetPriority(iOrderData);

				if (set_pNewData.Contains(pOrderData))
				{
					m_pSimulationProductionHandler.AddNewHouseOrderData(pOrderData);
				}
			}
		}

		/// <summary>
		/// Reads the simulation order board by index. An order without data either becomes tracked,
		/// if fillable, or has its fill moment recorded as pending. Priorities are reassigned only
		/// when something new was added.
		/// </summary>
		private void RefreshResourceOrders()
		{
			if(ResourceOrderBoardManager.Get.GetAllOrderBoards().Count == 0)
			{
				return;
			}
			HashSet<SimulationResourceOrderData> set_pNewData = new HashSet<SimulationResourceOrderData>();
			ResourceOrderBoard pBoard = ResourceOrderBoardManager.Get.GetOrderBoard(SimulationResourceOrderData.s_strOrderBoardContext);
			for (int iOrder = 0; iOrder < pBoard.GetNumOrders(); iOrder++)
			{
				ResourceOrder pOrder = pBoard.GetOrder(iOrder);
				if (!m_dct_iResourceOrderIndex_to_pOrderData.ContainsKey(iOrder))
				{
					if(TimeManager.Get.HasMomentBeenReached(pOrder.MomentFillable))
					{
						// Once fillable, the order's moment is no longer pending; orders sharing
						// that moment are handled in this same loop.
						m_set_iMomentsResourceOrdersBecomeFillable.Remove(pOrder.MomentFillable);
						SimulationResourceOrderData pOrderData = AddNewResourceOrder(iOrder);
						set_pNewData.Add(pOrderData);
					}
					else
					{
						m_set_iMomentsResourceOrdersBecomeFillable.Add(pOrder.MomentFillable);
					}
				}
			}

			if(set_pNewData.Count > 0)
			{
				m_lst_pSortedResourceOrders.Sort();

				for (int iOrderData = 0; iOrderData < m_lst_pSortedResourceOrders.Count; iOrderData++)
				{
					SimulationResourceOrderData pOrderData = m_lst_pSortedResourceOrders[iOrderData];
					pOrderData.SetPriority(iOrderData);

					if (set_pNewData.Contains(pOrderData))
					{
						m_pSimulationProductionHandler.AddNewResourceOrderData(pOrderData);
					}
				}
			}
		}

		/// <summary>
		/// Keeps the dictionary and the sorted list in step; the caller re-sorts and assigns
		/// priority.
		/// </summary>
		private SimulationHouseOrderData AddNewHouseOrder(BuildingObject pBuildingObject)
		{
			SimulationHouseOrderData pOrderData = new SimulationHouseOrderData(pBuildingObject);
			m_dct_pBuilding_to_pOrderData.Add(pBuildingObject, pOrderData);
			m_lst_pSortedHousesWithOrders.Add(pOrderData);
			return pOrderData;
		}

		/// <summary>
		/// Removes from the handler first, then from the sorted list. Because of the &amp;&amp;,
		/// the dictionary entry is removed only when the list held the data.
		/// </summary>
		private void RemoveHouseOrder(BuildingObject pBuildingObject)
		{
			SimulationHouseOrderData pOrderData = m_dct_pBuilding_to_pOrderData[pBuildingObject];
			m_pSimulationProductionHandler.RemoveHouseOrderData(pOrderData);
			bool bRemoved;
			bRemoved = m_lst_pSortedHousesWithOrders.Remove(pOrderData);
			bRemoved = bRemoved && m_dct_pBuilding_to_pOrderData.Remove(pBuildingObject);
		}

		private SimulationResourceOrderData AddNewResourceOrder(int iResourceOrderIndex)
		{
			SimulationResourceOrderData pOrderData = new SimulationResourceOrderData(iResourceOrderIndex);
			m_dct_iResourceOrderIndex_to_pOrderData.Add(iResourceOrderIndex, pOrderData);
			m_lst_pSortedResourceOrders.Add(pOrderData);
			return pOrderData;
		}

		/// <summary>
		/// Mirrors RemoveHouseOrder for resource orders keyed by board index.
		/// </summary>
		private void RemoveResourceOrder(int iResourceOrderIndex)
		{
			SimulationResourceOrderData pOrderData = m_dct_iResourceOrderIndex_to_pOrderData[iResourceOrderIndex];
			m_pSimulationProductionHandler.RemoveResourceOrderData(pOrderData);
			bool bRemoved;
			bRemoved = m_lst_pSortedResourceOrders.Remove(pOrderData);
			bRemoved = bRemoved && m_dct_iResourceOrderIndex_to_pOrderData.Remove(iResourceOrderIndex);
		}

		/// <summary>
		/// Groups clearables by tool, keeping only those whose grid location lies in an unlocked
		/// zone.
		/// </summary>
		private void GatherAllClearables()
		{
			m_dct_strClearableToolID_to_lst_pClearables.Clear();

			foreach (BuildingObject pWorldObject in WorldObjectOrganizer.Get.Clearables)
			{
				if (WorldMapExpansionManager.Get.IsZoneUnlocked(WorldMap.Get.GetZoneID(pWorldObject.GridLocation)))
				{
					Extensions_Containers.TryGetValueOrInsertAndReturnNew(m_dct_strClearableToolID_to_lst_pClearables, ClearableSpecManager.Get.GetClearableSpec(pWorldObject.Spec.UniqueWorldObjectID).ClearableToolID).Add(pWorldObject);
				}
			}
		}

		/// <summary>
		/// Destroys all people and empties resident lists of rent buildings; depends on the rent
		/// list already being rebuilt.
		/// </summary>
		private void ClearPeople()
		{
			PersonManager.Get.DestroyAllPeople();

			for (int i = 0; i < m_lst_pRentBuildings.Count; ++i)
			{
				if (m_lst_pRentBuildings[i].Residents != null)
				{
					m_lst_pRentBuildings[i].Residents.Clear();
				}
			}
		}

		/// <summary>
		/// The flag is set before the coroutine starts, so Simulate's next pass waits instead of
		/// acting on a world that is being replaced.
		/// </summary>
		private void ResetWorldForNextSimulation()
		{
            m_bResettingWorld = true;
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ResetWorld(), string.Empty));
		}

        /// <summary>
        /// Reloads the world and only then prepares the next iteration, which also clears the reset
        /// flag.
        /// </summary>
        private IEnumerator Handle_ResetWorld()
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.VisitWorld(null, false), string.Empty));

            SetupIteration();
        }

        /// <summary>
        /// Returns the first building, in priority order, whose upgrade is affordable and which the
        /// handler agrees can be fulfilled now.
        /// </summary>
        private BuildingObject FindBuildingWithFulfillableOrder()
		{
			for (int iHouse = 0; iHouse < m_lst_pSortedHousesWithOrders.Count; iHouse++)
			{
				SimulationHouseOrderData pOrderData = m_lst_pSortedHousesWithOrders[iHouse];
				if (ResourceManager.Get.CanAffordTransaction(pOrderData.UpgradeCost) && m_pSimulationProductionHandler.CanFulfillHouseOrder(pOrderData))
				{
					return pOrderData.Building;
				}
			}
			return null;
		}

		/// <summary>
		/// The order data is dropped before the upgrade, so the handler no longer counts it.
		/// </summary>
		private ResourceCollection FulfillHouseOrder(BuildingObject pBuildingObject)
		{
			RemoveHouseOrder(pBuildingObject);
			ResourceCollection pRewards = BuildingUpgradePresentation.Get.UpgradeBuilding_NoPresentation(pBuildingObject);
			return pRewards;
		}

		/// <summary>
		/// Returns the board index of the first affordable order in priority order, or -1.
		/// </summary>
		private int FindFulfillableResourceOrder()
		{
			for (int iOrder = 0; iOrder < m_lst_pSortedResourceOrders.Count; iOrder++)
			{
				SimulationResourceOrderData pOrderData = m_lst_pSortedResourceOrders[iOrder];
				if (ResourceManager.Get.CanAffordTransaction(pOrderData.ResourceOrder.ResourceCost))
				{
					return pOrderData.ResourceOrderIndex;
				}
			}
			return -1;
		}

		/// <summary>
		/// The data is read before removal. The cost is applied and the order completed on the
		/// board. The reward can gain a bonus collection, by the chance set in the train spec for
		/// that index, before it is applied.
		/// </summary>
		private void FulfillResourceOrder(int iResourceOrderIndex, out ResourceCollection pCost, out ResourceCollection pReward)
		{
			SimulationResourceOrderData pOrderData = m_dct_iResourceOrderIndex_to_pOrderData[iResourceOrderIndex];
			RemoveResourceOrder(iResourceOrderIndex);
			pCost = pOrderData.ResourceOrder.ResourceCost;
			ResourceManager.Get.ApplyTransaction(pCost);
			ResourceOrderBoardManager.Get.GetOrderBoard(SimulationResourceOrderData.s_strOrderBoardContext).CompleteOrder(iResourceOrderIndex);

			pReward = pOrderData.ResourceOrder.ResourceReward;
			if(RALREVAN.Util.Math.Chance(RailroadTrainSpecManager.Get.GetTrainSpec(iResourceOrderIndex).BonusRewardChance))
			{
				ResourceCollection lootCollection = EconomyManager.Get.GetResourceCollection("BonusItem_TrainReward");
				pReward.AddResourceCollection(lootCollection);
			}

			ResourceManager.Get.ApplyTransaction(pReward);
		}

		/// <summary>
		/// Takes tool groups in dictionary order and uses the first one whose tool is held. In that
		/// group it picks the clearable with the highest score; ties keep the earlier one. Scores
		/// are never negative and the maximum starts at -1, so any non-empty group yields a result.
		/// </summary>
		private WorldObject FindClearableToClear()
		{
			foreach (KeyValuePair<string, List<BuildingObject>> each in m_dct_strClearableToolID_to_lst_pClearables)
			{
				if (ResourceManager.Get.GetResourceCount(each.Key) > 0)
				{
					int iMaximumScore = -1;
					WorldObject pClearable = null;
					foreach (BuildingObject eachClearableInToolGroup in each.Value)
					{
						int iScore = GetClearableScore(eachClearableInToolGroup);
						if (iScore > iMaximumScore)
						{
							iMaximumScore = iScore;
							pClearable = eachClearableInToolGroup;
						}
					}

					if (pClearable != null)
					{
						return pClearable;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Counts tiles in a 9×9 window around the clearable's middle that are buildable, in an
		/// unlocked zone, and not covered by a clearable building. Example: a 2×2 clearable at
		/// (10,10) has its middle at (11,11) and is scored over x and y from 7 to 15, at most 81.
		/// Tiles of the clearable itself never count.
		/// </summary>
		private int GetClearableScore(BuildingObject pClearable)
		{
			Vector2i iClearableSize = pClearable.GetArtSpec().Size;

			Vector2i iCenterOfClearable = new Vector2i(pClearable.GridLocation.x + iClearableSize.x / 2, pClearable.GridLocation.y + iClearableSize.y / 2);
			int iScore = 0;

			for (int x = -4; x <= 4; x++)
			{
				for (int y = -4; y <= 4; y++)
				{
					Vector2i iCoveredLoc = new Vector2i(iCenterOfClearable.x + x, iCenterOfClearable.y + y);
					if (WorldMap.Get.IsTileBuildable(iCoveredLoc) && WorldMapExpansionManager.Get.IsZoneUnlocked(WorldMap.Get.GetZoneID(iCoveredLoc)))
					{
						WorldObject pWorldObjectAtTile = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(iCoveredLoc);
						if (pWorldObjectAtTile == null)
						{
							iScore++;
						}
						else if (!(pWorldObjectAtTile is BuildingObject) || (pWorldObjectAtTile as BuildingObject).IsClearable() == false)
						{
							iScore++;
						}
					}
				}
			}

			return iScore;
		}

		/// <summary>
		/// Spends one tool, applies the clear reward and destroys the object. It then removes the
		/// object from its tool group, dropping the group when empty, and tells the handler about
		/// any production goods in the reward.
		/// </summary>
		private ResourceCollection ClearClearable(WorldObject pClearable)
		{
			ClearableSpec pSpec = ClearableSpecManager.Get.GetClearableSpec(pClearable.BaseSpec.UniqueWorldObjectID);

			// A cost is expressed as a negative count, so -1 takes one tool.
			ResourceCollection pToolCost = new ResourceCollection(pSpec.ClearableToolID, -1);
			ResourceManager.Get.ApplyTransaction(pToolCost);

			ResourceCollection pReward = pSpec.GetClearReward();
			ResourceManager.Get.ApplyTransaction(pReward);

			WorldObjectManager.Get.DestroyWorldObject(pClearable);
			List<BuildingObject> lst_pClearables = m_dct_strClearableToolID_to_lst_pClearables[pSpec.ClearableToolID];
			lst_pClearables.Remove(pClearable as BuildingObject);
			if (lst_pClearables.Count == 0)
			{
				m_dct_strClearableToolID_to_lst_pClearables.Remove(pSpec.ClearableToolID);
			}

			foreach(string strResourceCode in pReward.GetResourceCodes())
			{
				if(ProductionPipelineManager.Get.GetProductionGoodSpec(strResourceCode) != null)
				{
					m_pSimulationProductionHandler.AddProductionGood(strResourceCode, pReward.GetResourceCount(strResourceCode));
				}
			}

			return pReward;
		}

		/// <summary>
		/// Relies on the cached target from DetermineNextZoneIDToUnlock.
		/// </summary>
		private int FindExpansionZoneIDToUnlock()
		{
			if (m_pCostOfNextZoneUnlock != null && ResourceManager.Get.CanAffordTransaction(m_pCostOfNextZoneUnlock))
			{
				return m_iNextZoneIDToUnlock;
			}
			return -1;
		}

		/// <summary>
		/// Pays the cached cost, unlocks the cached zone, grants its expand reward, then chooses
		/// the next target zone.
		/// </summary>
		private void UnlockExpansionZone(int iZoneID)
		{
			ResourceManager.Get.ApplyTransaction(m_pCostOfNextZoneUnlock);
			WorldMapExpansionManager.Get.UnlockZone(m_iNextZoneIDToUnlock);
			ResourceManager.Get.ApplyTransaction(WorldMapExpansionManager.Get.GetExpandReward(m_iNextZoneIDToUnlock));

			DetermineNextZoneIDToUnlock();
		}

		private bool CanDepotBeUpgraded()
		{
			return ResourceManager.Get.CanAffordTransaction(StorageCapacityManager.Get.GetCostToUpgrade(0));
		}

		/// <summary>
		/// The cost is read before the upgrade, so the price paid is the one for the level being
		/// bought.
		/// </summary>
		private void UpgradeDepot()
		{
			ResourceCollection pCost = StorageCapacityManager.Get.GetCostToUpgrade(0);
			StorageCapacityManager.Get.Upgrade(0);
			ResourceManager.Get.ApplyTransaction(pCost);
		}

		private bool CanWarehouseBeUpgraded()
		{
			return ResourceManager.Get.CanAffordTransaction(StorageCapacityManager.Get.GetCostToUpgrade(1));
		}

		private void UpgradeWarehouse()
		{
			ResourceCollection pCost = StorageCapacityManager.Get.GetCostToUpgrade(1);
			StorageCapacityManager.Get.Upgrade(1);
			ResourceManager.Get.ApplyTransaction(pCost);
		}

		/// <summary>
		/// Returns true with the first building whose rent is collectible. Otherwise it returns
		/// false with the building that has the shortest wait and that wait turned into a moment.
		/// Example: waits of 30 and 12 pick the second building, at now + 12. With no rent
		/// buildings the moment is -1 and the building null.
		/// </summary>
		private bool IsBuildingReadyToCollectRent(out BuildingObject pReadyOrEarliestBuilding, out int iMomentOfEarliestRentCollection)
		{
			int iMinTimeUntilCollectible = int.MaxValue;
			pReadyOrEarliestBuilding = null;

			foreach (BuildingObject pBuilding in m_lst_pRentBuildings)
			{
				BuildingResourceGenerator pRentGenerator = pBuilding.GetResourceGeneration();
				if (pBuilding.IsConstructed() && pRentGenerator != null)
				{
					if (pRentGenerator.AreResourcesCollectible())
					{
						iMomentOfEarliestRentCollection = -1;
						pReadyOrEarliestBuilding = pBuilding;
						return true;
					}

					int iTimeUntilCollectible = pRentGenerator.GetTimeUntilCollectible();
					if (iTimeUntilCollectible < iMinTimeUntilCollectible)
					{
						iMinTimeUntilCollectible = iTimeUntilCollectible;
						pReadyOrEarliestBuilding = pBuilding;
					}
				}
			}

			iMomentOfEarliestRentCollection = iMinTimeUntilCollectible != int.MaxValue ? TimeManager.Get.GetFutureMomentFromNow(iMinTimeUntilCollectible) : -1;

			return false;
		}

		private ResourceCollection CollectRent(BuildingObject pBuildingObject)
		{
			return (pBuildingObject as BuildingObject_Game).CollectRent_NoPresentation();
		}

		/// <summary>
		/// Scans all buildings, not the caches. The first building that has finished constructing
		/// returns true; otherwise the earliest Moment_PhaseComplete among buildings still
		/// constructing is reported. The moment is -1 when a building is ready and when none is
		/// constructing.
		/// </summary>
		private bool IsBuildingReadyToFinishConstruction(out BuildingObject pReadyOrEarliestBuilding, out int iMomentOfEarliestConstructionCompletion)
		{
			iMomentOfEarliestConstructionCompletion = int.MaxValue;
			pReadyOrEarliestBuilding = null;

			foreach (BuildingObject pBuildingObject in WorldObjectOrganizer.Get.Buildings)
			{
				if (pBuildingObject.IsConstructing())
				{
					if(pBuildingObject.Moment_PhaseComplete < iMomentOfEarliestConstructionCompletion)
					{
						iMomentOfEarliestConstructionCompletion = pBuildingObject.Moment_PhaseComplete;
						pReadyOrEarliestBuilding = pBuildingObject;
					}
				}
				else if (pBuildingObject.IsFinishedConstructing())
				{
					iMomentOfEarliestConstructionCompletion = -1;
					pReadyOrEarliestBuilding = pBuildingObject;
					return true;
				}
			}

			if (iMomentOfEarliestConstructionCompletion == int.MaxValue)
			{
				iMomentOfEarliestConstructionCompletion = -1;
			}

			return false;
		}

		/// <summary>
		/// Phase-change ignoring is lifted just for this call so the completion is processed. The
		/// building is then re-added to the caches, because it may now count as upgradeable.
		/// </summary>
		private void FinishConstruction(BuildingObject pBuildingObject)
		{
            Get.StopIgnoringBuildingPhaseChange();
			pBuildingObject.FinishConstruction(false, false);
            Get.StartIgnoringBuildingPhaseChange();

			AddBuildingToCaches(pBuildingObject);
		}

		/// <summary>
		/// Same scan as construction, over landmark buildings, using the restoring and
		/// waiting-for-completion states.
		/// </summary>
		private bool IsLandmarkReadyToFinishRestore(out BuildingObject pReadyOrEarliestBuilding, out int iMomentOfEarliestLandmarkRestoreCompletion)
		{
			iMomentOfEarliestLandmarkRestoreCompletion = int.MaxValue;
			pReadyOrEarliestBuilding = null;

			foreach (BuildingObject pBuildingObject in WorldObjectOrganizer.Get.Buildings_Landmarks)
			{
				if (pBuildingObject.IsRestoring())
				{
					if (pBuildingObject.Moment_PhaseComplete < iMomentOfEarliestLandmarkRestoreCompletion)
					{
						iMomentOfEarliestLandmarkRestoreCompletion = pBuildingObject.Moment_PhaseComplete;
						pReadyOrEarliestBuilding = pBuildingObject;
					}
				}
				else if (pBuildingObject.IsWaitingForRestoreCompletion())
				{
					iMomentOfEarliestLandmarkRestoreCompletion = -1;
					pReadyOrEarliestBuilding = pBuildingObject;
					return true;
				}
			}

			if (iMomentOfEarliestLandmarkRestoreCompletion == int.MaxValue)
			{
				iMomentOfEarliestLandmarkRestoreCompletion = -1;
			}

			return false;
		}

		private void FinishLandmarkRestore(BuildingObject pBuildingObject)
		{
            Get.StopIgnoringBuildingPhaseChange();
			pBuildingObject.FinishRestore();
            Get.StartIgnoringBuildingPhaseChange();
		}

		/// <summary>
		/// The first production building with a completed action or a bubble waiting returns true,
		/// with the inventory of the good found. That good comes from slot 0 for a completed
		/// action, or from the first production-good resource in the first bubble. Otherwise the
		/// earliest completion among started queues is reported.
		/// </summary>
		private bool IsProductionStructureReadyForHarvest(out BuildingObject pReadyOrEarliestBuilding, out int iMomentOfEarliestGoodProduction, out int iInventoryID)
		{
			iMomentOfEarliestGoodProduction = int.MaxValue;
			pReadyOrEarliestBuilding = null;

			for (int iProductionStructureIndex = 0; iProductionStructureIndex < m_lst_pProductionStructureBuildings.Count; ++iProductionStructureIndex)
			{
				BuildingObject pBuildingObject = m_lst_pProductionStructureBuildings[iProductionStructureIndex];
				ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(pBuildingObject.UniqueProductionStructureInstanceID) as ProductionStructure;

				List<BubbleInfo> lst_pBubbles = pBuildingObject.GetAllProductionGoodBubbles();

				bool bReadyForCompletion = pProductionStructure.ActionQueue.HasActionReadyToComplete();
				bool bReadyForCollection = (lst_pBubbles != null ? lst_pBubbles.Count : 0) > 0;
				if (bReadyForCompletion || bReadyForCollection)
				{
					ProductionGoodSpec pProductionGoodSpec = null;

					if (bReadyForCompletion)
					{
						string strResource = pProductionStructure.GetResourceBeingProduced(0);
						pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strResource);
					}
					else if (bReadyForCollection)
					{
						foreach (string strResourceCode in lst_pBubbles[0].ResourceCollection.GetResourceCodes())
						{
							pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strResourceCode);
							if (pProductionGoodSpec != null)
							{
								break;
							}
						}
					}

					iMomentOfEarliestGoodProduction = -1;
					pReadyOrEarliestBuilding = pBuildingObject;
					iInventoryID = pProductionGoodSpec.InventoryID;
					return true;
				}
				else if (pProductionStructure.ActionQueue.GetFirstActionThatIsStarted() != -1)
				{
					int iMomentPhaseComplete = pProductionStructure.GetMomentOfProductionCompletion(0);
					if (iMomentPhaseComplete < iMomentOfEarliestGoodProduction)
					{
						iMomentOfEarliestGoodProduction = iMomentPhaseComplete;
						pReadyOrEarliestBuilding = pBuildingObject;
					}
				}
			}

			if (iMomentOfEarliestGoodProduction == int.MaxValue)
			{
				iMomentOfEarliestGoodProduction = -1;
			}
			iInventoryID = -1;

			return false;
		}

		/// <summary>
		/// Completes a ready action only when its reward was collected; otherwise takes the first
		/// bubble. Null means the collection attempt failed, which Simulate treats as a full
		/// inventory.
		/// </summary>
		private ResourceCollection HarvestFromProductionStructure(BuildingObject pBuildingObject)
		{
			ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(pBuildingObject.UniqueProductionStructureInstanceID) as ProductionStructure;

			if (pProductionStructure.ActionQueue.HasActionReadyToComplete())
			{
				ResourceCollection pResource = pProductionStructure.GetCompletionReward(0);
				if (GameUtility.TryCollectRewardForProducingGood(pResource, pBuildingObject))
				{
					pProductionStructure.CompleteProduction(0);
					return pResource;
				}
			}
			else
			{
				List<BubbleInfo> lst_pBubbles = pBuildingObject.GetAllProductionGoodBubbles();
				ResourceCollection pResource = lst_pBubbles[0].ResourceCollection;
				if (pBuildingObject.TryCollect_Bubble_ProductionGood(lst_pBubbles[0].BubbleView))
				{
					return pResource;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first landmark, in the spec manager's order, that exists, is neither
		/// restoring nor restored, has its feature available, is unlocked at the cached level and
		/// is affordable.
		/// </summary>
		private BuildingObject GetLandmarkReadyToStartRestore()
		{
			foreach (KeyValuePair<string, LandmarkSpec> each in LandmarkSpecManager.Get.GetAllLandmarks())
			{
				BuildingObject_Game pBuildingObject = WorldObjectOrganizer.Get.GetLandmarkBuilding(each.Key) as BuildingObject_Game;
				if (pBuildingObject != null &&
					!pBuildingObject.IsRestoring() &&
					!pBuildingObject.IsRestored() &&
					pBuildingObject.FeatureAvailable() &&
					each.Value.LevelUnlocked <= m_iCachedLevel &&
					RALREVAN.ResourceManager.Get.CanAffordTransaction(each.Value.RestoreCost))
				{
					return pBuildingObject;
				}
			}
			return null;
		}

		private void StartLandmarkRestore(BuildingObject pBuildingObject)
		{
			// The cost is looked up from the landmark spec named by the building.
			RALREVAN.ResourceManager.Get.ApplyTransaction(LandmarkSpecManager.Get.GetLandmarkSpec(pBuildingObject.Spec.LandmarkStructure).RestoreCost);
			pBuildingObject.StartRestore();
		}

		/// <summary>
		/// Only the first entry of the oldest group is checked, because of the break, so cheaper
		/// cards queued later wait behind it.
		/// </summary>
		private CardSpec GetProductionStructureReadyToBuild()
		{
			foreach (KeyValuePair<int, List<CardInfo>> each in m_dct_iMomentUnlocked_to_lst_strProductionStructureCardID_and_iIndex)
			{
				if (ResourceManager.Get.CanAffordTransaction(each.Value[0].Cost))
				{
					return each.Value[0].CardSpec;
				}
				break;
			}
			return null;
		}

		/// <summary>
		/// Checks only the first entry of the cheapest group. A hotel upgrade is refused until the
		/// first world object with the prerequisite hotel ID exists and is constructed.
		/// </summary>
		private CardSpec GetHouseOrHotelReadyToBuild()
		{
			foreach (KeyValuePair<long, List<CardInfo>> each in m_dct_iPlacementCost_to_lst_strRentStructureCardID_and_iIndex)
			{
				if (ResourceManager.Get.CanAffordTransaction(each.Value[0].Cost))
				{
					CardSpec pCardSpec = each.Value[0].CardSpec;
					string strNextBuildingObjectID = CardInventory.Get.GetNextObjectID(pCardSpec);
					WorldObjectSpec pSpec = RALREVAN.WB2D.WorldObjectSpecManager.Get.GetBuildingSpec(strNextBuildingObjectID);
					if (HouseHotelProgressionManager.Get.IsHotelUpgradeID(pSpec.UniqueWorldObjectID))
					{
						string strRequiredHotelID = HouseHotelProgressionManager.Get.GetPreRequisiteHotelID(pSpec.UniqueWorldObjectID);
						List<WorldObject> lstWorldObjects = WorldObjectOrganizer.Get.GetWorldObjectsWithID(strRequiredHotelID);
						if (lstWorldObjects == null || lstWorldObjects.Count == 0 || (lstWorldObjects[0] as BuildingObject).IsConstructed() == false)
						{
							return null;
						}
					}
					return pCardSpec;
				}
				break;
			}
			return null;
		}

		/// <summary>
		/// Removes the first entry of the first group, which is the entry
		/// GetProductionStructureReadyToBuild returned, and drops the group once empty.
		/// </summary>
		private BuildingObject BuildProductionStructure(CardSpec pCardSpec)
		{
			BuildingObject pBuilding = BuildStructure(pCardSpec);

			// We'll do it live.
			int iMomentKey = -1;
			foreach (KeyValuePair<int, List<CardInfo>> each in m_dct_iMomentUnlocked_to_lst_strProductionStructureCardID_and_iIndex)
			{
				iMomentKey = each.Key;
				m_dct_iMomentUnlocked_to_lst_strProductionStructureCardID_and_iIndex[iMomentKey].RemoveAt(0);
				if (m_dct_iMomentUnlocked_to_lst_strProductionStructureCardID_and_iIndex[iMomentKey].Count == 0)
				{
					m_dct_iMomentUnlocked_to_lst_strProductionStructureCardID_and_iIndex.Remove(iMomentKey);
				}
				return pBuilding;
			}

			return null;
		}

		/// <summary>
		/// Same bookkeeping as BuildProductionStructure, for the cost-keyed rent card dictionary.
		/// </summary>
		private BuildingObject BuildHouseOrHotel(CardSpec pCardSpec)
		{
			BuildingObject pBuilding = BuildStructure(pCardSpec);

			// We'll do it live.
			long iPlacementCostKey = -1;
			foreach (KeyValuePair<long, List<CardInfo>> each in m_dct_iPlacementCost_to_lst_strRentStructureCardID_and_iIndex)
			{
				iPlacementCostKey = each.Key;
				m_dct_iPlacementCost_to_lst_strRentStructureCardID_and_iIndex[iPlacementCostKey].RemoveAt(0);
				if (m_dct_iPlacementCost_to_lst_strRentStructureCardID_and_iIndex[iPlacementCostKey].Count == 0)
				{
					m_dct_iPlacementCost_to_lst_strRentStructureCardID_and_iIndex.Remove(iPlacementCostKey);
				}
				return pBuilding;
			}
			return null;
		}

		/// <summary>
		/// Places the card's next object the way the placement tool would. A hotel upgrade takes
		/// over the prerequisite hotel's location and removes that hotel from the caches. Other
		/// objects take the first open location from the grid scan. The card is activated before
		/// placement is confirmed.
		/// </summary>
		private BuildingObject BuildStructure(CardSpec pCardSpec)
		{
			string strBuildingID = CardInventory.Get.GetNextObjectID(pCardSpec);
			WorldObjectSpec pBuildingSpec = RALREVAN.WB2D.WorldObjectSpecManager.Get.GetBuildingSpec(strBuildingID);

			Vector2i iNewLocation;
			if (HouseHotelProgressionManager.Get.IsHotelUpgradeID(pBuildingSpec.UniqueWorldObjectID))
			{
				//Need to find the existing hotel to replace
				WorldObject pHotelToBeReplaced;
				iNewLocation = GetGridLocationForHotelUpgrade(pBuildingSpec, out pHotelToBeReplaced);
				RemoveBuildingFromCaches(pHotelToBeReplaced as BuildingObject);
			}
			else
			{
				iNewLocation = GetNewGridLocationToPlaceStructure(pBuildingSpec);
			}

			ToolManager.Get.DeactivateActiveTools();
			Tool_PlaceObject pTool = ToolManager.Get.GetTool<Tool_PlaceObject>();
			pTool.Configure(pBuildingSpec, iNewLocation, true, true);
			ToolManager.Get.ActivateTool<Tool_PlaceObject>();
			CardInventory.Get.ActivateCard(pCardSpec);
			WorldObject pWorldObject;
			bool bSuccess;
			bool bHasMoved;
			pTool.ConfirmPlacement(false, 0L, out pWorldObject, out bSuccess, out bHasMoved);
			ToolManager.Get.DeactivateActiveTools();

			BuildingObject pBuildingObject = pWorldObject as BuildingObject;
			AddBuildingToCaches(pBuildingObject);
			return pBuildingObject;
		}

		/// <summary>
		/// Uses the first world object with the prerequisite ID. With none, it returns the zero
		/// location and a null hotel.
		/// </summary>
		private Vector2i GetGridLocationForHotelUpgrade(WorldObjectSpec pBuildingSpec, out WorldObject pHotelToBeReplaced)
		{
			string strPreReqHotel = HouseHotelProgressionManager.Get.GetPreRequisiteHotelID(pBuildingSpec.UniqueWorldObjectID);
			List<WorldObject> lstPreReqHotels = WorldObjectOrganizer.Get.GetWorldObjectsWithID(strPreReqHotel);
			if (lstPreReqHotels != null && lstPreReqHotels.Count > 0)
			{
				WorldObject pPreReqHotel = lstPreReqHotels[0];
				pHotelToBeReplaced = pPreReqHotel;
				return pPreReqHotel.GridLocation;
			}
			pHotelToBeReplaced = null;
			return Vector2i.zero;
		}

		/// <summary>
		/// Searches rows from y 239 downward and, within each row, columns from x 191 downward,
		/// returning the first location where the default art size fits. It returns the zero vector
		/// when nothing fits.
		/// </summary>
		private Vector2i GetNewGridLocationToPlaceStructure(WorldObjectSpec pBuildingSpec)
		{
			Vector2i iLoc = new Vector2i();
			for (int y = START_GRID_LOCATION_Y; y != END_GRID_LOCATION_Y; y += GRID_SEARCH_DIR_Y)
			{
				iLoc.y = y;
				for (int x = START_GRID_LOCATION_X; x != END_GRID_LOCATION_X; x += GRID_SEARCH_DIR_X)
				{
					iLoc.x = x;
					if (CanObjectBePlacedAtLocation(iLoc, pBuildingSpec.DefaultArtSpec.Size, null))
					{
						return iLoc;
					}
				}
			}
			return Vector2i.zero;
		}

		/// <summary>
		/// Both the buildable, expanded and open area check and the world editor's open space check
		/// must pass.
		/// </summary>
		private bool CanObjectBePlacedAtLocation(Vector2i vLocation, Vector2i vObjectSize, WorldObject pPreExistingObject)
		{
			return GameUtility.IsAreaBuildableExpandedAndOpen(vLocation, vObjectSize, pPreExistingObject) && ToolManager.Get.GetTool<Tool_WorldEditor>().IsSpaceOpen(vLocation, vObjectSize);
		}

		private BuildingObject FindIdleProductionStructure(out ProductionGoodSpec pBestProductionGoodSpec)
		{
			return m_pSimulationProductionHandler.GetBestProductionStructureBuildingToProduce(out pBestProductionGoodSpec);
		}

		/// <summary>
		/// Finds the chosen good's index in the structure's list, pays its ingredients where the
		/// rule below allows, and queues it in the next free slot. It then tells the handler how
		/// much the good yields at the current level.
		/// </summary>
		private string QueueBestProductionGood(BuildingObject pBuildingObject, ProductionGoodSpec pBestProductionGoodSpec)
		{
			ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(pBuildingObject.UniqueProductionStructureInstanceID) as ProductionStructure;

			List<ProductionGoodSpec> lstGoodSpecs = new List<ProductionGoodSpec>(pProductionStructure.Spec.GoodSpecs);
			int iIndex = lstGoodSpecs.IndexOf(pBestProductionGoodSpec);

			// HACK: electricity and water go through the ingredients interface.
			// The ingredient transaction includes building electricity and water,
			// which we don't want.
			// Ideally, whatever code does the building and produces these ingredients
			// should handle that appropriately. In our current setup, we don't have
			// a better way to do that.
			if (!pBestProductionGoodSpec.Ingredients.ContainsKey("Water") &&
				!pBestProductionGoodSpec.Ingredients.ContainsKey("Electricity"))
			{
				ResourceManager.Get.ApplyTransaction(pBestProductionGoodSpec.IngredientTransaction);
			}

			pProductionStructure.QueueGood(iIndex, pProductionStructure.ActionQueue.GetNextAvailableQueueSlot(), true);

			int iLevel = LevelManager.Get.GetLevel("xp");
			int iAmount = pBestProductionGoodSpec.GetAmountCreatedForLevel(iLevel);
			m_pSimulationProductionHandler.AddProductionGood(pBestProductionGoodSpec.ID, iAmount);
			return pBestProductionGoodSpec.ID;
		}

		/// <summary>
		/// Chooses one resource to sell off for a full inventory and removes all of it. First,
		/// listed non-production goods are tried, and the last one held wins. For inventory 1, the
		/// next try is the largest surplus above a storage upgrade cost, then the surplus above the
		/// next zone cost or, with no zone target, the largest held expansion item. Otherwise the
		/// handler picks.
		/// </summary>
		private ResourceCollection PlaceAuctionForUndesirableItem(int iIDofFullInventory)
		{
			string strHightestOwnedItemCode = null;
			long iHightestOwnedItemCount = 0;
			// first try to find anything that's an auction candidate
			List<string> lstRemovalCandidates = Extensions_Containers.TryGetValueOrReturnDefault(s_dct_iInventoryID_to_lst_strNonProductionGoodsToRemove, iIDofFullInventory);
			if (lstRemovalCandidates != null && lstRemovalCandidates.Count > 0)
			{
				for (int iRemovalCandidate = 0; iRemovalCandidate < lstRemovalCandidates.Count; iRemovalCandidate++)
				{
					string strCandidateCode = lstRemovalCandidates[iRemovalCandidate];
					long iCandidateCount = ResourceManager.Get.GetResourceCount(strCandidateCode);
					if (iCandidateCount > 0)
					{
						strHightestOwnedItemCode = strCandidateCode;
						iHightestOwnedItemCount = iCandidateCount;
					}
				}
			}

			// if still haven't found anything, let's look for stuff in the Map Expansion tab
			if (iIDofFullInventory == 1)
			{
				if (string.IsNullOrEmpty(strHightestOwnedItemCode))
				{
					// Iterates backwards, so inventory 1's upgrade cost is checked before
					// inventory 0's.
					for (int iInventory = s_lst_iInventoryIDs.Count - 1; iInventory >= 0; iInventory--)
					{
						int iInventoryID = s_lst_iInventoryIDs[iInventory];

						ResourceCollection pStorageUpgradeCost = StorageCapacityManager.Get.GetCostToUpgrade(iInventoryID);
						foreach (string strUpgradeCost in pStorageUpgradeCost.GetResourceCodes())
						{
							long iUpgradeAmount = System.Math.Abs(pStorageUpgradeCost.GetResourceCount(strUpgradeCost));
							// Surplus above what the upgrade needs. Example: the cost is 20 Stock
							// and 50 are held, so 30 could be sold without blocking that upgrade.
							long iAmountOfUpgradeCost = ResourceManager.Get.GetResourceCount(strUpgradeCost) - iUpgradeAmount;

							if (iAmountOfUpgradeCost > 0 && iAmountOfUpgradeCost > iHightestOwnedItemCount)
							{
								strHightestOwnedItemCode = strUpgradeCost;
								iHightestOwnedItemCount = iAmountOfUpgradeCost;
							}
						}
					}
				}

				if (string.IsNullOrEmpty(strHightestOwnedItemCode))
				{
					if (m_pCostOfNextZoneUnlock != null)
					{
						foreach (string strNextZoneUnlockCost in m_pCostOfNextZoneUnlock.GetResourceCodes())
						{
							long iUnlockAmount = System.Math.Abs(m_pCostOfNextZoneUnlock.GetResourceCount(strNextZoneUnlockCost));
							long iAmountOfUnlockCost = ResourceManager.Get.GetResourceCount(strNextZoneUnlockCost) - iUnlockAmount;

							if (iAmountOfUnlockCost > 0 && iAmountOfUnlockCost > iHightestOwnedItemCount)
							{
								strHightestOwnedItemCode = strNextZoneUnlockCost;
								iHightestOwnedItemCount = iAmountOfUnlockCost;
							}
						}
					}
					else
					{
						foreach (string strMapExpansionCurrency in s_lst_strMapExpansionItems)
						{
							long iAmountHeld = ResourceManager.Get.GetResourceCount(strMapExpansionCurrency);

							if (iAmountHeld > 0 && iAmountHeld > iHightestOwnedItemCount)
							{
								strHightestOwnedItemCode = strMapExpansionCurrency;
								iHightestOwnedItemCount = iAmountHeld;
							}
						}
					}
				}
			}

			// Still stuck; Ok, just sell off what we don't need
			if (string.IsNullOrEmpty(strHightestOwnedItemCode))
			{
				// The handler's choice is also recorded through AuctionOff, so its own production
				// bookkeeping reflects the sale.
				ResourceCollection pAuctionCollection = m_pSimulationProductionHandler.GetBestResourceToAuctionForInventory(iIDofFullInventory);
				strHightestOwnedItemCode = pAuctionCollection.GetOnlyResource();
				iHightestOwnedItemCount = pAuctionCollection.GetResourceCount(strHightestOwnedItemCode);

				m_pSimulationProductionHandler.AuctionOff(strHightestOwnedItemCode, iHightestOwnedItemCount);
			}

			// The count is made positive before subtracting, and the returned collection reports
			// the sold amount as a positive count.
			if (!string.IsNullOrEmpty(strHightestOwnedItemCode))
			{
				iHightestOwnedItemCount = System.Math.Abs(iHightestOwnedItemCount);
				ResourceManager.Get.SubtractResourceCount(strHightestOwnedItemCode, iHightestOwnedItemCount);
				return new ResourceCollection(strHightestOwnedItemCode, iHightestOwnedItemCount);
			}

			return null;
		}

		/// <summary>
		/// Finds the earliest given moment strictly after now, ignoring -1 and past moments, and
		/// advances the debug time offset to it. Example: at moment 100 with rent 150, construction
		/// -1 and production 120, time moves to 120. Returns the time added, or 0 when nothing lies
		/// ahead.
		/// </summary>
		private int AdvanceTime(int iMomentOfEarliestRentCollection, int iMomentOfEarliestConstructionCompletion, int iMomentOfEarliestLandmarkRestoreCompletion, int iMomentOfEarliestGoodProduction, int iMomentOfEarliestRailroadOrder)
		{
			int iMomentOfFirstEvent = int.MaxValue;

			int iCurrentMoment = TimeManager.Get.GetCurrentMoment();
			if (iMomentOfEarliestRentCollection > iCurrentMoment)
			{
				iMomentOfFirstEvent = System.Math.Min(iMomentOfFirstEvent, iMomentOfEarliestRentCollection);
			}
			if (iMomentOfEarliestConstructionCompletion > iCurrentMoment)
			{
				iMomentOfFirstEvent = System.Math.Min(iMomentOfFirstEvent, iMomentOfEarliestConstructionCompletion);
			}
			if (iMomentOfEarliestLandmarkRestoreCompletion > iCurrentMoment)
			{
				iMomentOfFirstEvent = System.Math.Min(iMomentOfFirstEvent, iMomentOfEarliestLandmarkRestoreCompletion);
			}
			if (iMomentOfEarliestGoodProduction > iCurrentMoment)
			{
				iMomentOfFirstEvent = System.Math.Min(iMomentOfFirstEvent, iMomentOfEarliestGoodProduction);
			}
			if (iMomentOfEarliestRailroadOrder > iCurrentMoment)
			{
				iMomentOfFirstEvent = System.Math.Min(iMomentOfFirstEvent, iMomentOfEarliestRailroadOrder);
			}

			if (iMomentOfFirstEvent != int.MaxValue)
			{
				int iTimeUntilMoment = TimeManager.Get.GetTimeUntilMoment(iMomentOfFirstEvent, true);
				if (iTimeUntilMoment > 0)
				{
					TimeManager.Get.AdvanceDebugTimeOffset(iTimeUntilMoment);
					return iTimeUntilMoment;
				}
			}

			return 0;
		}

		/// <summary>
		/// Among locked zones next to an unlocked one, chooses the lowest total cost, summing each
		/// negated cost count. Ties go to the zone with more block locations, and further ties keep
		/// the first found. Example: two zones both costing 150 pick the one with more blocks.
		/// </summary>
		private void DetermineNextZoneIDToUnlock()
		{
			m_iNextZoneIDToUnlock = -1;
			m_pCostOfNextZoneUnlock = null;
			long iMinCost = int.MaxValue;
			int iMaxNumBlocks = 0;
			foreach (int iEachZoneID in WorldMapExpansionManager.Get.AllZoneIDs)
			{
				if (WorldMapExpansionManager.Get.IsZoneLocked(iEachZoneID) && WorldMapExpansionManager.Get.IsZoneAdjacentToAnUnlockedZone(iEachZoneID))
				{
					ResourceCollection pCost = WorldMapExpansionManager.Get.GetExpandCost(iEachZoneID);
					long iCost = 0;
					foreach (string strResource in pCost.GetResourceCodes())
					{
						iCost += -pCost.GetResourceCount(strResource);
					}

					if (iCost < iMinCost)
					{
						m_iNextZoneIDToUnlock = iEachZoneID;
						m_pCostOfNextZoneUnlock = pCost;
						iMinCost = iCost;
						iMaxNumBlocks = WorldMap.Get.GetBlockLocationsForLockableZoneID(iEachZoneID).Count;
					}
					else if (iCost == iMinCost)
					{
						int iNumBlocks = WorldMap.Get.GetBlockLocationsForLockableZoneID(iEachZoneID).Count;
						if (iNumBlocks > iMaxNumBlocks)
						{
							m_iNextZoneIDToUnlock = iEachZoneID;
							m_pCostOfNextZoneUnlock = pCost;
							iMaxNumBlocks = iNumBlocks;
						}
					}
				}
			}
		}

		#endregion Privates

		#region Statics

		/// <summary>
		/// One queued build: the card, the price of the copy, and which copy it is, counted from
		/// zero across placed and earned copies.
		/// </summary>
		private class CardInfo
		{
			public CardSpec CardSpec;
			public ResourceCollection Cost;
			public int InstanceIndex;
		}

		/// <summary>
		/// Inventory IDs checked for storage upgrade surplus when auctioning, read from the end.
		/// </summary>
		private static List<int> s_lst_iInventoryIDs = new List<int>()
        {
            0,
            1
        };

		/// <summary>
		/// Expansion items auctioned when no zone target exists.
		/// </summary>
		private static List<string> s_lst_strMapExpansionItems = new List<string> { "Stock", "Bond", "Contract" };

		/// <summary>
		/// Non-production goods that may be auctioned from a full inventory; only inventory 1 has
		/// any.
		/// </summary>
		private static Dictionary<int, List<string>> s_dct_iInventoryID_to_lst_strNonProductionGoodsToRemove = new Dictionary<int, List<string>>()
        {
            { 1, 
                new List<string>() 
                    { 
                        "ClearableTool01", 
                        "ClearableTool02", 
                        "ClearableTool03", 
                        "ClearableTool04",
                        "ClearableTool05"
                    } 
            }
        };

        #endregion Statics
    }
}
