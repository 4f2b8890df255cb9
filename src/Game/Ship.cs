using System.Collections.Generic;
using UnityEngine;
using RALREVAN;

namespace Game {
	/// <summary>
	/// A ship that moves through queued AI states along configured waypoint paths chosen by its
	/// slot. It also tracks its remaining uses, how many times it has been repaired, and a help
	/// task.
	/// </summary>
	public class Ship : IDestroyable {
		public enum ShipAIState {
			Idle,
			WaitToSpawn,
			SailFromShipyardToMarina,
			SailFromMarinaToOcean,
			SailFromOceanToMarina
		}

		private ShipSpec m_pShipSpec;
		private ShipView m_pShipView;

		// state related to movement
		private ShipAIState m_eCurrentState;
		/// <summary>
		/// Index of the waypoint being steered toward on the current state's path. Each sailing
		/// state resets it to 0.
		/// </summary>
		private int m_iCurrentEndPointIndex;
		private Queue<ShipAIState> m_que_eStates;

		// slotting-related variables
		private int m_iSlot;

		// repair logic
		private int m_iRepairCount;

		// the number of times you can use this ship before it goes away
		private int m_iUsesLeft;

		// help-related variables
		private string m_strHelpTaskID;

		// help bubble
		private RALREVAN.WB.BubbleInfo m_pBubbleInfo_HelpFlag;

		/// <summary>
		/// Called when a ship is created for the first time.
		/// </summary>
		/// <param name="pSpec">Linked specification.</param>
		/// <param name="iSlot">Movement path slot.</param>
		public Ship(ShipSpec pSpec, int iSlot) {
			// remember
			m_pShipSpec = pSpec;

			// set our slot
			m_iSlot = iSlot;

			// by default, our ship is new
			m_iRepairCount = 0;
			// Uses is indexed by repair count, so Uses[0] is the number of uses a new ship has.
			m_iUsesLeft = m_pShipSpec.Uses[m_iRepairCount];

			// create our view
			m_pShipView = new ShipView(this);

			// default orientation
			m_pShipView.SetFacingDirection(new Vector2(0, 1));

			// default depth
			m_pShipView.SetSortingDepth(0, 0);

			// set the current state
			m_eCurrentState = ShipAIState.WaitToSpawn;
			// WaitToSpawn places the ship at the spawn point and hides it. The next update moves
			// it to SailFromShipyardToMarina.
			InitializeState(m_eCurrentState);

			// member variables
			m_que_eStates = new Queue<ShipAIState>();
		}

		/// <summary>
		/// Called when restored from a save.
		/// </summary>
		/// <param name="pData">Restore state.</param>
		public Ship(int iMode, Ship_GameData pData) {
			// write internal state
			ReadData(iMode, pData);

			// create our view
			m_pShipView = new ShipView(this);

			// default orientation
			m_pShipView.SetFacingDirection(new Vector2(0, 1));

			// default depth
			m_pShipView.SetSortingDepth(0, 0);

			// member variables
			m_que_eStates = new Queue<ShipAIState>();

			// has the ship been marked as helpable?
			if (m_strHelpTaskID != null) {
				// A help task restored from a save is written back through MarkAsHelpable, which
				// also asks for a user save.
				MarkAsHelpable(m_strHelpTaskID);
			}
		}

		public ShipSpec Spec {
			get {
				return m_pShipSpec;
			}
		}

		public ShipView View {
			get {
				return m_pShipView;
			}
		}

		public int Slot {
			get {
				return m_iSlot;
			}
		}

		public int RepairCount {
			get {
				return m_iRepairCount;
			}
		}

		public int UsesLeft {
			get {
				return m_iUsesLeft;
			}
		}

		public string HelpTaskID {
			get {
				return m_strHelpTaskID;
			}
		}

		/// <param name="iMode">Serialization mode.</param>
		public Ship_GameData WriteData(int iMode) {
			Ship_GameData pData = new Ship_GameData();

			// general data
			pData.ResourceCode = m_pShipSpec.ResourceCode;
			pData.Slot = m_iSlot;
			pData.RepairCount = m_iRepairCount;
			pData.UsesLeft = m_iUsesLeft;
			// A null help task is saved as an empty string, and ReadData turns an empty string
			// back into null.
			pData.HelpTaskID = m_strHelpTaskID ?? string.Empty;

			return pData;
		}

		/// <param name="iMode">Deserialization mode.</param>
		/// <param name="pData">Original pre-upgraded data.</param>
		private void ReadData(int iMode, Ship_GameData pData) {
			// general data
			m_pShipSpec = ShipSpecManager.Get.GetShipSpec(pData.ResourceCode);
			m_iSlot = pData.Slot;
			m_iRepairCount = pData.RepairCount;
			m_iUsesLeft = pData.UsesLeft;
			m_strHelpTaskID = string.IsNullOrEmpty(pData.HelpTaskID) ? null : pData.HelpTaskID;
		}

