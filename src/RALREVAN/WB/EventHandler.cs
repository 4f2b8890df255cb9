/*
 * Routes world builder events to the game's managers and menus: most Notify_ methods forward an
 * event to the managers that track it, in a fixed order, and a few do extra work before
 * forwarding. One shared instance is set by the constructor and read through Get, and the
 * finalizer clears it only if no newer instance has replaced it. Building state changes can create
 * order boards and shipment ports, switch dependent landmarks, and inform the production and
 * building order managers. XP changes are held back by a flag and a delayed coroutine, which then
 * sends the xp, sc and hc counts to the server unless offline mode is on.
 */
using System.Collections;

namespace RALREVAN.WB
{
	/// <summary>
	/// The EventHandler class receives world builder events.
	/// </summary>
	public class EventHandler : RALREVAN.TK2D.EventHandler
	{
		/// <summary>
		/// Holds the most recently constructed instance, so the last one built replaces any earlier
		/// one.
		/// </summary>
		static EventHandler s_instance = null;
		/// <summary>
		/// Returns null until an instance has been constructed, and again after that instance has
		/// been finalized.
		/// </summary>
		static public EventHandler Get { get { return s_instance; } }
		
		public EventHandler()
		{
			// Overwrites any earlier instance without checking for one.
			s_instance = this;
		}
		
