/*
 * Collects gameplay events into per-level statistics and turns them into report values. Each
 * Notify_ method writes into CurrentLevelMetrics, the LevelMetrics of m_iCurrentLevel in the last
 * dictionary of the iteration list, and several then call SampleWorld to record currencies and
 * storages. The expected order is construction or ResetData, then Notify_StartingIteration, events
 * and Notify_LeveledUp, then Notify_FinishedIteration, repeated for each iteration. The Get
 * methods walk every iteration, derive one value per iteration and reduce those with Sample. Save
 * and load cover only the current level of the last iteration.
 */
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;

namespace Game
{
	/// <summary>
	/// Gameplay statistics kept per level. A play-through is one iteration; the simulation plays
	/// several from the same start, and every statistic of a level is then sampled over the
	/// iterations (lowest, average, highest). In the game there is one iteration, and the save
	/// keeps the level being played.
	/// </summary>
	public class GameMetrics
	{
		public enum DataAccumulationType	{ PerLevel, Cumulative }
		public enum DataSamplingType		{ Min, Average, Max, Sum, LevelStart, LevelEnd }
		public enum TimeTrackingType		{ Screen, Rest, Total }
		public enum TimeDisplayType			{ Float, FormattedString }
		public enum ProductionGoodStatType	{ NumHarvested, NumAuctioned, NumSpentOnHouseOrders, NumSpentOnRailroadOrders }
		public enum ProductionGoodCountingType		{ CountQuantities, CountAppearances }
		public enum ProductionGoodConsolidationType	{ Standalone, ByProductionStructure }
		public enum RewardType
		{
			ClearClearable, ExpansionZoneUnlock, GoodHarvest, RentCollection, Construction, Restoration,
			HouseOrderFill, RailroadOrderFill, AirportOrderFill, LevelUp, Achievement,
		}
		public enum WorldStateStatType
		{
			HousesPlaced, HousesAvailable, HotelsPlaced, HotelsAvailable, ProductionStructuresPlaced,
			ProductionStructuresAvailable, LandmarksRestoringOrRestored, LandmarksAvailable,
			ClearablesRemoved, ExpansionZonesUnlocked,
		}
		public enum PopularityType
		{
			RentStructures_Placed_ByLevel, RentStructures_FinishedConstruction_ByLevel, RentStructures_StillConstructing_ByLevel,
			RentStructures_AvailableForPurchase_ByLevel, RentStructures_Summary_ByLevel, RentStructures_Summary_AllLevels,
			ProductionStructures_Placed_ByLevel, ProductionStructures_FinishedConstruction_ByLevel, ProductionStructures_StillConstructing_ByLevel,
			ProductionStructures_AvailableForPurchase_ByLevel, ProductionStructures_RequiredByHouseOrders_ByLevel, ProductionStructures_RequiredByRailroadOrders_ByLevel,
			ProductionStructures_Summary_ByLevel, ProductionStructures_Summary_AllLevels,
			Landmarks_StartedRestoration_ByLevel, Landmarks_FinishedRestoration_ByLevel, Landmarks_StillRestoring_ByLevel,
			Landmarks_AvailableForRestoration_ByLevel, Landmarks_Summary_ByLevel, Landmarks_Summary_AllLevels,
			Buildings_Summary_ByLevel, Buildings_Summary_AllLevels,
		}

		/// <summary>
		/// Level of the first iteration; together with m_iDesiredLevel it bounds the levels that
		/// GetMaxEntriesForPopularityType scans.
		/// </summary>
		int m_iStartingLevel;
		int m_iDesiredLevel;
		int m_iNumSimulations;
		/// <summary>
		/// Passed to the time metrics on every Notify_TimeAdvanced; this class does nothing else
		/// with it.
		/// </summary>
		int m_iAttentionSpan;
		bool m_bIsSimulation;

		/// <summary>
		/// Key of the level being played; events go to this level in the last iteration's
		/// dictionary.
		/// </summary>
		int m_iCurrentLevel;
		/// <summary>
		/// One dictionary per iteration, mapping a level to its statistics; the last one is being
		/// filled. The constructor and ResetData leave exactly one, and nothing else removes
		/// entries, so the list is never empty and the index Count - 1 is always valid.
		/// </summary>
		List<Dictionary<int, LevelMetrics>> m_lst_dct_iLevel_to_pLevelMetrics = new List<Dictionary<int, LevelMetrics>>();

