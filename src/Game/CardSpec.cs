/*
 * Defines a card from one property row. It covers identity, rarity, inventory and filter types,
 * the object IDs it stands for, an optional property set, sort-level overrides, icon asset arrays
 * and an award schedule. The schedule is LevelsAwarded plus an optional parallel AmountsAtLevels.
 * The constructor totals that schedule into MaxAwarded. GetAmountAtLevelIndex reads the same
 * schedule and treats a missing amounts list as one copy per award.
 */
using RALREVAN;
using RALREVAN.Util;
using System;
using System.Collections.Generic;

namespace Game
{
	public class CardSpec
	{
		private string m_strCardID;

		private string m_strRarity;

		private List<int> m_lst_iCardFilterTypes;

		private CardInventoryType m_eCardInventoryType;

		private string[] m_ary_strObjectIDs;

		private PropertySetID m_ePropertySetID;

		private int m_iNumLevelsToShowBeforeUnlock;

		private bool m_bUnlimitedUses;

		private List<int> m_lst_iLevelsAwarded;

		private List<int> m_lst_iAmountsAtLevels = new List<int>();

		/// <summary>
		/// Null when the row has no value for this column.
		/// </summary>
		private float? m_fSortLevelOverrideWhenAvailable;

		private float? m_fSortLevelOverrideWhenUnavailable;

		private bool m_bUseZeroCopiesOnLevelUp;

		private string[] m_strObjectIconTiny;

		private string[] m_strObjectIconTinyDisabled;

		private string[] m_strObjectIconLarge;

		private int m_iMaxAwarded;

		private int m_iStartingAmount;

		public string CardID
		{
			get
			{
				return this.m_strCardID;
			}
		}

		public string Rarity
		{
			get
			{
				return this.m_strRarity;
			}
		}

		public CardInventoryType InventoryType
		{
			get
			{
				return this.m_eCardInventoryType;
			}
		}

		public List<int> CardFilterTypes
		{
			get
			{
				return this.m_lst_iCardFilterTypes;
			}
		}

		public string[] ObjectIDs
		{
			get
			{
				return this.m_ary_strObjectIDs;
			}
		}

		public PropertySetID PropertySetID
		{
			get
			{
				return this.m_ePropertySetID;
			}
		}

		public int NumLevelsToShowBeforeUnlock
		{
			get
			{
				return this.m_iNumLevelsToShowBeforeUnlock;
			}
		}

		public bool UnlimitedUses
		{
			get
			{
				return this.m_bUnlimitedUses;
			}
		}

		public List<int> LevelsAwarded
		{
			get
			{
				return this.m_lst_iLevelsAwarded;
			}
		}

		public List<int> AmountsAtLevels
		{
			get
			{
				return this.m_lst_iAmountsAtLevels;
			}
		}

		public float? SortLevelOverrideWhenAvailable
		{
			get
			{
				return this.m_fSortLevelOverrideWhenAvailable;
			}
		}

		public float? SortLevelOverrideWhenUnavailable
		{
			get
			{
				return this.m_fSortLevelOverrideWhenUnavailable;
			}
		}

		public bool UseZeroCopiesOnLevelUp
		{
			get
			{
				return this.m_bUseZeroCopiesOnLevelUp;
			}
		}

		public string[] ObjectIconTiny
		{
			get
			{
				return this.m_strObjectIconTiny;
			}
		}

		public string[] ObjectIconTinyDisabled
		{
			get
			{
				return this.m_strObjectIconTinyDisabled;
			}
		}

		public string[] ObjectIconLarge
		{
			get
			{
				return this.m_strObjectIconLarge;
			}
		}

		/// <summary>
		/// Returns the same array as ObjectIconLarge.
		/// </summary>
		public string[] ResourceAsset
		{
			get
			{
				return this.m_strObjectIconLarge;
			}
		}

		/// <summary>
		/// The setter lets other code replace the total computed in the constructor.
		/// </summary>
		public int MaxAwarded
		{
			get
			{
				return this.m_iMaxAwarded;
			}
			set
			{
				this.m_iMaxAwarded = value;
			}
		}

		public int StartingAmount
		{
			get
			{
				return this.m_iStartingAmount;
			}
		}

		public CardSpec(Dictionary<string, string> properties)
		{
			this.m_strCardID = properties.GetString("ID");
			this.m_strRarity = properties.GetString("Rarity");
			this.m_eCardInventoryType = properties.GetCardInventoryType("Card Inventory Type");
			// Filter types are parsed with the inventory type read just above, so these two lines
			// must stay in this order.
			this.m_lst_iCardFilterTypes = properties.GetCardFilterTypeList("Card Filter Types", this.m_eCardInventoryType);
			this.m_ary_strObjectIDs = properties.GetStringArray("Object Ids");
			this.m_ePropertySetID = properties.GetPropertySetID_Optional("Property Set ID");
			this.m_iNumLevelsToShowBeforeUnlock = properties.GetInt("Num Levels To Show Before Unlock");
			this.m_bUnlimitedUses = properties.GetBool_Optional("Unlimited Uses");
			// Missing optional arrays become empty lists, so the counts below are zero rather than
			// null.
			this.m_lst_iLevelsAwarded = new List<int>(properties.GetIntArray_Optional("Levels Awarded") ?? new int[0]);
			this.m_lst_iAmountsAtLevels = new List<int>(properties.GetIntArray_Optional("Amounts At Levels") ?? new int[0]);
			this.m_fSortLevelOverrideWhenAvailable = properties.GetNullableFloat_Optional("Sort Level Override When Available");
			this.m_fSortLevelOverrideWhenUnavailable = properties.GetNullableFloat_Optional("Sort Level Override When Unavailable");
			this.m_bUseZeroCopiesOnLevelUp = properties.GetBool("Use Zero Copies On Level Up");
			this.m_strObjectIconTiny = properties.GetStringArray_Optional("Object Icon Tiny");
			this.m_strObjectIconTinyDisabled = properties.GetStringArray_Optional("Object Icon Tiny Disabled");
			this.m_strObjectIconLarge = properties.GetStringArray("Object Icon Large");
			// With levels [2,5,9] and amounts [1,3,2], MaxAwarded is 6. Without amounts, it is the
			// number of levels, 3. The loop runs over the level count, so a shorter amounts list
			// throws and extra amounts are ignored.
			if (this.m_lst_iAmountsAtLevels.Count > 0)
			{
				this.m_iMaxAwarded = 0;
				for (int i = 0; i < this.m_lst_iLevelsAwarded.Count; i++)
				{
					this.m_iMaxAwarded += this.m_lst_iAmountsAtLevels[i];
				}
			}
			else
			{
				this.m_iMaxAwarded = this.m_lst_iLevelsAwarded.Count;
			}
			// Defaults to 0 when the column is absent.
			this.m_iStartingAmount = properties.GetInt_Optional("Starting Amount", 0);
		}

		public int GetNumObjectIDs()
		{
			return this.m_ary_strObjectIDs.Length;
		}

		public string GetObjectIDForIndex(int iIndex)
		{
			// Throws IndexOutOfRangeException for an index outside ObjectIDs.
			return this.m_ary_strObjectIDs[iIndex];
		}

		public int GetAmountAtLevelIndex(int iLevelAwardIndex)
		{
			// With no amounts, every index yields 1. With amounts, the index must fall within that
			// list.
			if (this.AmountsAtLevels.Count > 0)
			{
				return this.AmountsAtLevels[iLevelAwardIndex];
			}
			return 1;
		}
	}
}
