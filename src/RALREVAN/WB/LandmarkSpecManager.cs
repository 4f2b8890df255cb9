/*
 * Loads landmark specs from the Default list of a keyed table into a dictionary by landmark ID and
 * answers level queries over it. GetNextAvailableLandmark and GetLatestLandmarkUnlocked scan each
 * spec that IsLandmarkAvailable passes. Subclasses can override that test to check player
 * progress; by default every spec passes.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public class LandmarkSpecManager : GameComponent
	{
		private static LandmarkSpecManager s_instance;
		public LandmarkSpecManager() { s_instance = this; }
		public static LandmarkSpecManager Get { get { return s_instance; } }
		~LandmarkSpecManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
		
		//-----------------------------
		// Get landmark
		
		protected Dictionary<string, LandmarkSpec> LandmarkSpecs { get { return m_dct_strLandmarkID_to_pLandmarkSpec; } }
		
		// Data loading
		public virtual void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Landmarks)
		{
			// Null input or a missing Default key leaves the table empty; other keys are ignored.
			if(dct_lst_Landmarks != null)
			{
				if(dct_lst_Landmarks.ContainsKey("Default"))
				{
					foreach(Dictionary<string, string> dct in dct_lst_Landmarks["Default"])
					{
						LandmarkSpec pNew = new LandmarkSpec(dct);
						// Dictionary.Add throws on a duplicate LandmarkID, including when
						// Initialize runs twice with the same data.
						m_dct_strLandmarkID_to_pLandmarkSpec.Add(pNew.LandmarkID, pNew);
					}
				}
			}
		}
		
		// Query
		public LandmarkSpec GetLandmarkSpec(string strLandmarkID) { return m_dct_strLandmarkID_to_pLandmarkSpec.TryGetValueOrReturnDefault(strLandmarkID); }
		/// <summary>
		/// Returns the closest landmark unlocking strictly above iLevel: at level 5 with landmarks
		/// at 3, 5, 7 and 9 it returns 7. Null comes back when none is above, and ties go to
		/// whichever the dictionary enumerates first.
		/// </summary>
		public LandmarkSpec GetNextAvailableLandmark(int iLevel)
		{
			LandmarkSpec pToReturn = null;
			int iClosest = int.MaxValue;
			
			foreach(KeyValuePair<string, LandmarkSpec> pair in m_dct_strLandmarkID_to_pLandmarkSpec)
			{
				if(!IsLandmarkAvailable(pair.Key))
				{
					continue;
				}
				
				int iDiff = pair.Value.LevelUnlocked - iLevel;
				if(iDiff > 0 && iDiff < iClosest)
				{
					iClosest = iDiff;
					pToReturn = pair.Value;
				}
			}
			
			return pToReturn;
		}
		
		/// <summary>
		/// Returns the highest unlock level at or below iLevel: at level 8 with landmarks at 3, 7
		/// and 9 it returns 7 with bIsLast false, because 9 is the highest available. At level 10
		/// it returns 9 with bIsLast true. When nothing is at or below, it returns null and false.
		/// </summary>
		public LandmarkSpec GetLatestLandmarkUnlocked(int iLevel, out bool bIsLast)
		{
			LandmarkSpec pToReturn = null;
			int iClosest = int.MaxValue;
			
			int iMaxLevelUnlocked = int.MinValue;
			
			foreach(KeyValuePair<string, LandmarkSpec> pair in m_dct_strLandmarkID_to_pLandmarkSpec)
			{
				if(!IsLandmarkAvailable(pair.Key))
				{
					continue;
				}
				
				iMaxLevelUnlocked = UnityEngine.Mathf.Max(iMaxLevelUnlocked, pair.Value.LevelUnlocked);
				
				int iDiff = UnityEngine.Mathf.Abs(pair.Value.LevelUnlocked - iLevel);
				if(pair.Value.LevelUnlocked <= iLevel && iDiff < iClosest)
				{
					iClosest = iDiff;
					pToReturn = pair.Value;
				}
			}
			
			if(pToReturn != null)
			{
				bIsLast = iMaxLevelUnlocked == pToReturn.LevelUnlocked;
			}
			else
			{
				bIsLast = false;
			}
			
			return pToReturn;
		}
		
		// Get iterator
		public Dictionary<string, LandmarkSpec> GetAllLandmarks() { return m_dct_strLandmarkID_to_pLandmarkSpec; }
		
		// Test against player progress
		protected virtual bool IsLandmarkAvailable(string strLandmarkID) { return true; }
		
		//----------------------
		
		private Dictionary<string, LandmarkSpec> m_dct_strLandmarkID_to_pLandmarkSpec = new Dictionary<string, LandmarkSpec>();
	}
}
