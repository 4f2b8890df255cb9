/*
 * Drags a half-transparent ghost of a person around the grid and, on release, places the real
 * person if the spot is valid. Configure must run before Activate, which builds the ghost view and
 * its tinter from the stored spec. Each touch move repositions the ghost at an offset grid
 * location and re-checks validity. It also switches the held-over state on the building of the
 * first available interactive decoration structure. Touch up either cancels or starts a coroutine
 * that charges the cost (skipped for stored persons), creates and registers the person, and logs
 * analytics. It also sets a flag so the next Update deactivates the tool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;

namespace Game
{
	public class Tool_PlacePerson :	Tool
	{
		#region Public Functions
		
		public PersonSpec PersonSpec { get { return m_pPersonSpec; } }
		
		public override void Activate()
		{
			if (AnalyticDataManager.Get.FirstAction)
			{
				AnalyticDataManager.Get.FirstAction = false;
				// Only the first action of the session is logged; clearing FirstAction stops later
				// tools from logging it again.
				AnalyticDataManager.Get.LogEvent_FirstAction("PlacedPerson","Person:<NAME>".Replace("<NAME>",m_pPersonSpec.UniquePersonID));
			}
			
			base.Activate();
			
			m_bHandleDeactivate = false;
			
			// A fresh ghost view is made on every activation; it is destroyed on a valid drop or
			// in Deactivate.
			m_pPersonView = PersonFactory.Get.CreatePersonView(m_pPersonSpec);
			
			PersonView_2D pTypedView = (m_pPersonView as PersonView_2D);
			
			// Visual
			pTypedView.Visual.SetAlpha(0.5f);
			m_pPersonView.SetRenderLayer(10);
			
			// Colors
			var stObjectPlacement = JSONData.Get.Tuning_WB.ObjectPlacement;
			m_pTinter = new ContextualTinter(stObjectPlacement.Color_CanPlace.ToColor(), stObjectPlacement.Color_UniqueAvailable.ToColor(), stObjectPlacement.Color_CannotPlace.ToColor(), stObjectPlacement.GlowCycleTime);

			// Initial check
			m_bIsValidLocation = false;
			// Starting as true means the first move that is not over the matching building sends
			// it the began and finished notifications. A first move that lands on the building
			// sends nothing, because that branch needs this flag to be false.
			m_bNotifiedBuilding = true;
			m_pTinter.Notify_BeingPlaced(false);
			// The ghost starts in the cannot-place tint until the first touch move evaluates the
			// location.
			pTypedView.Visual.SetColor(m_pTinter.CurrentColor);
		}
		
		public void Configure(PersonSpec pPersonSpec, bool bFromStorage)
		{
			m_pPersonSpec = pPersonSpec;
			m_bFromStorage = bFromStorage;
		}
		
		public override void Update(float fDeltaTime, bool bActiveTool)
		{
			if (bActiveTool == true)
			{
				// Touch up only raises this flag, so the tool is deactivated on the next Update in
				// which it is active, not from inside the touch handler.
				if (m_bHandleDeactivate == true)
				{
					ToolManager.Get.DeactivateActiveTools();
				}
			}
		}
		
		#endregion
		#region Input
		
		public override bool Handle_TouchDownAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			return false;	// Not handled	// Return true if handled
		}
		
		public override bool Handle_TouchClickAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			return false;	// Not handled	// Return true if handled
		}

		public override bool Handle_TouchDownAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			return true;	// Handled
		}
		
		public override bool Handle_TouchMoveAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll)
		{
			// While dragging the ghost the user cannot pan the view, but the view may auto-scroll
			// to follow it.
			bAllowUserControlledWorldViewMovement=false;	// Actual movement of the selected thing
			bAllowWorldViewAutoScroll=true;					// If world view centers on selection
			
			// Adjust for intended touch shift
			Vector2 vAdjustedGridLocation = GetAdjustedGridLocation(vTouchLocation);
			
			// Update position
			m_pPersonView.SetGridLocation(vAdjustedGridLocation);

			// Check for valid location
			WorldObject pOverlappedObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vAdjustedGridLocation.ToV2I());

			// Road objects will be treated as valid
			RoadObject pOverlappedRoadObject = pOverlappedObject as RoadObject;
			
			PersonSpec_Game pPersonSpec = m_pPersonSpec as PersonSpec_Game;
			InteractiveDecorationStructure pStructure = InteractiveDecorationStructureManager.Get.GetFirstAvailableStructure(pPersonSpec.InteractiveDecoration);
			// True only when the tile under the ghost belongs to the footprint of the first
			// available structure's building. Any other occupied tile makes this false.
			bool bValidUnique = ((pStructure != null) && (pStructure.BuildingObject == pOverlappedObject));
			
			// Set validity
			if (pOverlappedRoadObject != null)
			{
				// Road tiles count as valid ground even though they are occupied.
				m_bIsValidLocation = true;
			}
			else if (pOverlappedObject == null)
			{
				m_bIsValidLocation = true;
			}
			else
			{
				// Any other occupied tile is valid only if it is the matching decoration building.
				m_bIsValidLocation = bValidUnique;
			}
			
			// If over unique building
			if ((bValidUnique == true)&&(pStructure.BuildingObject.IsConstructed()) && (m_bNotifiedBuilding == false))
			{
				// Entering the constructed matching building ends its unique highlight and
				// switches it to the held-over state; the flag keeps this from repeating on every
				// move.
				pStructure.BuildingObject.BaseView.Notify_UniqueWorldObjectEnded();
				pStructure.BuildingObject.BaseView.Notify_UniqueObjectHeldOver();
				m_bNotifiedBuilding = true;
			}
			else if((m_bNotifiedBuilding == true) && (pStructure != null) && (bValidUnique == false))
			{
				// Leaving the building reverses the pair in the opposite order, so it goes back to
				// its unique highlight.
				pStructure.BuildingObject.BaseView.Notify_UniqueObjectHeldOver_Finished();
				pStructure.BuildingObject.BaseView.Notify_UniqueWorldObjectBegan();
				m_bNotifiedBuilding = false;
			}
			
			// Tint based on validity
			m_pTinter.Notify_BeingPlaced(m_bIsValidLocation);

			// Colors
			PersonView_2D pTypedView = (m_pPersonView as PersonView_2D);
			pTypedView.Visual.SetColor(m_pTinter.CurrentColor);
			
			return true;	// Handled
		}
		
		public override bool Handle_TouchUpAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			PersonSpec_Game pPersonSpec = m_pPersonSpec as PersonSpec_Game;
			if (pPersonSpec!=null)
			{
				InteractiveDecorationStructure pStructure=InteractiveDecorationStructureManager.Get.GetFirstAvailableStructure(pPersonSpec.InteractiveDecoration);
				// On release the building's highlight and held-over states are ended whether the
				// drop is valid or not.
				if (pStructure != null && pStructure.BuildingObject.IsConstructed())
				{
					pStructure.BuildingObject.BaseView.Notify_UniqueWorldObjectEnded();
					pStructure.BuildingObject.BaseView.Notify_UniqueObjectHeldOver_Finished();
				}
			}
			
			if (m_bIsValidLocation == false)
			{
				// Let person know
				EventHandler.Get.Notify_PersonPlacementCanceled();
			}
			else
			{
				// Adjust for intended touch shift
				Vector2 vAdjustedGridLocation = GetAdjustedGridLocation(vTouchLocation);

				// Grid position boilerplate
				Vector2i vDropLocation= vAdjustedGridLocation.ToV2I();

				// The spec is passed in as an argument because Deactivate clears m_pPersonSpec
				// before the coroutine finishes. The coroutine runs on the engine, so it outlives
				// this tool's activation.
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_PlacePerson(m_pPersonSpec as PersonSpec_Game,vDropLocation, vTouchLocation),string.Empty));

				// On an invalid drop the ghost stays until Deactivate destroys it.
				RALREVANEngine.SafeDestroy<PersonView>(ref m_pPersonView);
			}
			m_bHandleDeactivate = true;

			return true;	// Handled
		}
		
		public override void Deactivate()
		{
			base.Deactivate();
			
			m_pPersonSpec = null;
			RALREVANEngine.SafeDestroy<PersonView>(ref m_pPersonView);
		}
		
		public override bool Handle_TouchClickAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			return base.Handle_TouchClickAtGridLocation_WhenActive(vTouchLocation, vPreciseGridLocation);
		}
		
		#endregion
		#region Private Functions
		
		/// <summary>
		/// Same pixel offset as GetAdjustedGridLocation, kept in screen space for placing a grabbed
		/// person.
		/// </summary>
		private Vector2 GetAdjustedScreenLocation(Vector2 vTouchLocation)
		{
			// Offset of touch from actual new objects location
			return vTouchLocation+JSONData.Get.Tuning_WB2D.Tools.PersonInteraction.PixelOffset.V2;
		}
		
		/// <summary>
		/// The tuned pixel offset shifts the touch before conversion to the grid. A touch at
		/// (100,200) with an offset of (0,50) is read at screen (100,250), so the person appears
		/// away from the finger.
		/// </summary>
		private Vector2 GetAdjustedGridLocation(Vector2 vTouchLocation)
		{
			// Offset of touch from actual new objects location
			return WorldView.Get.GetPreciseGridLocationFromScreenPosition(vTouchLocation+JSONData.Get.Tuning_WB2D.Tools.PersonInteraction.PixelOffset.V2);
		}
		
		IEnumerator Handle_PlacePerson(PersonSpec_Game pPersonSpec, Vector2i vDropLocation, Vector2 vTouchLocation)
		{
			// Get the first available structure
			InteractiveDecorationStructure pStructure=InteractiveDecorationStructureManager.Get.GetFirstAvailableStructure(pPersonSpec.InteractiveDecoration);
			
			// The structure is looked up again at drop time, since availability may have changed
			// since the last move.
			if (pStructure == null)
			{
				// Let person know
				EventHandler.Get.Notify_PersonPlacementCanceled();
				yield break;
			}
			
			// Check cost
			ResourceTransactionManager.ResourceTransactionResult stResult=new ResourceTransactionManager.ResourceTransactionResult();
			
			if (m_bFromStorage == false)
			{
				// Yielding waits for the transaction coroutine to finish and fill stResult before
				// the state is checked.
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction(pPersonSpec.PlacingCost,"Default",stResult,"PersonPlacement",false),string.Empty));
			}
			
			if (stResult.State == ResourceTransactionManager.TransactionResults.Success || m_bFromStorage == true)
			{
				// Create it
				WorldObject_Walkable pWalkableObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vDropLocation) as WorldObject_Walkable;
				WorldObjectPedFlowPointSpec pPoint = null;
				// A walkable object with no spawn point falls back to the closest walk point
				// anywhere. With no walkable object, pPoint stays null.
				if (pWalkableObject != null && WalkableAreaManager.Get.TryGetRandomPedSpawnPointInWorldObject(pWalkableObject, out pPoint)==false)
				{
					// The object doesn't have any walk points, so use the closest walk point instead
					WorldObject_Walkable pSelectedObject;
					WorldObjectPedFlowNodeSpec pClosestPoint;
					WalkableAreaManager.Get.TryGetClosestWalkableObjectAndPoint(vDropLocation.ToV2(), out pSelectedObject ,out pClosestPoint);
					// The cast gives null if the closest node is not a point spec.
					pPoint = pClosestPoint as WorldObjectPedFlowPointSpec;
				}
				
				Person pPerson=PersonFactory.Get.CreatePerson(pPersonSpec,pWalkableObject,pPoint);
				
				PersonManager.Get.RegisterPerson(pPerson,(int)pPersonSpec.PersonType);

				// We placed it on the ground
				if (pWalkableObject == null)
				{
					// Grabbing, moving and releasing the person puts someone dropped on open
					// ground at the offset touch position.
					pPerson.Grab();
					pPerson.SetGrabLocation(GetAdjustedScreenLocation(vTouchLocation));
					pPerson.Release();
				}
				
				// Add interactive decoration if interactive
				if (pPersonSpec.PersonType == PersonType.Interactive)
				{
					// Only interactive persons are attached to the structure, even though every
					// placement requires one to exist.
					pStructure.AddInteractiveDecorationPerson(pPerson);
				}
				
				EventHandler.Get.Notify_PersonAdded(pPerson);

				if (m_bFromStorage == true)
				{
					// The stored entry is removed only after the person has been created and
					// registered.
					PersonStorageManager.Get.RemovedStoredPerson(pPersonSpec.UniquePersonID);
				}
				// Log the event to analytics
				LogEvent_PlacedInteractivePerson(pPersonSpec);
			}
		}
		
		/// <summary>
		/// Records the placement as the last action, then logs a hard currency spend if the cost
		/// includes "hc". It logs one soft currency spend per listed soft code the cost contains.
		/// </summary>
		void LogEvent_PlacedInteractivePerson(PersonSpec_Game pSpec)
		{
			AnalyticDataManager.Get.AssignLastActionData ("PlacedInteractivePerson","Person:<NAME>".Replace("<NAME>",pSpec.UniquePersonID));
			ResourceCollection cost = pSpec.PlacingCost;
			List<string>  lstResourceCodes = new List<string>(cost.GetResourceCodes());
			if ( lstResourceCodes.Contains( "hc" ))
			{
				LogEvent_HardCurrencySpent(cost);
			}
			
			List<string> lstSoftResourceCodes=new List<string>();
			// Only these codes are reported as soft currency; other codes in the cost are not
			// logged.
			string[] strSoftResourceCodes=new string[] {"sc","AirlineTicket1","AirlineTicket2","AirlineTicket3","AirlineTicket4"};
			foreach (string strSoftCode in strSoftResourceCodes)
			{
				if ( lstResourceCodes.Contains( strSoftCode ))
				{
					lstSoftResourceCodes.Add(strSoftCode);
				}
			}
			if ( lstSoftResourceCodes.Count > 0 )
			{
				LogEvent_SoftCurrencySpent(cost, lstSoftResourceCodes);
			}
		}
		
		void LogEvent_HardCurrencySpent(ResourceCollection pCost)
		{
			AnalyticsManager.HardCurrencySpend stSpend;
			stSpend = new AnalyticsManager.HardCurrencySpend();
			stSpend.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
			stSpend.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
			
			ResourceSpec resourceSpec = ResourceSpecManager.Get.GetResourceSpec("hc");
			
			stSpend.Currency_Name = resourceSpec.UniqueResourceCode;
			// Spends are logged as negatives, so a cost of 5 "hc" is logged as -5.
			stSpend.Currency_Amount = -pCost.GetResourceCount("hc");
			stSpend.Amount_Left = ResourceManager.Get.GetResourceCount("hc",true); // just do direct calc as that's the source of the data
			AnalyticsManager.Get.LogEvent_HardCurrencySpend( stSpend );
		}
		
		void LogEvent_SoftCurrencySpent(ResourceCollection pCost, List<string> lst_strSoftResourceCodes)
		{
			// Each soft code gets its own event with its own amount and remaining balance.
			for (int i=0; i < lst_strSoftResourceCodes.Count; ++i)
			{
				string strResourceCode=lst_strSoftResourceCodes[i];
				AnalyticsManager.SoftCurrencySpend stSpend;

				stSpend = new AnalyticsManager.SoftCurrencySpend();
				stSpend.Amount_Left = ResourceManager.Get.GetResourceCount(strResourceCode,false); // just do direct calc as that's the source of the data
				stSpend.Currency_Amount = -pCost.GetResourceCount(strResourceCode);
				stSpend.Currency_Name = strResourceCode;
				
				stSpend.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
				stSpend.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
				
				AnalyticsManager.Get.LogEvent_SoftCurrencySpend( stSpend );
			}
		}
		#endregion
		#region Private Data
		
		PersonSpec		m_pPersonSpec	= null;
		PersonView		m_pPersonView	= null;
		/// <summary>
		/// Set on each touch move and read on touch up to decide between cancel and placement.
		/// </summary>
		bool			m_bIsValidLocation;
		ContextualTinter	m_pTinter;
		bool m_bHandleDeactivate;
		/// <summary>
		/// Tracks whether the matching building is currently in its held-over state, so
		/// notifications fire only on changes.
		/// </summary>
		bool m_bNotifiedBuilding;
		/// <summary>
		/// Not reset by Deactivate; the placement coroutine reads it after the tool has been
		/// deactivated.
		/// </summary>
		bool m_bFromStorage;
		#endregion
	}
}
