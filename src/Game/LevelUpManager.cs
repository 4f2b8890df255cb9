/*
 * Extends the base level-up manager so a finished level-up presentation updates production
 * structures, game metrics, the analytics log, the saved game and the rating prompt schedule.
 * Notify_PresentationFinished drives the wrap-up. It logs a detailed analytics event built from
 * the per-level metrics and then records the moment and timestamp of this level-up, so the next
 * event can measure its durations from them. The order matters: logging reads the previous
 * level-up time and the metrics before those fields are overwritten and before the metrics are
 * reset.
 */
using System.Collections;
using System.Collections.Generic;

using RALREVAN.WB;
using RALREVAN;


namespace Game
{
    public class LevelUpManager : RALREVAN.WB.LevelUpManager
    {
        private const int SECONDS_PER_MINUTE = 60;
        /// <summary>
        /// Minutes in a day, derived from the engine's day length. If SECONDS_IN_ONE_DAY is 86400,
        /// this is 1440.
        /// </summary>
        private const int MINUTES_PER_DAY = TimeManager.SECONDS_IN_ONE_DAY / SECONDS_PER_MINUTE;

        /// <summary>
        /// The shared instance is set by each constructor and cleared by the finalizer only when it
        /// still refers to that object.
        /// </summary>
        private static LevelUpManager s_instance = null;
        public LevelUpManager()
        {
            s_instance = this;
        }


        ~LevelUpManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }


        public static LevelUpManager Get { get { return s_instance; } }


		#region Level Up Reward Presentation
		
		/// <summary>
		/// With the debug suppression option on, the card inventory is told about the level
		/// directly (with a false flag), and the base presentation then runs as usual.
		/// </summary>
		public override void DoLevelRewardPresentation(int iLevel, string strXPResourceCode, bool bFromRestore = false)
		{
			if (DebugOptions.Get.SuppressLevelUpPresentation) 
			{
				CardInventory.Get.Notify_LevelUp(iLevel, false);
			}
			base.DoLevelRewardPresentation(iLevel, strXPResourceCode, bFromRestore);
		}
		
		
		protected override IEnumerator Handle_LevelRewardPresentation(int iLevel, string strXPResourceCode, bool bFromRestore = false)
		{
			// Waits for the whole base presentation coroutine to finish, tracked like the other
			// coroutines, so production structures are told about the level-up only afterwards.
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine(base.Handle_LevelRewardPresentation(iLevel, strXPResourceCode, bFromRestore), string.Empty) );
			
