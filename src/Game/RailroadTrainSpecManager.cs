/*
 * Loads train specs from parsed property tables and serves them either by ID or by load order.
 * Initialize reads only the "Default" entry and builds one RailroadTrainSpec for each property
 * dictionary. The list keeps load order, and that index is the slot RailroadTrainManager passes to
 * GetTrainSpec(int), while the dictionary maps train IDs to specs. A second Initialize call throws
 * on the first ID that is already present.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;

namespace Game
{
	public class RailroadTrainSpecManager : GameComponent 
	{
		//------------------------------------------------------------------------------------------------------------
		#region Member Data

		private static RailroadTrainSpecManager s_instance;

		/// <summary>
		/// Load order here defines which spec each train slot uses.
		/// </summary>
		private List<RailroadTrainSpec> m_lst_pTrainSpecs = new List<RailroadTrainSpec>();
		private Dictionary<string, RailroadTrainSpec> m_dct_strTrainID_to_pSpec = new Dictionary<string, RailroadTrainSpec>();

		#endregion

		//------------------------------------------------------------------------------------------------------------
		#region De/Constructors

		public RailroadTrainSpecManager() : base()
		{
			s_instance = this;
		}

		///--------------------------------------------------------------------------------------------
		~RailroadTrainSpecManager()
		{
			if (ReferenceEquals(s_instance, this))
				s_instance = null;
		}

		///--------------------------------------------------------------------------------------------
		public static RailroadTrainSpecManager Get { get { return s_instance; } }

		#endregion

		//------------------------------------------------------------------------------------------------------------
		#region Methods 

		/* --------------------------------------------------------------------------------------- */
		public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_strType_to_lstProperties)
		{
			// Null input leaves the manager empty, and entries other than "Default" are ignored.
			if (dct_strType_to_lstProperties == null)
				return;
			
			if (dct_strType_to_lstProperties.ContainsKey("Default"))
			{
				List<Dictionary<string, string>> lst_tDefaults = dct_strType_to_lstProperties["Default"];
				
				for (int i = 0; i < lst_tDefaults.Count; ++i)
				{
					RailroadTrainSpec pSpec = new RailroadTrainSpec(lst_tDefaults[i]);
					// A duplicate TrainID throws ArgumentException; the dictionary add comes
					// before the list add, so the two collections stay matched up to the failing
					// spec.
					m_dct_strTrainID_to_pSpec.Add(pSpec.TrainID, pSpec);
					m_lst_pTrainSpecs.Add(pSpec);
				}
			}
		}

		/* --------------------------------------------------------------------------------------- */
		public int GetNumTrainSpecs()
		{
			return m_lst_pTrainSpecs.Count;
		}
		
		/* --------------------------------------------------------------------------------------- */
		public RailroadTrainSpec GetTrainSpec(string strTrainID)
		{
			return m_dct_strTrainID_to_pSpec[strTrainID];
		}

		/// <summary>
		/// Index equals slot; an index out of range throws ArgumentOutOfRangeException.
		/// </summary>
		public RailroadTrainSpec GetTrainSpec(int nIndex)
		{
			return m_lst_pTrainSpecs[nIndex];
		}

		public List<string> GetAllTrainIDs()
		{
			// Returns a new list in dictionary enumeration order, which is not guaranteed to be
			// load order; changing it leaves the manager unaffected.
			return new List<string>(m_dct_strTrainID_to_pSpec.Keys);
		}

		#endregion

	} // Class RailroadTrainSpecManager
} // namespace Game
