/*
 * Tracks interactive decoration structures by an int instance ID and also groups them by spec ID,
 * updates each one every frame, and saves them in the QueueableActions restore data. IDs come from
 * a counter that each create advances and that is saved with the structures, so a restored world
 * keeps handing out unused IDs. On restore, ReadFromRestoreCode rebuilds both maps and PostRestore
 * then calls RestoreBuilding on each structure. Create, recreate and remove each update both maps,
 * which keeps them holding the same instances.
 */
using Google.Protobuf;
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public class InteractiveDecorationStructureManager : GameComponent
    {
        private static InteractiveDecorationStructureManager s_instance;
        /// <summary>
        /// Being sorted, the map iterates in ascending ID order, so structures are saved and
        /// updated in a stable order.
        /// </summary>
        protected SortedDictionary<int, InteractiveDecorationStructure> m_dct_iUniqueID_to_pStructure = new SortedDictionary<int, InteractiveDecorationStructure>();
        /// <summary>
        /// Lists are keyed by Spec.UniqueID and kept in insertion order; a list can stay in place,
        /// empty, after its last structure is removed.
        /// </summary>
        private Dictionary<string, List<InteractiveDecorationStructure>> m_dct_strStructureID_to_lst_pStructures = new Dictionary<string, List<InteractiveDecorationStructure>>();
        /// <summary>
        /// Never decreases, and removed IDs are not reused: creating three structures gives IDs 0,
        /// 1 and 2 and leaves the counter at 3, and after removing 1 the next create gets 3.
        /// </summary>
        private int m_iNextUniqueID = 0;
        protected int NextUniqueID { get { return m_iNextUniqueID; } }
        public InteractiveDecorationStructureManager() { s_instance = this; }
        public static InteractiveDecorationStructureManager Get { get { return s_instance; } }
        ~InteractiveDecorationStructureManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        virtual public void Initialize() { }
        /// <summary>
        /// Lean mode writes nothing; otherwise the counter and each structure's data, in ID order,
        /// are stored as bytes in the QueueableActionsContextData.
        /// </summary>
        virtual public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }
            QueueableActionsContextData pQueueableActionsContext = pMessage as QueueableActionsContextData;
            RALREVAN.WB.InteractiveDecorationStructureManagerData pData = new RALREVAN.WB.InteractiveDecorationStructureManagerData();
            pData.NextUniqueID = m_iNextUniqueID;
            foreach (KeyValuePair<int, InteractiveDecorationStructure> kvp in m_dct_iUniqueID_to_pStructure)
            {
                pData.Structures.Add(kvp.Value.WriteData());
            }
            pQueueableActionsContext.InteractiveDecorationStructureManagerData = pData.ToByteString();
        }
        /// <summary>
        /// Adds to the maps without clearing them first, so it expects them empty, and a duplicate
        /// ID throws. A structure whose ReadData returns false is skipped, while the counter is
        /// still taken from the saved value.
        /// </summary>
        virtual public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }
            QueueableActionsContextData pQueueableActionsContext = pMessage as QueueableActionsContextData;
            RALREVAN.WB.InteractiveDecorationStructureManagerData pData = new RALREVAN.WB.InteractiveDecorationStructureManagerData();
            pData.MergeFrom(pQueueableActionsContext.InteractiveDecorationStructureManagerData);
            m_iNextUniqueID = pData.NextUniqueID;
            for (int i = 0; i < pData.Structures.Count; i++)
            {
                InteractiveDecorationStructure pStructure = new InteractiveDecorationStructure();
                if (pStructure.ReadData(pData.Structures[i]))
                {
                    m_dct_iUniqueID_to_pStructure.Add(pStructure.UniqueInstanceID, pStructure);
                    m_dct_strStructureID_to_lst_pStructures.TryGetValueOrInsertAndReturnNew(pStructure.Spec.UniqueID).Add(pStructure);
                }
            }
        }
        /// <summary>
        /// Works on a copied list of structures, so the loop is not tied to the live map while
        /// RestoreBuilding runs.
        /// </summary>
        virtual public void PostRestore()
        {
            List<InteractiveDecorationStructure> lstStructures = new List<InteractiveDecorationStructure>(m_dct_iUniqueID_to_pStructure.Values);
            for (int i = 0; i < lstStructures.Count; i++)
            {
                lstStructures[i].RestoreBuilding();
            }
        }
        virtual public void CheckPersonRestore() { }
        /// <summary>
        /// The live map is enumerated, so a structure's Update must not create or remove
        /// structures.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            foreach (InteractiveDecorationStructure pStructure in m_dct_iUniqueID_to_pStructure.Values)
            {
                pStructure.Update(fDeltaTime);
            }
        }
        /// <summary>
        /// Clears both maps but neither calls Destroy nor resets the ID counter.
        /// </summary>
        public void Shutdown()
        {
            m_dct_iUniqueID_to_pStructure.Clear();
            m_dct_strStructureID_to_lst_pStructures.Clear();
        }
        /// <summary>
        /// An unknown ID is ignored. Destroy runs before the structure leaves both maps.
        /// </summary>
        public void RemoveInteractiveDecorationStructure(int iUniqueInstanceID)
        {
            InteractiveDecorationStructure pInteractiveDecorationStructure;
            if (m_dct_iUniqueID_to_pStructure.TryGetValue(iUniqueInstanceID, out pInteractiveDecorationStructure))
            {
                pInteractiveDecorationStructure.Destroy();
                m_dct_iUniqueID_to_pStructure.Remove(pInteractiveDecorationStructure.UniqueInstanceID);
                if (m_dct_strStructureID_to_lst_pStructures.ContainsKey(pInteractiveDecorationStructure.Spec.UniqueID))
                {
                    m_dct_strStructureID_to_lst_pStructures[pInteractiveDecorationStructure.Spec.UniqueID].Remove(pInteractiveDecorationStructure);
                }
            }
        }
        /// <summary>
        /// Uses the counter as the new ID, advances it only after insertion, and requests a save.
        /// </summary>
        public int CreateNewInteractiveDecorationStructure(BuildingObject pBuildingObject, string strSpecID)
        {
            InteractiveDecorationStructure pInteractiveDecorationStructure = new InteractiveDecorationStructure(pBuildingObject, m_iNextUniqueID, strSpecID);
            m_dct_iUniqueID_to_pStructure.Add(m_iNextUniqueID, pInteractiveDecorationStructure);
            m_dct_strStructureID_to_lst_pStructures.TryGetValueOrInsertAndReturnNew(pInteractiveDecorationStructure.Spec.UniqueID).Add(pInteractiveDecorationStructure);
            ++m_iNextUniqueID;
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
            return pInteractiveDecorationStructure.UniqueInstanceID;
        }
        /// <summary>
        /// Uses the caller's ID and leaves the counter alone; an ID that is already present makes
        /// Add throw.
        /// </summary>
        public void RecreateInteractiveDecorationStructure(BuildingObject pBuildingObject, string strSpecID, int iUniqueInstanceID)
        {
            InteractiveDecorationStructure pInteractiveDecorationStructure = new InteractiveDecorationStructure(pBuildingObject, iUniqueInstanceID, strSpecID);
            m_dct_iUniqueID_to_pStructure.Add(iUniqueInstanceID, pInteractiveDecorationStructure);
            m_dct_strStructureID_to_lst_pStructures.TryGetValueOrInsertAndReturnNew(pInteractiveDecorationStructure.Spec.UniqueID).Add(pInteractiveDecorationStructure);
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
        }
        public InteractiveDecorationStructure GetInteractiveDecorationStructure(int iUniqueID)
        {
            InteractiveDecorationStructure pStructure;
            if (m_dct_iUniqueID_to_pStructure.TryGetValue(iUniqueID, out pStructure))
            {
                return pStructure;
            }
            return null;
        }
        public bool IsInteractiveDecorationStructure(int iUniqueID)
        {
            return m_dct_iUniqueID_to_pStructure.ContainsKey(iUniqueID);
        }
        /// <summary>
        /// Returns the first structure in insertion order that is constructed and has an empty
        /// fulfillment slot, or null if none does. As a side effect, an unknown spec ID gets an
        /// empty list inserted.
        /// </summary>
        public InteractiveDecorationStructure GetFirstAvailableStructure(string strStructureID)
        {
            foreach (InteractiveDecorationStructure pStructure in m_dct_strStructureID_to_lst_pStructures.TryGetValueOrInsertAndReturnNew(strStructureID))
            {
                if (pStructure.BuildingObject.IsConstructed() && pStructure.NumEmptyFulfillmentSlots() > 0)
                {
                    return pStructure;
                }
            }
            return null;
        }
        public List<InteractiveDecorationStructure> GetAllStructuresWithID(string strStructureID)
        {
            return m_dct_strStructureID_to_lst_pStructures.TryGetValueOrReturnDefault(strStructureID);
        }
    }
}
