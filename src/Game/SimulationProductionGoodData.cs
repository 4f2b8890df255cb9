/*
 * Keeps the running production counters for one good and the house and resource orders tied to it,
 * and ranks goods against each other for sorting. The order lists are re-sorted after every add or
 * remove, so index 0 always holds the order that sorts first by that order type's own CompareTo.
 * GetOrderPriority reads only that first entry, and CompareTo uses it to rank goods. The add and
 * remove methods change both the lists and the two counters, and Add takes away amounts already
 * supplied.
 */
using System;
using System.Collections.Generic;
using RALREVAN.WB;

namespace Game
{
	/// <summary>
	/// A data container that stores details about the production state of a particular good.
	/// </summary>
	public class SimulationProductionGoodData : IComparable<SimulationProductionGoodData>
	{
		/// <summary>
		/// lStartingAmountNeeded sets TotalNeeded directly. AmountNeededForResourceOrders starts at
		/// 0.
		/// </summary>
		public SimulationProductionGoodData(ProductionGoodSpec pSpec, long lStartingAmountNeeded)
		{
			m_pSpec = pSpec;
			m_lTotalNeeded = lStartingAmountNeeded;
		}

		public string ID { get { return m_pSpec.ID; } }
		public ProductionGoodSpec Spec { get { return m_pSpec; } }
		public long TotalNeeded { get { return m_lTotalNeeded; } }
		public long AmountNeededForResourceOrders { get { return m_lAmountNeededForResourceOrders; } }

		/// <summary>
		/// Sorting a collection of SimulationProductionGoodData will give you the goods with
		/// the highest priority first.
		/// </summary>
		public int CompareTo(SimulationProductionGoodData pOther)
		{
			// A lower priority number ranks ahead. When priorities are equal, the larger
			// TotalNeeded ranks ahead.
			int iMyOrderPriority = GetOrderPriority();
			int iOtherOrderPriority = pOther.GetOrderPriority();

			//Prioritize the ones with orders
			if(iMyOrderPriority != iOtherOrderPriority)
			{
				// Goods with no orders sort last. Without this check, the sentinel value -1 would
				// be the smallest number and would sort first.
				if(iMyOrderPriority == s_iPriorityWithNoOrders) { return 1; }
				else if(iOtherOrderPriority == s_iPriorityWithNoOrders) { return -1; }
				else if(iMyOrderPriority < iOtherOrderPriority) { return -1; }
				else { return 1; }
			}
			else if(TotalNeeded > pOther.TotalNeeded) { return -1; }
			else if(TotalNeeded < pOther.TotalNeeded) { return 1; }
			return 0;
		}

		public int GetOrderPriority()
		{
			// Resource orders win over house orders. For example, a resource order with priority 2
			// returns 2, while a good with only a house order of priority 0 returns 10.
			if(m_lst_pAssociatedResourceOrders != null && m_lst_pAssociatedResourceOrders.Count > 0)
			{
				return m_lst_pAssociatedResourceOrders[0].Priority;
			}
			else if(m_lst_pAssociatedHouseOrders != null && m_lst_pAssociatedHouseOrders.Count > 0)
			{
				//Increasing the priority here keeps house orders behind resource orders.
				//House orders don't often have explicit priorities, but they are still treated
				//as second class citizens to the resource orders.
				return m_lst_pAssociatedHouseOrders[0].Priority + 10;
			}
			return s_iPriorityWithNoOrders;
		}

		public void UpdateAmountNeeded(long lAmount)
		{
			// TotalNeeded always changes. The resource-order counter changes only while at least
			// one resource order is attached.
			m_lTotalNeeded += lAmount;

			//Anything making something for a resource order is also making something for that resource order,
			//so add to the AmountNeededForResourceOrders in that case
			if(m_lst_pAssociatedResourceOrders != null && m_lst_pAssociatedResourceOrders.Count > 0)
			{
				m_lAmountNeededForResourceOrders += lAmount;
			}
		}