		/// <summary>
		/// Moves the ship to the specified restore state.
		/// </summary>
		/// <param name="eState">State to restore to.</param>
		/// <param name="iTimeLeft">Time left (for returning from ocean).</param>
		public void RestoreShipLocation(ShipRestoreState eState, int iTimeLeft = 0) {
			switch (eState) {
				case ShipRestoreState.Ocean:
					// ahead of time, pre-compute some values for moving stuff around
					ShipAIState eSkippingState = ShipAIState.SailFromMarinaToOcean;
					// Path keys are ShipAIState names, so renaming an enum value breaks the config
					// lookup.
					int iSkippingPathLength = JSONData.Get.ShipPathing_Game.ShipPaths.MovementPaths[eSkippingState.ToString()][m_iSlot].Length;

					// to restore back to ocean, we place the ship as it would be after just having finished the SailFromMarinaToOcean
					Vector2 vOceanPosition = JSONData.Get.ShipPathing_Game.ShipPaths.MovementPaths[eSkippingState.ToString()][m_iSlot][iSkippingPathLength - 1].GetGridPosition();
					m_pShipView.SetGridLocation(vOceanPosition);

					// set our state to idle (which will cause us to trigger the SailFromOceanToMarina)
					m_eCurrentState = ShipAIState.Idle;
					InitializeState(m_eCurrentState);
					break;
				case ShipRestoreState.Dock:
					// ahead of time, pre-compute some values for moving stuff around
					eSkippingState = ShipAIState.SailFromOceanToMarina;
					iSkippingPathLength = JSONData.Get.ShipPathing_Game.ShipPaths.MovementPaths[eSkippingState.ToString()][m_iSlot].Length;

					// to restore back to docks, we place the ship as it would be after just having finished the SailFromOceanToMarina
					Vector2 vDockPosition = JSONData.Get.ShipPathing_Game.ShipPaths.MovementPaths[eSkippingState.ToString()][m_iSlot][iSkippingPathLength - 1].GetGridPosition();
					m_pShipView.SetGridLocation(vDockPosition);

					// set our state to idle (which will cause us to respawn again)
					m_eCurrentState = ShipAIState.Idle;
					InitializeState(m_eCurrentState);
					break;
				case ShipRestoreState.Returning:
					// ahead of time, pre-compute some values for moving stuff around
					eSkippingState = ShipAIState.SailFromOceanToMarina;
					iSkippingPathLength = JSONData.Get.ShipPathing_Game.ShipPaths.MovementPaths[eSkippingState.ToString()][m_iSlot].Length;

					// restore where on the path we are returning from
					float fFraction_OfTotal = iTimeLeft / (float)GameUtility.GetTimeThresholdToReturnToDock();
					float fFraction_OfReturn = 1 - fFraction_OfTotal;
					int iSkippingPathIndex = (int)(fFraction_OfReturn * (iSkippingPathLength - 1));
					Vector2 vReturnPosition = JSONData.Get.ShipPathing_Game.ShipPaths.MovementPaths[eSkippingState.ToString()][m_iSlot][iSkippingPathIndex].GetGridPosition();
					m_pShipView.SetGridLocation(vReturnPosition);

					// we have to start from there and then go to the end of the SailFromOceanToMarina
					m_iCurrentEndPointIndex = iSkippingPathIndex + 1;

					// This happens when the time left is 0 or less, which puts the ship on the
					// last point. Aiming past it would index beyond the path.
					if (m_iCurrentEndPointIndex == iSkippingPathLength) {
						// just idle because the ship is already at the destination
						m_eCurrentState = ShipAIState.Idle;
						InitializeState(m_eCurrentState);
					}
					else {
						// set our state to sailing from ocean to marina
						m_eCurrentState = eSkippingState;
						// The state is set directly rather than through InitializeState, which
						// would reset the index to 0 and replay the arriving sound.
						UpdateDirection();
					}
					break;
			}
		}

		public void Destroy() {
			// cleanup bubble first because it access the raw resource ship
			RALREVANEngine.SafeDestroy(ref m_pBubbleInfo_HelpFlag);

			// view
			RALREVANEngine.SafeDestroy<ShipView>(ref m_pShipView);
		}

		public void Update(float fDeltaTime) {
			// deal with movement
			if (GameLogic.Get.IsInHomeWorld()) {
				// Movement pauses outside the home world, but the help bubble state is still
				// refreshed.
				UpdateCurrentState(fDeltaTime);
			}

			// create or destroy the help bubble if needed potentially before remaining in transition
			CreateOrDestroyBubble();
		}

