/*
 * Keeps every production structure in a map sorted by unique instance ID and in a second index
 * grouped by spec ID, and hands out new IDs from a counter. Structures come in through
 * CreateNewProductionStructure, RecreateProductionStructure or ReadFromRestoreCode. They leave
 * through RemoveProductionStructure, PostRestore or Destroy, and each of these paths updates both
 * indices. Update ticks every structure each frame and runs a pulse that moves through good bubble
 * indices in step across structures. Cycling between structures in a view works by position in the
 * sorted ID order, held in one index that the open, next and previous calls all share.
 */
using Google.Protobuf;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
    public class ProductionStructureManager : GameComponent
    {
        //////////////////////////////////////////////////////////////
        //// DECLARATIONS ////
        //////////////////////////////////////////////////////////////

        // instance
        private static ProductionStructureManager s_instance;

        // production structures
        private SortedDictionary<int, ProductionStructure> m_dct_iUniqueID_to_pProductionStructure = new SortedDictionary<int, ProductionStructure>();
        /// <summary>
        /// Next ID to hand out. CreateProductionStructure reads this field as the new structure's
        /// ID, so it must hold the intended ID while that method runs. It is saved and restored
        /// along with the structures.
        /// </summary>
        private int m_iNextUniqueID;
        /// <summary>
        /// Second index over the same structures, keyed by spec ID; every add to or removal from
        /// the ID map is mirrored here.
        /// </summary>
        private Dictionary<string, List<ProductionStructure>> m_dct_strProductionStructureID_to_lst_pProductionStructures = new Dictionary<string, List<ProductionStructure>>();

        // cycling among available production structures
        private int m_iProductionStructureCycleViewIndex;

        // pulsing bubble effect
        private float m_fGoodBubblePulseScaleTimer;

        //////////////////////////////////////////////////////////////
        //// INSTANCE ////
        //////////////////////////////////////////////////////////////
        public static ProductionStructureManager Get { get { return s_instance; } }

        //////////////////////////////////////////////////////////////
        //// CONSTRUCTORS ////
        //////////////////////////////////////////////////////////////
        public ProductionStructureManager()
        {
            // Each construction replaces the static instance, so Get returns the manager
            // constructed most recently.
            s_instance = this;
        }

        /// <summary>
        /// The finalizer clears the static reference when this object is collected, unless a
        /// newer instance has already replaced it.
        /// </summary>
        ~ProductionStructureManager()
        {
            // remove static references
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //////////////////////////////////////////////////////////////
        //// ACCESSORS ////
        //////////////////////////////////////////////////////////////
        protected int NextUniqueID { get { return m_iNextUniqueID; } }

        //////////////////////////////////////////////////////////////
        //// MUTATORS ////
        //////////////////////////////////////////////////////////////
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // pMessage is expected to be a QueueableActionsContextData; any other type gives null
            // here and the final assignment throws.
            QueueableActionsContextData queueableActionsContextData = pMessage as QueueableActionsContextData;

            ProductionStructureManagerData productionStructureManagerData = new ProductionStructureManagerData();

            productionStructureManagerData.NextUniqueID = m_iNextUniqueID;

            // The sorted map is walked in ascending ID order, so StructureIDs and
            // ProductionStructures come out as parallel lists. Entry i of each describes the same
            // structure, which ReadFromRestoreCode relies on.
            foreach (KeyValuePair<int, ProductionStructure> productionStructure in m_dct_iUniqueID_to_pProductionStructure)
            {
                productionStructureManagerData.StructureIDs.Add(productionStructure.Value.Spec.ProductionStructureID);
                productionStructureManagerData.ProductionStructures.Add(productionStructure.Value.WriteData(iMode).ToByteString());
            }

            // Subclasses can add their own data through this hook; the base version returns null
            // and DerivedData stays unset.
            IMessage message = WriteDerivedData(iMode);

            if (message != null)
            {
                productionStructureManagerData.DerivedData = message.ToByteString();
            }

            queueableActionsContextData.ProductionStructureManagerData = productionStructureManagerData.ToByteString();
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            QueueableActionsContextData queueableActionsContextData = pMessage as QueueableActionsContextData;

            ProductionStructureManagerData productionStructureManagerData = new ProductionStructureManagerData();

            // Entries are added to whatever the indices already hold, so this expects an empty
            // manager; an ID already present makes the dictionary Add below throw.
            productionStructureManagerData.MergeFrom(queueableActionsContextData.ProductionStructureManagerData);

            // The counter is restored as saved, not recomputed from the loaded IDs.
            m_iNextUniqueID = productionStructureManagerData.NextUniqueID;

            for (int i = 0; i < productionStructureManagerData.ProductionStructures.Count; i++)
            {
                // Read by the same index as ProductionStructures, so the two saved lists must be
                // the same length.
                string strProductionStructureID = productionStructureManagerData.StructureIDs[i];

                ProductionStructure pProductionStructure = null;

                bool success = false;

                try
                {
                    // Each structure is rebuilt from its own bytes inside a try, so one bad entry
                    // is logged and skipped while the rest still load.
                    pProductionStructure = CreateProductionStructure(iMode, productionStructureManagerData.ProductionStructures[i], strProductionStructureID);
                    success = true;
                }
                catch (Exception e)
                {
                    // The bytes are parsed a second time only to report the entry's unique
                    // instance ID in the log.
                    ProductionStructureData productionStructureData = new ProductionStructureData();
                    productionStructureData.MergeFrom(productionStructureManagerData.ProductionStructures[i]);
                    success = false;
                    Debug.LogError(string.Format("Error \"{0}\" with production unique instance {1} and ID {2}\n{3}", e.Message, productionStructureData.UniqueInstanceID.ToString(), strProductionStructureID, e.StackTrace));
                }

                if (success)
                {
                    // Keyed by the ID stored in the structure's own data, so saved IDs stay the
                    // same after a save and load.
                    m_dct_iUniqueID_to_pProductionStructure.Add(pProductionStructure.UniqueInstanceID, pProductionStructure);
                    m_dct_strProductionStructureID_to_lst_pProductionStructures.TryGetValueOrInsertAndReturnNew(strProductionStructureID).Add(pProductionStructure);
                }
            }

            // Runs after all structures are in place, so an override can look them up.
            ReadDerivedData(iMode, productionStructureManagerData.DerivedData);
        }

        public virtual void PostRestore()
        {
            // Copied first because RemoveProductionStructure removes from the sorted map, and
            // changing that map while enumerating it would throw.
            List<ProductionStructure> lst_pProductionStructures = new List<ProductionStructure>(m_dct_iUniqueID_to_pProductionStructure.Values);

            for (int i = 0; i < lst_pProductionStructures.Count; ++i)
            {
                // Restored structures that ended up with no building object are destroyed and
                // dropped from both indices.
                if (lst_pProductionStructures[i].BuildingObject == null)
                {
                    RemoveProductionStructure(lst_pProductionStructures[i].UniqueInstanceID);
                }
            }
        }

        public virtual void Destroy()
        {
            StopAllTrackedCoroutines();
            // Both indices are emptied; the ID counter and the cycle index are left as they are.
            m_dct_iUniqueID_to_pProductionStructure.Clear();
            m_dct_strProductionStructureID_to_lst_pProductionStructures.Clear();
        }

        public override void Update(float fDeltaTime)
        {
            // update all structures
            if (m_dct_iUniqueID_to_pProductionStructure.Count > 0)
            {
                float fDelayBetweenGoods = JSONData.Get.Tuning_WB.ProductionGoodBubbles.Pulse.DelayBetweenGoods;
                float fPeriod = JSONData.Get.Tuning_WB.ProductionGoodBubbles.Pulse.Period;

                // Reduces the running timer to its position inside the current period and maps
                // that position to a good index; for non-negative values the int cast acts as
                // floor. Example: with Period 2, DelayBetweenGoods 0.5 and timer 4.9, the phase is
                // 0.9 and the index is 1.
                float fPreviousPhasedPulseScaleTimer = m_fGoodBubblePulseScaleTimer - fPeriod * (int)(m_fGoodBubblePulseScaleTimer / fPeriod);
                int iPreviousGoodIndex = (int)(fPreviousPhasedPulseScaleTimer / fDelayBetweenGoods);
                // Advancing the timer between the two readings gives the range of indices crossed
                // this frame. Example: phase 0.4 (index 0) plus 0.7 gives 1.1 (index 2), so
                // indices 1 and 2 pulse.
                m_fGoodBubblePulseScaleTimer += fDeltaTime;
                float fCurrPhasedPulseScaleTimer = m_fGoodBubblePulseScaleTimer - fPeriod * (int)(m_fGoodBubblePulseScaleTimer / fPeriod);
                int iCurrGoodIndex = (int)(fCurrPhasedPulseScaleTimer / fDelayBetweenGoods);

                // A smaller current index means the timer wrapped into a new period, and resetting
                // to -1 makes the loop start at index 0. Example: phase 1.9 (index 3) plus 0.2
                // gives phase 0.1 (index 0), so only index 0 pulses.
                if (iPreviousGoodIndex > iCurrGoodIndex)
                {
                    iPreviousGoodIndex = -1;
                }

                // Read once per frame. Outside the home world, structures still update but no
                // bubbles pulse.
                bool bInHomeWorld = GameLogic.Get.IsInHomeWorld();

                foreach (KeyValuePair<int, ProductionStructure> kvpProductionStructure in m_dct_iUniqueID_to_pProductionStructure)
                {
                    kvpProductionStructure.Value.Update(fDeltaTime);

                    // Single-slot structures never pulse, the same filter that keeps them out of
                    // cycling.
                    if (bInHomeWorld && !kvpProductionStructure.Value.Spec.IsSingleSlotProduction())
                    {
                        // Every structure pulses the same indices, so bubbles with the same index
                        // pulse together across structures.
                        for (int i = iPreviousGoodIndex + 1; i <= iCurrGoodIndex; ++i)
                        {
                            kvpProductionStructure.Value.PulseScaleProductionGoodBubble(i);
                        }
                    }
                }
            }
        }

        // creates a new production structure, used when a production structure is built
        public int CreateNewProductionStructure(BuildingObject pBuildingObject, string strProductionStructureID)
        {
            // The structure receives m_iNextUniqueID as its ID and is stored under that same key,
            // and only then is the counter advanced. Incrementing earlier would put the key and
            // the structure's ID out of step.
            ProductionStructure pProductionStructure = CreateProductionStructure(pBuildingObject, strProductionStructureID);
            m_dct_iUniqueID_to_pProductionStructure.Add(m_iNextUniqueID, pProductionStructure);
            ++m_iNextUniqueID;
            m_dct_strProductionStructureID_to_lst_pProductionStructures.TryGetValueOrInsertAndReturnNew(strProductionStructureID).Add(pProductionStructure);
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
            return pProductionStructure.UniqueInstanceID;
        }

        // recreates a production structure, used after the game is loaded
        public void RecreateProductionStructure(BuildingObject pBuildingObject, string strProductionStructureID, int iUniqueID)
        {
            // CreateProductionStructure takes its ID from m_iNextUniqueID rather than from a
            // parameter, so the counter is swapped to the caller's ID for that one call and then
            // put back.
            int iSavedNextUniqueID = m_iNextUniqueID;
            m_iNextUniqueID = iUniqueID;
            ProductionStructure pProductionStructure = CreateProductionStructure(pBuildingObject, strProductionStructureID);
            m_iNextUniqueID = iSavedNextUniqueID;
            // The caller's ID is used and m_iNextUniqueID is left as it was; the structure is
            // built with the caller's ID as its ID.
            m_dct_iUniqueID_to_pProductionStructure.Add(iUniqueID, pProductionStructure);
            m_dct_strProductionStructureID_to_lst_pProductionStructures.TryGetValueOrInsertAndReturnNew(strProductionStructureID).Add(pProductionStructure);
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
        }

        // checks to see if the given object is a registered production structure
        public bool IsProductionStructure(int iUniqueID)
        {
            return m_dct_iUniqueID_to_pProductionStructure.ContainsKey(iUniqueID);
        }

        // gets the production structure that corresponds to the given object
        public ProductionStructure GetProductionStructure(int iUniqueID)
        {
            ProductionStructure pProductionStructure;

            if (m_dct_iUniqueID_to_pProductionStructure.TryGetValue(iUniqueID, out pProductionStructure))
            {
                return pProductionStructure;
            }

            return null;
        }

        public List<ProductionStructure> GetProductionStructures(string strProductionStructureID)
        {
            return m_dct_strProductionStructureID_to_lst_pProductionStructures.TryGetValueOrInsertAndReturnNew(strProductionStructureID);
        }

        // keep pointer to particular index so we know where to cycle from if user opens and closes the panel
        public void Notify_OpenedNewViewOfProductionStructure(BuildingObject pBuildingObject)
        {
            // The dictionary indexer throws if the building's structure is not registered.
            ProductionStructure pProductionStructure = m_dct_iUniqueID_to_pProductionStructure[pBuildingObject.UniqueProductionStructureInstanceID];
            int iIndex = 0;
            // Linear scan that turns the ID into a position in the sorted order. Example: with
            // keys 3, 7 and 12, the structure under key 7 gives index 1.
            foreach (KeyValuePair<int, ProductionStructure> kvp in m_dct_iUniqueID_to_pProductionStructure)
            {
                if (kvp.Value == pProductionStructure)
                {
                    // Stores the position in the sorted order, which the Next and Previous methods
                    // use as well.
                    m_iProductionStructureCycleViewIndex = iIndex;
                    return;
                }
                ++iIndex;
            }
        }

        // if user taps nav square, try to find the next production structure in the list and return it
        public BuildingObject GetNextProductionStructure()
        {
            // The values list is in ascending ID order, the same order
            // Notify_OpenedNewViewOfProductionStructure counted positions in.
            List<ProductionStructure> lst_pProductionStructures = new List<ProductionStructure>(m_dct_iUniqueID_to_pProductionStructure.Values);

            // Steps forward with wrap-around until a cycleable structure is found. At least one
            // must exist or the loop never ends, and an empty map makes the first list access
            // throw. Example: with three structures and index 2, the step goes to 3 and wraps to
            // 0.
            do
            {
                ++m_iProductionStructureCycleViewIndex;

                if (m_iProductionStructureCycleViewIndex >= m_dct_iUniqueID_to_pProductionStructure.Count)
                {
                    m_iProductionStructureCycleViewIndex = 0;
                }
            } while (!IsProductionStructureValidForCycling(lst_pProductionStructures[m_iProductionStructureCycleViewIndex]));

            // Picks by position in the sorted key order, as the loop condition above does.
            return lst_pProductionStructures[m_iProductionStructureCycleViewIndex].BuildingObject;
        }

        // if user taps nav square, try to find the previous production structure in the list and return it
        public BuildingObject GetPreviousProductionStructure()
        {
            List<ProductionStructure> lst_pProductionStructures = new List<ProductionStructure>(m_dct_iUniqueID_to_pProductionStructure.Values);

            // Mirror of the forward search. It steps back, wrapping from -1 to the last position,
            // and needs at least one cycleable structure in the same way.
            do
            {
                --m_iProductionStructureCycleViewIndex;
                if (m_iProductionStructureCycleViewIndex < 0)
                {
                    m_iProductionStructureCycleViewIndex = m_dct_iUniqueID_to_pProductionStructure.Count - 1;
                }
            } while (!IsProductionStructureValidForCycling(lst_pProductionStructures[m_iProductionStructureCycleViewIndex]));

            return lst_pProductionStructures[m_iProductionStructureCycleViewIndex].BuildingObject;
        }

        // check if there are at least two production structures in the list so we can handle proper showing/hiding logic of the nav squares
        public bool AreThereAtLeastTwoCycleableProductionStructures()
        {
            int numStructures = 0;
            // Returns as soon as a second cycleable structure is found rather than counting them
            // all.
            foreach (KeyValuePair<int, ProductionStructure> kvp in m_dct_iUniqueID_to_pProductionStructure)
            {
                if (IsProductionStructureValidForCycling(kvp.Value))
                {
                    ++numStructures;

                    if (numStructures >= 2)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // Notifies the production structure that it is built.
        public void Notify_ProductionStructureBuilt(BuildingObject pBuildingObject)
        {
            // The building's structure is expected to be registered before this is called.
            ProductionStructure pProductionStructure = m_dct_iUniqueID_to_pProductionStructure.TryGetValueOrReturnDefault(pBuildingObject.UniqueProductionStructureInstanceID);
            pProductionStructure.Notify_Built();
        }

        public virtual bool CanPlayProductionAudio()
        {
            // The base version always allows production audio; subclasses can override it.
            return true;
        }

        // remove
        public virtual void RemoveProductionStructure(int iUniqueID)
        {
            ProductionStructure pProdStructure;
            // Unknown IDs are ignored. A found structure is destroyed, then removed from the ID
            // map and from its spec ID list.
            if (m_dct_iUniqueID_to_pProductionStructure.TryGetValue(iUniqueID, out pProdStructure))
            {
                pProdStructure.Destroy();
                m_dct_iUniqueID_to_pProductionStructure.Remove(iUniqueID);
                m_dct_strProductionStructureID_to_lst_pProductionStructures[pProdStructure.Spec.ProductionStructureID].Remove(pProdStructure);
            }
        }

        public bool CheckForLockedGoodsInQueues(int iUserLevel, bool bHurryQueueUpToAndIncludingLockedGoods)
        {
            bool bTimerWasHurried = false;

            foreach (KeyValuePair<int, ProductionStructure> kvpProdStructure in m_dct_iUniqueID_to_pProductionStructure)
            {
                // Each queue is scanned from its last slot down, so the first locked good found is
                // the one furthest back. Hurrying then covers every slot in front of it and the
                // slot itself.
                for (int queueIndex = kvpProdStructure.Value.ActionQueue.GetNumQueueSlots() - 1; queueIndex >= 0; --queueIndex)
                {
                    ProductionAction pProductionAction = kvpProdStructure.Value.GetQueueSlot(queueIndex).QueueableAction as ProductionAction;

                    if (pProductionAction != null)
                    {
                        if (pProductionAction.GetQueueableActionInfo() != null)
                        {
                            // Only unfinished actions count; slots that are ready to complete are
                            // passed over even when their good is locked.
                            if (!pProductionAction.GetQueueableActionInfo().IsReadyToComplete())
                            {
                                // A good is locked when its item level is above the given user
                                // level.
                                if (ResourceSpecManager.Get.GetResourceSpec(pProductionAction.ProductionGoodSpecID).ItemLevel > iUserLevel)
                                {
                                    if (!bHurryQueueUpToAndIncludingLockedGoods)
                                    {
                                        // In check-only mode the first locked good ends the whole
                                        // search with true.
                                        return true;
                                    }
                                    else
                                    {
                                        bTimerWasHurried = true;

                                        // Example: in a four-slot queue with a locked good in slot
                                        // 2, slots 0, 1 and 2 are hurried and slot 3 is left
                                        // alone. A save is requested once per hurried slot.
                                        for (int i = 0; i <= queueIndex; ++i)
                                        {
                                            kvpProdStructure.Value.ActionQueue.HurryQueueSlot(i);
                                            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
                                        }

                                        // Moves on to the next structure, since the front of this
                                        // queue up to the locked good has been hurried.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // True only if something was hurried; in check-only mode, reaching here means no
            // locked good was found.
            return bTimerWasHurried;
        }

        public int GetNumberOfQueueExpansions(string strProductionStructure)
        {
            int iNumQueueExpansions = 0;

            foreach (KeyValuePair<int, ProductionStructure> kvpProdStructure in m_dct_iUniqueID_to_pProductionStructure)
            {
                // Filters by the building spec's production structure value, then adds up the
                // slots beyond the spec's starting count. Example: a queue of 5 slots with 3
                // starting slots adds 2.
                if (kvpProdStructure.Value.BuildingObject.Spec.ProductionStructure == strProductionStructure)
                {
                    iNumQueueExpansions += kvpProdStructure.Value.ActionQueue.GetNumQueueSlots() - kvpProdStructure.Value.Spec.GetStartingQueueSlots();
                }
            }

            return iNumQueueExpansions;
        }

        public int GetTotalNumberOfQueueExpansions()
        {
            int iNumQueueExpansions = 0;

            foreach (KeyValuePair<int, ProductionStructure> kvpProdStructure in m_dct_iUniqueID_to_pProductionStructure)
            {
                // Same sum as above without the filter, taken over every structure.
                iNumQueueExpansions += kvpProdStructure.Value.ActionQueue.GetNumQueueSlots() - kvpProdStructure.Value.Spec.GetStartingQueueSlots();
            }

            return iNumQueueExpansions;
        }

        //////////////////////////////////////////////////////////////
        //// HELPERS ////
        //////////////////////////////////////////////////////////////
        protected virtual IMessage WriteDerivedData(int iMode)
        {
            // The base version has no extra data to save.
            return null;
        }

        protected virtual void ReadDerivedData(int iMode, ByteString pBytes)
        {
            
        }

        protected virtual ProductionStructure CreateProductionStructure(BuildingObject pBuildingObject, string strProductionStructureID)
        {
            // Passes m_iNextUniqueID as the new structure's ID, which is why both creation paths
            // set the counter before calling this.
            return new ProductionStructure(pBuildingObject, m_iNextUniqueID, ProductionPipelineManager.Get.GetProductionStructureSpec(strProductionStructureID));
        }

        protected virtual ProductionStructure CreateProductionStructure(int iMode, ByteString pBytes, string strProductionStructureID)
        {
            // Builds the structure from its saved bytes and the restore mode.
            return new ProductionStructure(iMode, pBytes);
        }

        protected virtual bool IsProductionStructureValidForCycling(ProductionStructure pStructure)
        {
            // A structure is cycleable when its building can produce and its spec is not
            // single-slot.
            return pStructure.BuildingObject.CanProduce() &&
                   !pStructure.Spec.IsSingleSlotProduction();
        }
    }

}
