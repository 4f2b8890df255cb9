/*
 * Tracks the resource orders placed on buildings and keeps rolling histories of recently created
 * and removed orders, each stored as a set of resource codes. Current orders live in two maps
 * keyed by building instance ID, the ResourceCollection and a cached set of its codes, which
 * SetResourceOrderForBuilding and ClearResourceOrderForBuilding keep in step. Histories are
 * RecencyBuffers sized from ResourceOrderGenerationManager rule maxima: one world buffer for
 * removals, one for creations, and one creation buffer per building, made on demand. WriteData
 * saves only the histories; the load constructor receives the current orders as a separate map and
 * rebuilds the code sets from it. Every change requests a save in the Misc context.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
   public class ResourceOrderTracker
   {
      /// <summary>
      /// A fresh tracker has empty histories; per-building buffers are only made once a building
      /// generates an order.
      /// </summary>
      public ResourceOrderTracker()
      {
         int iMaxWorldRemovalOrderHistory = ResourceOrderGenerationManager.Get.GetMaxValueForRule(ResourceOrderGenerationRules.MAX_WORLD_REMOVAL_ORDER_HISTORY);
         int iMaxWorldCreationOrderHistory = ResourceOrderGenerationManager.Get.GetMaxValueForRule(ResourceOrderGenerationRules.MAX_WORLD_CREATION_ORDER_HISTORY);
         // Kept in a field because per-building buffers are made after construction.
         m_iMaxOrderCreationHistory_Building = ResourceOrderGenerationManager.Get.GetMaxValueForRule(ResourceOrderGenerationRules.MAX_BUILDING_CREATION_ORDER_HISTORY);

         m_rb_pRecentOrders_Removal_World = new RecencyBuffer<HashSet<string>>(iMaxWorldRemovalOrderHistory, false);
         m_rb_pRecentOrders_Creation_World = new RecencyBuffer<HashSet<string>>(iMaxWorldCreationOrderHistory, false);
      }

      /// <summary>
      /// pData must not be null; history capacities come from the rules at load time, not from the
      /// saved data.
      /// </summary>
      public ResourceOrderTracker(int iMode, ResourceOrderTracker_WorldBuilderData pData, Dictionary<int, ResourceCollection> dct_iUniqueBuildingInstanceID_to_pResourceOrder)
      {
         if (dct_iUniqueBuildingInstanceID_to_pResourceOrder != null)
         {
            // The caller's map becomes the live map and is not copied, so later Set and Clear
            // calls change it too; with null, the empty map from the field initializer stays.
            m_dct_iUniqueBuildingInstanceID_to_pResourceOrder = dct_iUniqueBuildingInstanceID_to_pResourceOrder;
            foreach (KeyValuePair<int, ResourceCollection> kvp in m_dct_iUniqueBuildingInstanceID_to_pResourceOrder)
            {
               // Code sets are derived here rather than saved.
               m_dct_iUniqueBuildingInstanceID_to_set_strResources.Add(kvp.Key, new HashSet<string>(kvp.Value.GetResourceCodes()));
            }
         }

         int iMaxWorldRemovalOrderHistory = ResourceOrderGenerationManager.Get.GetMaxValueForRule(ResourceOrderGenerationRules.MAX_WORLD_REMOVAL_ORDER_HISTORY);
         int iMaxWorldCreationOrderHistory = ResourceOrderGenerationManager.Get.GetMaxValueForRule(ResourceOrderGenerationRules.MAX_WORLD_CREATION_ORDER_HISTORY);
         m_iMaxOrderCreationHistory_Building = ResourceOrderGenerationManager.Get.GetMaxValueForRule(ResourceOrderGenerationRules.MAX_BUILDING_CREATION_ORDER_HISTORY);

         m_rb_pRecentOrders_Removal_World = new RecencyBuffer<HashSet<string>>(iMaxWorldRemovalOrderHistory, false);
         if (pData.RecentOrdersRemovalWorld != null)
         {
            int iHistoryCount = pData.RecentOrdersRemovalWorld.Count;
            // Entries are pushed from last to first, so saved entry 0 is pushed last; this replays
            // WriteData's List order backwards.
            for (int i = iHistoryCount - 1; i >= 0; --i)
            {
               Google.Protobuf.Collections.RepeatedField<string> ary_strResourceCodes = pData.RecentOrdersRemovalWorld[i].ListOfGoods;
               int iNumResourceCodes = ary_strResourceCodes.Count;
               // A repeated code in one saved entry collapses to a single set member.
               HashSet<string> set_strResourceCodes = new HashSet<string>();
               for (int z = 0; z < iNumResourceCodes; ++z)
               {
                  set_strResourceCodes.Add(ary_strResourceCodes[z]);
               }
               m_rb_pRecentOrders_Removal_World.Push(set_strResourceCodes);
            }
         }

         m_rb_pRecentOrders_Creation_World = new RecencyBuffer<HashSet<string>>(iMaxWorldCreationOrderHistory, false);
         if (pData.RecentOrdersCreationWorld != null)
         {
            int iHistoryCount = pData.RecentOrdersCreationWorld.Count;
            for (int i = iHistoryCount - 1; i >= 0; --i)
            {
               Google.Protobuf.Collections.RepeatedField<string> ary_strResourceCodes = pData.RecentOrdersCreationWorld[i].ListOfGoods;
               int iNumResourceCodes = ary_strResourceCodes.Count;
               HashSet<string> set_strResourceCodes = new HashSet<string>();
               for (int z = 0; z < iNumResourceCodes; ++z)
               {
                  set_strResourceCodes.Add(ary_strResourceCodes[z]);
               }
               m_rb_pRecentOrders_Creation_World.Push(set_strResourceCodes);
            }
         }

         if (pData.RecentOrdersCreationBuildingKeys != null)
         {
            int iNumBuildingOrderRecords = pData.RecentOrdersCreationBuildingKeys.Count;
            // Keys and Values are parallel lists matched by index, as WriteData writes them;
            // Values needs at least as many entries as Keys, and a repeated key makes Add throw
            // ArgumentException.
            for (int i = 0; i < iNumBuildingOrderRecords; ++i)
            {
               // Each building's buffer gets the per-building capacity read above.
               RecencyBuffer<HashSet<string>> rb_pRecentBuildingOrders = new RecencyBuffer<HashSet<string>>(m_iMaxOrderCreationHistory_Building, false);
               Google.Protobuf.Collections.RepeatedField<ResourceOrderTracker_ListOfGoods> ary_pRecentBuildingOrders = pData.RecentOrdersCreationBuildingValues[i].RecentOrders;
               int iHistoryCount = ary_pRecentBuildingOrders.Count;
               for (int z = iHistoryCount - 1; z >= 0; --z)
               {
                  Google.Protobuf.Collections.RepeatedField<string> ary_strResourceCodes = ary_pRecentBuildingOrders[z].ListOfGoods;
                  int iNumResourceCodes = ary_strResourceCodes.Count;
                  HashSet<string> set_strResourceCodes = new HashSet<string>();
                  for (int zZ = 0; zZ < iNumResourceCodes; ++zZ)
                  {
                     set_strResourceCodes.Add(ary_strResourceCodes[zZ]);
                  }
                  rb_pRecentBuildingOrders.Push(set_strResourceCodes);
               }
               m_dct_iUniqueBuildingInstanceID_to_rb_pRecentOrders_Creation_Building.Add(pData.RecentOrdersCreationBuildingKeys[i], rb_pRecentBuildingOrders);
            }
         }
      }

      // Accessors /////////////////

      public Dictionary<int, ResourceCollection> CurrentBuildingOrders
      {
         get { return m_dct_iUniqueBuildingInstanceID_to_pResourceOrder; }
      }

      public Dictionary<int, HashSet<string>> CurrentOrderResourceSets
      {
         get { return m_dct_iUniqueBuildingInstanceID_to_set_strResources; }
      }

      // Save methods /////////////////

      public ResourceOrderTracker_WorldBuilderData WriteData(int iMode)
      {
         ResourceOrderTracker_WorldBuilderData pData = new ResourceOrderTracker_WorldBuilderData();
         // Each history entry becomes one list of goods, in the buffer's List order; codes within
         // an entry follow HashSet enumeration order, which is not defined.
         foreach (HashSet<string> set_strResources in m_rb_pRecentOrders_Removal_World.List)
         {
            ResourceOrderTracker_ListOfGoods pOrder = new ResourceOrderTracker_ListOfGoods();
            foreach (string strResource in set_strResources)
            {
               pOrder.ListOfGoods.Add(strResource);
            }
            pData.RecentOrdersRemovalWorld.Add(pOrder);
         }
         foreach (HashSet<string> set_strResources in m_rb_pRecentOrders_Creation_World.List)
         {
            ResourceOrderTracker_ListOfGoods pOrder = new ResourceOrderTracker_ListOfGoods();
            foreach (string strResource in set_strResources)
            {
               pOrder.ListOfGoods.Add(strResource);
            }
            pData.RecentOrdersCreationWorld.Add(pOrder);
         }
         // Key and value are added together so the two parallel lists stay aligned for the load
         // constructor.
         foreach (KeyValuePair<int, RecencyBuffer<HashSet<string>>> kvp in m_dct_iUniqueBuildingInstanceID_to_rb_pRecentOrders_Creation_Building)
         {
            ResourceOrderTracker_RecentOrders pPair = new ResourceOrderTracker_RecentOrders();
            foreach (HashSet<string> set_strResources in kvp.Value.List)
            {
               ResourceOrderTracker_ListOfGoods pOrder = new ResourceOrderTracker_ListOfGoods();
               foreach (string strResource in set_strResources)
               {
                  pOrder.ListOfGoods.Add(strResource);
               }
               pPair.RecentOrders.Add(pOrder);
            }
            pData.RecentOrdersCreationBuildingKeys.Add(kvp.Key);
            pData.RecentOrdersCreationBuildingValues.Add(pPair);
         }
         return pData;
      }

      // Instance methods /////////////////

      public void SetResourceOrderForBuilding(int iUniqueBuildingInstanceID, ResourceCollection pResourceOrder)
      {
         // Indexer assignment adds or replaces, so a second call for the same building swaps its
         // order and rebuilds its code set.
         m_dct_iUniqueBuildingInstanceID_to_pResourceOrder[iUniqueBuildingInstanceID] = pResourceOrder;
         m_dct_iUniqueBuildingInstanceID_to_set_strResources[iUniqueBuildingInstanceID] = new HashSet<string>(pResourceOrder.GetResourceCodes());
         RequestSave();
      }

      public void ClearResourceOrderForBuilding(int iUniqueBuildingInstanceID)
      {
         // Remove does nothing for an unknown ID, yet a save is still requested.
         m_dct_iUniqueBuildingInstanceID_to_pResourceOrder.Remove(iUniqueBuildingInstanceID);
         m_dct_iUniqueBuildingInstanceID_to_set_strResources.Remove(iUniqueBuildingInstanceID);
         RequestSave();
      }

      /// <summary>
      /// Records a generated order in the histories only; the current-order maps are updated by
      /// SetResourceOrderForBuilding instead.
      /// </summary>
      public void Notify_BuildingOrderGenerated(int iUniqueBuildingInstanceID, ResourceCollection pResourceOrder)
      {
         m_rb_pRecentOrders_Creation_World.Push(new HashSet<string>(pResourceOrder.GetResourceCodes())); // push this order onto the game-level queue of recent ones

         RecencyBuffer<HashSet<string>> rb_pBuildingOrderHistory;
         if (!m_dct_iUniqueBuildingInstanceID_to_rb_pRecentOrders_Creation_Building.TryGetValue(iUniqueBuildingInstanceID, out rb_pBuildingOrderHistory)) // if a history record for this specific building has not been created yet
         {
            rb_pBuildingOrderHistory = new RecencyBuffer<HashSet<string>>(m_iMaxOrderCreationHistory_Building, false);
            m_dct_iUniqueBuildingInstanceID_to_rb_pRecentOrders_Creation_Building.Add(iUniqueBuildingInstanceID, rb_pBuildingOrderHistory);
         }
         // A second set is built instead of sharing the world entry, so each buffer holds its own
         // set.
         rb_pBuildingOrderHistory.Push(new HashSet<string>(pResourceOrder.GetResourceCodes())); // push this order onto the stack of recent ones for this specific building

         RequestSave();
      }

      public void Notify_BuildingOrderRemoved(int iUniqueBuildingInstanceID, ResourceCollection pResourceOrder)
      {
         // Unlike the other changes, a null order requests no save.
         if (pResourceOrder != null) // if the method was not called in response to an attempt to remove a non-existent order
         {
            m_rb_pRecentOrders_Removal_World.Push(new HashSet<string>(pResourceOrder.GetResourceCodes())); // push this order onto the game-level queue of recent ones
            RequestSave();
         }
      }

      public LinkedList<HashSet<string>> GetRecentOrders_Removal_World()
      {
         // Returns null only when the buffer was never created.
         return m_rb_pRecentOrders_Removal_World == null ? null : m_rb_pRecentOrders_Removal_World.List;
      }

      public LinkedList<HashSet<string>> GetRecentOrders_Creation_World()
      {
         return m_rb_pRecentOrders_Creation_World == null ? null : m_rb_pRecentOrders_Creation_World.List;
      }

      public LinkedList<HashSet<string>> GetRecentOrders_Creation_Building(int iUniqueBuildingInstanceID)
      {
         RecencyBuffer<HashSet<string>> rb_pBuildingOrderHistory = m_dct_iUniqueBuildingInstanceID_to_rb_pRecentOrders_Creation_Building.TryGetValueOrReturnDefault(iUniqueBuildingInstanceID);
         // Null for a building that has never generated an order.
         return rb_pBuildingOrderHistory == null ? null : rb_pBuildingOrderHistory.List;
      }

      void RequestSave() // helper method
      {
         GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
      }

      // Fields //////////


      private Dictionary<int, RecencyBuffer<HashSet<string>>> m_dct_iUniqueBuildingInstanceID_to_rb_pRecentOrders_Creation_Building = new Dictionary<int, RecencyBuffer<HashSet<string>>>();
      private RecencyBuffer<HashSet<string>> m_rb_pRecentOrders_Removal_World;
      private RecencyBuffer<HashSet<string>> m_rb_pRecentOrders_Creation_World;
      private int m_iMaxOrderCreationHistory_Building;

      private Dictionary<int, ResourceCollection> m_dct_iUniqueBuildingInstanceID_to_pResourceOrder = new Dictionary<int, ResourceCollection>();
      private Dictionary<int, HashSet<string>> m_dct_iUniqueBuildingInstanceID_to_set_strResources = new Dictionary<int, HashSet<string>>();
   }
}
