/*
 * Holds one building order type's settings read from table rows: its id, its history length and a
 * table of how many orders unlock at each level. UpdateCurrentAmountAvailable sums the amounts for
 * every level the player's xp level has reached.
 */
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.WB
{
	public class BuildingOrderTypeSpec
	{
		private string m_strTypeID;
		private Dictionary<int, int> m_dct_iLevelUnlocked_to_iAmount = new Dictionary<int, int>(ValueComparers.s_IntCompare);
		private int m_iCurrentAmountAvailable;
		private int m_iMaxHistory;

		public BuildingOrderTypeSpec(	Dictionary<string, string> dctRow)
		{
			m_strTypeID = dctRow.GetString("Type ID");
			// A row without Max History gives a history length of 0.
			m_iMaxHistory = dctRow.GetInt_Optional("Max History", 0);
		}

		#region Getters

		public string TypeID
		{
			get { return m_strTypeID; }
		}

		public int MaxHistory
		{
			get { return m_iMaxHistory; }
		}

		public Dictionary<int, int> LevelUnlocked_to_Amount
		{
			get { return m_dct_iLevelUnlocked_to_iAmount; }
		}

		public int CurrentAmountAvailable
		{
			get { return m_iCurrentAmountAvailable; }
		}

		#endregion

		public void AddLevelAndAmountDataFromRow(Dictionary<string, string> dctRow)
		{
			int iLevelUnlocked = dctRow.GetInt("Levels Unlocked");
			int iAmountUnlocked = dctRow.GetInt("Num Unlocked At Level");

			// Dictionary.Add throws if two rows give the same level.
			m_dct_iLevelUnlocked_to_iAmount.Add(	iLevelUnlocked, iAmountUnlocked	);
		}

		public void UpdateCurrentAmountAvailable()
		{
			int iPlayerLevel = LevelManager.Get.GetLevel( "xp", false );
			m_iCurrentAmountAvailable = 0;
			// Example: with entries 1→2 and 5→3, the total is 2 at player level 4 and 5 at player
			// level 5.
			foreach(KeyValuePair<int, int> pLevelData in m_dct_iLevelUnlocked_to_iAmount)
			{
				if (pLevelData.Key <= iPlayerLevel)
				{
					m_iCurrentAmountAvailable += pLevelData.Value;
				}
			}
		}
	}
}
