/*
 * Turns a press on a movable building in the home world into a move: the inactive-touch handlers
 * pick the building and record where the touch started. Update then counts how long the finger
 * stays down, shows a pickup indicator after a delay, and once the delay plus the animation time
 * has passed hands the building to Tool_PlaceObject. Dragging too far, lifting the finger or
 * pinching over the building drops the pending pickup. In the world editor, a press on a
 * building's grabber handle skips the wait and hands off at once. A plain click instead selects
 * the building or passes the object to Tool_InteractWithObject.
 */
using UnityEngine;
using RALREVAN.WB;


namespace RALREVAN.WB2D {
	public class Tool_ObjectClicker : Tool {
		private WorldObject m_pWorldObject;
		private float m_fTouchDistance;
		private float m_fTouchTime;
		private Vector2 m_vPreviousTouchLocation;
		private Vector2 m_vLastMoveTouchLocation;
		private Vector2 m_vPreviousPreciseGridLocation;
		private ToolView_ObjectClicker m_pView;
		/// <summary>
		/// Set when the held building was found through its grabber handle; Update then skips the
		/// timed pickup, and the next click repeats the grabber lookup. Touch-up does not clear it.
		/// </summary>
		private bool m_bUsedStructureGrabber;


		public Tool_ObjectClicker() {
		}


		protected WorldObject WorldObject {
			get { return m_pWorldObject; }
		}


		public override void Update(float fDeltaTime,
									bool bActiveTool) {
			if (m_pWorldObject != null) {
				if (!m_bUsedStructureGrabber) {
					float fDelay;
					float fAnimationDuration;
					float fDistanceToCancel;
					// The editor and normal play read separate tuning blocks; only the x component
					// of the drag-to-cancel value serves as the distance limit.
					if (Menu_WorldEditor.Get.Showing) {
						fDelay = JSONData.Get.Tuning_WB2D.Tools.ObjectClicker.WorldEditor.Delay_BeforeMoveVisual;
						fAnimationDuration = JSONData.Get.Tuning_WB2D.Tools.ObjectClicker.WorldEditor.Duration_MoveVisual;
						fDistanceToCancel = JSONData.Get.Tuning_WB2D.Tools.ObjectClicker.WorldEditor.Distance_DragToCancel.V2.x;
					}
					else {
						fDelay = JSONData.Get.Tuning_WB2D.Tools.ObjectClicker.Default.Delay_BeforeMoveVisual;
						fAnimationDuration = JSONData.Get.Tuning_WB2D.Tools.ObjectClicker.Default.Duration_MoveVisual;
						fDistanceToCancel = JSONData.Get.Tuning_WB2D.Tools.ObjectClicker.Default.Distance_DragToCancel.V2.x;
					}

					// Uses the touch time from before this frame's delta is added below, and the
					// hand-off further down needs this to equal 1. Example: with a delay of 0.5
					// and a duration of 0.25, the indicator appears on the first frame past 0.5,
					// and the hand-off is considered only after 0.75.
					float fPosition = Util.Math.GetInterpolatedValue(0, 1, fDelay, fDelay + fAnimationDuration, m_fTouchTime, true);

					m_fTouchTime += fDeltaTime;
					// The indicator is created once, at the stored touch location: the touch-down
					// point in the editor, and the latest move point otherwise.
					if (m_fTouchTime > fDelay && m_pView == null) {
						m_pView = new ToolView_ObjectClicker(m_vPreviousTouchLocation);
					}

					if (m_fTouchTime > fDelay + fAnimationDuration) {
						if (fPosition == 1) {
							ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
							// Passes false here, where the grabber path in touch-down passes true;
							// the replayed touch-down starts placement from the stored touch
							// point.
							ToolManager.Get.GetTool<Tool_PlaceObject>().Configure(m_pWorldObject, m_pWorldObject.GridLocation, false);
							ToolManager.Get.ActivateTool<Tool_PlaceObject>();
							ToolManager.Get.GetTool<Tool_PlaceObject>().Handle_TouchDownAtGridLocation_WhenActive(m_vPreviousTouchLocation, m_vPreviousPreciseGridLocation);
							// Clearing the object ends the pending pickup, so later frames take
							// the else branch below.
							m_pWorldObject = null;
							RALREVANEngine.SafeDestroy(ref m_pView);
						}
					}
					else if (m_fTouchDistance > fDistanceToCancel) {
						m_pWorldObject = null;
						RALREVANEngine.SafeDestroy(ref m_pView);
					}
				}
			}
			else {
				// Touch-up clears only the object, so the indicator is removed here on the next
				// Update.
				RALREVANEngine.SafeDestroy(ref m_pView);
			}
		}