		public GameMetrics(int iDesiredLevel, int iNumSimulations, int iAttentionSpan, bool bIsSimulation)
		{
			m_iDesiredLevel = iDesiredLevel;
			m_iNumSimulations = iNumSimulations;
			m_iAttentionSpan = iAttentionSpan;
			m_bIsSimulation = bIsSimulation;
			// Until an iteration starts, the current level is one below the desired level: with
			// iDesiredLevel 5, events and loads go to level 4.
			m_iCurrentLevel = iDesiredLevel - 1;
			m_iStartingLevel = m_iCurrentLevel;
			m_lst_dct_iLevel_to_pLevelMetrics.Add(new Dictionary<int, LevelMetrics>());
		}

		public int GetStartingLevel()	{ return m_iStartingLevel; }
		public int GetDesiredLevel()	{ return m_iDesiredLevel; }
		public int GetNumSimulations()	{ return m_iNumSimulations; }
		public int GetAttentionSpan()	{ return m_iAttentionSpan; }

		/// <summary>
		/// The statistics of the level being played in the current iteration.
		/// </summary>
		public LevelMetrics CurrentLevelMetrics
		{
			// Reading this property creates and stores an empty LevelMetrics when the level has
			// none yet, so merely reading it makes the last iteration's dictionary non-empty.
			get { return m_lst_dct_iLevel_to_pLevelMetrics[m_lst_dct_iLevel_to_pLevelMetrics.Count - 1].TryGetValueOrInsertAndReturnNew(m_iCurrentLevel); }
		}

		//////////////////////////////////////////
		// Save / Load
		public ByteString WriteData(int iMode)
		{
			GameMetricsData pData = new GameMetricsData();
			pData.LevelMetricsData = CurrentLevelMetrics.WriteData(iMode);
			return pData.ToByteString();
		}

		public void ReadData(int iMode, ByteString pByteString)
		{
			GameMetricsData pData = new GameMetricsData();
			pData.MergeFrom(pByteString);
			CurrentLevelMetrics.ReadData(iMode, pData.LevelMetricsData);
		}

		/// <summary>
		/// Ends a simulation: its statistics go to a CSV file.
		/// </summary>
		public void WriteData()
		{
			if (m_bIsSimulation)
			{
				new SimulationOutput(this).WriteData();
			}
		}

		/// <summary>
		/// Starts over as the constructor does and discards every iteration; the number of
		/// simulations, the attention span and the simulation flag are kept.
		/// </summary>
		public void ResetData(int iDesiredLevel)
		{
			m_iDesiredLevel = iDesiredLevel;
			m_iCurrentLevel = iDesiredLevel - 1;
			m_iStartingLevel = m_iCurrentLevel;
			m_lst_dct_iLevel_to_pLevelMetrics.Clear();
			m_lst_dct_iLevel_to_pLevelMetrics.Add(new Dictionary<int, LevelMetrics>());
		}

		//////////////////////////////////////////
		// Iterations
		/// <summary>
		/// A new play-through starts at the player's level; the level metrics made before it (by
		/// the constructor) are replaced when they hold nothing yet.
		/// </summary>
		public void Notify_StartingIteration()
		{
			// Count > 0 also holds when only a read of CurrentLevelMetrics created an entry,
			// because reading inserts one.
			if (m_lst_dct_iLevel_to_pLevelMetrics[m_lst_dct_iLevel_to_pLevelMetrics.Count - 1].Count > 0)
			{
				m_lst_dct_iLevel_to_pLevelMetrics.Add(new Dictionary<int, LevelMetrics>());
			}
			m_iCurrentLevel = RALREVAN.WB.LevelManager.Get.GetLevel("xp");
			// Only the first iteration sets the starting level, so later iterations at other
			// levels leave the popularity range unchanged. If the constructor's dictionary was
			// filled before the first call, the list reaches two entries here and the
			// constructor's starting level stays.
			if (m_lst_dct_iLevel_to_pLevelMetrics.Count == 1)
			{
				m_iStartingLevel = m_iCurrentLevel;
			}
			// Takes the first currency and storage samples for the new iteration's level.
			SampleWorld();
		}

