/*
 * Runs one production building: it owns an action queue of production slots, advances that queue
 * each frame, and turns completed actions into reward bubbles, completion counts, sounds and
 * events. Update drives ProcessActions, which asks the queue for a finished slot; for multi-slot
 * structures that leads to CompleteProduction, which calls ProcessActions again until nothing more
 * completes. Queueing, hurrying, expanding and removing slots change the queue directly and ask
 * GameSaver to persist it. A restored instance has no BuildingObject until SetBuildingPostRestore
 * is called, and Update skips all work until then. WriteData and ReadData round-trip the IDs, slot
 * count, queue and per-resource completion counts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Google.Protobuf;
using Google.Protobuf.Collections;
using RALREVAN.TK2D;
using UnityEngine;


namespace RALREVAN.WB
{
    public class ProductionStructure
    {
        //--------------------------------------------------
        //  Variables
        //--------------------------------------------------
        private int                 m_iUniqueInstanceID     = 0;
        /// <summary>
        /// Index of this structure among those sharing its spec ID, fixed at construction and then
        /// carried through save data rather than recomputed.
        /// </summary>
        private int                 m_iStructureInstanceID = 0;
        private ProductionStructureSpec m_pProductionStructureSpec   = null;
        /// <summary>
        /// The queue holds the slot actions; most slot lookups, completion and hurry calls go
        /// through it.
        /// </summary>
        private ActionQueue         m_pActionQueue          = null;
        /// <summary>
        /// Kept in step with the queue's slot count by UnlockNextQueueSlot and RemoveQueueSlot, and
        /// saved as NumQueueSlots; GetExpandCost reads this field on every structure of the same
        /// spec.
        /// </summary>
        private int                 m_iNumQueueSlots        = 0;
        /// <summary>
        /// Null for a restored structure until SetBuildingPostRestore runs; Update checks it before
        /// doing any work.
        /// </summary>
        private BuildingObject      m_pBuildingObject       = null;

        // Audio
        private bool m_bPlayingProducingAudio = false;

        /// <summary>
        /// Caches the produced resource code of the slot last looked up. CompleteProduction resets it
        /// to null.
        /// </summary>
        string m_strResourceBeingProduced = null;
        /// <summary>
        /// Set by HandleActionReadyToComplete and cleared by CompleteProduction, so the ready
        /// handler fires once per ready action instead of every frame.
        /// </summary>
        private bool m_bHandledActionReadyToComplete;
        /// <summary>
        /// Audio context of the looped producing sound, or -1 when there is none; it is paired with
        /// m_bPlayingProducingAudio in every audio path.
        /// </summary>
        private int m_iProducingAudioClipContext = -1;

        /// <summary>
        /// Count of completions per produced resource code, filled in by CompleteProduction and
        /// persisted as two parallel lists.
        /// </summary>
        Dictionary<string, int> m_dct_strResourceCode_to_iNumCompleted = new Dictionary<string, int>();

        //--------------------------------------------------
        //  Init
        //--------------------------------------------------
        public ProductionStructure(BuildingObject pBuildingObject, int iUniqueInstanceID, ProductionStructureSpec pProductionStructureSpec)
        {
            m_iUniqueInstanceID = iUniqueInstanceID;
            m_pProductionStructureSpec = pProductionStructureSpec;
            // The queue is sized from the spec's starting slot count, so the spec must already
            // have a queue or single-slot spec set.
            m_iNumQueueSlots = m_pProductionStructureSpec.GetStartingQueueSlots();
            m_pActionQueue = new ActionQueue(m_iNumQueueSlots, m_pProductionStructureSpec.DoesQueueRunInParallel());
            m_pBuildingObject = pBuildingObject;
            // Get number that was already in the map when this one is created. This is the number to record in data

            m_iStructureInstanceID = ProductionStructureManager.Get.GetProductionStructures(pProductionStructureSpec.ProductionStructureID).Count;
        }
        /// <summary>
        /// Restore path: the field initializer has already created the completion dictionary before
        /// ReadData fills it, and the building object is supplied later through
        /// SetBuildingPostRestore.
        /// </summary>
        public ProductionStructure(int iMode, ByteString pBytes)
        {
            ReadData(iMode, pBytes);
        }

        #region Getters

        public int UniqueInstanceID
        {
            get { return m_iUniqueInstanceID; }
        }
        public ProductionStructureSpec Spec
        {
            get { return m_pProductionStructureSpec; }
        }
        public ActionQueue ActionQueue
        {
            get { return m_pActionQueue; }
        }
        public BuildingObject BuildingObject
        {
            get { return m_pBuildingObject; }
        }
        public int StructureInstanceID
        {
            get { return m_iStructureInstanceID; }
        }
        #endregion /Getters

        public virtual IMessage WriteData(int iMode)
        {
            ProductionStructureData pData = new ProductionStructureData();
            pData.UniqueInstanceID = m_iUniqueInstanceID;
            pData.StructureInstanceID = m_iStructureInstanceID;

            // Only the spec ID is stored; ReadData looks the spec up again through
            // ProductionPipelineManager.
            pData.ProductionStructureID = m_pProductionStructureSpec.ProductionStructureID;
            pData.NumQueueSlots = m_iNumQueueSlots;
            pData.ActionQueue = m_pActionQueue.WriteData(iMode);

            // Keys and values go into two separate lists in the same order, and ReadData pairs
            // them by index, so the two lists must stay the same length.
            foreach (KeyValuePair<string, int> kvp in m_dct_strResourceCode_to_iNumCompleted)
            {
                pData.ResourceCodeToNumCompletedKeys.Add(kvp.Key);
                pData.ResourceCodeToNumCompletedValues.Add(kvp.Value);
            }
            return pData;
        }

        //--------------------------------------------------
        //  Frame
        //--------------------------------------------------
        private bool m_bDisableUpdate = false;

        /// <summary>
        /// While disabled, Update returns at once: no actions are processed and neither visuals nor
        /// audio are refreshed.
        /// </summary>
        public void DisableUpdate()
        {
            m_bDisableUpdate = true;
        }

        public void EnableUpdate()
        {
            m_bDisableUpdate = false;
        }

        /// <summary>
        /// Order per frame: process actions (home world only), then refresh visuals and audio for
        /// the first started slot, then hand over a ready-to-complete action once. Visual and audio
        /// refresh still run outside the home world; only action processing is skipped there.
        /// </summary>
        public virtual void Update(float fDeltaTime)
        {
            if (m_bDisableUpdate)
                return;

            if (m_pBuildingObject != null)
            {
                // Only process productions while in the home world
                if (GameLogic.Get.IsInHomeWorld() == true)
                {
                    ProcessActions();
                }

                if (m_pBuildingObject.CanProduce() && m_pActionQueue.HasActionThatIsStarted())
                {
                    int iFirstActionThatIsStarted = m_pActionQueue.GetFirstActionThatIsStarted();

                    UpdateVisualState(GetResourceBeingProduced(iFirstActionThatIsStarted));

                    // An action that is ready but not yet collected stops the looped producing
                    // sound, even though a started action is still in the queue.
                    if (m_pActionQueue.HasActionReadyToComplete() == true)
                    {
                        UpdateAudioStateForEnd();
                    }
                    else
                    {
                        UpdateAudioState(iFirstActionThatIsStarted);
                    }
                }

                // The flag makes sure the ready handler runs only once per ready action;
                // CompleteProduction clears it for the next one.
                if (!m_bHandledActionReadyToComplete &&  ActionQueue.HasActionReadyToComplete())
                {
                    HandleActionReadyToComplete();
                }
            }
        }


        public virtual void Destroy()
        {
            // Only a loop that is actually running is removed, and it is found by the building's
            // current centre grid cell.
            if (m_bPlayingProducingAudio == true && m_iProducingAudioClipContext != -1)
            {
                AudioManager.Get.RemoveGridLocationFromWorldAudio(m_iProducingAudioClipContext, GameUtility.GetWorldObjectCenterGridPosition(m_pBuildingObject).ToV2I());
            }
        }

        public void PulseScaleProductionGoodBubble(int iBubbleIndex)
        {
            if (m_pBuildingObject != null)
            {
                List<BubbleInfo> lstProductionGoodBubbleInfos = m_pBuildingObject.GetAllProductionGoodBubbles();
                // A null list, or an index at or past the number of bubbles, does nothing.
                if (lstProductionGoodBubbleInfos != null && iBubbleIndex < lstProductionGoodBubbleInfos.Count)
                {
                    BubbleView pProductionView = lstProductionGoodBubbleInfos[iBubbleIndex].BubbleView;
                    pProductionView.PulseScale();
                }
            }
        }

        //--------------------------------------------------
        //  Events
        //--------------------------------------------------
        public virtual void UnlockNextQueueSlot()
        {
            // Counter and queue grow together; if either one is skipped, GetExpandCost and the
            // saved slot count drift away from the real queue.
            ++m_iNumQueueSlots;
            m_pActionQueue.UnlockNextQueueSlot();

            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
        }

        public virtual int GetNumQueueSlotsToDisplay()
        {
            // Shows one extra (locked) slot while expansion is still possible: with max 5 and 3
            // open it returns 4; once 5 are open it returns 5.
            if (m_pProductionStructureSpec.GetMaxQueueSlots() > m_iNumQueueSlots)
            {
                return m_iNumQueueSlots + 1;
            }
            return m_iNumQueueSlots;
        }

        /// <summary>
        /// Works out the next expansion price from the total extra slots opened across every
        /// structure of this spec, including this one, and reports through bIsFree whether that
        /// purchase falls within the spec's free slots.
        /// </summary>
        public virtual ResourceCollection GetExpandCost(out bool bIsFree)
        {
            // Calculate how many extra slots have been opened in the building (so we know how much it is allowed to be upgraded - the max it
            // should be upgraded is equal to the number of extra slots already opened).
            // That way if a new building is placed, it will always start the process of expansion from slot 1 (s1)
            List<ProductionStructure> lstAllSameProductionBuildingStructures = ProductionStructureManager.Get.GetProductionStructures(Spec.ProductionStructureID);

            int iNumExtraSlotsOpenedInBuilding = 0;

            // Example: starting slots 2, with one structure at 3 slots and another at 4, gives 1 +
            // 2 = 3 extra slots.
            foreach (ProductionStructure pProductionStructure in lstAllSameProductionBuildingStructures)
            {
                iNumExtraSlotsOpenedInBuilding += (pProductionStructure.m_iNumQueueSlots - Spec.GetStartingQueueSlots());
            }

            // Cost = first cost + (Cost increment * Number of extra slots)
            ResourceCollection pCost = new ResourceCollection(Spec.GetFirstExpandCost());
            if (Spec.GetExpandCostIncrement() != null)
            {
                ResourceCollection pCostIncrement = new ResourceCollection(Spec.GetExpandCostIncrement());
                pCostIncrement.MultiplyResourceCountsByFactor(iNumExtraSlotsOpenedInBuilding, RoundType.FartherFromZero);
                // Continuing the example: a first cost of 100 and an increment of 20 give 100 + 20
                // × 3 = 160.
                pCost.AddResourceCollection(pCostIncrement);
            }

            // Cost is then multiplied by (1 + fPercentageIncrease) ^ iNumExtraSlotsOpenedInBuilding
            if (Spec.GetExpandCostPercentageIncrease() > 0)
            {
                // With a 0.1 increase and 3 extra slots, the factor is 1.1³ = 1.331, so 160
                // becomes about 213 after rounding.
                float fCostFactor = Mathf.Pow(1 + Spec.GetExpandCostPercentageIncrease(), iNumExtraSlotsOpenedInBuilding);
                pCost.MultiplyResourceCountsByFactor(fCostFactor, RoundType.FartherFromZero);
            }

            // With 1 free slot, the purchase is free only while no extra slots exist yet (1 > 0);
            // after that it is paid (1 > 1 is false).
            bIsFree = Spec.GetNumFreeSlots() > iNumExtraSlotsOpenedInBuilding;

            return pCost;
        }

        public virtual bool AvailableToQueue()
        {
            // GetNextAvailableQueueSlot signals "no free slot" with -1.
            int iIndex = m_pActionQueue.GetNextAvailableQueueSlot();
            return iIndex != -1;
        }

        /// <summary>
        /// iGoodIndex indexes the spec's GoodSpecs list, and iQueueIndex picks the target slot. The
        /// action is placed and saved first, then ProcessActions is given the slot index so the
        /// queue can react to the just-queued action before notifications and audio.
        /// </summary>
        public virtual void QueueGood(int iGoodIndex, int iQueueIndex, bool bCreateLocalNotification = true)
        {
            ProductionGoodSpec pProductionGoodSpec = m_pProductionStructureSpec.GoodSpecs[iGoodIndex];

            // Queue the good
            m_pActionQueue.GetQueueSlot(iQueueIndex).SetAction(new ProductionAction(pProductionGoodSpec));
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);

            EventHandler.Get.Notify_ProductionGoodQueued(this, pProductionGoodSpec.ID);
            ProcessActions(iQueueIndex);

            // The local "good ready" notification is scheduled only when no action in the queue is
            // already waiting to be completed.
            if (bCreateLocalNotification && !ActionQueue.HasActionReadyToComplete()) {
                LocalNotification_GoodReady(iQueueIndex);
            }
            
            if (ProductionStructureManager.Get.CanPlayProductionAudio())
            {
                int iAudioClipContext = AudioManager.Get.GetAudioClipContext(pProductionGoodSpec.AudioClipContextOnQueue);
                // A context of -1 means the good has no queue sound configured, so nothing plays.
                if (iAudioClipContext != -1)
                {
                    AudioManager.Get.PlayAudio(iAudioClipContext);
                }
            }
        }

        public virtual void SetBuildingPostRestore(BuildingObject pBuildingObject)
        {
            m_pBuildingObject = pBuildingObject;

            // Single-slot structures reschedule the ready notification for slot 0 as soon as their
            // building is attached after a restore.
            if (Spec.IsSingleSlotProduction()) {
                LocalNotification_GoodReady(0);
            }
        }

        /// <summary>
        /// Hook that RemoveFinishedAction calls before the finished action leaves its slot, so an
        /// override can still read that slot.
        /// </summary>
        public virtual void GoodFinished(int iQueueIndex)
        {
        }

        public virtual void RemoveQueueSlot(int iQueueIndex)
        {
            // Mirror of UnlockNextQueueSlot: the queue slot and the counter shrink together, then
            // the queue is saved.
            m_pActionQueue.RemoveSlot(iQueueIndex);
            --m_iNumQueueSlots;
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
        }

        public void CompleteProduction(int iIndex)
        {
            // GetResourceBeingProduced must run before RemoveFinishedAction, because it reads the
            // slot's action and caches the resource code. Later steps use that cached field, since
            // the slot no longer holds the action.
            ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(GetResourceBeingProduced(iIndex));

            Extensions_Containers.TryGetValueOrInsertAndReturnNew(m_dct_strResourceCode_to_iNumCompleted, m_strResourceBeingProduced);
            // The dictionary indexer throws if the key is absent, so the entry has to exist before
            // this increment.
            m_dct_strResourceCode_to_iNumCompleted[m_strResourceBeingProduced]++;

            RemoveFinishedAction(iIndex);

            m_bHandledActionReadyToComplete = false;

            // Visuals and the producing loop end only when no other slot is still producing.
            if (ActionQueue.HasActionThatIsStarted() == false)
            {
                UpdateVisualStateForEndProduction(m_strResourceBeingProduced);
                UpdateAudioStateForEnd();
            }

            if (ProductionStructureManager.Get.CanPlayProductionAudio())
            {
                int iAudioClipContext = AudioManager.Get.GetAudioClipContext(pProductionGoodSpec.AudioClipContextCompleted);
                if (iAudioClipContext != -1)
                {
                    AudioManager.Get.PlayAudio(iAudioClipContext);
                }
            }
            EventHandler.Get.Notify_ProductionGoodFinished(this, m_strResourceBeingProduced);

            // Clears the cache so the next lookup reads the slot again, then gives the queue a
            // chance to start or finish the next action.
            m_strResourceBeingProduced = null;

            ProcessActions();
        }

        public ResourceCollection GetCompletionReward(int iQueueSlotIndex)
        {
            return m_pActionQueue.GetQueueSlot(iQueueSlotIndex).QueueableAction.GetQueueableActionInfo().Reward;
        }

        /// <summary>
        /// Both branches return the same hurry cost from the good spec. Only bIsFree differs, and
        /// TryHurryProduction uses it to zero the "hc" count.
        /// </summary>
        public ResourceCollection GetHurryCost(int iQueueIndex, out bool bIsFree)
        {
            string strResource = GetResourceBeingProduced(iQueueIndex);

            if (IsResourceFreeToHurry(strResource))
            {
                bIsFree = true;
                return ProductionPipelineManager.Get.GetProductionGoodSpec(strResource).GetHurryCost(GetTimeToFinishProducing(iQueueIndex));
            }
            bIsFree = false;
            return ProductionPipelineManager.Get.GetProductionGoodSpec(strResource).GetHurryCost(GetTimeToFinishProducing(iQueueIndex));
        }

        public int GetTimeToFinishProducing(int iQueueIndex)
        {
            int iMoment = ActionQueue.GetQueueSlot(iQueueIndex).QueueableAction.GetQueueableActionInfo().MomentOfCompletion;
            // Converts the slot's absolute completion moment into time remaining using
            // TimeManager.
            return TimeManager.Get.GetTimeUntilMoment(iMoment);
        }

        public int GetMomentOfProductionCompletion(int iQueueIndex)
        {
            return ActionQueue.GetQueueSlot(iQueueIndex).QueueableAction.GetQueueableActionInfo().MomentOfCompletion;
        }

        public string GetResourceBeingProduced(int iQueueIndex)
        {
            // The cached code is reused only when the given slot holds no action.
            ActionQueueSlot pSlot = ActionQueue.GetQueueSlot(iQueueIndex);
            if (m_strResourceBeingProduced == null || pSlot.QueueableAction != null)
            {
                ResourceCollection pResources = pSlot.QueueableAction.GetQueueableActionInfo().Reward;
                m_strResourceBeingProduced = GameUtility.GetSingleProducedResourceFromRewards(pResources);
            }
            return m_strResourceBeingProduced;
        }

        public bool TryHurryProduction(int iQueueIndex)
        {
            //Get the hurry cost
            bool bIsFree = false;
            // When the hurry is free, only the "hc" entry is set to 0; any other resources in the
            // cost are still charged.
            ResourceCollection pHurryCost = new ResourceCollection(GetHurryCost(iQueueIndex, out bIsFree));
            if(bIsFree)
            {
                pHurryCost.SetResourceCount("hc", 0);
            }

            //Make sure the player has enough resources.
            if(ResourceManager.Get.CanAffordTransaction(pHurryCost))
            {
                //If so:
                //Hurry the item in the queue slot
                ActionQueue.HurryQueueSlot(iQueueIndex);

                Vector2 v2GridPosition = BuildingObject.GridLocation.ToV2();

                //Deduct the resources.
                ResourceManager.Get.ApplyTransaction(pHurryCost, false);
                
                //Create doobers for the player
                DooberTransactionManager.DooberTransactionCreationSpec pDooberTransactionCreationSpec = new DooberTransactionManager.DooberTransactionCreationSpec(
                    pHurryCost,
                    v2GridPosition,
                    0.3f,
                    "Upgrade Doober End",
                    "Upgrade Doober Shadow",
                    "SpentHC_Grid",
                    DooberTransaction.DooberPositionType.Grid
                    );
                DooberTransactionManager.Get.CreateDooberTransaction(pDooberTransactionCreationSpec);

                //Save resources
                GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Resources);
                //Save queue for sure, since it was hurried.
                GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);

                LogEvent_RushedProduction(pHurryCost, GetResourceBeingProduced(iQueueIndex));

                LocalNotification_CancelGoodReady(GetResourceBeingProduced(iQueueIndex));
                // Single-slot structures reschedule the ready notification right away, since the
                // hurried good is now done.
                if(Spec.IsSingleSlotProduction()) {
                    LocalNotification_GoodReady(iQueueIndex);
                }

                AudioManager.Get.PlayAudio(AudioClipContexts.Get.Hurry_General);
                return true;
            }
            else if (FeaturesManager.Get.IsFeatureEnabled("IAP"))
            {
                // When the player can't afford the hurry and the IAP feature is on, the store
                // opens for the first resource code in the cost; the method still returns false.
                Menu_ResourceStore.Get.Create(new List<string>(pHurryCost.GetResourceCodes())[0], "Rush", "Production", false);
            }
            return false;
        }

        public virtual void Notify_Built()
        {
        }

        public ActionQueueSlot GetQueueSlot(int iQueueIndex)
        {
            return m_pActionQueue.GetQueueSlot(iQueueIndex);
        }

        /// <summary>
        /// The loop is tied to a grid position, so it is removed when relocation begins and
        /// restarted at the building's current centre when relocation is cancelled or completed.
        /// </summary>
        public void Notify_RelocationBegan()
        {
            if (m_bPlayingProducingAudio == true && m_iProducingAudioClipContext != -1)
            {
                AudioManager.Get.RemoveGridLocationFromWorldAudio(m_iProducingAudioClipContext, GameUtility.GetWorldObjectCenterGridPosition(m_pBuildingObject).ToV2I());
            }
        }
        public void Notify_RelocationCanceled()
        {
            if (m_bPlayingProducingAudio == true && m_iProducingAudioClipContext != -1)
            {
                AudioManager.Get.PlayLoopedWorldAudio(m_iProducingAudioClipContext, "ProductionStructure_Producing", GameUtility.GetWorldObjectCenterGridPosition(m_pBuildingObject).ToV2I());
            }
        }
        public void Notify_Relocated()
        {
            if (m_bPlayingProducingAudio == true && m_iProducingAudioClipContext != -1)
            {
                AudioManager.Get.PlayLoopedWorldAudio(m_iProducingAudioClipContext, "ProductionStructure_Producing", GameUtility.GetWorldObjectCenterGridPosition(m_pBuildingObject).ToV2I());
            }
        }

        //--------------------------------------------------
        //  Logging
        //--------------------------------------------------
        public virtual void LogEvent_ExpandedQueueSlots(ResourceCollection pCost)
        {
        }

        //--------------------------------------------------
        //  Read/Write
        //--------------------------------------------------
        protected virtual void ReadData(int iMode, ByteString pBytes)
        {
            ProductionStructureData pData = new ProductionStructureData();
            pData.MergeFrom(pBytes);

            m_iUniqueInstanceID = pData.UniqueInstanceID;
            m_iStructureInstanceID = pData.StructureInstanceID;

            m_pProductionStructureSpec = ProductionPipelineManager.Get.GetProductionStructureSpec(pData.ProductionStructureID);
            m_iNumQueueSlots = pData.NumQueueSlots;
            // The queue rebuilds itself from its own saved data, so the slot count and parallel
            // flag come from the save rather than from the spec.
            m_pActionQueue = new ActionQueue(iMode, pData.ActionQueue);

            // Rebuild dictionary 
            for (int i = 0; i < pData.ResourceCodeToNumCompletedKeys.Count; ++i)
            {
                string strResourceCode = pData.ResourceCodeToNumCompletedKeys[i];
                int iNumCompleted = pData.ResourceCodeToNumCompletedValues[i];
                // Dictionary.Add throws if the saved keys contain a duplicate resource code.
                m_dct_strResourceCode_to_iNumCompleted.Add(strResourceCode, iNumCompleted);
            }
        }
        protected virtual void RemoveFinishedAction(int iQueueSlotIndex)
        {
            // The hook runs first, while the slot still holds the finished action.
            GoodFinished(iQueueSlotIndex);
            m_pActionQueue.RemoveFinishedActionFromQueueSlot(iQueueSlotIndex);
        }


        protected virtual bool IsResourceFreeToHurry(string strResource)
        {
            // Builds the action-tracker key; for example, structure "Bakery" and resource "bread"
            // give "ProductionComplete_Bakery_bread".
            StringBuilder strBuilder = new StringBuilder("ProductionComplete_<STRUCTURE>_<RESOURCE>");
            strBuilder = strBuilder.Replace("<STRUCTURE>", Spec.ProductionStructureID);
            strBuilder = strBuilder.Replace("<RESOURCE>", strResource);

            long lngNumberOfTimesActionHasOccurred = ActionTracker_WB.Get.GetNumberOfTimesActionHasOccurred(strBuilder.ToString(), false);

            // Hurrying is free while the tracked count is below the per-resource tuning value;
            // with a value of 2, counts 0 and 1 are free and 2 is not.
            return (lngNumberOfTimesActionHasOccurred < JSONData.Get.Tuning_WB.NumProductionStructureActionsFreeToHurry.TryGetValueOrReturnDefault(strResource));
        }

        protected virtual void UpdateVisualState(String strResourceBeingProduced) { }
        protected virtual void UpdateVisualStateForEndProduction(String strResourceProduced) { }

        protected virtual void HandleActionReadyToComplete()
        {
            // An override that does not call this base leaves the flag false, so Update calls the
            // handler again every frame.
            m_bHandledActionReadyToComplete = true;
        }

        protected int GetTotalDurationToProduce(int iQueueIndex)
        {
           return ActionQueue.GetQueueSlot(iQueueIndex).QueueableAction.GetQueueableActionInfo().TotalDuration;
        }

        protected virtual void LogEvent_RushedProduction(ResourceCollection pCost, string strResourceRushed)
        {
        }


        protected virtual void LocalNotification_GoodReady(int iQueueIndex) {
        }
        protected virtual void LocalNotification_CancelGoodReady(string strGoodID) {
        }

        //--------------------------------------------------
        //  Action Processing
        //--------------------------------------------------
        private void ProcessActions(int iQueueSlotIndexJustQueued = -1)
        {
            // The queue returns the index of an action it completed, or -1 if none.
            int iIndexActionCompleted = m_pActionQueue.ProcessActions(iQueueSlotIndexJustQueued);

            // Only multi-slot structures complete here automatically. Single-slot structures get
            // no bubble and no CompleteProduction call from this path.
            if (iIndexActionCompleted != -1 && Spec.IsSingleSlotProduction() == false)
            {
                List<BubbleInfo> lstProductionGoodBubbleInfos = m_pBuildingObject.GetAllProductionGoodBubbles();
                // The reward is read before CompleteProduction, because completion removes the
                // action from the slot.
                ResourceCollection pReward = GetCompletionReward(iIndexActionCompleted);

                // Create bubble
                BubbleInfo pProductionGoodBubbleInfo = BubbleFactory.Get.CreateBubble_ProductionGood(m_pBuildingObject, pReward, lstProductionGoodBubbleInfos == null ? 0: lstProductionGoodBubbleInfos.Count);
                m_pBuildingObject.AddBubble(pProductionGoodBubbleInfo);
                // CompleteProduction calls ProcessActions again, so several finished actions are
                // handled one at a time until the queue returns -1.
                CompleteProduction(iIndexActionCompleted);
            }
        }

        private void UpdateAudioState(int iFirstActionIndex)
        {
            ProductionAction pAction = m_pActionQueue.GetQueueSlot(iFirstActionIndex).QueueableAction as ProductionAction;
            ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(pAction.ProductionGoodSpecID);

            int iAudioClipContext = AudioManager.Get.GetAudioClipContext(pProductionGoodSpec.AudioClipContextProducing);

            // Three cases: if nothing is playing, start the good's loop; if a different good's
            // loop is playing, swap it; if the same loop is playing, leave it alone. Any -1
            // context is skipped.
            if (m_bPlayingProducingAudio == false)
            {
                m_bPlayingProducingAudio = true;
                m_iProducingAudioClipContext = iAudioClipContext;
                if (m_iProducingAudioClipContext != -1)
                {
                    AudioManager.Get.PlayLoopedWorldAudio(m_iProducingAudioClipContext, "ProductionStructure_Producing", GameUtility.GetWorldObjectCenterGridPosition(m_pBuildingObject).ToV2I());
                }
            }
            else if (m_iProducingAudioClipContext != iAudioClipContext)
            {
                if (m_iProducingAudioClipContext != -1)
                {
                    AudioManager.Get.RemoveGridLocationFromWorldAudio(m_iProducingAudioClipContext, GameUtility.GetWorldObjectCenterGridPosition(m_pBuildingObject).ToV2I(), true);
                }
                m_iProducingAudioClipContext = iAudioClipContext;
                if (m_iProducingAudioClipContext != -1)
                {
                    AudioManager.Get.PlayLoopedWorldAudio(m_iProducingAudioClipContext, "ProductionStructure_Producing", GameUtility.GetWorldObjectCenterGridPosition(m_pBuildingObject).ToV2I());
                }
            }
            // The idle proximity sound is turned off on every call while a good is producing, and
            // turned back on by UpdateAudioStateForEnd.
            m_pBuildingObject.TurnOffAudio_IdleProximity();
        }

        private void UpdateAudioStateForEnd()
        {
            if (m_bPlayingProducingAudio == true)
            {
                m_bPlayingProducingAudio = false;
                // The context resets to -1 only after a real loop has been removed; the idle
                // proximity sound is turned back on every time.
                if (m_iProducingAudioClipContext != -1)
                {
                    AudioManager.Get.RemoveGridLocationFromWorldAudio(m_iProducingAudioClipContext, GameUtility.GetWorldObjectCenterGridPosition(m_pBuildingObject).ToV2I(), true);
                    m_iProducingAudioClipContext = -1;
                }
            }
            m_pBuildingObject.TurnOnAudio_IdleProximity();
        }
    }
}
