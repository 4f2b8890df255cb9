using System;
using System.Collections.Generic;
using RALREVAN.WB;
using RALREVAN;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Game
{
	/// <summary>
	/// Keeps track of all the production goods, and how much we need of each.
	/// When we need more of something, it walks the entire production pipeline, adding an increasing amount
	/// of each item it needs in what is theoretically the optimal amount to create the end good.
	/// Resource orders are built into the math of determining how much is needed, so that they'll always get fulfilled first.
	/// </summary>
	public class SimulationProductionHandler
	{
		/// <summary>
		/// Surplus is seeded from storage plus what is in production, so that existing goods offset
		/// future orders.
		/// </summary>
		public SimulationProductionHandler()
		{
			//Initialize production goods to start with
			ResourceCollection pResourcesCurrentlyBeingProduced = GetResourcesCurrentlyBeingProduced();
			int iUnlockedLevel = LevelManager.Get.GetLevel("xp", false);

			List <string> lst_strProductionGoods = ProductionPipelineManager.Get.GetProductionGoodIDs();
			for(int i = 0; i < lst_strProductionGoods.Count; i++)
			{
				ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(lst_strProductionGoods[i]);
				if(IsAnExcludedProductionGood(pProductionGoodSpec.ID)) { continue; }
				if(!pProductionGoodSpec.IsUnlockedForLevel(iUnlockedLevel)) { continue; }

				//StartingAmountNeeded is the amount of this resource we have in storage or that are currently being produced
				long lStartingAmountNeeded = ResourceManager.Get.GetResourceCount(pProductionGoodSpec.ID, false) + pResourcesCurrentlyBeingProduced.GetResourceCount(pProductionGoodSpec.ID);

				// Negating makes stock count as surplus, so 12 in storage plus 3 in production
				// starts the good at -15.
				CreateProductionGoodData(pProductionGoodSpec, -lStartingAmountNeeded);
			}
		}

		/// <summary>
		/// Goods already tracked keep their running totals, and a re-sort only happens when
		/// something was added.
		/// </summary>
		public void AddNewlyUnlockedProductionGoods(int iNewLevel)
		{
			List<string> lst_stProductionGoodIDs = ProductionPipelineManager.Get.GetProductionGoodsUnlockedForLevel(iNewLevel);
			if(lst_stProductionGoodIDs != null)
			{
				bool bDifferenceMade = false;
				for(int i = 0; i < lst_stProductionGoodIDs.Count; i++)
				{
					ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(lst_stProductionGoodIDs[i]);
					if(IsAnExcludedProductionGood(pProductionGoodSpec.ID)) { continue; }
					if(m_dct_strProductionGoodID_to_pData.ContainsKey(pProductionGoodSpec.ID)) { continue; }
					CreateProductionGoodData(pProductionGoodSpec, 0);
					bDifferenceMade = true;
				}

				if(bDifferenceMade)
				{
					// New entries join the end of the list, so the sort is needed before the
					// priority order can be trusted.
					SortProductionGoods();
				}
			}
		}

		/// <summary>
		/// Each resource in the upgrade cost is fanned out through its whole ingredient chain, all
		/// tagged with this house order.
		/// </summary>
		public void AddNewHouseOrderData(SimulationHouseOrderData pNewHouseOrderData)
		{
			List<string> lst_strResourcesNeeded = new List<string>(pNewHouseOrderData.UpgradeCost.GetResourceCodes());
			for(int iResource = 0; iResource < lst_strResourcesNeeded.Count; iResource++)
			{
				string strCode = lst_strResourcesNeeded[iResource];
				RecursivelyUpdateResourcesNeeded(pNewHouseOrderData, null, strCode, pNewHouseOrderData.UpgradeCost.GetResourceCount(strCode));
			}
		}

		public void RemoveHouseOrderData(SimulationHouseOrderData pHouseOrderData)
		{
			// This throws if the order was never added or is removed twice, because the indexer
			// requires the key.
			foreach(string strResourceID in m_dct_pHouseOrderData_to_set_strResourcesNeeded[pHouseOrderData])
			{
				SimulationProductionGoodData pProductionGoodData = m_dct_strProductionGoodID_to_pData[strResourceID];
				pProductionGoodData.RemoveAssociatedHouseOrder(pHouseOrderData);
			}
			m_dct_pHouseOrderData_to_set_strResourcesNeeded.Remove(pHouseOrderData);
		}

		public void AddNewResourceOrderData(SimulationResourceOrderData pNewResourceOrderData)
		{
			List<string> lst_strResourcesNeeded = new List<string>(pNewResourceOrderData.ResourceOrder.ResourceCost.GetResourceCodes());
			for(int i = 0; i < lst_strResourcesNeeded.Count; i++)
			{
				string strCode = lst_strResourcesNeeded[i];
				RecursivelyUpdateResourcesNeeded(null, pNewResourceOrderData, strCode, pNewResourceOrderData.ResourceOrder.ResourceCost.GetResourceCount(strCode));
			}
		}

		public void RemoveResourceOrderData(SimulationResourceOrderData pResourceOrderData)
		{
			foreach(string strResourceID in m_dct_pResourceOrderData_to_set_strResourcesNeeded[pResourceOrderData])
			{
				SimulationProductionGoodData pProductionGoodData = m_dct_strProductionGoodID_to_pData[strResourceID];
				pProductionGoodData.RemoveAssociatedResourceOrder(pResourceOrderData);
			}
			m_dct_pResourceOrderData_to_set_strResourcesNeeded.Remove(pResourceOrderData);
		}

		/// <summary>
		/// This method will add/subtract from our count of [strProductionGoodID].
		/// If [strProductionGoodID] is something we haven't seen before, we'll add it to our list of resources,
		/// but it won't factor into SortedProductionGoods until you call SortProductionGoods later, so make sure
		/// to call that if this is something that might realistically happen.
		/// </summary>
		public void AddProductionGood(string strProductionGoodID, long lAmount)
		{
			//This might be a new production good, so make sure we have an entry for it
			if(!m_dct_strProductionGoodID_to_pData.ContainsKey(strProductionGoodID))
			{
				ProductionGoodSpec pSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strProductionGoodID);
				CreateProductionGoodData(pSpec, 0);
			}

			//Update the amount needed
			m_dct_strProductionGoodID_to_pData[strProductionGoodID].Add(lAmount);
		}

		/// <summary>
		/// This method will remove [lAmount] of the specified production good, adjusting how much we need of it and all the recursive ingredients that go into making it.
		/// </summary>
		public void AuctionOff(string strProductionGoodID, long lAmount)
		{
			// With no order given, the recursion falls through to UpdateAmountNeeded, so both this
			// good and its ingredients lose need.
			RecursivelyUpdateResourcesNeeded(null, null, strProductionGoodID, -lAmount);
		}

		public void SortProductionGoods()
		{
			//We want the most important ones at the start of the list
			m_lst_pSortedProductionGoods.Sort();
		}

		public bool IsAnExcludedProductionGood(string strProductionGoodID)
		{
			return s_set_strExcludedProductionGoods.Contains(strProductionGoodID);
		}

		/// <summary>
		/// This method will go to the lowest priority production good in the specified inventory that we are making and try to auction off as much of it as we can.
		/// Returns null if nothing is being made in specified inventory.
		/// </summary>
		public ResourceCollection GetBestResourceToAuctionForInventory(int iInventoryID)
		{
			// The walk runs backwards, so the least important good in this inventory is offered
			// first.
			for(int i = m_lst_pSortedProductionGoods.Count - 1; i >= 0; i--)
			{
				SimulationProductionGoodData pData = m_lst_pSortedProductionGoods[i];
				if(pData.Spec.InventoryID != iInventoryID) { continue; }

				long lAmountAvailable = ResourceManager.Get.GetResourceCount(pData.ID, false);
				if(lAmountAvailable <= 0) { continue; }

				long lAuctionSellAmount;
				if(pData.TotalNeeded < 0)
				{
					// Only the surplus is sold: need -7 with 10 held sells 7, and stock still
					// required is kept.
					lAuctionSellAmount = Math.Min(lAmountAvailable, -pData.TotalNeeded);
				}
				//Shouldn't auction-sell [lAmountAvailable] since that would flush out the inventory which would be a waste of our time, so just go for 1
				//in this case since we have enough to fill all the orders we were given.
				else
				{
					lAuctionSellAmount = 1;
				}

				return new ResourceCollection(pData.ID, lAuctionSellAmount);
			}
			return null;
		}

		/// <summary>
		/// If there is a production structure building that can produce something that will help us, that building is returned.
		/// </summary>
		public BuildingObject GetBestProductionStructureBuildingToProduce(out ProductionGoodSpec pProductionGoodToProduce)
		{
			// This assumes SortProductionGoods was called after recent changes, because the early
			// break depends on the order.
			for(int i = 0; i < m_lst_pSortedProductionGoods.Count; i++)
			{
				SimulationProductionGoodData pData = m_lst_pSortedProductionGoods[i];

				//After this point there won't be any resources that will lead us to good resource orders, so break
				if(pData.GetOrderPriority() == SimulationProductionGoodData.s_iPriorityWithNoOrders) { break; }

				if(pData.TotalNeeded <= 0) { continue; }

				List<string> lst_pProductionStructureIDs = SimulationManager.Get.GetWorldObjectIDsForProductionStructureID(pData.Spec.ProductionStructureID);
				if(lst_pProductionStructureIDs == null) { continue; }

				// The level is read on each loop pass, but its value does not change while the
				// method runs.
				int iUnlockedLevel = LevelManager.Get.GetLevel("xp", false);
				for(int iBuilding = 0; iBuilding < lst_pProductionStructureIDs.Count; iBuilding++)
				{
					string strBuildingID = lst_pProductionStructureIDs[iBuilding];
					List<WorldObject> lst_pObjects = WorldObjectOrganizer.Get.GetWorldObjectsWithID(strBuildingID);

					for(int iObject = 0; iObject < lst_pObjects.Count; iObject++)
					{
						BuildingObject pBuildingObject = lst_pObjects[iObject] as BuildingObject;
						ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(pBuildingObject.UniqueProductionStructureInstanceID) as ProductionStructure;

						//Only trigger a building if we have an empty slot for it and we can afford the ingredients to make it
						int iNextOpenSlot = pProductionStructure.ActionQueue.GetNextAvailableQueueSlot();
						if(iNextOpenSlot == -1) { continue; }
						if(!ResourceManager.Get.CanAffordTransaction(pData.Spec.IngredientTransaction, false)) { continue; }

						pProductionGoodToProduce = pData.Spec;
						return pBuildingObject;
					}
				}
			}
			pProductionGoodToProduce = null;
			return null;
		}

		public bool CanFulfillHouseOrder(SimulationHouseOrderData pHouseOrderData)
		{
			List<string> lst_strResourcesNeeded = new List<string>(pHouseOrderData.UpgradeCost.GetResourceCodes());
			for(int iResource = 0; iResource < lst_strResourcesNeeded.Count; iResource++)
			{
				string strResource = lst_strResourcesNeeded[iResource];
				// This throws on an unknown or excluded resource. Water and Electricity costs are
				// never tracked, so an upgrade that costs them fails here.
				SimulationProductionGoodData pProductionGoodData = m_dct_strProductionGoodID_to_pData[strResource];
				if(pProductionGoodData.AmountNeededForResourceOrders > 0) { return false; }

				//Since we don't exactly know the order (from the user's interactions) in which House Orders were introduced, it could be the case
				//that this resource can feasibly fulfill all the House Orders by itself. In that case, we want to give the player
				//the benefit of the doubt here and allow them to immediately upgrade this building.
				//We do this by finding out how much this good is currently needed for ResourceOrders, and making sure that that amount
				//does not exceed the amount in storage PLUS one of this House Order's upgrade cost. If it does, that means there was
				//at least one resource order that could not be fulfilled because of this upgrade's cost, and we'll deny the player.
				long lAmountTiedUpInResourceOrders = pProductionGoodData.GetAmountDirectlyNeededByResourceOrders();
				long lAmountWithOneExtraOfThisUpgrade = ResourceManager.Get.GetResourceCount(strResource, false) + pHouseOrderData.UpgradeCost.GetResourceCount(strResource);
				// With 4 held and an upgrade costing 6, the order must need no more than 10, or
				// the upgrade is refused.
				if(lAmountWithOneExtraOfThisUpgrade < lAmountTiedUpInResourceOrders) { return false; }
			}
			return true;
		}

		private void CreateProductionGoodData(ProductionGoodSpec pSpec, long lInitialAmount)
		{
			SimulationProductionGoodData pData = new SimulationProductionGoodData(pSpec, lInitialAmount);
			// The dictionary and the sorted list share one object, so updates through either are
			// seen in both. A duplicate ID throws.
			m_dct_strProductionGoodID_to_pData.Add(pSpec.ID, pData);
			m_lst_pSortedProductionGoods.Add(pData);
		}

		private ResourceCollection GetResourcesCurrentlyBeingProduced()
		{
			ResourceCollection pResourceCollection = new ResourceCollection();
			List<BuildingObject> lst_pProductionStructures = SimulationManager.Get.GetProductionStructures();
			int iUnlockedLevel = LevelManager.Get.GetLevel("xp", false);
			for(int i = 0; i < lst_pProductionStructures.Count; i++)
			{
				BuildingObject pProductionBuilding = lst_pProductionStructures[i];
				ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(pProductionBuilding.UniqueProductionStructureInstanceID) as ProductionStructure;

				//Check for completed building's resources first
				List<BubbleInfo> lst_pBubbles = pProductionBuilding.GetAllProductionGoodBubbles();
				if(lst_pBubbles != null)
				{
					for(int b = 0; b < lst_pBubbles.Count; b++)
					{
						foreach(string strID in lst_pBubbles[b].ResourceCollection.GetResourceCodes())
						{
							ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strID);
							if(pProductionGoodSpec != null)
							{
								// A finished bubble counts one production run at the current
								// level, not the bubble's own amount.
								pResourceCollection.AddResourceCount(pProductionGoodSpec.ID, pProductionGoodSpec.GetAmountCreatedForLevel(iUnlockedLevel));
							}
						} 
					}
				}

				//Now check for building actions
				for(int s = 0; s < pProductionStructure.ActionQueue.GetNumQueueSlots(); s++)
				{
					IQueueableAction pAction = pProductionStructure.ActionQueue.GetQueueSlot(s).QueueableAction;
					// Actions that are only queued and not yet started are skipped, because only
					// running work counts as incoming stock.
					if(pAction == null || !pAction.GetQueueableActionInfo().HasStarted()) { continue; }

					string productionGoodID = pProductionStructure.GetResourceBeingProduced(s);
					ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(productionGoodID);
					pResourceCollection.AddResourceCount(pProductionGoodSpec.ID, pProductionGoodSpec.GetAmountCreatedForLevel(iUnlockedLevel));
				}
			}
			return pResourceCollection;
		}

		private void RecursivelyUpdateResourcesNeeded(SimulationHouseOrderData pHouseOrderData, SimulationResourceOrderData pResourceOrderData, string strResource, long lAmount)
		{
			if(IsAnExcludedProductionGood(strResource)) { return; }
			// This throws if the good is unknown, for example a good that is locked above the
			// current level.
			SimulationProductionGoodData pProductionGoodData = m_dct_strProductionGoodID_to_pData[strResource];
			long lPriorTotalNeededAmount = pProductionGoodData.TotalNeeded;

			if(pHouseOrderData != null)
			{
				pProductionGoodData.AddAssociatedHouseOrder(pHouseOrderData, lAmount);
				m_dct_pHouseOrderData_to_set_strResourcesNeeded.TryGetValueOrInsertAndReturnNew(pHouseOrderData).Add(strResource);
			}
			else if(pResourceOrderData != null)
			{
				pProductionGoodData.AddAssociatedResourceOrder(pResourceOrderData, lAmount);
				m_dct_pResourceOrderData_to_set_strResourcesNeeded.TryGetValueOrInsertAndReturnNew(pResourceOrderData).Add(strResource);
			}
			else
			{
				// The negation turns an auction's -lAmount into a lower need here.
				pProductionGoodData.UpdateAmountNeeded(-lAmount);
			}

			long lAmountCurrentlyNeeded = pProductionGoodData.TotalNeeded;
			// Once this good is covered, ingredients are left alone, so a surplus stops the spread
			// down the chain.
			if(lAmountCurrentlyNeeded <= 0) { return; }

			//Now propogate the need for this amount down the production ladder if we have more than enough of the current item.
			//The if we're going from having more than enough down to less than enough, we instead want to reduce the ingredients needed
			//by what we already have available in storage.
			long lIngredientAmountNeeded;
			// When crossing from surplus into shortage, only the new shortfall should spread. The
			// else branch negates it again, and with the helpers' own negation that works out to
			// the shortfall amount.
			if(lPriorTotalNeededAmount >= 0)
			{
				lIngredientAmountNeeded = lAmount;
			}
			else
			{
				lIngredientAmountNeeded = -lAmountCurrentlyNeeded;
			}

			//If there are ingredients, recursively call this same function on those ingredients
			if(pProductionGoodData.Spec.Ingredients != null)
			{
				foreach(KeyValuePair<string, int> pair in pProductionGoodData.Spec.Ingredients)
				{
					// Ingredient need scales by recipe count: 4 units with 3 planks each gives 12
					// planks.
					RecursivelyUpdateResourcesNeeded(pHouseOrderData, pResourceOrderData, pair.Key, lIngredientAmountNeeded * pair.Value);
				}
			}
		}

		/// <summary>
		/// Certain resources can't ever be given orders and don't factor into the math here, so we exclude them.
		/// </summary>
		private static HashSet<string> s_set_strExcludedProductionGoods = new HashSet<string>{ "Water", "Electricity" };

		//Dictionaries allow us to easily find this simulated data while filling orders or allowing auctions
		private Dictionary<string, SimulationProductionGoodData> m_dct_strProductionGoodID_to_pData = new Dictionary<string, SimulationProductionGoodData>();
		//Lists of these data objects allow us to sort them so we can prioritize making the right things
		private List<SimulationProductionGoodData> m_lst_pSortedProductionGoods = new List<SimulationProductionGoodData>();

		private Dictionary<SimulationHouseOrderData, HashSet<string>> m_dct_pHouseOrderData_to_set_strResourcesNeeded = new Dictionary<SimulationHouseOrderData, HashSet<string>>();
		private Dictionary<SimulationResourceOrderData, HashSet<string>> m_dct_pResourceOrderData_to_set_strResourcesNeeded = new Dictionary<SimulationResourceOrderData, HashSet<string>>();
	}
}