		public void Notify_LeveledUp(int iNewLevel)
		{
			// The sample before the switch gives the old level its end values. The sample after it
			// is the new level's first, which Metrics_Currency records as its start amount.
			SampleWorld();
			m_iCurrentLevel = iNewLevel;
			SampleWorld();
		}

		public void Notify_FinishedIteration()
		{
			SampleWorld();
		}

		public void Notify_FinishedAllIterations()
		{
			SampleWorld();
		}

		//////////////////////////////////////////
		// Events
		public void Notify_TimeAdvanced(int iSeconds)
		{
			CurrentLevelMetrics.Metrics_Time.Notify_TimeAdvanced(iSeconds, m_iAttentionSpan);
			SampleWorld();
		}

		public void Notify_ClearedClearable(WorldObject pClearable, ResourceCollection pReward)
		{
			CurrentLevelMetrics.Metrics_WorldState.Increment(WorldStateStatType.ClearablesRemoved);
			CurrentLevelMetrics.Metrics_Resources.Notify_ResourcesCollected(pReward, RewardType.ClearClearable);
		}

		public void Notify_UnlockedExpansionZone(int iZoneID, ResourceCollection pReward)
		{
			CurrentLevelMetrics.Metrics_WorldState.Increment(WorldStateStatType.ExpansionZonesUnlocked);
			CurrentLevelMetrics.Metrics_Resources.Notify_ResourcesCollected(pReward, RewardType.ExpansionZoneUnlock);
		}

		public void Notify_UpgradedDepot(int iNewCapacity)
		{
			// Sampling after the upgrade records the storage under its new capacity, which opens a
			// separate bucket in Metrics_Storage.
			SampleWorld();
		}

		public void Notify_UpgradedWarehouse(int iNewCapacity)
		{
			SampleWorld();
		}

		public void Notify_HarvestedProductionGood(BuildingObject pBuildingObject, ResourceCollection pGoodAndBonusReward)
		{
			CountProductionGoods(ProductionGoodStatType.NumHarvested, pGoodAndBonusReward, pBuildingObject);
			CurrentLevelMetrics.Metrics_Resources.Notify_ResourcesCollected(pGoodAndBonusReward, RewardType.GoodHarvest);
		}

		/// <summary>
		/// Queuing a good is no statistic of its own: it counts when it is harvested.
		/// </summary>
		public void Notify_QueuedProductionGood(BuildingObject pBuildingObject, string strResourceQueued)
		{
		}

		public void Notify_AuctionedExcessItem(ResourceCollection pAuction)
		{
			// No building is passed, so auctions count only per good and never per production
			// structure.
			CountProductionGoods(ProductionGoodStatType.NumAuctioned, pAuction, null);
		}

		public void Notify_CollectedRent(BuildingObject pBuildingObject, ResourceCollection pResources)
		{
			CurrentLevelMetrics.Metrics_Resources.Notify_ResourcesCollected(pResources, RewardType.RentCollection);
		}

		public void Notify_StartedRentStructureConstruction(BuildingObject pBuildingObject)
		{
			CurrentLevelMetrics.RentStructuresPlaced.Add(pBuildingObject);
			// Whether the building counts as a hotel or a house depends on its world object ID, as
			// HouseHotelProgressionManager decides.
			CurrentLevelMetrics.Metrics_WorldState.Increment(HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(pBuildingObject.Spec.UniqueWorldObjectID) ? WorldStateStatType.HotelsPlaced : WorldStateStatType.HousesPlaced);
		}

		public void Notify_StartedProductionStructureConstruction(BuildingObject pBuildingObject)
		{
			CurrentLevelMetrics.ProductionStructuresPlaced.Add(pBuildingObject);
			CurrentLevelMetrics.Metrics_WorldState.Increment(WorldStateStatType.ProductionStructuresPlaced);
		}

		public void Notify_FinishedBuildingConstruction(BuildingObject pBuildingObject, ResourceCollection pReward)
		{
			CurrentLevelMetrics.BuildingsFinishedConstruction.Add(pBuildingObject);
			CurrentLevelMetrics.Metrics_Resources.Notify_ResourcesCollected(pReward, RewardType.Construction);
		}

		public void Notify_StartedLandmarkRestore(BuildingObject pBuildingObject)
		{
			CurrentLevelMetrics.LandmarksStartedRestoration.Add(pBuildingObject);
			CurrentLevelMetrics.Metrics_WorldState.Increment(WorldStateStatType.LandmarksRestoringOrRestored);
		}