		public override bool Handle_TouchDownAtGridLocation_WhenInactive(Vector2 vTouchLocation,
																			Vector2 vPreciseGridLocation) {
			if (!GameLogic.Get.IsInHomeWorld()) {
				return false;
			}

			// AllowInactiveFunctionsWithActiveTools lets this run while other tools are active in
			// the editor, so a placement already in progress must not be replaced.
			if (ToolManager.Get.IsToolActive<Tool_PlaceObject>()) {
				return false;
			}

			BuildingObject pObject = null;
			if (Menu_WorldEditor.Get.Showing) {
				// The first building in the list whose grabber handle is under the touch wins;
				// list order decides overlaps.
				foreach (BuildingObject pBuilding in WorldObjectOrganizer.Get.Buildings) {
					if (CanUseBuildingGrabber(pBuilding, vTouchLocation)) {
						pObject = pBuilding;
						m_bUsedStructureGrabber = true;
						break;
					}
				}
			}

			// Fallback grid pick; a touchable object that is not a BuildingObject becomes null and
			// is ignored.
			if (pObject == null) {
				pObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(new Vector2i(vPreciseGridLocation), true) as BuildingObject;
				m_bUsedStructureGrabber = false;
			}

			if (pObject != null && CanMoveBuilding(pObject)) {
				m_vPreviousTouchLocation = vTouchLocation;
				m_vLastMoveTouchLocation = vTouchLocation;
				m_vPreviousPreciseGridLocation = vPreciseGridLocation;
				// Fresh drag distance and hold time for the new pending pickup.
				m_fTouchDistance = 0;
				m_fTouchTime = 0;
				m_pWorldObject = pObject;

				// Grabber presses skip the delay in Update and start placement right away.
				if (m_bUsedStructureGrabber) {
					ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
					ToolManager.Get.GetTool<Tool_PlaceObject>().Configure(m_pWorldObject, m_pWorldObject.GridLocation, true);
					ToolManager.Get.ActivateTool<Tool_PlaceObject>();
					ToolManager.Get.GetTool<Tool_PlaceObject>().Handle_TouchDownAtGridLocation_WhenActive(vTouchLocation, vPreciseGridLocation);
					m_pWorldObject = null;
					RALREVANEngine.SafeDestroy(ref m_pView);
				}
			}

			// Always false, so the touch-down still reaches other handlers.
			return false;
		}


		public override bool Handle_TouchMoveAtGridLocation_WhenInactive(Vector2 vTouchLocation,
																			Vector2 vPreciseGridLocation,
																			out bool bAllowUserControlledWorldViewMovement,
																			out bool bAllowWorldViewAutoScroll) {
			if (!GameLogic.Get.IsInHomeWorld()) {
				bAllowUserControlledWorldViewMovement = true;
				bAllowWorldViewAutoScroll = false;
				return false;
			}

			WorldObject pObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(new Vector2i(vPreciseGridLocation), true);
			bAllowUserControlledWorldViewMovement = true;
			bAllowWorldViewAutoScroll = false;

			// Distance grows only while the finger stays over the held object. For example, moving
			// from (100,100) to (103,104) adds 5.
			if (pObject == m_pWorldObject) {
				m_fTouchDistance += (m_vLastMoveTouchLocation - vTouchLocation).magnitude;
			}
			m_vLastMoveTouchLocation = vTouchLocation;

			// In editor mode the stored location keeps the touch-down point for the pickup.
			if (!Menu_WorldEditor.Get.Showing) {
				m_vPreviousTouchLocation = vTouchLocation;
				m_vPreviousPreciseGridLocation = vPreciseGridLocation;
			}

			return false;
		}


		public override bool Handle_TouchUpAtGridLocation_WhenInactive(Vector2 vTouchLocation,
																		Vector2 vPreciseGridLocation) {
			if (!GameLogic.Get.IsInHomeWorld()) {
				return false;
			}

			m_pWorldObject = null;

			return false;
		}


