using System.Collections.Generic;

namespace RALREVAN
{
	/// <summary>
	/// With a max history of 0 or less, no list is made. Count then gives 0, Clear does nothing,
	/// and List returns null.
	/// </summary>
	public class RecencyBuffer<T>
	{
		public RecencyBuffer(int iMaxHistory, bool bCheckForEqualityWhenPushing)
		{
			m_iMaxHistory=iMaxHistory;
			m_bCheckForEqualityWhenPushing=bCheckForEqualityWhenPushing;

			if(m_iMaxHistory>0)
			{
				m_pList=new LinkedList<T>();
			}
		}

		public int Count
		{
			get
			{
				return m_pList!=null? m_pList.Count : 0;
			}
		}
		
		public LinkedList<T> List
		{
			get
			{
				return m_pList;
			}
		}

		public void Clear()
		{
			if(m_pList!=null)
			{
				m_pList.Clear();
			}
		}

		
		private LinkedList<T> m_pList;
		private int m_iMaxHistory;
		private bool m_bCheckForEqualityWhenPushing;
	}
}