		public void Notify_FinishedLandmarkRestore(BuildingObject pBuildingObject, ResourceCollection pReward)
		{
			CurrentLevelMetrics.LandmarksFinishedRestoration.Add(pBuildingObject);
			CurrentLevelMetrics.Metrics_Resources.Notify_ResourcesCollected(pReward, RewardType.Restoration);
		}

		public void Notify_FulfilledHouseOrder(BuildingObject pBuildingObject, ResourceCollection pCost, ResourceCollection pReward)
		{
			CurrentLevelMetrics.NumHouseOrdersFilled++;
			CountProductionGoods(ProductionGoodStatType.NumSpentOnHouseOrders, pCost, null);
			CurrentLevelMetrics.Metrics_Resources.Notify_ResourcesCollected(pReward, RewardType.HouseOrderFill);
		}

		public void Notify_FulfilledRailroadOrder(int iResourceOrderIndex, ResourceCollection pCost, ResourceCollection pReward)
		{
			CurrentLevelMetrics.NumRailroadOrdersFilled++;
			CountProductionGoods(ProductionGoodStatType.NumSpentOnRailroadOrders, pCost, null);
			CurrentLevelMetrics.Metrics_Resources.Notify_ResourcesCollected(pReward, RewardType.RailroadOrderFill);
		}

		/// <summary>
		/// Counts each good of the collection by its quantity and by one appearance, for the good
		/// and, when a building made it, for the building's structure. Costs count as positive
		/// amounts.
		/// </summary>
		private void CountProductionGoods(ProductionGoodStatType eStatType, ResourceCollection pGoods, BuildingObject pBuildingObject)
		{
			// A null collection counts nothing, and so does a collection without resource codes.
			if (pGoods == null)
				return;

			LevelMetrics pLevel = CurrentLevelMetrics;
			foreach (string strResourceCode in pGoods.GetResourceCodes())
			{
				// A cost of -3 of a good adds 3 to the good's quantity and 1 to its appearances,
				// exactly as harvesting 3 would.
				long iQuantity = System.Math.Abs(pGoods.GetResourceCount(strResourceCode));
				Dictionary<ProductionGoodCountingType, Dictionary<string, long>> dct_Goods = pLevel.m_dct_eStatType_to_eCountingType_to_strGoodID_to_iCount.TryGetValueOrInsertAndReturnNew(eStatType);
				dct_Goods.TryGetValueOrInsertAndReturnNew(ProductionGoodCountingType.CountQuantities).AdjustValue(strResourceCode, iQuantity);
				dct_Goods.TryGetValueOrInsertAndReturnNew(ProductionGoodCountingType.CountAppearances).IncrementValue(strResourceCode);
				if (pBuildingObject != null)
				{
					// Structure counts are keyed by the ID of the building's Spec, so buildings
					// that share a Spec share a count.
					string strStructureID = pBuildingObject.Spec.UniqueWorldObjectID;
					Dictionary<ProductionGoodCountingType, Dictionary<string, long>> dct_Structures = pLevel.m_dct_eStatType_to_eCountingType_to_strProductionStructureID_to_iCount.TryGetValueOrInsertAndReturnNew(eStatType);
					dct_Structures.TryGetValueOrInsertAndReturnNew(ProductionGoodCountingType.CountQuantities).AdjustValue(strStructureID, iQuantity);
					dct_Structures.TryGetValueOrInsertAndReturnNew(ProductionGoodCountingType.CountAppearances).IncrementValue(strStructureID);
				}
			}
		}

		/// <summary>
		/// Samples the currencies and storages of the level being played.
		/// </summary>
		private void SampleWorld()
		{
			CurrentLevelMetrics.Metrics_Currency.Notify_CurrencyPossiblyEarned();
			CurrentLevelMetrics.Metrics_Storage.Notify_StoragePossiblyChanged(TimeManager.Get.GetCurrentMoment());
		}