			ProductionStructureManager.Get.Notify_UserLevelUp();
		}
		
		
		protected override void Notify_PresentationFinished(int iLevel)
		{
			base.Notify_PresentationFinished(iLevel);
			
			// A single timestamp is read here and used both for the event and for
			// m_iLastLevelUpTimestamp, so consecutive events measure screen time from the same
			// value.
			GameMetricsManager.Get.Notify_LevelUp(iLevel);
			int iCurrentTimestamp = AnalyticDataManager.Get.GetCurrentTimestamp_Seconds();
			// The analytics event is skipped under the same debug option that suppresses the
			// presentation, but the bookkeeping below still runs.
			if (!DebugOptions.Get.SuppressLevelUpPresentation) 
			{
				LogEvent_LevelUp(iLevel, iCurrentTimestamp);
			}
			
			// These fields are overwritten only after LogEvent_LevelUp has used their old values
			// to compute this level's durations.
			m_iMomentOfLastLevelUp = TimeManager.Get.GetCurrentMoment();
			m_iLastLevelUpTimestamp = iCurrentTimestamp;
			
			// Reset comes after the event has read the per-level metrics.
			GameMetricsManager.Get.ResetMetrics();
			GameSaver.Get.RequestSave(SaveGameContexts.Get.LevelUp);


			// If there is a Rating Prompt appearance scheduled to coincide with this toon level, have it appear now.
			// Since this is zero-based indexing it means that if we are progressing to toon level 11, then we are examining the tuning
			// for what is supposed to appear after the user finishes the level up presentation for having earned the 10th level, since
			// that is when the user will be brought to level 11.
			int iAdditionalRatingsPromptArrayLength = JSONData.Get.Tuning_Game.AdditionalPostLevelUpRatingPromptAppearances.Length;
			// Only the first entry whose Level matches is used. The loop breaks on a match whether
			// or not the prompt is actually shown.
			for (int iCurrentArrayIndex = 0; iCurrentArrayIndex < iAdditionalRatingsPromptArrayLength; iCurrentArrayIndex++)
			{
				JSON_Tuning_Game.JSON_AdditionalPostLevelUpRatingPromptAppearances pRatingPromptInfo = JSONData.Get.Tuning_Game.AdditionalPostLevelUpRatingPromptAppearances[iCurrentArrayIndex];
				if (pRatingPromptInfo.Level == iLevel)
				{
					// True only when the matching entry is the last one in the tuning array. For
					// example, with 3 entries, only the entry at index 2 counts as final.
					bool bIsFinalAppearance = iCurrentArrayIndex == (iAdditionalRatingsPromptArrayLength - 1);
					if (RatingsPromptManager.Get.ShowRatingsPrompt(bIsFinalAppearance))
					{
						// The tutorial step is logged only when the prompt was shown and the entry
						// names an event. That name must parse as a TutorialStep.
						if (pRatingPromptInfo.TutorialAnalyticEvent != null)
						{
							TutorialManager.Get.LogTutorialStep(pRatingPromptInfo.TutorialAnalyticEvent.ToEnum<TutorialStep>(), false);
						}
					}
					break;
				}
			}
		}
		
		
		/// <summary>
		/// Builds one LevelUp analytics event for the level just completed and sends it. Durations
		/// come from the previous level-up fields, and every metric is read for iNewLevel - 1.
		/// </summary>
		private void LogEvent_LevelUp(int iNewLevel, int iCurrentTimestamp)
		{
			// Metrics are stored by the level being finished. For example, reaching level 11 reads
			// the level 10 data.
			int iLevelToExamine = iNewLevel - 1;
			
			// Fill out metrics data
			AnalyticsManager.LevelUp pEvent = new AnalyticsManager.LevelUp();
			pEvent.Level = iNewLevel;
			int iSecondsToLevelUp = TimeManager.Get.GetTimeSinceMoment(m_iMomentOfLastLevelUp, false);
			pEvent.PreciseTimeToLevel = iSecondsToLevelUp;
			// Integer division truncates, so 150 seconds reports 2 minutes.
			pEvent.RealTimeToLevel = iSecondsToLevelUp / SECONDS_PER_MINUTE;
			// Screen time comes from the analytics timestamps, while the two fields above come
			// from the TimeManager moment. These are separate clocks, so the values can differ.
			pEvent.ScreenTimeToLevel = (iCurrentTimestamp - m_iLastLevelUpTimestamp) / SECONDS_PER_MINUTE;
			
			int iTimeToLevelRounded;
			// More than a day is rounded down to whole days and expressed in minutes. For example,
			// 200000 s with an 86400 s day gives 2 days, which is 2880. Exactly one day is not
			// greater, so it takes the minutes branch (86400 / 60 = 1440).
			if (iSecondsToLevelUp > TimeManager.SECONDS_IN_ONE_DAY) {
				int iDaysToLevelUp = iSecondsToLevelUp / TimeManager.SECONDS_IN_ONE_DAY;
				iTimeToLevelRounded = iDaysToLevelUp * MINUTES_PER_DAY;
			} else {
				iTimeToLevelRounded = iSecondsToLevelUp / SECONDS_PER_MINUTE;
			}
			pEvent.TimeToLevel_Rounded = iTimeToLevelRounded;
			
			pEvent.LevelMetricsInfo = new AnalyticsManager.LevelUp.LevelMetricsAnalyticInfo();
			
			// Production
			pEvent.LevelMetricsInfo.ProductionGoodHarvestAmounts =
				GameMetricsManager.Get.Metrics.GetProductionGoodData(iLevelToExamine, GameMetrics.ProductionGoodStatType.NumHarvested, GameMetrics.ProductionGoodCountingType.CountQuantities);
			
			// Amounts and appearances differ only in counting type: quantities spent versus the
			// number of orders the good appeared in.
			pEvent.LevelMetricsInfo.ProductionGoodHouseOrderAmounts =
				GameMetricsManager.Get.Metrics.GetProductionGoodData(iLevelToExamine, GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders, GameMetrics.ProductionGoodCountingType.CountQuantities);
			pEvent.LevelMetricsInfo.ProductionGoodHouseOrderAppearances =
				GameMetricsManager.Get.Metrics.GetProductionGoodData(iLevelToExamine, GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders, GameMetrics.ProductionGoodCountingType.CountAppearances);
			
			pEvent.LevelMetricsInfo.ProductionGoodRailroadOrderAmounts =
				GameMetricsManager.Get.Metrics.GetProductionGoodData(iLevelToExamine, GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders, GameMetrics.ProductionGoodCountingType.CountQuantities);
			pEvent.LevelMetricsInfo.ProductionGoodRailroadOrderAppearances =
				GameMetricsManager.Get.Metrics.GetProductionGoodData(iLevelToExamine, GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders, GameMetrics.ProductionGoodCountingType.CountAppearances);
			
			// Order counts are accumulated per level and sampled at their maximum.
			pEvent.LevelMetricsInfo.NumHouseOrdersFulfilled =
				GameMetricsManager.Get.Metrics.GetNumberOfHouseOrdersFilled(iLevelToExamine, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.DataSamplingType.Max);
			
			pEvent.LevelMetricsInfo.NumRailroadOrderFulfilled =
				GameMetricsManager.Get.Metrics.GetNumberOfRailroadOrdersFilled(iLevelToExamine, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.DataSamplingType.Max);
			
			// World
			pEvent.LevelMetricsInfo.HousesPlaced =
				GameMetricsManager.Get.Metrics.GetWorldStateStat(iLevelToExamine, GameMetrics.WorldStateStatType.HousesPlaced, GameMetrics.DataAccumulationType.Cumulative);
			
			pEvent.LevelMetricsInfo.HousesAvailableForPurchase =
				GameMetricsManager.Get.Metrics.GetWorldStateStat(iLevelToExamine, GameMetrics.WorldStateStatType.HousesAvailable, GameMetrics.DataAccumulationType.Cumulative);
			pEvent.LevelMetricsInfo.HotelsPlaced =
				GameMetricsManager.Get.Metrics.GetWorldStateStat(iLevelToExamine, GameMetrics.WorldStateStatType.HotelsPlaced, GameMetrics.DataAccumulationType.Cumulative);
			
			pEvent.LevelMetricsInfo.HotelsAvailableForPurchase =
				GameMetricsManager.Get.Metrics.GetWorldStateStat(iLevelToExamine, GameMetrics.WorldStateStatType.HotelsAvailable, GameMetrics.DataAccumulationType.Cumulative);
			
			pEvent.LevelMetricsInfo.ProductionStructuresPlaced =
				GameMetricsManager.Get.Metrics.GetWorldStateStat(iLevelToExamine, GameMetrics.WorldStateStatType.ProductionStructuresPlaced, GameMetrics.DataAccumulationType.Cumulative);
			
			pEvent.LevelMetricsInfo.ProductionStructuresAvailableForPurchase =
				GameMetricsManager.Get.Metrics.GetWorldStateStat(iLevelToExamine, GameMetrics.WorldStateStatType.ProductionStructuresAvailable, GameMetrics.DataAccumulationType.Cumulative);
			
			pEvent.LevelMetricsInfo.LandmarksRestoring =
				GameMetricsManager.Get.Metrics.GetWorldStateStat(iLevelToExamine, GameMetrics.WorldStateStatType.LandmarksRestoringOrRestored, GameMetrics.DataAccumulationType.Cumulative);
			
			pEvent.LevelMetricsInfo.LandmarksAvailableForRestoration =
				GameMetricsManager.Get.Metrics.GetWorldStateStat(iLevelToExamine, GameMetrics.WorldStateStatType.LandmarksAvailable, GameMetrics.DataAccumulationType.Cumulative);
			
			pEvent.LevelMetricsInfo.NumClearablesRemoved =
				GameMetricsManager.Get.Metrics.GetWorldStateStat(iLevelToExamine, GameMetrics.WorldStateStatType.ClearablesRemoved, GameMetrics.DataAccumulationType.PerLevel);
			
			pEvent.LevelMetricsInfo.NumExpansionZonesUnlocked =
				GameMetricsManager.Get.Metrics.GetWorldStateStat(iLevelToExamine, GameMetrics.WorldStateStatType.ExpansionZonesUnlocked, GameMetrics.DataAccumulationType.PerLevel);
			
			// Money
			pEvent.LevelMetricsInfo.SCAtLevelStart =
				GameMetricsManager.Get.Metrics.GetCurrencyStat(iLevelToExamine, "sc", GameMetrics.DataSamplingType.LevelStart);
			pEvent.LevelMetricsInfo.SCMin =
				GameMetricsManager.Get.Metrics.GetCurrencyStat(iLevelToExamine, "sc", GameMetrics.DataSamplingType.Min);
			pEvent.LevelMetricsInfo.SCAverage =
				GameMetricsManager.Get.Metrics.GetCurrencyStat(iLevelToExamine, "sc", GameMetrics.DataSamplingType.Average);
			pEvent.LevelMetricsInfo.SCMax =
				GameMetricsManager.Get.Metrics.GetCurrencyStat(iLevelToExamine, "sc", GameMetrics.DataSamplingType.Max);
			pEvent.LevelMetricsInfo.SCAtLevelEnd =
				GameMetricsManager.Get.Metrics.GetCurrencyStat(iLevelToExamine, "sc", GameMetrics.DataSamplingType.LevelEnd);
			
			pEvent.LevelMetricsInfo.HCAtLevelStart =
				GameMetricsManager.Get.Metrics.GetCurrencyStat(iLevelToExamine, "hc", GameMetrics.DataSamplingType.LevelStart);
			pEvent.LevelMetricsInfo.HCMin =
				GameMetricsManager.Get.Metrics.GetCurrencyStat(iLevelToExamine, "hc", GameMetrics.DataSamplingType.Min);
			pEvent.LevelMetricsInfo.HCAverage =
				GameMetricsManager.Get.Metrics.GetCurrencyStat(iLevelToExamine, "hc", GameMetrics.DataSamplingType.Average);
			pEvent.LevelMetricsInfo.HCMax =
				GameMetricsManager.Get.Metrics.GetCurrencyStat(iLevelToExamine, "hc", GameMetrics.DataSamplingType.Max);
			pEvent.LevelMetricsInfo.HCAtLevelEnd =
				GameMetricsManager.Get.Metrics.GetCurrencyStat(iLevelToExamine, "hc", GameMetrics.DataSamplingType.LevelEnd);
			
			
			// Storage
			pEvent.LevelMetricsInfo.DepotCapacityPrevalence = new Dictionary<string, string>();
			pEvent.LevelMetricsInfo.DepotCapacityStorageMin = new Dictionary<string, string>();
			pEvent.LevelMetricsInfo.DepotCapacityStorageAverage = new Dictionary<string, string>();
			pEvent.LevelMetricsInfo.DepotCapacityStorageMax = new Dictionary<string, string>();
			
			pEvent.LevelMetricsInfo.WarehouseCapacityPrevalence = new Dictionary<string, string>();
			pEvent.LevelMetricsInfo.WarehouseCapacityStorageMin = new Dictionary<string, string>();
			pEvent.LevelMetricsInfo.WarehouseCapacityStorageAverage = new Dictionary<string, string>();
			pEvent.LevelMetricsInfo.WarehouseCapacityStorageMax = new Dictionary<string, string>();
			
			// Storage kind 0 fills the Depot dictionaries and kind 1 fills the Warehouse ones.
			// Each key is a capacity written as a decimal string.
			List<int> lstiDepotCapacities = GameMetricsManager.Get.Metrics.GetDistinctStorageCapacities(iLevelToExamine, 0);
			int iNumDepotCapacities = lstiDepotCapacities.Count;
			for (int i = 0; i < iNumDepotCapacities; i++)
			{
				int iCapacity = lstiDepotCapacities[i];
				
				// Dictionary.Add throws on a duplicate key, so this loop depends on
				// GetDistinctStorageCapacities returning each capacity once. An empty list leaves
				// the dictionaries empty.
				pEvent.LevelMetricsInfo.DepotCapacityPrevalence.Add(iCapacity.ToString(), GameMetricsManager.Get.Metrics.GetStorageCapacityPrevalence(iLevelToExamine, 0, iCapacity));
				
				pEvent.LevelMetricsInfo.DepotCapacityStorageMin.Add(iCapacity.ToString(), GameMetricsManager.Get.Metrics.GetStorageStat(iLevelToExamine, 0, iCapacity, GameMetrics.DataSamplingType.Min));
				pEvent.LevelMetricsInfo.DepotCapacityStorageAverage.Add(iCapacity.ToString(), GameMetricsManager.Get.Metrics.GetStorageStat(iLevelToExamine, 0, iCapacity, GameMetrics.DataSamplingType.Average));
				pEvent.LevelMetricsInfo.DepotCapacityStorageMax.Add(iCapacity.ToString(), GameMetricsManager.Get.Metrics.GetStorageStat(iLevelToExamine, 0, iCapacity, GameMetrics.DataSamplingType.Max));
			}
			
			// The depot list variable is reused for the warehouse capacities.
			lstiDepotCapacities = GameMetricsManager.Get.Metrics.GetDistinctStorageCapacities(iLevelToExamine, 1);
			iNumDepotCapacities = lstiDepotCapacities.Count;
			for (int i = 0; i < iNumDepotCapacities; i++)
			{
				int iCapacity = lstiDepotCapacities[i];
				
				pEvent.LevelMetricsInfo.WarehouseCapacityPrevalence.Add(iCapacity.ToString(), GameMetricsManager.Get.Metrics.GetStorageCapacityPrevalence(iLevelToExamine, 1, iCapacity));
				
				pEvent.LevelMetricsInfo.WarehouseCapacityStorageMin.Add(iCapacity.ToString(), GameMetricsManager.Get.Metrics.GetStorageStat(iLevelToExamine, 1, iCapacity, GameMetrics.DataSamplingType.Min));
				pEvent.LevelMetricsInfo.WarehouseCapacityStorageAverage.Add(iCapacity.ToString(), GameMetricsManager.Get.Metrics.GetStorageStat(iLevelToExamine, 1, iCapacity, GameMetrics.DataSamplingType.Average));
				pEvent.LevelMetricsInfo.WarehouseCapacityStorageMax.Add(iCapacity.ToString(), GameMetricsManager.Get.Metrics.GetStorageStat(iLevelToExamine, 1, iCapacity, GameMetrics.DataSamplingType.Max));
			}
			
			// Items
			List<string> lststrTrackedItemResources = new List<string>() { "DepotUpgrade", "WarehouseUpgrade", "MapExpansion", "ClearableTool", "hc", 
				"TopHat", "GoldPocketWatch", "Cane", "Monocle", "Mustache", 
				"Bowtie", "Stock", "Bond", "Contract",
				 "ClearableTool01", "ClearableTool02", "ClearableTool03", "ClearableTool04", "ClearableTool05"
			};
			
			pEvent.LevelMetricsInfo.RareDropItems = new Dictionary<string, string>();
			for (int i = 0; i < lststrTrackedItemResources.Count; i++)
			{
				string strResourceID = lststrTrackedItemResources[i];
				
				// Each item is summed per level across four reward sources: harvests, rent
				// collection, railroad orders and house orders.
				pEvent.LevelMetricsInfo.RareDropItems.Add(strResourceID, GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, strResourceID, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                                                                                  GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection, GameMetrics.RewardType.RailroadOrderFill, GameMetrics.RewardType.HouseOrderFill));
				
			}
			
			// Rewards
			pEvent.LevelMetricsInfo.AverageHouseOrderSC =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "sc", GameMetrics.DataSamplingType.Average, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.RewardType.HouseOrderFill);
			
			pEvent.LevelMetricsInfo.AverageHouseOrderXP =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "xp", GameMetrics.DataSamplingType.Average, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.RewardType.HouseOrderFill);
			
			pEvent.LevelMetricsInfo.AverageRailroadOrderSC =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "sc", GameMetrics.DataSamplingType.Average, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.RewardType.RailroadOrderFill);
			
			pEvent.LevelMetricsInfo.AverageRailroadOrderXP =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "xp", GameMetrics.DataSamplingType.Average, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.RewardType.RailroadOrderFill);
			
			
			pEvent.LevelMetricsInfo.SCEarnedFromHouseOrders =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "sc", GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                         GameMetrics.RewardType.HouseOrderFill);
			pEvent.LevelMetricsInfo.SCEarnedFromRailroadOrders =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "sc", GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                         GameMetrics.RewardType.RailroadOrderFill);
			pEvent.LevelMetricsInfo.SCEarnedFromRentCollection =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "sc", GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                         GameMetrics.RewardType.RentCollection);
			
			pEvent.LevelMetricsInfo.XPEarnedFromHouseOrders =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "xp", GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                         GameMetrics.RewardType.HouseOrderFill);
			pEvent.LevelMetricsInfo.XPEarnedFromRailroadOrders =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "xp", GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                         GameMetrics.RewardType.RailroadOrderFill);
			pEvent.LevelMetricsInfo.XPEarnedFromProductionGoodHarvesting =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "xp", GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                         GameMetrics.RewardType.GoodHarvest);
			pEvent.LevelMetricsInfo.XPEarnedFromConstruction =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "xp", GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                         GameMetrics.RewardType.Construction);
			pEvent.LevelMetricsInfo.XPEarnedFromRestoration =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "xp", GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                         GameMetrics.RewardType.Restoration);
			pEvent.LevelMetricsInfo.XPEarnedFromClearClearable =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "xp", GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                         GameMetrics.RewardType.ClearClearable);
			pEvent.LevelMetricsInfo.XPEarnedFromMapExpansion =
				GameMetricsManager.Get.Metrics.GetResourceCollectedCount(iLevelToExamine, "xp", GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel,
				                                                         GameMetrics.RewardType.ExpansionZoneUnlock);
			
			// Sent only after every field has been filled in.
			AnalyticsManager.Get.LogEvent_LevelUp(pEvent);
		}
		
		
		#endregion
    }
}
