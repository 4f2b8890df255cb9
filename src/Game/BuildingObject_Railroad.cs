using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;

using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Shows up to 4 trains, one per resource order slot, each with one decal per TrainState.
    /// </summary>
    public class BuildingObject_Railroad : BuildingObject_Game
    {
        public enum TrainState
        {
            NONE,
            Boarding,       // Loading resources - Passenger state 1/3
            Arriving,       // From station to dock - Passenger state 2/3
            Ready,          // Can be dispatched and clicked to collect - Passenger state 3/3
            Departing,      // From dock to station - Train state
            Gone,           // No longer orbiting the station - Train state
        }

        /// <summary>
        /// Suffixes form decal IDs such as "Order2_R"; every state needs an entry here or its decal
        /// is never hidden.
        /// </summary>
        private static Dictionary<TrainState, string> s_dct_eState_to_strID = new Dictionary<TrainState, string>()
        {
            {TrainState.NONE, "N"},
            {TrainState.Boarding, "B"},
            {TrainState.Arriving, "A"},
            {TrainState.Ready, "R"},
            {TrainState.Departing, "D"},
            {TrainState.Gone, "G"},
        };

        private bool m_bRestoredAndFinishedTransition = false;
        public bool RestoredAndFinishedTransition
        {
            get { return m_bRestoredAndFinishedTransition; }
        }

        public BuildingObject_Railroad(BuildingSpec pBuildingSpec)
            : base(pBuildingSpec)
        {
            // A newly placed railroad points the train manager at its own order board.
            RailroadTrainManager.Get.SetOrderContext(Spec.OrderBoardContext);
        }

        public BuildingObject_Railroad(int iMode, WorldObjectData pData)
            : base(iMode, pData)
        {
            // Doing this before finishing restore.
            if (IsRestored())
                m_bRestoredAndFinishedTransition = true;
        }

        public override void FinishRestore()
        {
            base.FinishRestore();

            // The base restore runs first so IsRestored and the order board reflect restored data
            // before trains are drawn.
            UpdateAllTrainStates();
        }

        public override bool AssetIsActive(WorldObjectArtAssetSpec pAsset)
        {
            string strVisualID = pAsset.VisualID;

            // Not allowing these to get hidden, just going to go by local player state.
            return strVisualID.Contains("Order") || base.AssetIsActive(pAsset);
        }

        public override void Notify_FinishTransition()
        {
            base.Notify_FinishTransition();

            // Once the building is restored and has finished the transition, mark to update the trains when visible.
            if (IsRestored())
                m_bRestoredAndFinishedTransition = true;
        }

        public void Notify_ResourcesChanged()
        {
            // Train decals are only driven by order state once the building is restored.
            if (!IsRestored())
                return;

            UpdateAllTrainStates();
        }

        public void Notify_Departing(int iResourceOrderIndex, ResourceOrder pResourceOrder)
        {
            if (!IsRestored())
                return;

            UpdateTrainState(iResourceOrderIndex, TrainState.Departing);
        }

        public void Notify_FinishedDeparting(int iResourceOrderIndex, ResourceOrder pResourceOrder)
        {
            if (!IsRestored())
                return;

            UpdateTrainState(iResourceOrderIndex, TrainState.Gone);
        }

        public void Notify_Arriving(int iResourceOrderIndex, ResourceOrder pResourceOrder)
        {
            if (!IsRestored())
                return;

            UpdateTrainState(iResourceOrderIndex, TrainState.Arriving);
        }

        public void Notify_FinishedArriving(int iResourceOrderIndex, ResourceOrder pResourceOrder)
        {
            if (!IsRestored())
                return;

            // Arrival ends in Ready or Boarding depending on whether the order can be paid for
            // now.
            UpdateFillableTrainState(iResourceOrderIndex, pResourceOrder);
        }

        public void Notify_LevelUp()
        {
            if (!IsRestored())
                return;

            UpdateAllTrainStates();
        }

        /// <summary>
        /// Destroys and recreates every train because the order context can be replaced on restore
        /// or upgrade.
        /// </summary>
        public void PostReadFromRestoreCode()
        {
            if (!GameLogic.Get.IsInNPCWorld())
            {
                // The order context can get reset on restore or when any building upgrade completes. Clears and reloads all trains if neccessary.
                RailroadTrainManager.Get.DestroyAllTrains();
                RailroadTrainManager.Get.SetOrderContext(Spec.OrderBoardContext);

                if (IsRestored())
                    RestoreAllTrains();
            }
            // This is the case when we're placing or updating a railroad on the NPC world.
            else
            {
                // Show 4 standard trains. When the order board is restored it will update trains appropriately.
                for (int i = 0, n = 4; i < n; ++i)
                    UpdateTrainState(i, TrainState.Boarding);
            }
        }

        public override void HandleInput_TouchDown(out bool bObjectShouldBecomeSelected)
        {
            base.HandleInput_TouchDown(out bObjectShouldBecomeSelected);

            if (bObjectShouldBecomeSelected)
            {
                // Collection is attempted only when the base touch handler selects the building.
                RailroadTrainManager.Get.AttemptToCollectTrainResources();
            }
        }

        public override bool CanShowResourceOrderBoard()
        {
            // The player should be able to see the board when in Boarding or Ready state.
            return !RailroadTrainManager.Get.IsTrainCollectible();
        }

        // There are several ways to trigger this function but they are pretty specific locations.
        public bool OnClick_RailroadTrainCollectible(BubbleView pBubbleView)
        {
            RailroadTrainManager.Get.AttemptToCollectTrainResources();

            return true;
        }

        private void UpdateAllTrainStates()
        {
            // Building
            ResourceOrderBoard pOrderBoard = ResourceOrderBoardManager.Get.GetOrderBoard(Spec.OrderBoardContext);
            int iCurrentOrders = pOrderBoard.GetNumOrders();

            // Go through all possible train states and update appropriately.
            for (int i = 0, n = 4; i < n; ++i)
            {
                // There is an order for this location.
                if (i < iCurrentOrders)
                {
                    ResourceOrder pResourceOrder = pOrderBoard.GetOrder(i);
                    // Orders past this point are skipped entirely for an unrestored building,
                    // leaving their decals unchanged.
                    if (!IsRestored())
                        continue;

                    // If ready to fill and local player hasn't collected resources, there should be resources boarding the train.
                    if (pResourceOrder.IsReadyToFill)
                        UpdateFillableTrainState(i, pResourceOrder);
                    // If readytofill state is true and not collected, don't show the train as dispatched.
                    else if (pResourceOrder.IsArriving)
                        UpdateTrainState(i, TrainState.Arriving);
                    else if (pResourceOrder.IsDeparting)
                        UpdateTrainState(i, TrainState.Departing);
                    // PLAYER COLLECTED - Train not displayed on the railroad building.
                    else
                        UpdateTrainState(i, TrainState.Gone);
                }
                // No order for this location, train is not visible.
                else
                    UpdateTrainState(i, TrainState.NONE);
            }
        }

        // PostReadFromRestoreCode calls this if the building is in a restored state to handle states of all initial orders.
        private void RestoreAllTrains()
        {
            // Building
            ResourceOrderBoard pOrderBoard = ResourceOrderBoardManager.Get.GetOrderBoard(Spec.OrderBoardContext);
            int iCurrentOrders = pOrderBoard.GetNumOrders();

            // Go through all possible pointIDs/trains and update appropriately.
            for (int i = 0, n = 4; i < n; ++i)
            {
                // There is an order for this location.
                if (i < iCurrentOrders)
                {
                    ResourceOrder pResourceOrder = pOrderBoard.GetOrder(i);

                    // Ready action: should show fillable train state which will never change - Either the Ready state or boarding state.
                    if ((pResourceOrder.IsReadyToFill && pResourceOrder.IsCollected) || 
                            (pResourceOrder.IsReadyToFill && !pResourceOrder.IsDeparting && !pResourceOrder.IsArriving && pResourceOrder.MomentFillable == 0))
                    {
                        RailroadTrainManager.Get.CreateRailroadTrain(i);
                        UpdateFillableTrainState(i, pResourceOrder);
                    }
                    // Dispatched orders: the train has left the building.
                    else if (pResourceOrder.IsDeparting || pResourceOrder.MomentFillable != 0)
                    {
                        // A dispatched order's train waits offscreen to return, so its slot shows
                        // nothing.
                        RailroadTrainManager.Get.CreateRailroadTrain(i);
                        // Just queues the order, doesn't affect timing of building->dock->space action.
                        RailroadTrainManager.Get.GetRailroadTrain(i).QueueOrder(pResourceOrder, true);
                        RailroadTrainManager.Get.GetRailroadTrain(i).Force_WaitingToReturnState();

                        UpdateTrainState(i, TrainState.Gone);
                    }
                    // Orders that are arriving or not yet collected are still displayed.
                    else if (pResourceOrder.IsArriving || !pResourceOrder.IsCollected)
                    {
                        RailroadTrainManager.Get.CreateRailroadTrain(i);
                        // Just queues the order, doesn't affect timing of building->dock->space action.
                        RailroadTrainManager.Get.GetRailroadTrain(i).QueueOrder(pResourceOrder, true);
                        RailroadTrainManager.Get.GetRailroadTrain(i).Force_WaitingToReturnState();
                        // An arriving or uncollected order's train is queued and announced as
                        // ready to arrive.
                        RailroadTrainManager.Get.Notify_TrainReadyForArrival(i, Spec.OrderBoardContext);

                        UpdateTrainState(i, TrainState.Arriving);
                    }
                }
                // No order for this location, train is not visible.
                else
                {
                    // Empty slots still get a train object so all 4 indices exist for later
                    // orders.
                    RailroadTrainManager.Get.CreateRailroadTrain(i);
                    UpdateTrainState(i, TrainState.NONE);
                }
            }
        }

        private void UpdateFillableTrainState(int iResourceIndex, ResourceOrder pResourceOrder)
        {
            // Show the boarding or ready state.
            if (ResourceManager.Get.CanAffordTransaction(pResourceOrder.ResourceCost))
                UpdateTrainState(iResourceIndex, TrainState.Ready);
            else
                UpdateTrainState(iResourceIndex, TrainState.Boarding);
        }

        /// <summary>
        /// Shows exactly one state decal for the train and hides the rest; index 0 maps to
        /// "Order1_".
        /// </summary>
        private void UpdateTrainState(int iIndex, TrainState eState)
        {
            // Iterate over all visuals to set visibility. Show only the one that matches input state.

            // TrainID's are 1-4.
            int iTrainID = iIndex + 1;

            // Example: Order1_G
            string strTrainIDDecalPrefix = "Order" + iTrainID + "_";

            // The view is cast without a check, so this needs a BuildingView_2D.
            BuildingView_2D pBuildingView = BaseView as BuildingView_2D;

            foreach (KeyValuePair<TrainState, string> pPair in s_dct_eState_to_strID)
            {
                string strDecalID = strTrainIDDecalPrefix + pPair.Value;

                if (pPair.Key != eState)
                    pBuildingView.HideVisuals(strDecalID);
                else
                    pBuildingView.ShowVisuals(strDecalID);
            }
        }
    }
}
