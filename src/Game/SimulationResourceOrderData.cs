using System;
using RALREVAN.WB;

namespace Game
{
	/// <summary>
	/// A data container that stores details about a particular resource order.
	/// </summary>
	public class SimulationResourceOrderData : IComparable<SimulationResourceOrderData>
	{
		/// <summary>
		/// The order is looked up at once by index on the fixed board context, and progress is
		/// captured at creation time.
		/// </summary>
		public SimulationResourceOrderData(int iResourceOrderIndex)
		{
			m_iResourceOrderIndex = iResourceOrderIndex;
			m_pResourceOrder = ResourceOrderBoardManager.Get.GetOrderBoard(s_strOrderBoardContext).GetOrder(m_iResourceOrderIndex);
			UpdateProgressThroughOrder();
		}

		public int ResourceOrderIndex { get { return m_iResourceOrderIndex; } }
		public ResourceOrder ResourceOrder { get { return m_pResourceOrder; } }
		public int Priority { get { return m_iPriority; } }
		/// <summary>
		/// Progress is only refreshed when UpdateProgressThroughOrder is called, so a sort uses
		/// whatever value was last captured.
		/// </summary>
		public float ProgressThroughOrder { get { return m_fInitialProgressThroughOrder; } }

		/// <summary>
		/// Sorting a collection of SimulationResourceOrderData will give you the resource orders with
		/// the highest progress through order first.
		/// </summary>
		public int CompareTo(SimulationResourceOrderData pOther)
		{
			//Prioritize the ones that have gotten the furthest through the order first
			if(ProgressThroughOrder > pOther.ProgressThroughOrder) { return -1; }
			else if(ProgressThroughOrder < pOther.ProgressThroughOrder) { return 1; }
			return 0;
		}

		public void SetPriority(int iPriority)
		{
			m_iPriority = iPriority;
		}

		public void UpdateProgressThroughOrder()
		{
			m_fInitialProgressThroughOrder = SimulationManager.Get.GetProgressThroughOrder(m_pResourceOrder.ResourceCost);
		}

		public static string s_strOrderBoardContext = "Railroad_1";

		private ResourceOrder m_pResourceOrder;
		private int m_iResourceOrderIndex = -1;
		/// <summary>
		/// -1 matches the no-orders sentinel in the production good data until SetPriority is
		/// called.
		/// </summary>
		private int m_iPriority = -1;
		private float m_fInitialProgressThroughOrder = -1;
	}
}