		/// <summary>
		/// Clears the shared instance when this object is finalized, unless a newer instance has
		/// already replaced it.
		/// </summary>
		~EventHandler()
		{
			// The identity check stops a stale instance that is finalized late from clearing a
			// newer instance that already took its place.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		//-------------------------------------------------------------------------
		// World Objects
		//-------------------------------------------------------------------------
		public virtual void Notify_WorldObjectRestored(WorldObject pWorldObject)
		{
		}
		
		/// <summary>
		/// Tools are told first, and only when bNotify_Tools is true. Building-only work comes
		/// next, and the organizer and person manager are told last. Every object type reaches the
		/// organizer and the person manager, which also receive the old phase where their calls
		/// take it.
		/// </summary>
		public virtual void Notify_WorldObjectChangedState(WorldObject pObject, WorldObject.Phase eOldPhase, bool bNotify_Tools = true )
		{
			if( bNotify_Tools )
				ToolManager.Get.Notify_WorldObjectChangedState(pObject);
				
			if( pObject is BuildingObject )
			{
				BuildingObject pBuildingObject = pObject as BuildingObject;
				
				// An order board is created only when the spec names a context and the building is
				// now restored. Its order count comes from the current xp level; for example, if
				// the xp level is 5, the spec's GetNumOrders(5) sets the count.
				if(pBuildingObject != null && !string.IsNullOrEmpty(pBuildingObject.Spec.OrderBoardContext))
				{
					if ( pBuildingObject.IsRestored() )
					{
						int iXP = LevelManager.Get.GetLevel( "xp", false );
						int iNumOrders = ResourceOrderBoardSpecManager.Get.GetOrderBoardSpec( pBuildingObject.Spec.OrderBoardContext ).GetNumOrders( iXP );
						ResourceOrderBoardManager.Get.CreateOrderBoard( pBuildingObject.Spec.OrderBoardContext, iNumOrders );
					}
				}
				
				// The shipment port follows the same rule as the order board: a named context and
				// a restored building.
				if(pBuildingObject != null && !string.IsNullOrEmpty(pBuildingObject.Spec.TimedCargoShipmentPortContext))
				{
					if ( pBuildingObject.IsRestored() )
					{
						TimedCargoShipmentPortManager.Get.CreateShipmentPort( pBuildingObject.Spec.TimedCargoShipmentPortContext );
					}
				}
				
				//If we are switching levels of a landmark we need to turn on references to other landmarks structures, inactive versions
				if( (eOldPhase >= WorldObject.Phase.RestoringStart && eOldPhase <= WorldObject.Phase.RestoringEnd ) ||
					(eOldPhase >= WorldObject.Phase.RestoreFinishedStart && eOldPhase <= WorldObject.Phase.RestoreFinishedEnd ) )
				{
					// The phase range tests depend on the declared order of the Phase values,
					// where each Start..End pair brackets a group. Every landmark building whose
					// landmark spec depends on this building's structure is switched at once to
					// its inactive-available dependency state.
					if( pBuildingObject.IsRestored() )
					{
						foreach( BuildingObject pOtherBuilding in WorldObjectOrganizer.Get.Buildings_Landmarks )
						{
							if( LandmarkSpecManager.Get.GetLandmarkSpec(pOtherBuilding.Spec.LandmarkStructure).LandmarkDependentOn == pBuildingObject.Spec.LandmarkStructure )
								pOtherBuilding.SwitchToLevelInstantly( WorldObject.State.LANDMARK_DEPENDENCY_INACTIVE_AVAILABLE, true, true );
						}
					}
				}
				
				// This check runs on every state change of a building that can produce, not only
				// on the change that finishes construction.
				if( pBuildingObject.CanProduce() )
					ProductionStructureManager.Get.Notify_ProductionStructureBuilt(pBuildingObject);
					
				BuildingOrderManager.Get.Notify_WorldObjectChangedState(pBuildingObject);
			}
			
			// For a non-building object, these two calls are the only work done after the tools
			// are told.
			WorldObjectOrganizer.Get.Notify_WorldObjectChangedState(pObject, eOldPhase);
			PersonManager.Get.Notify_WorldObjectChangedState(pObject);
		}
		
		public virtual void Notify_SpecialStructureBuilt( string[] strSpecialStructureCodes )
		{
			// Quests are told about the built codes before conditions are re-checked, so quest
			// state is already updated when the specs re-evaluate.
			QuestManager.Get.Notify_SpecialStructureBuilt(strSpecialStructureCodes);
			WorldObjectSpecManager.Get.Notify_ConditionChanged();
		}
		
		//-------------------------------------------------------------------------
		// Resourcess
		//-------------------------------------------------------------------------
		public override void Notify_ResourcesChanged(string strResourceCode)
		{
			// The base handler always runs first. The economy manager and the details menu are
			// skipped while the simulation ignores resource updates, but storage capacity is
			// updated in every case.
			base.Notify_ResourcesChanged(strResourceCode);
			
			if(!SimulationManager.Get.ShouldIgnoreResourceUpdates())
			{
				EconomyManager.Get.Notify_ResourcesChanged(strResourceCode);
				
				if(Menu_ResourceDetails.Get.Showing)
					Menu_ResourceDetails.Get.Notify_ResourcesChanged();
			}
			
			StorageCapacityManager.Get.Notify_ResourcesChanged();
		}
		
		/// <summary>
		/// As an iterator, the body runs only when the caller iterates the result or starts it as a
		/// coroutine; calling the method alone does nothing. All of the work happens on the first
		/// step, before the yield break.
		/// </summary>
		public virtual IEnumerator Notify_LevelUp( string strResourceCode, int iNewLevel )
		{
			if( strResourceCode == "xp" )
			{
				//Update the number of orders
				foreach ( ResourceOrderBoard pOrderBoard in ResourceOrderBoardManager.Get.GetAllOrderBoards() )
				{
					ResourceOrderBoardSpec pSpec = ResourceOrderBoardSpecManager.Get.GetOrderBoardSpec( pOrderBoard.OrderBoardContext );
					int iCurrentNumOrders = pOrderBoard.GetNumOrders();
					// The difference in order counts is appended. For example, a board with 3
					// orders whose spec gives 5 at the new level calls AppendNewOrders(2).
					int iNewNumOrders = pSpec.GetNumOrders( iNewLevel );
					if ( iCurrentNumOrders != iNewNumOrders )
						pOrderBoard.AppendNewOrders( iNewNumOrders - iCurrentNumOrders );
				}
				
				// These managers are refreshed only on an xp level-up; level-ups of other
				// resources do nothing here.
				ProductionPipelineManager.Get.Notify_LevelUp();
				EconomyManager.Get.Notify_LevelUp();
				BuildingOrderManager.Get.Notify_LevelUp();
				StorageCapacityManager.Get.Notify_LevelUp();
			}

			yield break;
		}
		
		/// <summary>
		/// Stays true while a HandleXPChange coroutine is waiting, so further xp changes during
		/// that wait start no second coroutine. Because the counts are read after the wait, one
		/// send carries the latest values.
		/// </summary>
		bool m_bXPChangeQueued = false;
		public virtual void Notify_XPChanged(string strResourceCode)
		{
			if(strResourceCode == "xp" && !m_bXPChangeQueued)
			{
				m_bXPChangeQueued = true;
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HandleXPChange(),string.Empty));
			}
		}
		
