/*
 * Keeps one GameMetrics tracker for the running game and forwards gameplay notifications to it,
 * turning storage IDs and sales into the tracker's own calls. Initialize must run before any other
 * member, because the tracker is created there. InitializeForNewGame then starts an iteration and
 * records how many clearables the world holds. Writing to and reading from a restore code packs
 * the tracker data and that clearable count into one nested protobuf message. Reading rebuilds the
 * tracker from the level the player had before any pending level-ups.
 */
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Game
{
    public class GameMetricsManager : MetricsManager
    {
        /// <summary>
        /// Each constructor sets this, so Get returns the last instance built; the finalizer clears
        /// it only if it still points at the instance being finalized.
        /// </summary>
        private static GameMetricsManager s_instance;

        public GameMetricsManager()
        {
            GameMetricsManager.s_instance = this;
        }

        public static GameMetricsManager Get
        {
            get
            {
                return GameMetricsManager.s_instance;
            }
        }

        ~GameMetricsManager()
        {
            if (GameMetricsManager.s_instance == this)
            {
                GameMetricsManager.s_instance = null;
            }
        }

        public GameMetrics Metrics
        {
            get
            {
                return this.m_pGameMetrics;
            }
        }

        public int NumClearablesInFreshWorld
        {
            get
            {
                return this.m_iNumClearablesInFreshWorld;
            }
        }

        public void Initialize()
        {
            this.m_pGameMetrics = new GameMetrics(2, 1, 0, false);
        }

        public void InitializeForNewGame()
        {
            this.m_pGameMetrics.Notify_StartingIteration();
            // The count reflects the world at the moment of this call, taken right after the new
            // iteration starts.
            this.m_iNumClearablesInFreshWorld = WorldObjectOrganizer.Get.Clearables.Count;
        }

        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // Lean restore codes carry no metrics, and the message is left untouched.
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }
            MetricsContextData metricsContextData = pMessage as MetricsContextData;
            MetricsManagerData metricsManagerData = new MetricsManagerData();
            metricsManagerData.GameMetricsData = this.m_pGameMetrics.WriteData(iMode);
            metricsManagerData.NumClearablesInFreshWorld = this.m_iNumClearablesInFreshWorld;
            // The manager data travels as serialized bytes inside MetricsContextData, and
            // ReadFromRestoreCode parses it back with MergeFrom.
            metricsContextData.MetricsManagerData = metricsManagerData.ToByteString();
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }
            // Uses the level before pending level-ups: an xp level of 5 with 2 pending gives 3, so
            // the tracker is built with 4. The tracker is replaced, not reset, before its saved
            // data is read in.
            int iLevel = LevelManager.Get.GetLevel("xp", false) - LevelUpManager.Get.NumPendingLevelUps;
            this.m_pGameMetrics = new GameMetrics(iLevel + 1, 1, 0, false);
            MetricsContextData metricsContextData = pMessage as MetricsContextData;
            MetricsManagerData metricsManagerData = new MetricsManagerData();
            metricsManagerData.MergeFrom(metricsContextData.MetricsManagerData);
            this.m_pGameMetrics.ReadData(iMode, metricsManagerData.GameMetricsData);
            this.m_iNumClearablesInFreshWorld = metricsManagerData.NumClearablesInFreshWorld;
        }

        public void Notify_LevelUp(int iNewLevel)
        {
            // Records the new level, then closes the current iteration and then all iterations, in
            // that order.
            this.Metrics.Notify_LeveledUp(iNewLevel);
            this.Metrics.Notify_FinishedIteration();
            this.Metrics.Notify_FinishedAllIterations();
        }

        public override void Notify_ClearedClearable(WorldObject pClearable, ResourceCollection pReward)
        {
            this.m_pGameMetrics.Notify_ClearedClearable(pClearable, pReward);
        }

        public override void Notify_UnlockedExpansionZone(int iZoneID, ResourceCollection pReward)
        {
            this.m_pGameMetrics.Notify_UnlockedExpansionZone(iZoneID, pReward);
        }

        public override void Notify_UpgradedStorage(int iStorageID, int iNewStorageAmount)
        {
            // Storage ID 0 maps to the depot and 1 to the warehouse; any other ID is ignored.
            if (iStorageID == 0)
            {
                this.m_pGameMetrics.Notify_UpgradedDepot(iNewStorageAmount);
            }
            else if (iStorageID == 1)
            {
                this.m_pGameMetrics.Notify_UpgradedWarehouse(iNewStorageAmount);
            }
        }

        public override void Notify_HarvestedProductionGood(BuildingObject pBuildingObject, ResourceCollection pGoodAndBonusReward)
        {
            this.m_pGameMetrics.Notify_HarvestedProductionGood(pBuildingObject, pGoodAndBonusReward);
        }

        public override void Notify_CreatedSale(string strResource, int iQuantity)
        {
            // A sale is recorded as an auctioned excess item of the given resource and quantity.
            this.m_pGameMetrics.Notify_AuctionedExcessItem(new ResourceCollection(strResource, iQuantity));
        }

        public void RequestSave()
        {
            GameSaver.Get.RequestSave((int)SaveGameContext.Metrics);
        }

        public void ResetMetrics()
        {
            // Unlike ReadFromRestoreCode, this uses the current xp level without subtracting
            // pending level-ups, so a level of 3 resets with 4. A new iteration starts right
            // after, as in InitializeForNewGame.
            int level = LevelManager.Get.GetLevel("xp", false);
            this.m_pGameMetrics.ResetData(level + 1);
            this.m_pGameMetrics.Notify_StartingIteration();
        }

        private GameMetrics m_pGameMetrics;

        private int m_iNumClearablesInFreshWorld;
    }
}
