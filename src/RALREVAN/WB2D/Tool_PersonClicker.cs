/*
 * Drags a person with a touch while the tool is active. Configure sets the person, then Activate
 * either grabs the person, when a subclass allows it, or creates a half-transparent copy of the
 * person's view. Touch moves steer whichever of the two exists, using the touch point shifted by a
 * tuned pixel offset, and touch-up ends the drag and deactivates the tools.
 */
using UnityEngine;
using RALREVAN.WB;


namespace RALREVAN.WB2D {
	public class Tool_PersonClicker : Tool {
		protected Person m_pPerson;
		protected PersonView m_pView_BusyPerson;
		protected Vector2 m_vInitialGridLocation;


		public Tool_PersonClicker() {
		}


		public Person Person {
			get {
				return m_pPerson;
			}
		}


		public override void Activate() {
			base.Activate();

			// Configure must run before activation, since this reads the person's location.
			m_vInitialGridLocation = m_pPerson.GridLocation;

			if (ShouldGrabPerson()) {
				m_pPerson.Grab();
			}
			else {
				// The ghost view is drawn at half alpha on render layer 10, while the person
				// itself is not grabbed.
				m_pView_BusyPerson = PersonFactory.Get.CreatePersonView(m_pPerson);
				(m_pView_BusyPerson as PersonView_2D).Visual.SetAlpha(0.5f);
				m_pView_BusyPerson.SetRenderLayer(10);
			}
		}


		public void Configure(Person pPerson) {
			m_pPerson = pPerson;
		}


		public override void Deactivate() {
			base.Deactivate();

			m_pPerson = null;
			RALREVANEngine.SafeDestroy(ref m_pView_BusyPerson);
		}


		public override bool Handle_TouchMoveAtGridLocation_WhenActive(Vector2 vTouchLocation,
                                                                        Vector2 vPreciseGridLocation,
                                                                        out bool bAllowUserControlledWorldViewMovement, 
                                                                        out bool bAllowWorldViewAutoScroll) {
            // During the drag the finger no longer pans the world view, but auto-scroll is
            // allowed; returning true consumes the move.
            bAllowUserControlledWorldViewMovement = false;
            bAllowWorldViewAutoScroll = true;

            // A null ghost view means Activate grabbed the person, so the person follows in screen
            // coordinates; otherwise the ghost moves in grid coordinates.
            if (m_pView_BusyPerson == null) {
				m_pPerson.SetGrabLocation(GetAdjustedScreenLocation(vTouchLocation));
			}
			else {
				m_pView_BusyPerson.SetGridLocation(GetAdjustedGridLocation(vTouchLocation));
			}

            return true;
        }


        public override bool Handle_TouchUpAtGridLocation_WhenActive(Vector2 vTouchLocation,
																		Vector2 vPreciseGridLocation) {
			if (m_pView_BusyPerson == null) {
				m_pPerson.WeightedWander();
				m_pPerson.Release();
			}
			else {
				RALREVANEngine.SafeDestroy(ref m_pView_BusyPerson);
			}

			ToolManager.Get.DeactivateActiveTools();

			return true;
		}

		/// <summary>
		/// The default leaves people ungrabbed, so the base tool moves only a ghost view.
		/// </summary>
		protected virtual bool ShouldGrabPerson() {
			return false;
		}

		protected Vector2 GetAdjustedScreenLocation(Vector2 vTouchLocation) {
			return vTouchLocation + JSONData.Get.Tuning_WB2D.Tools.PersonInteraction.PixelOffset.V2;
		}

		/// <summary>
		/// Same pixel offset as the screen version, converted through the world view into a precise
		/// grid location.
		/// </summary>
		protected Vector2 GetAdjustedGridLocation(Vector2 vTouchLocation) {
			return WorldView.Get.GetPreciseGridLocationFromScreenPosition(vTouchLocation + JSONData.Get.Tuning_WB2D.Tools.PersonInteraction.PixelOffset.V2);
		}
	}
}