		//////////////////////////////////////////
		// Statistics
		/// <summary>
		/// One value per iteration: the level's own value, or with Cumulative the sum over the
		/// levels from the start up to this one. Iterations that never reached the level give no
		/// value.
		/// </summary>
		private List<long> GetIterationValues(int iLevel, DataAccumulationType eDataAccumulationType, System.Func<LevelMetrics, long> delValue)
		{
			List<long> lst_iValues = new List<long>();
			// Iterations are visited in list order, and each gives at most one value.
			foreach (Dictionary<int, LevelMetrics> dct_iLevel_to_pLevelMetrics in m_lst_dct_iLevel_to_pLevelMetrics)
			{
				// An iteration that never reached iLevel is skipped even when Cumulative could sum
				// its lower levels, so samples run only over iterations that got there.
				if (!dct_iLevel_to_pLevelMetrics.ContainsKey(iLevel))
					continue;

				long iValue = 0;
				foreach (KeyValuePair<int, LevelMetrics> kvp in dct_iLevel_to_pLevelMetrics)
				{
					// Example: an iteration holding levels 2, 3 and 4 with values 5, 7 and 9 gives
					// 7 for level 3 per level and 12 cumulatively; level 4 is never added for
					// level 3.
					if (kvp.Key == iLevel || (eDataAccumulationType == DataAccumulationType.Cumulative && kvp.Key < iLevel))
					{
						iValue += delValue(kvp.Value);
					}
				}
				lst_iValues.Add(iValue);
			}
			return lst_iValues;
		}

		private static long Sample(List<long> lst_iValues, DataSamplingType eDataSamplingType)
		{
			// With no iterations, every sampling type gives 0.
			if (lst_iValues.Count == 0)
				return 0;

			long iResult = lst_iValues[0];
			long iSum = 0;
			foreach (long iValue in lst_iValues)
			{
				iSum += iValue;
				if (eDataSamplingType == DataSamplingType.Min)		{ iResult = System.Math.Min(iResult, iValue); }
				else if (eDataSamplingType == DataSamplingType.Max)	{ iResult = System.Math.Max(iResult, iValue); }
			}
			if (eDataSamplingType == DataSamplingType.Sum)			{ return iSum; }
			// Integer division truncates: values 3 and 4 average to 3.
			if (eDataSamplingType == DataSamplingType.Average)		{ return iSum / lst_iValues.Count; }
			// Min and Max end here. LevelStart and LevelEnd also end here and so return the first
			// iteration's value.
			return iResult;
		}

		private long SampleLevels(int iLevel, DataAccumulationType eDataAccumulationType, DataSamplingType eDataSamplingType, System.Func<LevelMetrics, long> delValue)
		{
			return Sample(GetIterationValues(iLevel, eDataAccumulationType, delValue), eDataSamplingType);
		}

		public string GetTimeInfo(int iLevel, TimeDisplayType eTimeDisplayType, TimeTrackingType eTimeTrackingType, DataAccumulationType eDataAccumulationType, DataSamplingType eDataSamplingType)
		{
			long iSeconds = SampleLevels(iLevel, eDataAccumulationType, eDataSamplingType, pLevel => pLevel.Metrics_Time.GetTime(eTimeTrackingType));
			if (eTimeDisplayType == TimeDisplayType.Float)
			{
				// Minutes with two decimals: 90 seconds give "1.50".
				return (iSeconds / 60f).ToString("0.00");
			}
			System.TimeSpan pSpan = System.TimeSpan.FromSeconds(iSeconds);
			// Hours do not wrap at a day: 3725 seconds give "1:02:05" and 90000 seconds give
			// "25:00:00".
			return string.Format("{0}:{1:00}:{2:00}", (int)pSpan.TotalHours, pSpan.Minutes, pSpan.Seconds);
		}

		public string GetNumberOfHouseOrdersFilled(int iLevel, DataAccumulationType eDataAccumulationType, DataSamplingType eDataSamplingType)
		{
			return SampleLevels(iLevel, eDataAccumulationType, eDataSamplingType, pLevel => pLevel.NumHouseOrdersFilled).ToString();
		}

		public string GetNumberOfRailroadOrdersFilled(int iLevel, DataAccumulationType eDataAccumulationType, DataSamplingType eDataSamplingType)
		{
			return SampleLevels(iLevel, eDataAccumulationType, eDataSamplingType, pLevel => pLevel.NumRailroadOrdersFilled).ToString();
		}