		public override bool Handle_TouchClickAtGridLocation_WhenInactive(Vector2 vTouchLocation,
																			Vector2 vPreciseGridLocation) {
			// A grabber press already started placement on touch-down. The click repeats the
			// lookup at the click point, reconfigures placement with false, clears the flag and
			// consumes the click.
			if (m_bUsedStructureGrabber) {
				BuildingObject pObject = null;
				if (Menu_WorldEditor.Get.Showing) {
					foreach (BuildingObject pBuilding in WorldObjectOrganizer.Get.Buildings) {
						if (CanUseBuildingGrabber(pBuilding, vTouchLocation)) {
							pObject = pBuilding;
							m_bUsedStructureGrabber = true;
							break;
						}
					}
				}

				if (pObject != null) {
					ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
					ToolManager.Get.GetTool<Tool_PlaceObject>().Configure(pObject, pObject.GridLocation, false);
					ToolManager.Get.ActivateTool<Tool_PlaceObject>();
				}

				m_bUsedStructureGrabber = false;

				return true;
			}

			WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(new Vector2i(vPreciseGridLocation), true);

			// In the editor with no placement running, a clickable building that is not clearable
			// is only selected and does not reach the object's own input handling.
			if (Menu_WorldEditor.Get.Showing && !ToolManager.Get.IsToolActive<Tool_PlaceObject>()) {
				BuildingObject pBuilding = pWorldObject as BuildingObject;
				if (pBuilding != null && pBuilding.IsInteractableByClicking() && !pBuilding.IsClearable()) {
					pBuilding.Notify_Selected();

					return true;
				}
			}

			if (pWorldObject != null) {
				bool bInactiveToolHandlesTouch;
				// The object reports through the out flag whether Tool_InteractWithObject should
				// take over.
				pWorldObject.HandleInput_TouchDown(out bInactiveToolHandlesTouch);

				if (bInactiveToolHandlesTouch) {
					ToolManager.Get.DeactivateActiveTools();
					ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure(pWorldObject, false);
					ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
					WB.TutorialManager.Get.Notify_WorldObjectSelected(pWorldObject);
					return true;
				}
			}
			else {
				// A click on empty ground closes every tool except the world editor.
				ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
			}

			return false;
		}


		public override bool Handle_TouchPinchAtGridLocation_WhenInactive(Vector2 vTouchLocation0,
																			Vector2 vTouchLocation1,
																			Vector2 vPreciseGridLocation0,
																			Vector2 vPreciseGridLocation1,
																			out bool bAllowUserControlledWorldViewPinch) {
			if (!GameLogic.Get.IsInHomeWorld()) {
				bAllowUserControlledWorldViewPinch = true;
				return false;
			}

			WorldObject pObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(new Vector2i(vPreciseGridLocation0), true);
			bAllowUserControlledWorldViewPinch = true;
			// A pinch with either finger on the held object cancels the pickup; the second finger
			// is checked only when the first one misses.
			if (pObject == m_pWorldObject) {
				m_pWorldObject = null;
				RALREVANEngine.SafeDestroy(ref m_pView);
			}
			else {
				pObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(new Vector2i(vPreciseGridLocation1), true);
				if (pObject == m_pWorldObject) {
					m_pWorldObject = null;
					RALREVANEngine.SafeDestroy(ref m_pView);
				}
			}

			return false;
		}


		/// <summary>
		/// Overridable gate shared by the grid pick in touch-down and the grabber scan.
		/// </summary>
		protected virtual bool CanMoveBuilding(BuildingObject pObject) {
			return pObject.CanMove();
		}


		public override bool AllowInactiveFunctionsWhenVisiting() {
			return true;
		}


		public override bool AllowInactiveFunctionsWithActiveTools() {
			return Menu_WorldEditor.Get.Showing;
		}


		private bool CanUseBuildingGrabber(BuildingObject pBuilding,
											Vector2 vTouchLocation) {
			// A grabber hit needs a movable building, its grabber category switched on, and the
			// touch over the handle drawn for its location, flip and art size.
			if (CanMoveBuilding(pBuilding) && StructureGrabber.Get.IsCategoryOn(pBuilding.Spec.StructureGrabberCategory)) {
				if (BuildingView_2D.IsTouchOverGrabber(vTouchLocation, pBuilding.GridLocation.ToV2(), pBuilding.Flipped, pBuilding.GetArtSpec().Size)) {
					return true;
				}
			}
			return false;
		}
	}
}
