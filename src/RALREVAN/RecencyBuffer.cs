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


		/// <summary>
		/// Puts the item first, as the most recent, and drops the oldest beyond the max history.
		/// When equality is checked, an earlier copy of the item is taken out first. Returns the
		/// index the item had before, 0 being the most recent, or -1 when it was not there.
		/// </summary>
		public int Push(T item)
		{
			if(m_pList==null)
			{
				return -1;
			}

			int iPreviousIndex=Find(item);
			if(m_bCheckForEqualityWhenPushing && iPreviousIndex>=0)
			{
				m_pList.Remove(item);
			}
			m_pList.AddFirst(item);
			while(m_pList.Count>m_iMaxHistory)
			{
				m_pList.RemoveLast();
			}
			return iPreviousIndex;
		}

		/// <summary>
		/// The index of the item, 0 being the most recent, or -1 when it is not there.
		/// </summary>
		public int Find(T item)
		{
			if(m_pList==null)
			{
				return -1;
			}

			int iIndex=0;
			foreach(T pEntry in m_pList)
			{
				if(EqualityComparer<T>.Default.Equals(pEntry, item))
				{
					return iIndex;
				}
				++iIndex;
			}
			return -1;
		}
		
		private LinkedList<T> m_pList;
		private int m_iMaxHistory;
		private bool m_bCheckForEqualityWhenPushing;
	}
}
