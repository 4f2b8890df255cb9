/*
 * Tracks which building one building order targets and a bounded history of the building instance
 * ids it has targeted, and converts to and from save data. A new order takes its id from a static
 * counter, while a restored order keeps its saved id and raises the counter past it. The history
 * size comes from the spec's MaxHistory. SetBuilding records each real id in the history and then
 * asks the game saver to save the misc context.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public class BuildingOrderType
	{
		/// <summary>
		/// Shared by every instance. It holds the next id the spec constructor hands out, and the
		/// data constructor raises it so that restored ids are never handed out again.
		/// </summary>
		private static int s_iNextInstanceID;

		private BuildingOrderTypeSpec m_pSpec;
		private int m_iUniqueInstanceID = -1;
		/// <summary>
		/// -1 means no building is set, and HasBuildingSet and SetBuilding both rely on that.
		/// </summary>
		private int m_iUniqueBuildingInstanceID = -1;
		private RecencyBuffer<int> m_rb_iBuildingInstanceIDs;

		public BuildingOrderType (BuildingOrderTypeSpec pSpec)
		{
			m_pSpec = pSpec;
			m_iUniqueInstanceID = s_iNextInstanceID;
			s_iNextInstanceID++;

			m_rb_iBuildingInstanceIDs = new RecencyBuffer<int>(m_pSpec.MaxHistory, true);
		}

		public BuildingOrderType (BuildingOrderTypeData pData)
		{
			m_pSpec = BuildingOrderManager.Get.GetSpec(pData.TypeID);
			m_iUniqueInstanceID = pData.UniqueInstanceID;
			m_iUniqueBuildingInstanceID = pData.BuildingInstanceID;

			// Example: with the counter at 3, a saved id of 7 moves it to 8, while a saved id of 1
			// leaves it at 3.
			s_iNextInstanceID = Mathf.Max(m_iUniqueInstanceID + 1, s_iNextInstanceID);

			m_rb_iBuildingInstanceIDs = new RecencyBuffer<int>(m_pSpec.MaxHistory, true);

			int nCount = pData.RecentBuildingInstanceIDs.Count;
			// Entries are pushed from the last saved one to the first, so the entry WriteData
			// wrote first is pushed last.
			for (int iID = nCount - 1; iID >= 0; iID--)
			{
				m_rb_iBuildingInstanceIDs.Push(pData.RecentBuildingInstanceIDs[iID]);
			}
		}

		// bah unity
		static BuildingOrderType() {}

		#region Getters

		public BuildingOrderTypeSpec Spec
		{
			get { return m_pSpec; }
		}

		public int BuildingInstanceID
		{
			get { return m_iUniqueBuildingInstanceID; }
		}

		#endregion

		public BuildingOrderTypeData WriteData(int iMode)
		{
			BuildingOrderTypeData pData = new BuildingOrderTypeData();

			// default data
			pData.TypeID = m_pSpec.TypeID;
			pData.UniqueInstanceID = m_iUniqueInstanceID;
			pData.BuildingInstanceID = m_iUniqueBuildingInstanceID;

			// copy recent
			if (m_rb_iBuildingInstanceIDs.List != null)
			{
				foreach (int iID in m_rb_iBuildingInstanceIDs.List)
				{
					pData.RecentBuildingInstanceIDs.Add(iID);
				}
			}

			return pData;
		}

		public void SetBuilding( int iUniqueBuildingInstanceID )
		{
			m_iUniqueBuildingInstanceID = iUniqueBuildingInstanceID;

			// Clearing with -1 is not recorded in the history, but it still triggers a save below.
			if (m_iUniqueBuildingInstanceID != -1)
			{
				m_rb_iBuildingInstanceIDs.Push(m_iUniqueBuildingInstanceID);
			}

			RequestSave();
		}

		public bool WasBuildingInstanceIDUsedRecently(int iUniqueBuildingInstanceID)
		{
			return (m_rb_iBuildingInstanceIDs.Find(iUniqueBuildingInstanceID) >= 0);
		}

		public bool HasBuildingSet()
		{
			return (m_iUniqueBuildingInstanceID != -1);
		}

		public virtual BuildingObject FindBuilding()
		{
			List<BuildingObject> lst_pBuildings = BuildingOrderManager.Get.GetAvailableUpgradeableBuildings();

			if (lst_pBuildings == null || lst_pBuildings.Count <= 0)
			{
				// when no upgradeable buildings exists nothing can be done
				return null;
			}

			return lst_pBuildings.GetRandomMember();
		}

		public void ClearBuildingSet()
		{
			SetBuilding(-1);
		}

		public virtual bool ShouldFindNewBuilding()
		{
			return true;
		}

		private void RequestSave()
		{
			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.Misc );
		}
	}
}
