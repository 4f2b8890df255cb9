/*
 * Creates the game's production structures by their ID string and keeps direct references to the
 * special ones: the marina in a single field and the recycling lots in a list. Those references
 * are set on both creation paths, new or read from saved bytes, and dropped on removal and on
 * Destroy. A set of processed level-upgrade IDs is the manager's extra saved data, written and
 * read through the derived-data hooks.
 */
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System.Collections.Generic;

namespace Game
{
    public class ProductionStructureManager : RALREVAN.WB2D.ProductionStructureManager
    {
        private static ProductionStructureManager s_instance;

        /// <summary>
        /// Only one marina is tracked; creating another replaces the reference.
        /// </summary>
        private ProductionStructure_Marina m_pMarinaStructure;
        private HashSet<int> m_set_iLevelUpgradesProcessed = new HashSet<int>();
        private List<ProductionStructure_RecyclingLot> m_lst_pRecyclingLots = new List<ProductionStructure_RecyclingLot>();

        public ProductionStructureManager()
        {
            s_instance = this;
        }

        ~ProductionStructureManager()
        {
            if (ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }

        public static ProductionStructureManager Get
        {
            get { return s_instance; }
        }

        public ProductionStructure_Marina MarinaStructure
        {
            get { return m_pMarinaStructure; }
        }

        public override void Destroy()
        {
            m_pMarinaStructure = null;
            m_set_iLevelUpgradesProcessed.Clear();
            m_lst_pRecyclingLots.Clear();
            base.Destroy();
        }

        /// <summary>
        /// The marina slot calls do nothing while no marina exists.
        /// </summary>
        public void AddQueueSlotToMarina()
        {
            if (m_pMarinaStructure != null)
            {
                m_pMarinaStructure.UnlockNextQueueSlot();
            }
        }

        public void RemoveSlotFromMarina(int iSlotIndex)
        {
            if (m_pMarinaStructure != null)
            {
                m_pMarinaStructure.RemoveQueueSlot(iSlotIndex);
            }
        }

        public void Notify_UserLevelUp()
        {
        }

        public void Notify_WorldEditBegan()
        {
            // Forwards the edit notice to every tracked recycling lot.
            for (int i = 0; i < m_lst_pRecyclingLots.Count; i++)
            {
                (m_lst_pRecyclingLots[i] as ProductionStructure_RecyclingLot).Notify_WorldEditBegan();
            }
        }

        public override bool CanPlayProductionAudio()
        {
            // Production audio is held off while GameLogic is still initializing.
            return base.CanPlayProductionAudio() && !GameLogic.Get.IsInitializing;
        }

        public override void RemoveProductionStructure(int iUniqueID)
        {
            // The structure is looked up before the base removes it, so its tracked reference can
            // be dropped first.
            var pProductionStructure = GetProductionStructure(iUniqueID);

            if (pProductionStructure is ProductionStructure_Marina)
            {
                m_pMarinaStructure = null;
            }
            else if (pProductionStructure is ProductionStructure_RecyclingLot)
            {
                m_lst_pRecyclingLots.Remove(pProductionStructure as ProductionStructure_RecyclingLot);
            }

            base.RemoveProductionStructure(iUniqueID);
        }

        protected override IMessage WriteDerivedData(int iMode)
        {
            var pData = new ProductionStructureManager_GameData();

            // iMode is not used; the whole set is written in every mode, in the set's own
            // enumeration order.
            foreach (var iUnlockID in m_set_iLevelUpgradesProcessed)
                pData.LevelUpgradesProcessed.Add(iUnlockID);

            return pData;
        }

        protected override void ReadDerivedData(int iMode, ByteString pBytes)
        {
            var pData = new ProductionStructureManager_GameData();
            pData.MergeFrom(pBytes);

            // IDs are added to whatever the set already holds, and duplicates collapse in the
            // HashSet.
            for (int i = 0; i < pData.LevelUpgradesProcessed.Count; i++)
                m_set_iLevelUpgradesProcessed.Add(pData.LevelUpgradesProcessed[i]);
        }

        protected override RALREVAN.WB.ProductionStructure CreateProductionStructure(BuildingObject pBuildingObject, string strProductionStructureID)
        {
            var pSpec = ProductionPipelineManager.Get.GetProductionStructureSpec(strProductionStructureID);

            // IDs are matched exactly; anything other than these three builds a plain
            // ProductionStructure, and each new structure takes NextUniqueID.
            if (strProductionStructureID == "Marina")
            {
                m_pMarinaStructure = new ProductionStructure_Marina(pBuildingObject, NextUniqueID, pSpec);
                return m_pMarinaStructure;
            }
            else if (strProductionStructureID == "FarmersMarket")
            {
                return new ProductionStructure_FarmersMarket(pBuildingObject, NextUniqueID, pSpec);
            }
            else if (strProductionStructureID == "RecyclingLot")
            {
                var pStructure = new ProductionStructure_RecyclingLot(pBuildingObject, NextUniqueID, pSpec);

                m_lst_pRecyclingLots.Add(pStructure);

                return pStructure;
            }

            return new ProductionStructure(pBuildingObject, NextUniqueID, pSpec);
        }

        protected override RALREVAN.WB.ProductionStructure CreateProductionStructure(int iMode, ByteString pBytes, string strProductionStructureID)
        {
            // The saved-data path mirrors the one above, so the marina and recycling lot
            // references are restored as well.
            if (strProductionStructureID == "Marina")
            {
                m_pMarinaStructure = new ProductionStructure_Marina(iMode, pBytes);
                return m_pMarinaStructure;
            }
            else if (strProductionStructureID == "FarmersMarket")
            {
                return new ProductionStructure_FarmersMarket(iMode, pBytes);
            }
            else if (strProductionStructureID == "RecyclingLot")
            {
                var pNewLot = new ProductionStructure_RecyclingLot(iMode, pBytes);

                m_lst_pRecyclingLots.Add(pNewLot);

                return pNewLot;
            }

            return new ProductionStructure(iMode, pBytes);
        }
    }
}
