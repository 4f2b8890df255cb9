/*
 * Holds the configuration of one production structure type: an ID and optional display contexts
 * read from string properties, a list of goods, and either a queue spec or a single-slot spec.
 * Each setter stores the spec it receives and fills the other slot with a default-constructed one,
 * so the queue getters and GetCollectionToolAsset only work after one of the two setters has run.
 * Whether the structure counts as single-slot depends only on the Single Slot Production Context
 * property, not on which setter was called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
    public class ProductionStructureSpec
    {
        //--------------------------------------------------
        //  Variables
        //--------------------------------------------------
        private string m_strProductionStructureID;
        private bool m_bShowIngredient;
        private string m_strSingleSlotProductionContext;
        private string m_strQueueProductionContext;
        private string m_strProductionPresentationContext;

        private ProductionQueueSpec         m_pProductionQueueSpec;
        private ProductionSingleSlotSpec    m_pProductionSingleSpec;

        private List<ProductionGoodSpec>    m_lst_pGoodSpecs = new List<ProductionGoodSpec>();

        //--------------------------------------------------
        //  Initialization
        //--------------------------------------------------
        public ProductionStructureSpec(Dictionary<string, string> properties)
        {
            // Read indentification
            m_strProductionStructureID = properties.GetString("Production Structure ID");
            // The optional properties may be absent from the source dictionary; only the ID is
            // read with the required getter.
            m_bShowIngredient = properties.GetBool_Optional("Show Ingredient");
            m_strSingleSlotProductionContext = properties.GetString_Optional("Single Slot Production Context");
            m_strQueueProductionContext = properties.GetString_Optional("Queue Production Context");
            m_strProductionPresentationContext = properties.GetString_Optional("Production Presentation Context");
        }

        #region Getters
        public string ProductionStructureID
        {
            get { return m_strProductionStructureID; }
        }
        public bool ShowIngredient
        {
            get { return m_bShowIngredient; }
        }
        public string SingleSlotProductionContext
        {
            get { return m_strSingleSlotProductionContext; }
        }
        public string QueueProductionContext
        {
            get { return m_strQueueProductionContext; }
        }
        public string ProductionPresentationContext
        {
            get { return m_strProductionPresentationContext; }
        }
        public List<ProductionGoodSpec> GoodSpecs
        {
            get { return m_lst_pGoodSpecs; }
        }

        public void SetSingleSlotProductionSpec(ProductionSingleSlotSpec pSpec)
        {
            m_pProductionSingleSpec = pSpec;
            // A single-slot structure still gets an empty queue spec, so ProductionStructure can
            // size its ActionQueue from the default values.
            m_pProductionQueueSpec = new ProductionQueueSpec();
        }

        public void SetQueueProductionSpec(ProductionQueueSpec pSpec)
        {
            m_pProductionQueueSpec = pSpec;

            // The reverse case: a queue structure gets a default single-slot spec, so
            // GetCollectionToolAsset does not dereference null.
            m_pProductionSingleSpec = new ProductionSingleSlotSpec();
        }

        //--------------------------------------------------
        //  Events
        //--------------------------------------------------
        public void AddGood(ProductionGoodSpec pGoodSpec)
        {
            // Goods keep their insertion order, and ProductionStructure.QueueGood selects one by
            // its index in this list.
            m_lst_pGoodSpecs.Add(pGoodSpec);
        }

        public bool IsSingleSlotProduction()
        {
            // True whenever the Single Slot Production Context string is non-empty, even if
            // SetQueueProductionSpec was the setter called.
            return !string.IsNullOrEmpty(m_strSingleSlotProductionContext);
        }
        public int GetStartingQueueSlots()
        {
            return m_pProductionQueueSpec.StartingQueueSlots;
        }
        public int GetNumFreeSlots()
        {
            return m_pProductionQueueSpec.NumFreeSlots;
        }
        public bool DoesQueueRunInParallel()
        {
            return m_pProductionQueueSpec.QueueRunsInParallel;
        }
        public int GetMaxQueueSlots()
        {
            return m_pProductionQueueSpec.MaxQueueSlots;
        }
        public ResourceCollection GetFirstExpandCost()
        {
            return m_pProductionQueueSpec.FirstExpandCost;
        }
        public ResourceCollection GetExpandCostIncrement()
        {
            return m_pProductionQueueSpec.ExpandCostIncrement;
        }
        public float GetExpandCostPercentageIncrease()
        {
            return m_pProductionQueueSpec.ExpandCostPercentageIncrease;
        }
        public string GetQueuePositioningContext()
        {
            return m_pProductionQueueSpec.QueuePositioningContext;
        }

        public string GetCollectionToolAsset()
        {
            return m_pProductionSingleSpec.Asset_CollectionTool;
        }
        #endregion /Getters
    }
}