		/// <summary>
		/// Called when the ship is "used," i.e. requested.
		/// </summary>
		public void Use() {
			// remove a use
			m_iUsesLeft--;

			// do we want to go away (the negative version of repair)
			if (m_iUsesLeft == 0) {
				// increment the repair count
				m_iRepairCount++;

				// despawn, go away for a bit
				ShipManager.Get.DeactivateShip(this);
			}
		}

		/// <summary>
		/// Called when the ship reappears after going away.
		/// </summary>
		public void Repair() {
			// play the repair sound
			AudioManager.Get.PlayAudio(AudioClipContext.Ship_Restored);

			// update our uses
			m_iUsesLeft = m_pShipSpec.Uses[m_iRepairCount];

			// we can no longer be helped
			MarkAsUnhelpable();
		}

		/// <summary>
		/// After the current state elapses, we will go to this queued state.
		/// </summary>
		/// <param name="eState"></param>
		public void QueueState(ShipAIState eState) {
			m_que_eStates.Enqueue(eState);
		}

		/// <returns>True, if we can be immediately salvaged for the resource.</returns>
		public bool CanSalvage() {
			return (m_iUsesLeft == 0);
		}

		/// <returns>True, if we are eligible to be asked to help with.</returns>
		public bool CanAskForHelp() {
			// A ship can ask for help only while it is used up, has a Uses entry left for the next
			// repair, and has no help task open.
			return (m_iUsesLeft == 0 && m_iRepairCount < m_pShipSpec.Uses.Count && m_strHelpTaskID == null);
		}

		/// <summary>
		/// Puts the ship in "helpable" mode and can be helped by a friendly.
		/// </summary>
		/// <param name="strHelpTaskID">Task ID to complete.</param>
		public void MarkAsHelpable(string strHelpTaskID) {
			m_strHelpTaskID = strHelpTaskID;
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}

		/// <summary>
		/// Remove the helpability from the ship.
		/// </summary>
		public void MarkAsUnhelpable() {
			m_strHelpTaskID = null;
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}

		/// <returns>True, if the ship can be helped</returns>
		public bool IsHelpable() {
			if (m_strHelpTaskID != null) {
				// Help needs a task ID and the social check on the current world's owner. The
				// 1000000 is passed as given.
				return SocialHelpManager.Get.CanHelpWorld(GameLogic.Get.UserIDOfCurrentWorld.Value, 1000000);
			}
			return false;
		}

		/// <summary>
		/// Creates or destroys the help bubble based on the ship helpability state.
		/// </summary>
		private void CreateOrDestroyBubble() {
			// check to see if we have to add the bubble
			if (IsHelpable()) {
				if (m_pBubbleInfo_HelpFlag == null) {
					m_pBubbleInfo_HelpFlag = BubbleFactory.Get.CreateBubble_Ship_HelpFlag(this);
				}
			}
			// destroy the bubble if we don't need it anymore
			else {
				RALREVANEngine.SafeDestroy(ref m_pBubbleInfo_HelpFlag);
			}
		}

		/// <summary>
		/// Transitions our state to a new state.
		/// </summary>
		/// <param name="eState">The new state.</param>
		private void ChangeState(ShipAIState eState) {
			// validation
			if (eState == m_eCurrentState) {
				return;
			}

			// transition
			ShutdownState(m_eCurrentState);
			m_eCurrentState = eState;
			InitializeState(m_eCurrentState);
		}

		/// <summary>
		/// Called to correctly transition to a new state.
		/// </summary>
		/// <param name="eState">The new state.</param>
		private void InitializeState(ShipAIState eState) {
			switch (eState) {
				case ShipAIState.Idle:
					break;
				case ShipAIState.WaitToSpawn:
					// spawn location before going away to main ocean
					m_pShipView.SetGridLocation(JSONData.Get.ShipPathing_Game.ShipPaths.SpawnPoint.GetGridPosition());

					// hide because we are at the dock
					m_pShipView.Hide();
					break;
				case ShipAIState.SailFromShipyardToMarina:
					// show as we head out into the main ocean
					m_pShipView.Show();

					// go
					m_iCurrentEndPointIndex = 0;
					UpdateDirection();
					break;
				case ShipAIState.SailFromMarinaToOcean:
					// go
					m_iCurrentEndPointIndex = 0;
					UpdateDirection();

					// play the departing sound
					AudioManager.Get.PlayAudio(AudioClipContext.Ship_Departing);
					break;
				case ShipAIState.SailFromOceanToMarina:
					// go
					m_iCurrentEndPointIndex = 0;
					UpdateDirection();

					// play the arriving sound
					AudioManager.Get.PlayAudio(AudioClipContext.Ship_Arriving);
					break;
			}
		}