		public string GetWorldStateStat(int iLevel, WorldStateStatType eStatType, DataAccumulationType eDataAccumulationType)
		{
			// Always averaged over iterations; callers choose only between per-level and
			// cumulative.
			return SampleLevels(iLevel, eDataAccumulationType, DataSamplingType.Average, pLevel => pLevel.Metrics_WorldState.GetCount(eStatType)).ToString();
		}

		public string GetCurrencyStat(int iLevel, string strResourceCode, DataSamplingType eDataSamplingType)
		{
			// eDataSamplingType picks the value within each level (start, end, lowest, highest or
			// time-weighted average). Across iterations those per-level values are always averaged
			// and never accumulated.
			return SampleLevels(iLevel, DataAccumulationType.PerLevel, DataSamplingType.Average, pLevel => pLevel.Metrics_Currency.GetStat(strResourceCode, eDataSamplingType)).ToString();
		}

		public string GetResourceCollectedCount(int iLevel, string strResourceCode, DataSamplingType eDataSamplingType, DataAccumulationType eDataAccumulationType, params RewardType[] ary_eRewardTypes)
		{
			// eDataSamplingType and the reward types apply inside each level; across iterations
			// the results are averaged.
			return SampleLevels(iLevel, eDataAccumulationType, DataSamplingType.Average, pLevel => pLevel.Metrics_Resources.GetCollectedCount(strResourceCode, eDataSamplingType, ary_eRewardTypes)).ToString();
		}

		public List<int> GetDistinctStorageCapacities(int iLevel, int iStorageID)
		{
			// The union over every iteration that reached the level, with each capacity once,
			// sorted ascending.
			List<int> lst_iCapacities = new List<int>();
			foreach (Dictionary<int, LevelMetrics> dct_iLevel_to_pLevelMetrics in m_lst_dct_iLevel_to_pLevelMetrics)
			{
				LevelMetrics pLevel;
				if (dct_iLevel_to_pLevelMetrics.TryGetValue(iLevel, out pLevel))
				{
					foreach (int iCapacity in pLevel.Metrics_Storage.GetDistinctCapacities(iStorageID))
					{
						if (!lst_iCapacities.Contains(iCapacity))
							lst_iCapacities.Add(iCapacity);
					}
				}
			}
			lst_iCapacities.Sort();
			return lst_iCapacities;
		}

		/// <summary>
		/// The share of the level's time the storage had this capacity, in percent.
		/// </summary>
		public string GetStorageCapacityPrevalence(int iLevel, int iStorageID, int iCapacity)
		{
			// Times are summed rather than averaged over iterations, so each iteration weighs in
			// by how long it spent at the level.
			long iTimeAtCapacity = SampleLevels(iLevel, DataAccumulationType.PerLevel, DataSamplingType.Sum, pLevel => pLevel.Metrics_Storage.GetTimeAtCapacity(iStorageID, iCapacity));
			long iTotalTime = 0;
			foreach (int iEachCapacity in GetDistinctStorageCapacities(iLevel, iStorageID))
			{
				iTotalTime += SampleLevels(iLevel, DataAccumulationType.PerLevel, DataSamplingType.Sum, pLevel => pLevel.Metrics_Storage.GetTimeAtCapacity(iStorageID, iEachCapacity));
			}
			// Truncated integer percent: 30 seconds at capacity 50 and 90 at capacity 100 give 25
			// for 50 and 75 for 100. With no recorded time the result is 0.
			return (iTotalTime > 0 ? (100 * iTimeAtCapacity / iTotalTime) : 0).ToString();
		}

		public string GetStorageStat(int iLevel, int iStorageID, int iCapacity, DataSamplingType eDataSamplingType)
		{
			// Within each level eDataSamplingType picks the lowest, highest or time-weighted use
			// at that capacity; the iterations are then averaged.
			return SampleLevels(iLevel, DataAccumulationType.PerLevel, DataSamplingType.Average, pLevel => pLevel.Metrics_Storage.GetStat(iStorageID, iCapacity, eDataSamplingType)).ToString();
		}

