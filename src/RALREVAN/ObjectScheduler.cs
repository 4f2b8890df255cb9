/*
 * Holds objects under the absolute elapsed time at which they become due, in a SortedDictionary
 * whose keys ascend. Update moves the clock forward, and the pop methods hand out objects whose
 * time has been reached, earliest first. Objects with exactly the same due time share one list and
 * come out in the order they were added.
 */
using System.Collections.Generic;

namespace RALREVAN
{
	public class ObjectScheduler<T>
	{
		public void ScheduleObject_FromNow(T pObject, float fTimeFromNow)
		{
			// Adds the current clock to the delay: scheduling 2 seconds ahead at elapsed time 3
			// files the object under 5.
			m_dct_fElapsedTime_to_lst_pObjects.TryGetValueOrInsertAndReturnNew(m_fElapsedTime + fTimeFromNow).Add(pObject);
		}

		public void ScheduleObject_FromStart(T pObject, float fTimeFromStart)
		{
			m_dct_fElapsedTime_to_lst_pObjects.TryGetValueOrInsertAndReturnNew(fTimeFromStart).Add(pObject);
		}

		public void Update(float fDeltaTime)
		{
			m_fElapsedTime+=fDeltaTime;
		}

		public T PopReadyObject()
		{
			var dct=m_dct_fElapsedTime_to_lst_pObjects;
			// Each branch that removes an entry returns at once, so the enumerator never moves on
			// after the dictionary has changed.
			foreach(var kvp in dct)
			{
				if(m_fElapsedTime>=kvp.Key)
				{
					T pReadyObject=kvp.Value[0];
					
					if(kvp.Value.Count==1)
					{
						dct.Remove(kvp.Key);
					}
					else
					{
						kvp.Value.RemoveAt(0);
					}
					
					return pReadyObject;
				}
			}
			
			// default(T) here cannot be told apart from a scheduled default value; the out
			// overload reports that case through its return.
			return default(T);
		}
		
		public bool PopReadyObject(out T pObject)
		{
			var dct=m_dct_fElapsedTime_to_lst_pObjects;
			foreach(var kvp in dct)
			{
				if(m_fElapsedTime>=kvp.Key)
				{
					pObject=kvp.Value[0];
					
					if(kvp.Value.Count==1)
					{
						dct.Remove(kvp.Key);
					}
					else
					{
						kvp.Value.RemoveAt(0);
					}
					
					return true;
				}
			}
			
			pObject=default(T);
			return false;
		}

		/// <summary>
		/// Returns null when nothing is due. Otherwise it returns the first due entry's own list,
		/// with later due lists appended to it. The loop stops at the first key not yet due, since
		/// later keys are larger. Keys are removed only after the loop, because changing the
		/// dictionary while enumerating it would throw.
		/// </summary>
		public List<T> PopReadyObjects()
		{
			List<T> lst_pReadyObjects=null;
			List<float> lst_fTimesToRemove=null;

			foreach(var kvp in m_dct_fElapsedTime_to_lst_pObjects)
			{
				if(m_fElapsedTime>=kvp.Key)
				{
					if(lst_pReadyObjects==null)
					{
						lst_pReadyObjects=kvp.Value;
						lst_fTimesToRemove=new List<float>{kvp.Key};
					}
					else
					{
						lst_pReadyObjects.AddRange(kvp.Value);
						lst_fTimesToRemove.Add(kvp.Key);
					}
				}
				else
				{
					break;
				}
			}
			
			if(lst_fTimesToRemove!=null)
			{
				foreach(float fTime in lst_fTimesToRemove)
				{
					m_dct_fElapsedTime_to_lst_pObjects.Remove(fTime);
				}
			}

			return lst_pReadyObjects;
		}
		
		public bool AreAnyObjectsScheduled()
		{
			return m_dct_fElapsedTime_to_lst_pObjects.Count>0;
		}
		
		
		private float m_fElapsedTime;
		
		private SortedDictionary<float, List<T>> m_dct_fElapsedTime_to_lst_pObjects=new SortedDictionary<float, List<T>>();
	}
}
