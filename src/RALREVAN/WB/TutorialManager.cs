/*
 * Extends the shared tutorial manager with world-building hooks whose base bodies do nothing or
 * return false, except placement selection, which returns true. These defaults hold unless a
 * subclass overrides them. The class also stores one inventory ID for the inventory-full message.
 */
using UnityEngine;

using RALREVAN;

namespace RALREVAN.WB
{
	public class TutorialManager : RALREVAN.TutorialManager
	{
		private static TutorialManager						s_instance;
		
		/// <summary>
		/// Stays 0 until SetInventoryIDForInventoryFullMessage is called; the getter returns the
		/// last value set.
		/// </summary>
		private int											m_iInventoryIDForInventoryFullMessage;
		
		public static new TutorialManager	Get				{ get { return s_instance; } }
		
		public TutorialManager()														{ s_instance = this; }
		~TutorialManager()																{ if (ReferenceEquals(s_instance, this)) s_instance = null; }
		
		// Functions - Interface //
		public virtual bool					IsFreeToHurryBuilding(BuildingObject pBuildingObject, string strHurryContext)			{ return false; }
		/// <summary>
		/// Returns true by default, so a newly placed object is selected unless an override returns
		/// false.
		/// </summary>
		public virtual bool					ShouldSelectWorldObjectAfterPlacement(WorldObject pObjectCreated)						{ return true; }

		public virtual void					Notify_WorldObjectSelected(WorldObject pWorldObject)									{}
				
		public virtual void					Notify_UpgradeButtonInStorageMenuClicked(int iInventoryID)								{}
		public virtual bool					ShouldShowPresentationForRequestingOrderHelp()											{ return false; }
		public virtual bool					ShouldShowPresentationForTrashingOrder()												{ return false; }
		public virtual bool					ShouldShowPresentationForReadingInboxMessage()											{ return false; }
		public virtual void					SetLastUpgradedBuilding(BuildingObject pBuilding)										{}
		public virtual void					Notify_AttemptingToClearClearable()														{}

		public void							SetInventoryIDForInventoryFullMessage(int iInventoryID)									{ m_iInventoryIDForInventoryFullMessage = iInventoryID; }
		public int							GetInventoryIDForInventoryFullMessage()													{ return m_iInventoryIDForInventoryFullMessage; }
		
		public virtual void					Notify_ButtonPressed(string strButtonContext)											{}
	}
};