		/// <summary>
		/// The level's counts of each good for the last iteration.
		/// </summary>
		public Dictionary<string, long> GetProductionGoodData(int iLevel, ProductionGoodStatType eStatType, ProductionGoodCountingType eCountingType)
		{
			Dictionary<string, long> dct_Counts = new Dictionary<string, long>();
			LevelMetrics pLevel;
			// Only the last iteration is read, unlike the other statistics. A missing level, stat
			// or counting type gives an empty dictionary.
			if (m_lst_dct_iLevel_to_pLevelMetrics[m_lst_dct_iLevel_to_pLevelMetrics.Count - 1].TryGetValue(iLevel, out pLevel))
			{
				Dictionary<ProductionGoodCountingType, Dictionary<string, long>> dct_CountingTypes;
				Dictionary<string, long> dct_Goods;
				if (pLevel.m_dct_eStatType_to_eCountingType_to_strGoodID_to_iCount.TryGetValue(eStatType, out dct_CountingTypes) && dct_CountingTypes.TryGetValue(eCountingType, out dct_Goods))
				{
					// Returns a copy, so callers can change the result without touching the stored
					// counts.
					dct_Counts = new Dictionary<string, long>(dct_Goods);
				}
			}
			return dct_Counts;
		}

		public string GetAverageStatsForGood(int iLevel, string strID, ProductionGoodStatType eStatType, DataAccumulationType eDataAccumulationType, ProductionGoodCountingType eCountingType, ProductionGoodConsolidationType eConsolidationType)
		{
			return SampleLevels(iLevel, eDataAccumulationType, DataSamplingType.Average, pLevel =>
			{
				// Standalone reads per-good counts and ByProductionStructure reads per-structure
				// counts, so strID is a good code in the first case and a Spec ID in the second.
				Dictionary<ProductionGoodStatType, Dictionary<ProductionGoodCountingType, Dictionary<string, long>>> dct_Stats = (eConsolidationType == ProductionGoodConsolidationType.Standalone) ? pLevel.m_dct_eStatType_to_eCountingType_to_strGoodID_to_iCount : pLevel.m_dct_eStatType_to_eCountingType_to_strProductionStructureID_to_iCount;
				Dictionary<ProductionGoodCountingType, Dictionary<string, long>> dct_CountingTypes;
				Dictionary<string, long> dct_Counts;
				if (dct_Stats.TryGetValue(eStatType, out dct_CountingTypes) && dct_CountingTypes.TryGetValue(eCountingType, out dct_Counts))
				{
					// An ID with no count gives the default of 0.
					return dct_Counts.TryGetValueOrReturnDefault(strID);
				}
				return 0;
			}).ToString();
		}

		//////////////////////////////////////////
		// Popularity
		/// <summary>
		/// How many iterations held each building ID in this level's list: placed, finished,
		/// still building (placed but not finished), landmarks started, finished, still
		/// restoring. The summaries add the lists of their kind; the all-levels rows, stored under
		/// the desired level, add every level. Kinds the metrics hold no list of give no entries.
		/// </summary>
		private List<KeyValuePair<string, int>> GetPopularity(PopularityType ePopularityType, int iLevel)
		{
			// The choice rests on the enum value's name, so renaming a PopularityType value
			// changes which buildings it counts. The all-levels types ignore iLevel and count
			// every level of every iteration.
			bool bAllLevels = ePopularityType.ToString().EndsWith("_AllLevels");
			Dictionary<string, int> dct_strID_to_iCount = new Dictionary<string, int>();
			foreach (Dictionary<int, LevelMetrics> dct_iLevel_to_pLevelMetrics in m_lst_dct_iLevel_to_pLevelMetrics)
			{
				foreach (KeyValuePair<int, LevelMetrics> kvp in dct_iLevel_to_pLevelMetrics)
				{
					if (bAllLevels || kvp.Key == iLevel)
					{
						foreach (BuildingObject pBuilding in GetPopularityBuildings(ePopularityType, kvp.Value))
						{
							// A building counts once for each list entry, so its count is how many
							// level entries across iterations held it.
							dct_strID_to_iCount.IncrementValue(pBuilding.Spec.UniqueWorldObjectID);
						}
					}
				}
			}
			List<KeyValuePair<string, int>> lst_Entries = new List<KeyValuePair<string, int>>(dct_strID_to_iCount);
			// Sorted by count, highest first. List.Sort is not stable, so equal counts have no
			// fixed order.
			lst_Entries.Sort((a, b) => b.Value.CompareTo(a.Value));
			return lst_Entries;
		}