		public void AddAssociatedHouseOrder(SimulationHouseOrderData pNewHouseOrderData, long lAmountForOrder)
		{
			if(m_lst_pAssociatedHouseOrders == null)
			{
				m_lst_pAssociatedHouseOrders = new List<SimulationHouseOrderData>();
			}
			
			// Adding the same order again leaves the list unchanged, but lAmountForOrder is still
			// taken from the counter on every call.
			if(!m_lst_pAssociatedHouseOrders.Contains(pNewHouseOrderData))
			{
				m_lst_pAssociatedHouseOrders.Add(pNewHouseOrderData);
				m_lst_pAssociatedHouseOrders.Sort();
			}

			m_lTotalNeeded -= lAmountForOrder;
		}

		public void RemoveAssociatedHouseOrder(SimulationHouseOrderData pFulfilledHouseOrderData)
		{
			if(m_lst_pAssociatedHouseOrders.Remove(pFulfilledHouseOrderData))
			{
				m_lst_pAssociatedHouseOrders.Sort();
			}
		}

		/// <summary>
		/// This changes both counters, whereas a house order changes only TotalNeeded.
		/// </summary>
		public void AddAssociatedResourceOrder(SimulationResourceOrderData pNewResourceOrderData, long lAmountForOrder)
		{
			if(m_lst_pAssociatedResourceOrders == null)
			{
				m_lst_pAssociatedResourceOrders = new List<SimulationResourceOrderData>();
			}

			if(!m_lst_pAssociatedResourceOrders.Contains(pNewResourceOrderData))
			{
				m_lst_pAssociatedResourceOrders.Add(pNewResourceOrderData);
				m_lst_pAssociatedResourceOrders.Sort();
			}

			m_lTotalNeeded -= lAmountForOrder;
			m_lAmountNeededForResourceOrders -= lAmountForOrder;
		}

		public void RemoveAssociatedResourceOrder(SimulationResourceOrderData pFulfilledResourceOrderData)
		{
			if(m_lst_pAssociatedResourceOrders.Remove(pFulfilledResourceOrderData))
			{
				m_lst_pAssociatedResourceOrders.Sort();
			}
		}

		/// <summary>
		/// If the resource-order counter is above 0, it drops by lAmount and is clamped at 0. For
		/// example, 3 minus 5 gives -2, which becomes 0. A counter already at 0 or below is left as
		/// it is.
		/// </summary>
		public void Add(long lAmount)
		{
			m_lTotalNeeded -= lAmount;
			if(m_lAmountNeededForResourceOrders > 0)
			{
				m_lAmountNeededForResourceOrders -= lAmount;
				m_lAmountNeededForResourceOrders = Math.Max(0, m_lAmountNeededForResourceOrders);
			}
		}

		/// <summary>
		/// Adds up how much of this good every attached resource order's cost asks for, looked up
		/// by this good's ID. It returns 0 when the list is null.
		/// </summary>
		public long GetAmountDirectlyNeededByResourceOrders()
		{
			if(m_lst_pAssociatedResourceOrders == null) { return 0; }

			long lAmount = 0;
			for(int i = 0; i < m_lst_pAssociatedResourceOrders.Count; i++)
			{
				SimulationResourceOrderData pResourceOrderData = m_lst_pAssociatedResourceOrders[i];
				lAmount += (pResourceOrderData.ResourceOrder.ResourceCost.GetResourceCount(ID));
			}
			return lAmount;
		}

		/// <summary>
		/// The sentinel priority for a good with no orders. It is public and static, so
		/// GetBestProductionStructureBuildingToProduce compares against the same value.
		/// </summary>
		public static int s_iPriorityWithNoOrders = -1;

		private ProductionGoodSpec m_pSpec;
		private long m_lTotalNeeded;
		private long m_lAmountNeededForResourceOrders;
		private List<SimulationHouseOrderData> m_lst_pAssociatedHouseOrders = new List<SimulationHouseOrderData>();
		private List<SimulationResourceOrderData> m_lst_pAssociatedResourceOrders = new List<SimulationResourceOrderData>();
	}
}
