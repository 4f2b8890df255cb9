using System.Collections.Generic;

namespace RALREVAN
{
	/// <summary>
	/// Rewards per resource code and level; levels with no row fall back to the highest level read
	/// for that resource.
	/// </summary>
	public class LevelRewardsManager : GameComponent
	{
		// Members
		private static LevelRewardsManager s_instance;
		
		// level reward data
		private Dictionary<string, Dictionary<int, ResourceCollection>> m_dct_strResource_to_iLevel_to_pRewards = new Dictionary<string, Dictionary<int, ResourceCollection>>();
		private Dictionary<string, int> m_dct_strResource_to_iHighestExplicitLevel = new Dictionary<string, int>(); // default to 1, assume only level up to this level
		
		
		// Initialization/Termination
		public LevelRewardsManager()
		{
			s_instance = this;
		}
		
		~LevelRewardsManager()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}
		
		
		// Interface
		public static LevelRewardsManager Get { get { return s_instance; } }

		// initialization generally
		public void Initialize(Dictionary<string, List<Dictionary<string, string> > > dct_lst_LevelRewards)
		{
			// Not sure why this happens, but it does for a Server Error. Nothing we can do?
			if (dct_lst_LevelRewards == null)
			{
				return;
			}
			
			// initialize level up rewards, track highest level specified for each resource
			string strCurrentResourceCode = string.Empty;
			// Rows without a resource code inherit the code of the previous row, so row order
			// matters; a leading row without one is filed under the empty string.
			foreach (Dictionary<string, string> dct_property_to_value in dct_lst_LevelRewards["Default"])
			{
				// if the resource code isn't specified, assume it hasn't changed from the most recent entry and validate that assumption
				string strResourceCode = dct_property_to_value.GetString_Optional("Resource Code");
				if (!string.IsNullOrEmpty(strResourceCode))
				{
					strCurrentResourceCode = strResourceCode;
				}

				int iLevel = dct_property_to_value.GetInt("Level");
				// Overwritten on every row, so the highest level is the last row read for the
				// resource; rows must be sorted by level within each resource.
				m_dct_strResource_to_iHighestExplicitLevel[strCurrentResourceCode] = iLevel;

				// assume no reward for level 1 (i.e. no level 1 to level 0 rewards), as the load rewards will cover that assumption for all regular save files at least.
				if (iLevel > 1)
				{
					// optional reward (i.e. diamonds), as by convention we set rewards to (0,0) for when we've found a resource they'll already have (e.g. first WonBoss dragon for Diamonds)
					ResourceCollection pRewards = dct_property_to_value.GetResourceCollection_Optional("Rewards", false);
					
					// A second row for the same resource and level adds into the first instead of
					// replacing it, since Add would throw on a duplicate key.
					Dictionary<int, ResourceCollection> dct_iLevel_to_pRewards = m_dct_strResource_to_iLevel_to_pRewards.TryGetValueOrInsertAndReturnNew(strCurrentResourceCode);
					if (dct_iLevel_to_pRewards.ContainsKey(iLevel))
					{
						dct_iLevel_to_pRewards[iLevel].AddResourceCollection(pRewards);
					}
					else
					{
						dct_iLevel_to_pRewards.Add(iLevel, pRewards);
					}
				}
			}
		}
		
		public void RegisterRewardForLevel(int iLevel, string strResource, ResourceCollection pReward)
		{
			Dictionary<int, ResourceCollection> dct_iLevel_to_pReward = m_dct_strResource_to_iLevel_to_pRewards.TryGetValueOrInsertAndReturnNew(strResource);

			// When the level is missing, the insert helper's result is checked for null and a
			// fresh collection stored in its place, so the add below always has a target.
			ResourceCollection pRewards = dct_iLevel_to_pReward.TryGetValueOrInsertAndReturnNew(iLevel);
			if (pRewards == null)
			{
				dct_iLevel_to_pReward[iLevel] = new ResourceCollection();
				pRewards = dct_iLevel_to_pReward[iLevel];
			}
			
			pRewards.AddResourceCollection(pReward);
		}
		
		public ResourceCollection GetRewardsForLevelUp(int iLevel, string strResource)
		{
			Dictionary<int, ResourceCollection> dct_iLevel_to_pReward = m_dct_strResource_to_iLevel_to_pRewards.TryGetValueOrReturnDefault(strResource);
			if (dct_iLevel_to_pReward != null)
			{
				ResourceCollection pReward = dct_iLevel_to_pReward.TryGetValueOrReturnDefault(iLevel);
				if (pReward != null)
				{
					return pReward;
				}
				else // No explicit reward for this level, use the reward of the highest explicit level.
				{
					// Throws KeyNotFoundException if the resource was only ever registered and
					// never read in Initialize, or if its highest level had no reward row (level
					// 1).
					return dct_iLevel_to_pReward[m_dct_strResource_to_iHighestExplicitLevel[strResource]];
				}
			}
			else
			{
				// Null when the resource has no rewards at all; callers must handle it.
				return null;
			}
		}
	}
}