		private static List<BuildingObject> GetPopularityBuildings(PopularityType ePopularityType, LevelMetrics pLevel)
		{
			List<BuildingObject> lst_pBuildings = new List<BuildingObject>();
			string strType = ePopularityType.ToString();
			// All checks read the enum name, and Buildings_ types switch on the rent, production
			// and landmark lists at once.
			bool bSummary = strType.Contains("_Summary_");
			bool bRent = strType.StartsWith("RentStructures") || strType.StartsWith("Buildings");
			bool bProduction = strType.StartsWith("ProductionStructures") || strType.StartsWith("Buildings");
			bool bLandmarks = strType.StartsWith("Landmarks") || strType.StartsWith("Buildings");

			// Rent and production share BuildingsFinishedConstruction, and each kind's placed list
			// filters it, so a finished house never appears among production structures.
			if (bRent)			{ AddPopularityBuildings(lst_pBuildings, pLevel.RentStructuresPlaced, pLevel.BuildingsFinishedConstruction, strType, bSummary); }
			if (bProduction)	{ AddPopularityBuildings(lst_pBuildings, pLevel.ProductionStructuresPlaced, pLevel.BuildingsFinishedConstruction, strType, bSummary); }
			if (bLandmarks)
			{
				// A summary adds only the started landmarks, because finished and still-restoring
				// landmarks are subsets of them and would count twice.
				if (bSummary || strType.Contains("_StartedRestoration_"))	{ lst_pBuildings.AddRange(pLevel.LandmarksStartedRestoration); }
				if (strType.Contains("_FinishedRestoration_"))				{ lst_pBuildings.AddRange(pLevel.LandmarksFinishedRestoration); }
				// Membership uses List.Contains, so the result rests on how BuildingObject
				// compares for equality.
				if (strType.Contains("_StillRestoring_"))					{ lst_pBuildings.AddRange(pLevel.LandmarksStartedRestoration.FindAll(p => !pLevel.LandmarksFinishedRestoration.Contains(p))); }
			}
			return lst_pBuildings;
		}

		private static void AddPopularityBuildings(List<BuildingObject> lst_pBuildings, List<BuildingObject> lst_pPlaced, List<BuildingObject> lst_pFinished, string strType, bool bSummary)
		{
			// A summary adds only the placed list, because finished and still-constructing
			// buildings are subsets of it and would count twice.
			if (bSummary || strType.Contains("_Placed_"))				{ lst_pBuildings.AddRange(lst_pPlaced); }
			if (strType.Contains("_FinishedConstruction_"))				{ lst_pBuildings.AddRange(lst_pPlaced.FindAll(p => lst_pFinished.Contains(p))); }
			if (strType.Contains("_StillConstructing_"))				{ lst_pBuildings.AddRange(lst_pPlaced.FindAll(p => !lst_pFinished.Contains(p))); }
		}

		public int GetMaxEntriesForPopularityType(PopularityType ePopularityType)
		{
			int iMax = 0;
			// Inclusive range: starting level 4 and desired level 5 scan levels 4 and 5.
			for (int iLevel = m_iStartingLevel; iLevel <= m_iDesiredLevel; ++iLevel)
			{
				iMax = System.Math.Max(iMax, GetNumEntriesForPopularityType(ePopularityType, iLevel));
			}
			return iMax;
		}

		public int GetNumEntriesForPopularityType(PopularityType ePopularityType, int iLevel)
		{
			return GetPopularity(ePopularityType, iLevel).Count;
		}

		/// <summary>
		/// The n-th most frequent building ID; strCount gets its share of all entries in percent.
		/// </summary>
		public string GetNthMostPopularEntryForPopularityType(PopularityType ePopularityType, int iLevel, int iEntry, out string strCount)
		{
			List<KeyValuePair<string, int>> lst_Entries = GetPopularity(ePopularityType, iLevel);
			int iTotal = 0;
			foreach (KeyValuePair<string, int> kvp in lst_Entries)
			{
				iTotal += kvp.Value;
			}
			// iEntry must be below GetNumEntriesForPopularityType for the same arguments, or the
			// list indexer throws. Counts 3 and 1 give "75" for entry 0 and "25" for entry 1; the
			// percentages are truncated.
			strCount = (iTotal > 0 ? (100 * lst_Entries[iEntry].Value / iTotal) : 0).ToString();
			return lst_Entries[iEntry].Key;
		}
	}
}
