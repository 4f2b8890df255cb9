/*
 * Links a house ID and a hotel ID to a color set, read from one property row. It adds the hotel
 * upgrade index, houses per set, a base guest occupancy range, an occupancy multiplier per set
 * level, and base rent per resource code. MAX_HOUSE_INDEX is the only value derived rather than
 * read.
 */
using RALREVAN;
using RALREVAN.Util;
using System;
using System.Collections.Generic;

namespace Game
{
	public class HouseHotelProgressionSpec
	{
		private string m_strProgressionID;

		private string m_strHouseID;

		private string m_strHotelID;

		private string m_strColorSetID;

		private int m_iHotelUpgradeIndex;

		private int m_iNumHousesPerSet;

		private int m_iMinBaseGuestOccupancy;

		private int m_iMaxBaseGuestOccupancy;

		/// <summary>
		/// Read from the "Occupancy Multiplier Added Per Set Level" column.
		/// </summary>
		private float m_fOccupancyMultiplierPerSetLevel;

		/// <summary>
		/// Resource code to base hotel rent for that resource, parsed from the "Hotel Base Rent"
		/// column.
		/// </summary>
		private Dictionary<string, float> m_dct_strResourceCode_to_fBaseHotelRent;

		public string ProgressionID
		{
			get
			{
				return this.m_strProgressionID;
			}
		}

		public string HouseID
		{
			get
			{
				return this.m_strHouseID;
			}
		}

		public string HotelID
		{
			get
			{
				return this.m_strHotelID;
			}
		}

		public string ColorSetID
		{
			get
			{
				return this.m_strColorSetID;
			}
		}

		public int HotelUpgradeIndex
		{
			get
			{
				return this.m_iHotelUpgradeIndex;
			}
		}

		public int NumHousesPerSet
		{
			get
			{
				return this.m_iNumHousesPerSet;
			}
		}

		/// <summary>
		/// Last zero-based house index. For example, 4 houses per set gives 3, and 0 gives -1.
		/// </summary>
		public int MAX_HOUSE_INDEX
		{
			get
			{
				return this.m_iNumHousesPerSet - 1;
			}
		}

		public int MinBaseGuestOccupancy
		{
			get
			{
				return this.m_iMinBaseGuestOccupancy;
			}
		}

		public int MaxBaseGuestOccupancy
		{
			get
			{
				return this.m_iMaxBaseGuestOccupancy;
			}
		}

		public float OccupancyMultiplierPerSetLevel
		{
			get
			{
				return this.m_fOccupancyMultiplierPerSetLevel;
			}
		}

		/// <summary>
		/// Returns the live dictionary, so caller edits change this spec.
		/// </summary>
		public Dictionary<string, float> BaseHotelRent
		{
			get
			{
				return this.m_dct_strResourceCode_to_fBaseHotelRent;
			}
		}

		public HouseHotelProgressionSpec(Dictionary<string, string> properties)
		{
			this.m_strProgressionID = properties.GetString("Progression ID");
			this.m_strHouseID = properties.GetString("House ID");
			this.m_strHotelID = properties.GetString("Hotel ID");
			this.m_strColorSetID = properties.GetString("Color Set ID");
			this.m_iHotelUpgradeIndex = properties.GetInt("Hotel Upgrade Index");
			this.m_iNumHousesPerSet = properties.GetInt("Num Houses Per Set");
			this.m_iMinBaseGuestOccupancy = properties.GetInt("Min Base Guest Occupancy");
			this.m_iMaxBaseGuestOccupancy = properties.GetInt("Max Base Guest Occupancy");
			this.m_fOccupancyMultiplierPerSetLevel = properties.GetFloat("Occupancy Multiplier Added Per Set Level");
			this.m_dct_strResourceCode_to_fBaseHotelRent = properties.GetDictionaryFromStringToFloat("Hotel Base Rent");
		}
	}
}