		/// <summary>
		/// Update logic at the current state.
		/// </summary>
		/// <param name="fDeltaTime">Time since last update.</param>
		private void UpdateCurrentState(float fDeltaTime) {
			switch (m_eCurrentState) {
				case ShipAIState.Idle:
					// this is supposed to only be a brief transition period unless we are jammed (no logic is driving us forward)
					ChangeState(GetNextState());
					break;
				case ShipAIState.WaitToSpawn:
					// this state will last briefly
					ChangeState(ShipAIState.SailFromShipyardToMarina);
					break;
				case ShipAIState.SailFromShipyardToMarina:
					UpdateMovement(fDeltaTime);
					break;
				case ShipAIState.SailFromMarinaToOcean:
					UpdateMovement(fDeltaTime);
					break;
				case ShipAIState.SailFromOceanToMarina:
					UpdateMovement(fDeltaTime);
					break;
			}
		}

		/// <summary>
		/// Called to correctly destruct the existing state.
		/// </summary>
		/// <param name="eState">The old state.</param>
		private void ShutdownState(ShipAIState eState) {
			switch (eState) {
				case ShipAIState.Idle:
					break;
				case ShipAIState.WaitToSpawn:
					break;
				case ShipAIState.SailFromShipyardToMarina:
					break;
				case ShipAIState.SailFromMarinaToOcean:
					break;
				case ShipAIState.SailFromOceanToMarina:
					break;
			}
		}

		/// <summary>
		/// Moves the ship along the current specified path.
		/// </summary>
		/// <param name="fDeltaTime">Time since last update.</param>
		private void UpdateMovement(float fDeltaTime) {
			// get the end point
			Vector2 vNextPosition = JSONData.Get.ShipPathing_Game.ShipPaths.MovementPaths[m_eCurrentState.ToString()][m_iSlot][m_iCurrentEndPointIndex].GetGridPosition();
			Vector2 vCurrentPosition = m_pShipView.Position;

			// we use square distance so we don't incur a square root computation, which is slow
			float dt_sqr;
			{
				// Distance to the waypoint is measured before the step and again after it. The
				// squared form is enough because only the two values are compared.
				Vector2 vDistanceVector = vNextPosition - vCurrentPosition;
				dt_sqr = vDistanceVector.sqrMagnitude;
			}

			// update our position
			vCurrentPosition += m_pShipView.Direction * GameUtility.GetShipSpeed() * fDeltaTime;

			m_pShipView.SetGridLocation(vCurrentPosition);

			// have we gone past our point?
			float df_sqr;
			{
				Vector2 vDistanceVector = (vNextPosition - vCurrentPosition);
				df_sqr = vDistanceVector.sqrMagnitude;
			}

			// The waypoint counts as reached only once a step moves the ship farther away, which
			// means it overshot. The ship is not snapped back onto the point.
			if (dt_sqr < df_sqr) {
				// move on to the next waypoint
				m_iCurrentEndPointIndex++;

				// are we done moving?
				if (m_iCurrentEndPointIndex == JSONData.Get.ShipPathing_Game.ShipPaths.MovementPaths[m_eCurrentState.ToString()][m_iSlot].Length) {
					// The last waypoint has been passed, so the next queued state takes over, or
					// Idle if the queue is empty.
					ChangeState(GetNextState());
				}
				// still traveling
				else {
					// update our direction cause we are going somewhere new
					UpdateDirection();
				}
			}
		}

		/// <summary>
		/// Updates our direction based on current path.
		/// </summary>
		private void UpdateDirection() {
			// get out end point
			Vector2 vEndPosition = JSONData.Get.ShipPathing_Game.ShipPaths.MovementPaths[m_eCurrentState.ToString()][m_iSlot][m_iCurrentEndPointIndex].GetGridPosition();
			Vector2 vCurrentPosition = m_pShipView.Position;

			// compute the vector between them
			Vector2 vDirection = vEndPosition - vCurrentPosition;
			// If the ship already sits on the end point, the vector is zero and Normalize leaves
			// it zero, so the ship stops moving.
			vDirection.Normalize();

			m_pShipView.SetFacingDirection(vDirection);
		}

		/// <returns>The next state movement should be in.</returns>
		private ShipAIState GetNextState() {
			if (m_que_eStates.Count > 0) {
				return m_que_eStates.Dequeue();
			}

			// they jammed us!
			return ShipAIState.Idle;
		}
	}
}