		System.Collections.IEnumerator HandleXPChange()
		{
			// The wait length comes from the tuning data, so several xp changes inside this window
			// produce a single server update.
			float fDelay = JSONData.Get.Tuning_WB.UserUpdateRequestDelay;
			yield return new UnityEngine.WaitForSeconds(fDelay);
			// The flag is cleared before the counts are read and the request is made, so an xp
			// change during the server call queues another update.
			m_bXPChangeQueued = false;
			
			long iXp = ResourceManager.Get.GetResourceCount("xp");
			long iSoftCurrency = ResourceManager.Get.GetResourceCount("sc");
			long iHardCurrency = ResourceManager.Get.GetResourceCount("hc");
			
			// In offline mode, the delay and the flag reset still happen, but nothing is sent.
			if(!RALREVAN.DebugOptions.Get.OfflineMode)
			{
				ServerCommunication.GenericResponse updateUserResult = new ServerCommunication.GenericResponse();
				// The coroutine waits until UpdateUser finishes, and the outcome is read from the
				// updateUserResult object passed in.
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(IdentityManager.Get.UpdateUser(null, true, updateUserResult, iXp, iSoftCurrency, iHardCurrency ),string.Empty));

				// Any response code other than success hands the server message to the game's
				// error handler.
				if(updateUserResult.responseCode != (int)ServerCommunication.ResponseCode.success)
					GameLogic.Get.HandleError(updateUserResult.message);
			}
		}
		
		//-------------------------------------------------------------------------
		// World Objects
		//-------------------------------------------------------------------------
		public virtual void Notify_WorldObjectAdded(WorldObject pObject)
		{
			// On add, the building order manager is told before the person manager; removal below
			// uses the reverse order.
			if(pObject is BuildingObject)
				BuildingOrderManager.Get.Notify_WorldObjectAdded(pObject as BuildingObject);
			
			PersonManager.Get.Notify_WorldObjectAdded(pObject);
		}
		
		public virtual void Notify_WorldObjectRemoved(WorldObject pObject)
		{
			PersonManager.Get.Notify_WorldObjectRemoved(pObject);
			
			if(pObject is BuildingObject)
				BuildingOrderManager.Get.Notify_WorldObjectRemoved(pObject as BuildingObject);
		}
		
		//-------------------------------------------------------------------------
		// Relocation
		//-------------------------------------------------------------------------
		public virtual void Notify_WorldObjectRelocationBegan(WorldObject pObject)
		{
			// The object handles its own relocation step before the person manager is told, and
			// the cancel and relocated handlers below keep the same order.
			pObject.Notify_RelocationBegan();
			PersonManager.Get.Notify_WorldObjectRelocationBegan(pObject);
		}

		/// <summary>
		/// Empty hook that a subclass can override.
		/// </summary>
		public virtual void Notify_WorldObjectPlacementCanceled(WorldObjectSpec pObjectSpec)
		{
		}
		
		public virtual void Notify_WorldObjectRelocationCanceled(WorldObject pObject)
		{
			pObject.Notify_RelocationCanceled();
			PersonManager.Get.Notify_WorldObjectRelocationCanceled(pObject);
		}
		
		public virtual void Notify_WorldObjectRelocated(WorldObject pObject)
		{
			pObject.Notify_Relocated();
			PersonManager.Get.Notify_WorldObjectRelocated(pObject);
		}
		
		//-------------------------------------------------------------------------
		// World Sorting
		//-------------------------------------------------------------------------
		public virtual void Notify_SortingChanged()
		{
			PersonManager.Get.Notify_SortingChanged();
		}
		
		//-------------------------------------------------------------------------
		// Quests
		//-------------------------------------------------------------------------
		public override void Notify_GlobalVariableChanged(string strVariableName)
		{
			// The quest detail menu is refreshed only when it is showing a quest that this
			// variable touched. Spec conditions are re-checked in every case.
			System.Collections.Generic.List<Quest> TouchedQuests = QuestManager.Get.Notify_GlobalVariableChanged(strVariableName);
			
			if( Menu_QuestDetails.Get.Showing && TouchedQuests.Contains(Menu_QuestDetails.Get.CurrentQuest))
				Menu_QuestDetails.Get.Refresh();
			
			WorldObjectSpecManager.Get.Notify_ConditionChanged();
		}
		
		/// <summary>
		/// bTimed selects the timed or plain tracker call, and the count and home-world flag pass
		/// through to it. The achievements menu refreshes whenever it is showing, whether or not
		/// any quest was touched.
		/// </summary>
		public virtual void Notify_ActionOccurred(string strActionName, long iNumTimesOccured = 1, bool bAlwaysHomeWorld = false, bool bTimed = false)
		{
			if(bTimed)
				ActionTracker_WB.Get.TrackTimedAction(strActionName, iNumTimesOccured, bAlwaysHomeWorld);
			else
				ActionTracker_WB.Get.TrackAction(strActionName, iNumTimesOccured, bAlwaysHomeWorld);
			
			System.Collections.Generic.List<Quest> TouchedQuests = QuestManager.Get.Notify_ActionOccurred(strActionName);
			
			if(Menu_QuestDetails.Get.Showing && TouchedQuests.Contains(Menu_QuestDetails.Get.CurrentQuest))
				Menu_QuestDetails.Get.Refresh();

			if(Menu_Achievements.Get.Showing)
				Menu_Achievements.Get.Refresh();
		}
		
		
		//-------------------------------------------------------------------------
		// World Views
		//-------------------------------------------------------------------------
		
		public virtual void Notify_DeactivatedWorldEditorTool()
		{
		}
		
		public virtual void Notify_WorldViewChanged()
		{
			WB.ToolManager.Get.Notify_WorldViewChanged();
			// Floating text is rescaled with the inverse text scale of the new view, after the
			// tools are told.
			TK2D.FloatingTextManager.Get.Notify_UpdateTextInWorld(WorldView.Get.GetInverseWorldTextScale());
		}
		
		public virtual void Notify_TouchDownInWorld()
		{
		}
		
		public virtual void Notify_ClickInWorld()
		{
		}

		//-------------------------------------------------------------------------
		// Production
		//-------------------------------------------------------------------------

		public virtual void Notify_ProductionGoodQueued( ProductionStructure pProductionStructure, string strResourceQueued ) 
		{ 
			// Two actions are tracked, one per structure instance and one that combines all
			// instances. For example, structure ID Mill, instance 2 and resource flour give
			// ProductionQueue_Mill_2_flour, then ProductionQueue_Mill_flour.
			System.Text.StringBuilder sbActionBase = new System.Text.StringBuilder("ProductionQueue_<STRUCTURE>_<INSTANCE>_<RESOURCE>");
			sbActionBase = sbActionBase.Replace("<STRUCTURE>", pProductionStructure.Spec.ProductionStructureID);
			sbActionBase = sbActionBase.Replace("<INSTANCE>", pProductionStructure.StructureInstanceID.ToString());
			sbActionBase = sbActionBase.Replace("<RESOURCE>", strResourceQueued);
			
			ActionTracker_WB.Get.TrackAction(sbActionBase.ToString());
			
			System.Text.StringBuilder sbActionAggregate = new System.Text.StringBuilder("ProductionQueue_<STRUCTURE>_<RESOURCE>");
			sbActionAggregate = sbActionAggregate.Replace("<STRUCTURE>", pProductionStructure.Spec.ProductionStructureID);
			sbActionAggregate = sbActionAggregate.Replace("<RESOURCE>", strResourceQueued);
			
			ActionTracker_WB.Get.TrackAction(sbActionAggregate.ToString());
		}
		
		public virtual void Notify_ProductionGoodFinished( ProductionStructure pProductionStructure, string strResourceProduced ) 
		{ 
			// Completion uses the same two-name pattern as queuing; Mill, 2 and flour give
			// ProductionComplete_Mill_2_flour, then ProductionComplete_Mill_flour.
			System.Text.StringBuilder sbActionBase = new System.Text.StringBuilder("ProductionComplete_<STRUCTURE>_<INSTANCE>_<RESOURCE>");
			sbActionBase = sbActionBase.Replace("<STRUCTURE>", pProductionStructure.Spec.ProductionStructureID);
			sbActionBase = sbActionBase.Replace("<INSTANCE>", pProductionStructure.StructureInstanceID.ToString());
			sbActionBase = sbActionBase.Replace("<RESOURCE>", strResourceProduced);
			
			ActionTracker_WB.Get.TrackAction(sbActionBase.ToString());
			
			System.Text.StringBuilder sbActionAggregate = new System.Text.StringBuilder("ProductionComplete_<STRUCTURE>_<RESOURCE>");
			sbActionAggregate = sbActionAggregate.Replace("<STRUCTURE>", pProductionStructure.Spec.ProductionStructureID);
			sbActionAggregate = sbActionAggregate.Replace("<RESOURCE>", strResourceProduced);
			
			ActionTracker_WB.Get.TrackAction(sbActionAggregate.ToString());
		}
		
		/// <summary>
		/// Empty hook that a subclass can override.
		/// </summary>
		public virtual void Notify_GoodCollected( ProductionGoodSpec pGoodSpec, BuildingObject pBuilding, long iGoodCount ) 
		{ 
		}
		
		//-------------------------------------------------------------------------
		// Level Up
		//-------------------------------------------------------------------------
		
		public virtual void Notify_LevelUpPopupClosed()
		{
			// Closing the popup only closes the level-up menu.
			Menu_LevelUp.Get.Close();
		}

		//-------------------------------------------------------------------------
		// Resource Orders
		//-------------------------------------------------------------------------
		
		public virtual void Notify_ResourceOrderCompleted( int iResourceOrderIndex, string strOrderBoardContext )
		{
		}
		
		public virtual void Notify_ResourceOrderDeparting( int iResourceOrderIndex, string strOrderBoardcontext )
		{
		}
		
		public virtual void Notify_ResourceOrderFinishedDeparting( int iResourceOrderIndex, string strOrderBoardContext )
		{
			// Used to tell menu to forget about "cached" order as the order is no longer valid on the orderboard ( because it departed )
			// This happens when the player "collects" an order vs a ship departing with the order.
			Menu_ResourceOrderBoard.Get.Notify_ResourceOrderFinishedDeparting( iResourceOrderIndex, strOrderBoardContext );
		}
		
		public virtual void Notify_ResourceOrderArriving( int iResourceOrderIndex, string strOrderBoardContext )
		{
			// Arrival events pass straight to the order board menu with the index and context
			// unchanged.
			Menu_ResourceOrderBoard.Get.Notify_ResourceOrderArriving( iResourceOrderIndex, strOrderBoardContext );
		}
		
		public virtual void Notify_ResourceOrderFinishedArriving( int iResourceOrderIndex, string strOrderBoardContext )
		{
			Menu_ResourceOrderBoard.Get.Notify_ResourceOrderFinishedArriving( iResourceOrderIndex, strOrderBoardContext );
		}
		
		public override void Notify_DooberCreated(RALREVAN.TK2D.ResourceDoober pDoober)
		{
			// Doober lifecycle events go to the inventory popup indicator.
			InventoryPopupIndicator.Get.Notify_DooberCreated(pDoober);
		}
		
		public override void Notify_DooberStartedMoving_PostSettle(RALREVAN.TK2D.ResourceDoober pDoober)
		{
			InventoryPopupIndicator.Get.Notify_DooberStartedMoving_PostSettle(pDoober);
		}
		
		public override void Notify_DooberDestroyed(RALREVAN.TK2D.ResourceDoober pDoober)
		{
			InventoryPopupIndicator.Get.Notify_DooberDestroyed(pDoober);
			
			// The level-up menu gets the doober only while it is showing. The as cast passes null
			// when the doober is not the world builder ResourceDoober type.
			if(Menu_LevelUp.Get.Showing)
				Menu_LevelUp.Get.Notify_DooberDestroyed(pDoober as ResourceDoober);
		}

		public virtual void Notify_ResourceOrderRushed( int iResourceOrderIndex, string strOrderBoardContext )
		{
		}
		
		public virtual void Notify_SocialUserEventChanged(int iEventType)
		{
			// Does nothing for now.
		}
		
		//Notification of an object being placed into storage
		public virtual void Notify_BuildingObjectStored(BuildingStorageData pData){}
		/// <summary>
		/// Empty storage hooks that a subclass can override.
		/// </summary>
		public virtual void Notify_BuildingObjectRemovedFromStorage(BuildingObject pBuildingObject){}
	}
}
