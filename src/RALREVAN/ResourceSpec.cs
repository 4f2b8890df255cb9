/*
 * Holds the fixed description of one resource type: its code, text keys, display and creation
 * priorities, inventory and market ids and values, item level, an optional alternate cost, a
 * doober category and VFX contexts. It is filled once, either from a row of named string
 * properties or from explicit arguments, and then only exposes read-only properties.
 * DisplayPriority sets the order in which ResourceCollection.ToString lists resources.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;



//============================
// ResourcePriceInfoSO.cs
//============================
namespace RALREVAN
{
	/////////////////////////////////////
	// ResourceSpec
	/////////////////////////////////////
	public class ResourceSpec
	{
		private string m_strUniqueResourceCode;

		private string m_strTextKey_Name;
		private string m_strTextKey_Description;

		private int m_iDisplayPriority;

		private int m_iInventoryID;
		private int m_iMarketID;

		private int m_iDefaultMarketvalue;
		private int m_iMaxMarketValue;
		private int m_iItemLevel;

		private ResourceCollection m_pAlternateCost;

		private string m_strDooberResourceCategory;

		private string[] m_ary_strVFXContexts;

		private int m_iCreationPriority;

		/// <summary>
		/// Each field is read from a fixed property name such as "Doober Creation Priority" for
		/// CreationPriority, so these names must match the data exactly; the _Optional getters are
		/// used for the text keys, alternate cost, doober category and VFX contexts.
		/// </summary>
		public ResourceSpec(Dictionary<string, string> properties)
		{
			this.m_strUniqueResourceCode = properties.GetString("Unique Resource Code");

			this.m_strTextKey_Name = properties.GetString_Optional("Text Key : Name");
			this.m_strTextKey_Description = properties.GetString_Optional("Text Key : Description");

			this.m_iDisplayPriority = properties.GetInt("Display Priority");

			this.m_iInventoryID = properties.GetInt("Inventory ID");
			this.m_iMarketID = properties.GetInt("Market ID");

			this.m_iDefaultMarketvalue = properties.GetInt("Default Market Value");
			this.m_iMaxMarketValue = properties.GetInt("Max Market Value");

			this.m_iItemLevel = properties.GetInt ("Item Level");

			this.m_pAlternateCost = properties.GetResourceCollection_Optional ("Alternate Cost", true);

			this.m_strDooberResourceCategory = properties.GetString_Optional ("Doober Resource Category");

			this.m_ary_strVFXContexts = properties.GetStringArray_Optional ("VFX Contexts");

			this.m_iCreationPriority = properties.GetInt ("Doober Creation Priority");
		}

		/// <summary>
		/// Stores every argument as given with no checks; the alternate cost and the VFX array are
		/// kept by reference.
		/// </summary>
		public ResourceSpec(string strUniqueResourceCode, string strTextKey_Name, string strTextKey_Description,
			int iDisplayPriority, int iInventoryID, int iMarketID, int iDefaultMarketValue, int iMaxMarketValue, int iItemLevel, ResourceCollection pAlternateCost,
			string strDooberCategory, string[] ary_strVFXContexts, int iCreationPriority)
		{
			this.m_strUniqueResourceCode = strUniqueResourceCode;
			this.m_strTextKey_Name = strTextKey_Name;
			this.m_strTextKey_Description = strTextKey_Description;
			this.m_iDisplayPriority = iDisplayPriority;
			this.m_iInventoryID = iInventoryID;
			this.m_iMarketID = iMarketID;
			this.m_iDefaultMarketvalue = iDefaultMarketValue;
			this.m_iMaxMarketValue = iMaxMarketValue;
			this.m_iItemLevel = iItemLevel;
			this.m_pAlternateCost = pAlternateCost;
			this.m_strDooberResourceCategory = strDooberCategory;
			this.m_ary_strVFXContexts = ary_strVFXContexts;
			this.m_iCreationPriority = iCreationPriority;
		}

		public string UniqueResourceCode
		{
			get
			{
				return this.m_strUniqueResourceCode;
			}
		}

		public string TextKey_Name
		{
			get
			{
				return this.m_strTextKey_Name;
			}
		}

		public string TextKey_Description
		{
			get
			{
				return this.m_strTextKey_Description;
			}
		}

		public int DisplayPriority
		{
			get
			{
				return this.m_iDisplayPriority;
			}
		}

		public int InventoryID
		{
			get
			{
				return this.m_iInventoryID;
			}
		}

		public int MarketID
		{
			get
			{
				return this.m_iMarketID;
			}
		}

		public int DefaultMarketValue
		{
			get
			{
				return this.m_iDefaultMarketvalue;
			}
		}

		public int MaxMarketValue
		{
			get
			{
				return this.m_iMaxMarketValue;
			}
		}

		public int ItemLevel
		{
			get
			{
				return this.m_iItemLevel;
			}
		}

		/// <summary>
		/// Returns the stored collection itself, so changing it changes this spec.
		/// </summary>
		public ResourceCollection AlternateCost
		{
			get
			{
				return this.m_pAlternateCost;
			}
		}

		public string DooberResourceCategory
		{
			get
			{
				return m_strDooberResourceCategory;
			}
		}

		/// <summary>
		/// Returns the stored array itself rather than a copy.
		/// </summary>
		public string[] VFXContexts
		{
			get
			{
				return m_ary_strVFXContexts;
			}
		}

		public int CreationPriority
		{
			get { return m_iCreationPriority; }
		}
	}
}
