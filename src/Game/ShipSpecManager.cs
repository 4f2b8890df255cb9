/*
 * Loads ship specs from configuration, keeping them in load order and indexed by resource code.
 * ShipManager reads the resource codes to count ship resources and fetches a spec by code when
 * creating ships, so Initialize must run before those lookups.
 */
#region Using Statements

using System.Collections.Generic;

using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;


using RALREVAN;

#endregion

namespace Game
{
	public class ShipSpecManager : GameComponent
	{
		#region Variables

		private static ShipSpecManager s_instance = null;

		/// <summary>
		/// Load order is kept for GetShipSpec(int).
		/// </summary>
		private List<ShipSpec> m_lst_pAllShipSpecs = new List<ShipSpec>();
		private Dictionary<string, ShipSpec> m_dct_strResourceCode_to_pShipSpec = new Dictionary<string, ShipSpec>();

		#endregion


		#region Initialization

		public ShipSpecManager() 	{ s_instance = this; }
		~ShipSpecManager() 			{ if (s_instance == this) { s_instance = null; } }

		public static ShipSpecManager Get	{ get { return s_instance; } }

		#endregion


		#region Public Functions

		public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Ships)
		{
            if (dct_lst_Ships == null) { return; }

			// Only the "Default" list is read; null input or a missing key leaves both collections
			// empty, and Dictionary.Add throws on a repeated resource code.
			if (dct_lst_Ships.ContainsKey("Default"))
			{
				foreach(var pair in dct_lst_Ships["Default"])
				{
					ShipSpec pShipSpec = new ShipSpec(pair);
					m_dct_strResourceCode_to_pShipSpec.Add(pShipSpec.ResourceCode, pShipSpec);
					m_lst_pAllShipSpecs.Add(pShipSpec);
				}
			}
		}

		public int GetNumShipSpecs()
		{
			return m_lst_pAllShipSpecs.Count;
		}

		public ShipSpec GetShipSpec(string strResourceCode)
		{
			// The indexer throws KeyNotFoundException for an unknown code.
			return m_dct_strResourceCode_to_pShipSpec[strResourceCode];
		}

		public ShipSpec GetShipSpec(int iIndex)
		{
			return m_lst_pAllShipSpecs[iIndex];
		}

		public List<string> GetAllShipResourceCodes()
		{
			// Returns a copy of the keys, so callers may change it freely.
			return new List<string>(m_dct_strResourceCode_to_pShipSpec.Keys);
		}

		#endregion
	}
}
