/*
 * Extends the base game restorer with the steps run after a saved world is restored.
 * PostRestoreGame reconnects each building and clearable to its production structure and collects
 * the ones that fail. Once both loops finish, it destroys those objects, first moving them into
 * building storage when SaveErrorHandler returns false. It then finishes production structures,
 * decorations, people and road transitions. Two lazily created ID sets answer the Should queries
 * and are filled through the Add methods; the size-change set is discarded after the version
 * upgrade step.
 */
using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;
using Google.Protobuf;

namespace RALREVAN.WB
{
	public class GameRestorer : RALREVAN.GameRestorer
	{
		/// <summary>
		/// Set by each constructor; Get returns the latest instance.
		/// </summary>
		private static GameRestorer s_instance;
		/// <summary>
		/// Both sets stay null until their first ID is added, and their queries return false while
		/// null.
		/// </summary>
		private HashSet<string> m_set_strWorldObjectIDsWithSizeChange = null;
		private HashSet<string> m_set_strWorldObjectIDsToForceRemove = null;
		
		public GameRestorer()
		{
			s_instance = this;
		}
		
		public static GameRestorer Get
		{
			get
			{
				return s_instance;
			}
		}
		
		~GameRestorer()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		#region FUNCTIONS

		#region Accessors
		public bool ShouldRemoveWorldObjectForSizeChange(string strWorldObjectID)
		{
			return m_set_strWorldObjectIDsWithSizeChange != null && m_set_strWorldObjectIDsWithSizeChange.Contains(strWorldObjectID);
		}
		
		public bool ShouldForceRemoveWorldObject(WorldObjectData pObjectData)
		{
			if (m_set_strWorldObjectIDsToForceRemove != null)
			{
				// A listed ID is force-removed only when its saved data has no Size.
				return m_set_strWorldObjectIDsToForceRemove.Contains(pObjectData.UniqueWorldObjectID) && pObjectData.Size == null;
			}
			return false;
		}
		
		#endregion
		
		public void AddWorldObjectWithSizeChange(string strWorldObjectID)
		{
			if (m_set_strWorldObjectIDsWithSizeChange == null)
			{
				m_set_strWorldObjectIDsWithSizeChange = new HashSet<string>();
			}
			// The HashSet ignores a repeated ID.
			m_set_strWorldObjectIDsWithSizeChange.Add(strWorldObjectID);
		}
		
		#region Protected Functions
		protected override void PostRestoreGame()
		{
			RALREVANAppNotificationManager.Get.PostRestore();

			List<BuildingObject> failedBuildings = new List<BuildingObject>();
			foreach(BuildingObject bldg in WorldObjectOrganizer.Get.Buildings)
			{
				bool postRestoreSuccessful = PostRestoreBuilding(bldg);
				if(!postRestoreSuccessful)
				{
					failedBuildings.Add(bldg);
				}
			}

			foreach(BuildingObject clearable in WorldObjectOrganizer.Get.Clearables)
			{
				bool postRestoreSuccessful = PostRestoreBuilding(clearable);

				if(!postRestoreSuccessful)
				{
					failedBuildings.Add(clearable);
				}
			}

			// Failures are handled only after both loops, so nothing is destroyed while the
			// organizer's collections are being enumerated.
			for(int i = 0; i < failedBuildings.Count; i++)
			{
				BuildingObject failedObject = failedBuildings[i];
				bool spaceAvailable = SaveErrorHandler.Get.AddFailedWorldObjectData(failedObject.Spec.UniqueWorldObjectID, failedObject.Flipped, failedObject.GridLocation);
				// When AddFailedWorldObjectData returns false, the object's storage data is
				// auto-stored and announced, and then the object is destroyed; otherwise it is
				// only destroyed.
				if(!spaceAvailable)
				{
					BuildingStorageData storageData = failedObject.CreateStorageData();
					BuildingStorageManager.Get.AddAutoStoredObject(storageData);
					WorldObjectManager.Get.DestroyWorldObject(failedObject);
					EventHandler.Get.Notify_BuildingObjectStored(storageData);
				} 
				else 
				{
					WorldObjectManager.Get.DestroyWorldObject(failedObject);
				}
			}

			ProductionStructureManager.Get.PostRestore();
			InteractiveDecorationStructureManager.Get.PostRestore();

			foreach (Person person in PersonManager.Get.AllPersons)
			{
				person.PostRestore();
			}
			InteractiveDecorationStructureManager.Get.CheckPersonRestore();
				
			foreach (RoadObject road in WorldObjectOrganizer.Get.Roads)
			{
				RoadTransitionManager.Get.UpdateRoadTransitions(road.BaseView as RoadView, false);
			}
		}
		
		protected virtual bool PostRestoreBuilding(BuildingObject pBuildingObject)
		{
			if (pBuildingObject.HasProductionStructure())
			{
				if (ProductionStructureManager.Get.IsProductionStructure(pBuildingObject.UniqueProductionStructureInstanceID))
				{
					ProductionStructure pStructure = ProductionStructureManager.Get.GetProductionStructure(pBuildingObject.UniqueProductionStructureInstanceID);
					pStructure.SetBuildingPostRestore(pBuildingObject);
				}
				else
				{
					// The only failure case: the building has a production structure ID that the
					// manager does not know.
					return false;
				}
			}
			
			pBuildingObject.CreateBorderObjects();
			pBuildingObject.ScheduleNotificationsPostRestore();

			if(pBuildingObject.IsLandmark() && !pBuildingObject.IsRestored())
			{
				string landmarkDependent = LandmarkSpecManager.Get.GetLandmarkSpec(pBuildingObject.Spec.LandmarkStructure).LandmarkDependentOn;
				// A landmark that is not yet restored jumps straight to level 2 when the landmark
				// it depends on is already restored; an empty dependency leaves it unchanged.
				if(!String.IsNullOrEmpty(landmarkDependent) && WorldObjectOrganizer.Get.GetLandmarkBuilding(landmarkDependent).IsRestored())
				{
					pBuildingObject.SwitchToLevelInstantly(2, true, true);
				}
			}

			return true;
		}

		protected override void UpgradeSaveForVersion_PostRestore(int iVersion)
		{
			base.UpgradeSaveForVersion_PostRestore(iVersion);
			
			string strVersion = iVersion.ToString();
			
			// The map upgrade runs only when the upgrade table has an entry keyed by the version
			// number as text, for example "12" for version 12.
			if (JSONData.Get.WorldMapUpgrade_WB.WorldMapUpgrades.ContainsKey(strVersion))
			{
				WorldMapInitializer.Get.UpgradeWorldMap(iVersion);
			}
			// The size-change IDs are dropped here, so ShouldRemoveWorldObjectForSizeChange
			// returns false afterwards.
			if (m_set_strWorldObjectIDsWithSizeChange != null)
			{
				m_set_strWorldObjectIDsWithSizeChange.Clear();
				m_set_strWorldObjectIDsWithSizeChange = null;
			}
		}
		
		protected void AddWorldObjectToForceRemove(string strWorldObjectID)
		{
			if (m_set_strWorldObjectIDsToForceRemove == null)
			{
				m_set_strWorldObjectIDsToForceRemove = new HashSet<string>();
			}
			m_set_strWorldObjectIDsToForceRemove.Add(strWorldObjectID);
		}
		#endregion

		#endregion
	}
}
