namespace RALREVAN.WB
{
    using System.Collections.Generic;

    /// <summary>
    /// A one-tile blocker placed on free land around a building or an unlocked expansion zone.
    /// Several buildings and zones can share one border; it leaves the world once the last of
    /// them lets go of it.
    /// </summary>
    public class BorderObject : WorldObject_Walkable
    {
        public class Neighbor
        {
            public int UniqueId;
            public bool IsExpansion;
        }

        public static BorderSpec s_BorderSpec = new BorderSpec();

        protected List<Neighbor> m_lst_Neighbors = new List<Neighbor>();
        protected int m_iMicroDepth;
        private WorldObjectPedFlowSpec m_pPedFlowSpec;

        /// <summary>
        /// The border's art has no ped flow, so it gets an empty one: no points, paths or
        /// crossings for people to use.
        /// </summary>
        public BorderObject()
        {
            InitializeObject(s_BorderSpec);
            m_pPedFlowSpec = WorldObjectFactory.Get.CreateWorldObjectPedFlowSpec();
        }

        public override WorldObjectPedFlowSpec PedFlowSpec
        {
            get { return m_pPedFlowSpec; }
        }

        public int MicroDepth
        {
            get { return m_iMicroDepth; }
        }

        public override UniqueWalkableObjectID UniqueWalkableID
        {
            get { return UniqueWalkableObjectID.BorderObject; }
        }

        public override bool IsCurrentlyWalkable()
        {
            return true;
        }

        public void RegisterBuilding(int iBuildingInstance)
        {
            Register(iBuildingInstance, false);
            HandleBuildingRegistration(iBuildingInstance);
        }

        public void UnregisterBuilding(int iBuildingInstance)
        {
            Unregister(iBuildingInstance, false);
        }

        public void RegisterExpansionZone(int iZoneID)
        {
            Register(iZoneID, true);
        }

        public void UnregisterExpansionZone(int iZoneID)
        {
            Unregister(iZoneID, true);
        }

        /// <summary>
        /// Takes the depth of the neighbours; the view layer sorts the border against them.
        /// </summary>
        public virtual void RefreshMacroDepth()
        {
        }

        protected virtual void HandleBuildingRegistration(int iBuildingInstance)
        {
        }

        private void Register(int iUniqueId, bool bIsExpansion)
        {
            if (m_lst_Neighbors.Exists(pNeighbor => pNeighbor.UniqueId == iUniqueId && pNeighbor.IsExpansion == bIsExpansion))
                return;

            Neighbor pNew = new Neighbor();
            pNew.UniqueId = iUniqueId;
            pNew.IsExpansion = bIsExpansion;
            m_lst_Neighbors.Add(pNew);
        }

        private void Unregister(int iUniqueId, bool bIsExpansion)
        {
            m_lst_Neighbors.RemoveAll(pNeighbor => pNeighbor.UniqueId == iUniqueId && pNeighbor.IsExpansion == bIsExpansion);
            if (m_lst_Neighbors.Count > 0)
            {
                RefreshMacroDepth();
                return;
            }

            WorldObjectManager.Get.RemoveExistingWorldObjectFromWorld(this);
            Destroy();
        }
    }
}
