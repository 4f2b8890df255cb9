/*
 * Places a new world object from its spec, or relocates an existing object, on the 2D grid. A
 * caller first picks one Configure overload, then Activate resets the per-session state and builds
 * the preview view. Touch handlers move the shared candidate location, flip state and art config
 * index that the view and placement checks both read. ConfirmPlacement either creates the object,
 * charges for it and starts construction, or moves the existing object. CancelPlacement ends the
 * session without changes. Deactivate cleans up and cancels if neither of those happened. A
 * successful auto-place sets a flag that the next Update turns into deactivation of every tool
 * except the world editor.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using RALREVAN.WB;
using RALREVAN.TK2D;

using GU = RALREVAN.WB.GameUtility;
using Math=RALREVAN.Util.Math;
using MTLTK2D = RALREVAN.TK2D.MTLTK2D;

namespace RALREVAN.WB2D
{
	public class Tool_PlaceObject : Tool 
	{
		/// <summary>
		/// Spec being placed. When relocating, it is taken from the existing object's BaseSpec.
		/// </summary>
		private WorldObjectSpec m_pCurrentObjectSpec;
		/// <summary>
		/// Non-null only while relocating an existing object. Most branches in the tool pick
		/// between new placement and relocation by testing this field.
		/// </summary>
		private WorldObject m_pPreExistingObject;
		/// <summary>
		/// Candidate placement cell. Drags and clicks move it, and it is snapped to the art spec's
		/// SnapSize after every move.
		/// </summary>
		private Vector2i m_vCurrentGridLocation;
		/// <summary>
		/// Footprint of the current art spec, with width and height swapped while flipped.
		/// </summary>
		private Vector2i m_vCurrentGridAreaSize;
		private ToolView_PlaceObject m_pView;
		/// <summary>
		/// Set on touch down when the touch lands on the object's touchable area or on its grabber.
		/// Only then do later drags move the object.
		/// </summary>
		private bool m_bTouchStartedOnPlacingObject;
		/// <summary>
		/// Difference between the current location and the touched cell, so that a drag keeps the
		/// object at the same position under the finger.
		/// </summary>
		private Vector2i m_vTouchOffset;
		private bool m_bFlipped;
		/// <summary>
		/// Index into the building spec's art configs. It stays 0 for specs that are not buildings.
		/// </summary>
		private int m_iArtConfigIndex;
		/// <summary>
		/// Cost charged on confirmation. It is null when Configure was told not to charge, and
		/// always null for relocation.
		/// </summary>
		private ResourceCollection m_pPlacementTransaction;
		/// <summary>
		/// Together with m_bPlacementCanceled, lets Deactivate tell whether the session still needs
		/// to be canceled.
		/// </summary>
		private bool m_bPlacementConfirmed;
		private bool m_bPlacementCanceled;
		/// <summary>
		/// When true, touch up and click confirm placement immediately without waiting for a
		/// Confirm button.
		/// </summary>
		private bool m_bAutoPlace;
		private bool m_bIgnoreToolView;
		/// <summary>
		/// Set after a successful auto-place and consumed by the next Update.
		/// </summary>
		private bool m_bHandleDeactivate;
		
		#region ---------- Properties ----------
		
		public Vector2i CurrentGridAreaSize { get { return m_vCurrentGridAreaSize; } }
		protected bool Flipped { get { return m_bFlipped; } }
		public Vector2i CurrentGridLocation { get { return m_vCurrentGridLocation; } }
		public bool AutoPlace { get { return m_bAutoPlace; } }
		public ToolView_PlaceObject ToolView { get { return m_pView; } }
		public WorldObjectSpec CurrentObjectSpec { get { return m_pCurrentObjectSpec; } }
		protected WorldObject PreExistingObject { get { return m_pPreExistingObject; } }
		
		#endregion
		
		
		#region ---------- Public Functions ----------
		
		/// <summary>
		/// Sets up a new-object placement and must be called before Activate. When
		/// bChargeForPurchase is true, the spec's next purchase transaction is captured here and
		/// charged only on confirmation.
		/// </summary>
		public virtual void Configure(WorldObjectSpec pObjectSpec, Vector2i vInitialGridLocation, bool bChargeForPurchase, bool bIgnoreToolView=false)
		{
			m_pPreExistingObject = null;
		
			m_pCurrentObjectSpec = pObjectSpec;
			m_vCurrentGridLocation = vInitialGridLocation;
			m_pPlacementTransaction = bChargeForPurchase ? m_pCurrentObjectSpec.GetNextPurchaseTransaction() : null;
			m_bAutoPlace = false;
			m_bIgnoreToolView = bIgnoreToolView;
		}
		
		
		/// <summary>
		/// Sets up relocation of an existing object. No transaction is taken, so moving an object
		/// costs nothing in this tool.
		/// </summary>
		public void Configure(WorldObject pObject, Vector2i vInitialGridLocation, bool bAutoPlace=false)
		{
			m_pPreExistingObject = pObject;
			
			m_pCurrentObjectSpec = m_pPreExistingObject.BaseSpec;
			
			m_vCurrentGridLocation = vInitialGridLocation;
			m_pPlacementTransaction = null;
			m_bAutoPlace = bAutoPlace;
			m_bIgnoreToolView = false;
		}
		
		
		/// <summary>
		/// Resets flip, art config, confirmation flags and the deferred-deactivate flag for the new
		/// session, then builds the view unless m_bIgnoreToolView is set.
		/// </summary>
		public override void Activate() 
		{
			base.Activate();
			
			m_bFlipped = false;
			m_bPlacementConfirmed = false;
			m_bPlacementCanceled = false;
			m_iArtConfigIndex = 0;
			m_bHandleDeactivate = false;
			
			if (m_pPreExistingObject == null)
			{
				if (!m_bIgnoreToolView)
				{
					m_pView = new ToolView_PlaceObject(m_pCurrentObjectSpec, this);
				}
				
				BuildingSpec pBuildingSpec = m_pCurrentObjectSpec as BuildingSpec;
				if (pBuildingSpec != null)
				{
					// New buildings start with the art config chosen by BuildingArtManager. The
					// footprint is refreshed before the placement check because that check reads
					// m_vCurrentGridAreaSize.
					m_iArtConfigIndex = BuildingArtManager.Get.GetArtConfigForBuilding(pBuildingSpec);
					
					UpdateCurrentGridAreaSize();
					
					if (m_pView != null)
					{
						m_pView.SetArtConfig(m_iArtConfigIndex, CanObjectBePlacedAtCurrentLocation(), true);
					}
				}
			}
			else
			{
				// Exempts the relocated object from the world culler until Deactivate removes the
				// exemption again.
				WorldCuller.Get.AddExemptWorldObject(m_pPreExistingObject);
				
				if (!m_bIgnoreToolView)
				{
					m_pView = new ToolView_PlaceObject(m_pPreExistingObject, this);
				}
				
				EventHandler.Get.Notify_WorldObjectRelocationBegan(m_pPreExistingObject);
				
				// m_bFlipped was just reset to false, so toggling it once makes the tool match an
				// object that is already flipped. This also updates the footprint and the view.
				if (m_pPreExistingObject.Flipped)
				{
					FlipObject();
				}
				
				BuildingObject pBuildingObject = m_pPreExistingObject as BuildingObject;
				if (pBuildingObject != null)
				{
					// A relocated building keeps its current art config. The footprint is computed
					// again here because FlipObject above used config index 0.
					m_iArtConfigIndex = pBuildingObject.ArtConfigIndex;
					
					UpdateCurrentGridAreaSize();
					
					if (m_pView != null)
					{
						m_pView.SetArtConfig(m_iArtConfigIndex, CanObjectBePlacedAtCurrentLocation(), true);
					}
				}
			}
			
			// Covers non-building specs, whose footprint is not set in either branch above.
			UpdateCurrentGridAreaSize();
			
			m_bTouchStartedOnPlacingObject = false;
			m_vTouchOffset = new Vector2i();
			
			if (m_pView != null)
			{
				m_pView.SetGridLocation(m_vCurrentGridLocation, CanObjectBePlacedAtCurrentLocation());
			}
			
			EventHandler.Get.Notify_ClickInWorld();
		}
		
		public override void Deactivate() 
		{
			// Leaving the tool in any way other than confirming or canceling counts as a
			// cancellation, so the cancel events still fire.
			if (!m_bPlacementConfirmed && !m_bPlacementCanceled)
			{
				CancelPlacement();
			}
			
			m_pCurrentObjectSpec = null;
			
			// Undoes the relocation setup from Activate: it refreshes the object's view, lifts the
			// culler exemption, and notifies the view that it is deselected and done being placed.
			if (m_pPreExistingObject != null)
			{
				m_pPreExistingObject.RefreshView();
				
				WorldCuller.Get.RemoveExemptWorldObject(m_pPreExistingObject);
				m_pPreExistingObject.BaseView.Notify_Deselected();
				m_pPreExistingObject.BaseView.Notify_DoneBeingPlaced();
				m_pPreExistingObject = null;
			}
			
			RALREVANEngine.SafeDestroy(ref m_pView);
			
			base.Deactivate();
		}
		
		public bool IsGridLocationWithinPlacingObject(Vector2i vGridLocation)
		{
			// New objects are tested with phase PL, while relocated objects use their current art
			// phase.
			return WorldGridMath_2D.IsGridLocationInTouchableAreaOfWorldObject(	vGridLocation,
																				m_vCurrentGridLocation,
																				m_pCurrentObjectSpec,
																				GetArtSpec(),
																				m_bFlipped,
																				m_pPreExistingObject == null ? WorldObject.Phase.PL : m_pPreExistingObject.GetCurrentArtPhase()		);
		}
		
		/// <summary>
		/// Cancels the view, then raises the relocation-canceled event when relocating or the
		/// placement-canceled event for a new spec. It sets the canceled flag so that Deactivate
		/// does not cancel a second time.
		/// </summary>
		public virtual void CancelPlacement()
		{
			if (m_pView != null)
			{
				m_pView.CancelPlacement();
			}
			
			if (m_pPreExistingObject != null)
			{
				EventHandler.Get.Notify_WorldObjectRelocationCanceled(m_pPreExistingObject);
			}
			else
			{
				EventHandler.Get.Notify_WorldObjectPlacementCanceled(m_pCurrentObjectSpec);
			}
			
			m_bPlacementCanceled = true;
		}
		
		/// <summary>
		/// Returns false and changes nothing when there is no spec, the location is not placeable,
		/// or a charged transaction cannot be afforded (the affordability check is skipped when
		/// bIgnoreTransaction is set). On success it sets the confirmed flag before calling
		/// Deactivate, which keeps Deactivate from canceling.
		/// </summary>
		public bool ConfirmPlacement(bool bIgnoreTransaction, long lAlternateCostSpent, out WorldObject pObjectCreatedOrMoved, out bool bWasRelocation, out bool bImmediateConstruction)
		{
			pObjectCreatedOrMoved = null;
			bWasRelocation = false;
			bImmediateConstruction = false;
			
			if (m_pCurrentObjectSpec == null)
			{
				return false;
			}
			
			if (!CanObjectBePlacedAtCurrentLocation())
			{
				return false;
			}
			
			if (!bIgnoreTransaction && m_pPlacementTransaction != null && !ResourceManager.Get.CanAffordTransaction(m_pPlacementTransaction))
			{
				return false;
			}
			
			if (m_pView != null)
			{
				m_pView.ConfirmPlacement();
			}
			
			if (m_pPreExistingObject != null)
			{
				BuildingObject pBuildingObject = m_pPreExistingObject as BuildingObject;
				if (pBuildingObject != null)
				{
					// The chosen art config is applied to a relocated building even when the
					// building does not move.
					pBuildingObject.SetArtConfigIndex(m_iArtConfigIndex);
				}
				
				if (m_pPreExistingObject.GridLocation != m_vCurrentGridLocation || m_pPreExistingObject.Flipped != m_bFlipped)
				{
					WorldObjectManager.Get.MoveExistingWorldObjectToNewLocation(m_pPreExistingObject, m_vCurrentGridLocation, m_bFlipped);
					EventHandler.Get.Notify_WorldObjectRelocated(m_pPreExistingObject);
					
					pObjectCreatedOrMoved = m_pPreExistingObject;
					bWasRelocation = true;
					
					AudioManager.Get.PlayAudio(WB.AudioClipContexts.Get.RelocateBuilding);
				}
				else
				{
					// The location and flip are both unchanged, so the relocation is reported as
					// canceled. The method still returns true, but leaves pObjectCreatedOrMoved
					// null and bWasRelocation false.
					CancelPlacement();
				}
			}
			else
			{
				// Any object whose footprint covers the target cell is destroyed before the new
				// object is added there.
				WorldObject pObjectWithFootprint = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(CurrentGridLocation);
				if (pObjectWithFootprint != null)
				{
					WorldObjectManager.Get.DestroyWorldObject(pObjectWithFootprint);
				}
				
				BuildingSpec pBuildingSpec = m_pCurrentObjectSpec as BuildingSpec;
				
				BuildingObject pBuildingObject = null;
				
				if (pBuildingSpec != null)
				{
					pObjectCreatedOrMoved = WorldObjectFactory.Get.CreateWorldObject(pBuildingSpec);
					pBuildingObject = pObjectCreatedOrMoved as BuildingObject;
					(pBuildingObject.BaseView as BuildingView_2D).SetArtConfig(m_vCurrentGridLocation, m_iArtConfigIndex, true);
					pBuildingObject.SetArtConfigIndex(m_iArtConfigIndex);
				}
				else
				{
					pObjectCreatedOrMoved = WorldObjectFactory.Get.CreateWorldObject(m_pCurrentObjectSpec);
				}

				WorldObjectManager.Get.AddWorldObjectAtLocation(pObjectCreatedOrMoved, m_vCurrentGridLocation, m_bFlipped, false, false);				
				(pObjectCreatedOrMoved as WorldObject_Walkable).ConnectCrossingsToNeighbors(true);
				
				EventHandler.Get.Notify_WorldObjectAdded(pObjectCreatedOrMoved);
				
				if (pBuildingSpec != null)
				{
					// Raises one action event with count 1 for each entry in the spec's
					// ActionsOnPlace.
					IEnumerator<string> pIterator = ((IEnumerable<string>)pBuildingSpec.ActionsOnPlace).GetEnumerator();
					while (pIterator.MoveNext())
					{
						EventHandler.Get.Notify_ActionOccurred(pIterator.Current, 1);
					}
				}
				
				// Charging, the placement sound, logging and the spent-currency doober happen only
				// for charged placements. The doober starts at the new object's grid location.
				if (!bIgnoreTransaction && m_pPlacementTransaction != null)
				{
					ResourceManager.Get.ApplyTransaction(m_pPlacementTransaction);
					
					AudioManager.Get.PlayAudio(WB.AudioClipContexts.Get.PlaceBuilding);
					
					LogEvent_PlacedObject(m_pPlacementTransaction, m_pCurrentObjectSpec);
					
					if (pBuildingSpec != null)
					{
						LogEvent_StructureBuilt(pBuildingObject, lAlternateCostSpent);
					}
					
					Vector2 vDooberPosition = pObjectCreatedOrMoved.GridLocation.ToV2();
					
					RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec pSpec = new RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec(	m_pPlacementTransaction,
                                                                                                                                                vDooberPosition,
                                                                                                                                                0.3f,
                                                                                                                                                "Upgrade Doober End",
                                                                                                                                                "Upgrade Doober Shadow",
                                                                                                                                                "SpentSC_Grid",
                                                                                                                                                DooberTransaction.DooberPositionType.Grid							);
                    
					RALREVAN.WB.DooberTransactionManager.Get.CreateDooberTransaction(pSpec);
				}
				
				BuildingObject pPlacedBuildingObject = pObjectCreatedOrMoved as BuildingObject;
				if (pPlacedBuildingObject != null)
				{
					// A building whose build time is effectively zero is hurried and finished at
					// once, and bImmediateConstruction reports this to the caller.
					if (Mathf.Approximately(pBuildingSpec.BuildTime, 0))
					{
						bImmediateConstruction = true;
						pPlacedBuildingObject.Hurry();
						pPlacedBuildingObject.FinishConstruction(false);
					}
					else
					{
						if (FeatureAvailable_ConstructionHelp())
						{
							int iFriendsLevelToBeHelped = SocialHelpManager.Get.GetUnlockLevel_ToBeHelped((int)HelpContextID.BuildingConstructionAssist);
							int iPlayerLevel = WB.LevelManager.Get.GetLevel("xp");
							int iPeopleInNeed;
							
							// A construction help task is started only when the player's "xp"
							// level is at least the unlock level, help can be requested for this
							// context, and the simulation is not suppressing such tasks.
							if (iPlayerLevel >= iFriendsLevelToBeHelped &&
							SocialHelpManager.Get.CanAskForHelp((int)HelpContextID.BuildingConstructionAssist, out iPeopleInNeed) &&
							!SimulationManager.Get.ShouldSuppressConstructionHelpTasks())
							{
								RALREVANEngine.Get.StartCoroutine(BuildingConstructionHelpManager.Get.TrackCoroutine(BuildingConstructionHelpManager.Get.CreateHelpTaskForBuilding(pPlacedBuildingObject), string.Empty));
							}
						}

						AudioManager.Get.PlayAudio(WB.AudioClipContexts.Get.BuildingUnderConstruction);
						
						AudioManager.Get.PlayLoopedWorldAudio(WB.AudioClipContexts.Get.BuildingConstructing_Proximity, "BuildingConstructing_Proximity", GameUtility.GetWorldObjectCenterGridPosition(pPlacedBuildingObject).ToV2I());
					}
				}
			}
			
			m_bPlacementConfirmed = true;
			Deactivate();
			
			return true;
		}
		
		/// <summary>
		/// Toggling the flip swaps the footprint's width and height, and the view is then refreshed
		/// with the new placement validity.
		/// </summary>
		public void FlipObject()
		{
			m_bFlipped = !m_bFlipped;
			
			UpdateCurrentGridAreaSize();
			
			if (m_pView != null)
			{
				m_pView.SetFlip(m_bFlipped, CanObjectBePlacedAtCurrentLocation());
			}
		}
		
		/// <summary>
		/// Assumes the current spec is a building. Indices wrap around: with 3 art specs, index 2
		/// increments to 3, which equals Count and resets to 0. The footprint is refreshed because
		/// art configs can differ in size.
		/// </summary>
		public void CycleArtConfig()
		{
			BuildingSpec pBuildingSpec = m_pCurrentObjectSpec as BuildingSpec;
			
			m_iArtConfigIndex++;
			if (m_iArtConfigIndex == pBuildingSpec.AllArtSpecs.Count)
			{
				m_iArtConfigIndex = 0;
			}
			
			UpdateCurrentGridAreaSize();
			
			if (m_pView != null)
			{
				m_pView.SetArtConfig(m_iArtConfigIndex, CanObjectBePlacedAtCurrentLocation(), false);
			}
		}
		
		public void PurchaseArtConfig(RALREVAN.TK2D.Button pButton)
		{
			BuildingSpec pBuildingSpec = m_pCurrentObjectSpec as BuildingSpec;

			// Tells the manager whether the current config is free, then redraws the view for the
			// same index.
			BuildingArtManager.Get.PurchaseArtConfig(m_pPreExistingObject, pBuildingSpec, m_iArtConfigIndex, pButton, IsCurrentArtConfigFree());
			
			if (m_pView != null)
			{
				m_pView.SetArtConfig(m_iArtConfigIndex, CanObjectBePlacedAtCurrentLocation(), true);
			}
		}
		
		public override void Update(float fDeltaTime, bool bActiveTool) 
		{
			if (bActiveTool)
			{
				if (m_pView != null)
				{
					m_pView.Update(fDeltaTime);
				}
			}
			
			// The deferred deactivation runs here, on the next Update, rather than inside the
			// touch handler that set the flag. It runs even when this is not the active tool.
			if (m_bHandleDeactivate)
			{
				m_bHandleDeactivate = false;
				ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
			}
		}
		
		public override void Notify_WorldViewChanged()
		{
			if (m_pView != null)
			{
				m_pView.Notify_WorldViewChanged();
			}
		}
		
		public override bool Handle_TouchDownAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			Vector2i vGridLocation = new Vector2i(vPreciseGridLocation);
			
			m_bTouchStartedOnPlacingObject = WorldGridMath_2D.IsGridLocationInTouchableAreaOfWorldObject(	vGridLocation,
                                                                                                       	m_vCurrentGridLocation,
                                                                                                       	m_pCurrentObjectSpec,
                                                                                                       	GetArtSpec(),
                                                                                                       	m_bFlipped,
                                                                                                       	m_pPreExistingObject == null ? WorldObject.Phase.PL : m_pPreExistingObject.GetCurrentArtPhase()		);
			// For a relocated building whose grabber category is on, a touch outside the body
			// still starts a drag when it is over the building's grabber.
			if (m_pPreExistingObject is BuildingObject && !m_bTouchStartedOnPlacingObject && StructureGrabber.Get.IsCategoryOn((m_pPreExistingObject as BuildingObject).Spec.StructureGrabberCategory))
			{
				if (BuildingView_2D.IsTouchOverGrabber(vTouchLocation, m_vCurrentGridLocation.ToV2(), m_bFlipped, m_pPreExistingObject.GetArtSpec().Size))
				{
					m_bTouchStartedOnPlacingObject = true;
				}
			}
			
			// Example: with the object at (10,4) and a touch at (11,5), the offset is (-1,-1).
			// Dragging to (14,7) then proposes (13,6) before snapping.
			m_vTouchOffset = m_vCurrentGridLocation - vGridLocation;
			
			return true;
		}
		
		public override bool Handle_TouchMoveAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll)
		{
		
			Vector2i vGridLocation = new Vector2i(vPreciseGridLocation);
			
			if (m_bTouchStartedOnPlacingObject)
			{
				// Moves that would put the footprint off the map are ignored, so the object stays
				// at its last valid location.
				if (WorldMap.Get.IsTileRectOnMap(vGridLocation + m_vTouchOffset, m_vCurrentGridAreaSize))
				{
					m_vCurrentGridLocation = vGridLocation + m_vTouchOffset;
					
					WorldGridMath.SnapToGrid(ref m_vCurrentGridLocation, this.GetArtSpec().SnapSize);
					
					if (m_pView != null)
					{
						m_pView.SetGridLocation(m_vCurrentGridLocation, CanObjectBePlacedAtCurrentLocation());
					}
				}
				
				// While dragging the object, user panning is blocked but auto-scroll near the
				// screen edge is allowed. Otherwise the reverse applies and the touch is not
				// consumed.
				bAllowUserControlledWorldViewMovement = false;
				bAllowWorldViewAutoScroll = true;
				return true;
			}
			
			bAllowUserControlledWorldViewMovement = true;
			bAllowWorldViewAutoScroll = false;
			return false;
		}
		
		/// <summary>
		/// Auto-place confirms on every touch up, using the current location. The touch is never
		/// reported as consumed.
		/// </summary>
		public override bool Handle_TouchUpAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			if (m_bAutoPlace)
			{
				WorldObject pObjectCreatedOrMoved;
				bool bWasRelocation;
				bool bImmediateConstruction;
				if (ConfirmPlacement(false, 0, out pObjectCreatedOrMoved, out bWasRelocation, out bImmediateConstruction))
				{
					m_bHandleDeactivate = true;
				}
			}
			
			return false;
		}
		
		public override bool Handle_TouchClickAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			Vector2i vGridLocation = new Vector2i(vPreciseGridLocation);
			
			// A tap moves the object only when a spec is set, the tap is outside the object, and
			// the footprint fits on the map at the tapped cell. The fit check uses the cell before
			// snapping.
			if (m_pCurrentObjectSpec != null
            && !IsGridLocationWithinPlacingObject(vGridLocation)
            && WorldMap.Get.IsTileRectOnMap(vGridLocation, m_vCurrentGridAreaSize))
			{
				m_vCurrentGridLocation = vGridLocation;
				
				WorldGridMath.SnapToGrid(ref m_vCurrentGridLocation, this.GetArtSpec().SnapSize);
				
				if (m_pView != null)
				{
					m_pView.SetGridLocation(m_vCurrentGridLocation, CanObjectBePlacedAtCurrentLocation());
				}
				
				if (m_bAutoPlace)
				{
					WorldObject pObjectCreatedOrMoved;
					bool bWasRelocation;
					bool bImmediateConstruction;
					if (ConfirmPlacement(false, 0, out pObjectCreatedOrMoved, out bWasRelocation, out bImmediateConstruction))
					{
						m_bHandleDeactivate = true;
					}
				}
			}
			
			return true;
		}
		
		public override bool AllowAutoScrollNearScreenEdge()
		{
			return true;
		}
		
		public ResourceCollection GetPlacementTransaction()
		{
			return m_pPlacementTransaction;
		}
		
		public virtual bool CanObjectBePlacedAtCurrentLocation()
		{
			// Placement needs both the game utility's buildable, expanded and open test, which
			// receives the relocated object if there is one, and open space according to the world
			// editor tool.
			return GU.IsAreaBuildableExpandedAndOpen(m_vCurrentGridLocation, m_vCurrentGridAreaSize, m_pPreExistingObject) && ToolManager.Get.GetTool<Tool_WorldEditor>().IsSpaceOpen(m_vCurrentGridLocation, m_vCurrentGridAreaSize);
		}
		
		public void TrySellObject()
		{
			BuildingObject pBuildingObject = m_pPreExistingObject as BuildingObject;
			Menu_SellBuilding.Get.Create(pBuildingObject);
		}
		
		public void TryStoreObject()
		{
			BuildingObject pBuildingObject = m_pPreExistingObject as BuildingObject;
			BuildingStorageManager.Get.AddManuallyStoredObject(pBuildingObject);
			
			// The reference is kept in a local because deactivation clears m_pPreExistingObject
			// before the object is destroyed.
			WorldObject pObjectToDestroy = m_pPreExistingObject;
			
			ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
			WorldObjectManager.Get.DestroyWorldObject(pObjectToDestroy);
			
			List<BuildingStorageData> pBuildingList = BuildingStorageManager.Get.ManuallyStoredBuildingData;
			
			// Takes the last entry of the manually stored list as the one just added and reports
			// it.
			var pNewlyAddedBuildingData = pBuildingList[pBuildingList.Count - 1];
			EventHandler.Get.Notify_BuildingObjectStored(pNewlyAddedBuildingData);
		}
		
		/// <summary>
		/// Selling is offered only while relocating a building whose gameplay phase is neither CS
		/// nor BF and whose spec allows selling. CanStore and CanCycleArt follow the same pattern
		/// with their own spec flags.
		/// </summary>
		public virtual bool CanSell()
		{
			if (IsMovingPreExistingObject())
			{
				WorldObject.Phase eGameplayPhase = m_pPreExistingObject.GetCurrentGameplayPhase();
				
				BuildingSpec pBuildingSpec = m_pCurrentObjectSpec as BuildingSpec;
				if (pBuildingSpec != null)
				{
					return  (eGameplayPhase != WorldObject.Phase.CS) && (eGameplayPhase != WorldObject.Phase.BF) && (pBuildingSpec.CanSell);
				}
			}
			
			return false;
		}
		
		public virtual bool CanStore()
		{
			if (IsMovingPreExistingObject())
			{
				WorldObject.Phase eGameplayPhase = m_pPreExistingObject.GetCurrentGameplayPhase();
				
				BuildingSpec pBuildingSpec = m_pCurrentObjectSpec as BuildingSpec;
				if (pBuildingSpec != null)
				{
					return (eGameplayPhase != WorldObject.Phase.CS) && (eGameplayPhase != WorldObject.Phase.BF) && (pBuildingSpec.CanStore);
				}
			}
			
			return false;
		}
		
		public virtual bool CanCycleArt()
		{
			if (IsMovingPreExistingObject())
			{
				WorldObject.Phase eGameplayPhase = m_pPreExistingObject.GetCurrentGameplayPhase();
				
				BuildingSpec pBuildingSpec = m_pCurrentObjectSpec as BuildingSpec;
				if (pBuildingSpec != null)
				{
					return (eGameplayPhase != WorldObject.Phase.CS) && (eGameplayPhase != WorldObject.Phase.BF) && (pBuildingSpec.CanCycleArt);
				}
			}
			
			return false;
		}
		
		public virtual bool CanFlip()
		{
			return GetArtSpec().Flippable;
		}
		
		public bool IsMovingPreExistingObject()
		{
			return m_pPreExistingObject != null;
		}
		
		/// <summary>
		/// Other tools may run alongside this one only while the world editor menu is showing.
		/// </summary>
		public override bool AllowRunWithOtherActiveTools()
		{
			return Menu_WorldEditor.Get.Showing;
		}
		
		public bool IsCurrentArtConfigAvailable()
		{
			// Non-building specs have no art configs, so they always count as available. By the
			// same logic, IsCurrentArtConfigFree reports false for them and
			// GetCurrentArtConfigCost returns null.
			BuildingSpec pBuildingSpec = m_pCurrentObjectSpec as BuildingSpec;
			
			return pBuildingSpec == null || BuildingArtManager.Get.IsArtConfigAvailable(pBuildingSpec, m_iArtConfigIndex);
		}
		
		public ResourceCollection GetCurrentArtConfigCost()
		{
			BuildingSpec pBuildingSpec = m_pCurrentObjectSpec as BuildingSpec;
			
			if (pBuildingSpec != null)
			{
				return pBuildingSpec.GetArtConfigCost(m_iArtConfigIndex);
			}
			
			return null;
		}
		
		public virtual bool IsCurrentArtConfigFree()
		{
			BuildingSpec pBuildingSpec = m_pCurrentObjectSpec as BuildingSpec;
			
			return pBuildingSpec != null && pBuildingSpec.IsArtConfigFree(m_iArtConfigIndex);
		}
		
		public virtual string GetCannotPlaceText()
		{
			return JSONData.Get.Menus_WB.Context_PlaceObject.TextKey_CannotPlace.LocalizeKey();
		}
		
		/// <summary>
		/// Buildings use the art spec for the current config index. All other specs use their
		/// default art spec.
		/// </summary>
		public WorldObjectArtSpec GetArtSpec()
		{
			if (m_pCurrentObjectSpec is BuildingSpec)
			{
				return (m_pCurrentObjectSpec as BuildingSpec).GetArtSpec(m_iArtConfigIndex);
			}
			
			return m_pCurrentObjectSpec.DefaultArtSpec;
		}
		
		#endregion
		
		#region ---------- Virtual Functions ----------
		
		/// <summary>
		/// Empty hooks. Subclasses can override them to log the placement and the structure build,
		/// which ConfirmPlacement calls only for charged placements.
		/// </summary>
		protected virtual void LogEvent_PlacedObject(ResourceCollection pCost, WorldObjectSpec pSpec) {}
		
		protected virtual void LogEvent_StructureBuilt(BuildingObject pBuilding, long lAlternateCostSpent) {}
		
		protected virtual bool FeatureAvailable_ConstructionHelp()
		{
			return true;
		}
		
		#endregion
		
		#region ---------- Private Functions ----------
		
		/// <summary>
		/// The footprint follows the current art spec and flip. For example, a 3x2 art spec gives a
		/// 2x3 area while flipped.
		/// </summary>
		private void UpdateCurrentGridAreaSize()
		{
			if (m_bFlipped)
			{
				Vector2i vSize = GetArtSpec().Size;
				
				m_vCurrentGridAreaSize = new Vector2i(vSize.y, vSize.x);
			}
			else
			{
				m_vCurrentGridAreaSize = GetArtSpec().Size;
			}
		}
		
		#endregion
	}
}
