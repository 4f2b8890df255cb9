/*
 * Tracks one building's interactive decoration: a fixed number of slots, each able to hold a
 * resource, a person and a position claim, with the count set by the spec's MaxFulfillmentSlots.
 * Each attached person runs a timed activity. When Update sees the timer expire, the person needs
 * a resource. A filled resource slot is consumed to fulfil them, and ClaimReward then pays out and
 * restarts the timer. State changes request saves. After a load, ReadData rebuilds the slot
 * arrays, and RestoreBuilding and RestoreInteractiveDecoration then reattach the live building and
 * persons.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
	public class InteractiveDecorationStructure {
		/// <summary>
		/// Identifier written to save data and passed to persons in
		/// AttachToInteractiveDecorationStructure so they can find this structure again.
		/// </summary>
		private int m_iUniqueInstanceID = 0;
		private InteractiveDecorationSpec m_pSpec = null;
		/// <summary>
		/// Length of all three slot arrays, taken from the spec's MaxFulfillmentSlots in both the
		/// constructor and ReadData.
		/// </summary>
		private int m_iNumSlots = 0;
		/// <summary>
		/// True where a slot holds a resource waiting to be consumed; independent of which slots
		/// have persons.
		/// </summary>
		private bool[] m_ary_bFilledResourceSlots = null;
		/// <summary>
		/// Position claims handed out by GetSlotForPerson and stored in each info's SlotIndex;
		/// indexed separately from the person array.
		/// </summary>
		private bool[] m_ary_bOccupiedSlots = null;
		/// <summary>
		/// Per-person activity state, indexed by attachment order; null entries are free person
		/// slots.
		/// </summary>
		private InteractiveDecorationInfo[] m_ary_pInteractiveDecorationPersons = null;
		private BuildingObject m_pBuildingObject = null;
		/// <summary>
		/// Building id kept apart from the object so RestoreBuilding can look the building up again
		/// after a load.
		/// </summary>
		private int m_iUniqueBuildingID = 0;
	
		public InteractiveDecorationStructure() {
			
		}
	
		/// <summary>
		/// Sizes the arrays from the spec's slot count; the spec id must resolve and
		/// pBuildingObject must be non-null, as both are dereferenced here.
		/// </summary>
		public InteractiveDecorationStructure(BuildingObject pBuildingObject, int iUniqueInstanceID, string strSpecID) {
			m_iUniqueInstanceID = iUniqueInstanceID;
			m_pSpec = InteractiveDecorationSpecManager.Get.GetSpec(strSpecID);
			m_iNumSlots = m_pSpec.MaxFulfillmentSlots;
			m_ary_bFilledResourceSlots = new bool[m_iNumSlots];
			m_ary_bOccupiedSlots = new bool[m_iNumSlots];
			m_ary_pInteractiveDecorationPersons = new InteractiveDecorationInfo[m_iNumSlots];
			m_pBuildingObject = pBuildingObject;
			m_iUniqueBuildingID = m_pBuildingObject.UniqueInstanceID;
		}
	
		// Properties ////////////////////////////////////////
		public int UniqueInstanceID
		{
			get {return m_iUniqueInstanceID; }
		}

		public InteractiveDecorationSpec Spec
		{
			get {return m_pSpec; }
		}

		public BuildingObject BuildingObject
		{
			get {return m_pBuildingObject; }
		}	

		public InteractiveDecorationInfo[] InteractiveDecorationPersons
		{
			get { return m_ary_pInteractiveDecorationPersons; }
		}
	
		////////////////////////////////////////////////////
		public InteractiveDecorationStructureData WriteData() 
		{
			// Resource flags are saved for every slot, but persons only for non-null entries, so
			// saved person indices are compacted; ReadData relies on this order.
			InteractiveDecorationStructureData data = new InteractiveDecorationStructureData();

			data.UniqueInstanceID = m_iUniqueInstanceID;
			data.UniqueID = m_pSpec.UniqueID;
			data.UniqueBuildingID = m_iUniqueBuildingID;

			for(int i = 0; i < m_iNumSlots; i++) {
				data.FilledSlots.Add(m_ary_bFilledResourceSlots[i]);
			}

			for(int i = 0; i < m_iNumSlots; i++) {
				if(m_ary_pInteractiveDecorationPersons[i] != null) {
					data.InteractiveDecorations.Add(m_ary_pInteractiveDecorationPersons[i].WriteData());
				}
			}

			return data;
		}
 
		/// <summary>
		/// Returns each attached person to person storage by their spec id before destroying the
		/// live person object; slots with no person object are skipped.
		/// </summary>
		public void Destroy() {
			for(int i = 0; i < m_iNumSlots; i++) {
				InteractiveDecorationInfo info = m_ary_pInteractiveDecorationPersons[i];

				if(info != null && info.PersonObject != null) {
					PersonStorageManager.Get.AddStoredPerson(info.PersonObject.Spec.UniquePersonID);
					PersonManager.Get.DestroyPerson(info.PersonObject);
				}
			}
		}

		/// <summary>
		/// Called after loading; if the saved building id no longer resolves to a BuildingObject,
		/// the structure asks its manager to remove it.
		/// </summary>
		public void RestoreBuilding() {
			m_pBuildingObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(m_iUniqueBuildingID) as BuildingObject;

			if(m_pBuildingObject == null) {
				InteractiveDecorationStructureManager.Get.RemoveInteractiveDecorationStructure(UniqueInstanceID);
			}
		}

		/// <summary>
		/// Binds a live person to the loaded info at iSlotIndex and resumes whichever phase was
		/// saved: needing a resource, awaiting reward, or mid-activity. Returns false when that
		/// slot has no saved info.
		/// </summary>
		public bool RestoreInteractiveDecoration(Person pPerson, int iSlotIndex) {
			InteractiveDecorationInfo info = m_ary_pInteractiveDecorationPersons[iSlotIndex];
			if(info == null) {
				return false;
			}

			info.PersonObject = pPerson;

			// A person who needed a resource is fulfilled immediately if any slot is filled;
			// otherwise their AI is told again that they need one.
			if(info.NeedsResource) {
				if(!TryFulfillInteractiveDecoration(info)) {
					Handle_NeedsResource(info);
				}
			} else if(info.ReadyToGrantReward) {
				Handle_ConsumedResource(info);
			} else {
				PersonAI_InteractiveDecoration ai = info.PersonObject.AI as PersonAI_InteractiveDecoration;
				ai.StartRoutine();
			}

			return true;
		}

		/// <summary>
		/// Checks each active person's activity timer. Persons already needing a resource or
		/// awaiting a reward are skipped, so the transition to NeedsResource happens once per
		/// cycle.
		/// </summary>
		public void Update(float fDeltaTime) {
			for(int i = 0, count = m_iNumSlots; i < count; i++) {
				InteractiveDecorationInfo info = m_ary_pInteractiveDecorationPersons[i];

				if(info == null || info.PersonObject == null) continue;

				if(info.NeedsResource || info.ReadyToGrantReward) continue;

				// The timer is only checked when the AI has no current action or its action type
				// id is 5, 3 or 4; any other action defers the check to a later frame.
				PersonAction currentAction = info.PersonObject.AI.GetCurrentAction();

				if(currentAction != null) {
					int iActionID = currentAction.GetActionTypeID();

					if(iActionID != 5 && iActionID != 3 && iActionID != 4) {
						continue;
					}
				}

				// When the end moment is reached the person switches to needing a resource, their
				// AI is notified, and a save is requested.
				if(TimeManager.Get.HasMomentBeenReached(info.MomentActivityEnds)) {
					info.NeedsResource = true;

					Handle_NeedsResource(info);

					GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
				}
			}
		}

		/// <summary>
		/// True when some slot with a person still lacks a resource; slots without a person don't
		/// count.
		/// </summary>
		public bool AnyEmptyFulfillmentSlots() {
			for(int i = 0; i < m_iNumSlots; i++) {
				if(m_ary_bFilledResourceSlots[i] == false && m_ary_pInteractiveDecorationPersons[i] != null) {
					return true;
				}
			}

			return false;
		}

		public bool HasResourceAvailable() {
			for(int i = 0; i < m_iNumSlots; i++) {
				if(m_ary_bFilledResourceSlots[i] == true) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Uses the first null person entry and expects one to exist. The person is attached with
		/// that index, and that slot's active decal is shown.
		/// </summary>
		public void AddInteractiveDecorationPerson(Person pInteractiveDecorationPerson) {
			int iSlot = -1;

			for(int i = 0; i < m_iNumSlots; i++) {
				if(m_ary_pInteractiveDecorationPersons[i] == null) {
					iSlot = i;
					break;
				}
			}

			pInteractiveDecorationPerson.AttachToInteractiveDecorationStructure(m_iUniqueInstanceID, iSlot);
			m_ary_pInteractiveDecorationPersons[iSlot] = new InteractiveDecorationInfo(pInteractiveDecorationPerson, m_pSpec);

			GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
			ActivateVisual(iSlot);
		}

		/// <summary>
		/// Fills only the lowest unfilled resource slot; does nothing when every slot is already
		/// filled.
		/// </summary>
		public void FillFirstEmptySlot() {
			for(int i = 0; i < m_iNumSlots; i++) {
				if(m_ary_bFilledResourceSlots[i] == false) {
					FillResourceSlot(i);
					return;
				}
			}
		}
	
		/// <summary>
		/// Expects a person whose reward is ready, normally checked through IsFulfilledAndWaiting.
		/// Frees their position claim and spawns a doober for each reward resource with a positive
		/// count.
		/// </summary>
		public void ClaimReward(int iSlotIndex) {
			InteractiveDecorationInfo info = m_ary_pInteractiveDecorationPersons[iSlotIndex];

			m_ary_bOccupiedSlots[info.SlotIndex] = false;
			info.SlotIndex = -1;

			ResourceCollection rewards = m_pSpec.GetActivityReward(info.PersonObject.Spec.UniquePersonID);

			foreach(string code in rewards.GetResourceCodes()) {
				long count = rewards.GetResourceCount(code);
				
				if(count > 0) {
					Vector2 v2ScreenLocation = WorldView.Get.GetScreenPositionFromGridLocation(info.PersonObject.GridLocation);
					ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(v2ScreenLocation, code, count, "InteractiveDecorationReward", -1f, null);
				}
			}

			// Restarts the activity timer from now with the spec's ActivityTime and clears the
			// reward and waiting flags, so Update will count down the next cycle.
			info.MomentActivityEnds = TimeManager.Get.GetFutureMomentFromNow(m_pSpec.ActivityTime);
			info.ReadyToGrantReward = false;
			info.Waiting = false;
			info.PersonObject.RemoveAllBubblesOfType(3);

			PersonAI_InteractiveDecoration ai = info.PersonObject.AI as PersonAI_InteractiveDecoration;
			ai.StartRoutine();
 
			GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
			GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Persons);
		}

		/// <summary>
		/// Requires both the reward flag and the AI's FullfilledComplete flag, so a person still
		/// finishing their AI routine is not paid yet.
		/// </summary>
		public bool IsFulfilledAndWaiting(int iSlotIndex) {
			InteractiveDecorationInfo info = m_ary_pInteractiveDecorationPersons[iSlotIndex];

			if(info == null) return false;

			if(info.ReadyToGrantReward && (info.PersonObject.AI as PersonAI_InteractiveDecoration).FullfilledComplete) {
				return true;
			}

			return false;
		}

		public void ClaimAllAvailableRewards() {
			for(int i = 0; i < m_iNumSlots; i++) {
				if(IsFulfilledAndWaiting(i)) {
					ClaimReward(i);
				}
			}
		}

		/// <summary>
		/// Marks the returning person as waiting. Unless a reward is already pending, it tries to
		/// consume a filled slot; if none exists, the AI enters its waiting-for-resource handling.
		/// </summary>
		public void Notify_InteractiveDecorationPersonReturned(Person pPerson) {
			InteractiveDecorationInfo info = GetDecorationInfoFromPerson(pPerson);
			info.Waiting = true;

			if(info.ReadyToGrantReward == false && TryFulfillInteractiveDecoration(info) == false) {
				(pPerson.AI as PersonAI_InteractiveDecoration).Handle_WaitingForResource();
			}
		}

		/// <summary>
		/// Counts unfilled resource slots whether or not a person occupies them, unlike
		/// AnyEmptyFulfillmentSlots.
		/// </summary>
		public int NumEmptyFulfillmentSlots() {
			int iNumEmpty = 0;
			for(int i = 0; i < m_iNumSlots; i++) {
				if(m_ary_bFilledResourceSlots[i] == false) {
					iNumEmpty++;
				}
			}

			return iNumEmpty;
		}

		/// <summary>
		/// Collects the AIs that accept a call, then tells each its position and the total; with
		/// three callable persons they receive (0,3), (1,3) and (2,3).
		/// </summary>
		public void Notify_CalledPeople() {
			int iCount = 0;
			List<PersonAI_InteractiveDecoration> aiList = new List<PersonAI_InteractiveDecoration>();

			for(int i = 0; i < m_ary_pInteractiveDecorationPersons.Length; i++) {
				InteractiveDecorationInfo info = m_ary_pInteractiveDecorationPersons[i];
				if(info != null) {
					PersonAI_InteractiveDecoration ai = info.PersonObject.AI as PersonAI_InteractiveDecoration;
					if(ai.CanBeCalledByStructure()) {
						iCount++;
						aiList.Add(ai);
					}
				}
			}

			for(int i = 0; i < iCount; i++) {
				aiList[i].Notify_CalledByStructure(i, iCount);
			}
		}

		/// <summary>
		/// Returns the person's existing claim if they have one. Otherwise it claims the lowest
		/// free position, records it on their info, and returns -1 when all positions are taken.
		/// </summary>
		public int GetSlotForPerson(Person pPerson) {
			InteractiveDecorationInfo info = GetDecorationInfoFromPerson(pPerson);
			if(info.SlotIndex != -1) {
				return info.SlotIndex;
			}

			for(int i = 0; i < m_iNumSlots; i++) {
				if(m_ary_bOccupiedSlots[i] == false) {
					m_ary_bOccupiedSlots[i] = true;
					info.SlotIndex = i;
					return i;
				}
			}
			return -1;
		}

		public bool HasInteractiveDecorationPeople() {
			for(int i = 0; i < m_ary_pInteractiveDecorationPersons.Length; i++) {
				if(m_ary_pInteractiveDecorationPersons[i] != null) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True if any attached person is currently flagged as needing a resource, whether or not
		/// they are waiting at the structure.
		/// </summary>
		public bool HasPersonWaitingForFullfillment() {
			for(int i = 0; i < m_ary_pInteractiveDecorationPersons.Length; i++) {
				InteractiveDecorationInfo info = m_ary_pInteractiveDecorationPersons[i];
				if(info != null) {
					if(info.NeedsResource) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Assumes every non-null info has a person with the interactive decoration AI, as it is
		/// cast and used directly.
		/// </summary>
		public bool HasPeopleCalled() {
			for(int i = 0; i < m_ary_pInteractiveDecorationPersons.Length; i++) {
				InteractiveDecorationInfo info = m_ary_pInteractiveDecorationPersons[i];
				if(info != null) {
					if((info.PersonObject.AI as PersonAI_InteractiveDecoration).IsCalledByStructure() == true) {
						return true;
					}
				}
			}

			return false;
		}


		/// <summary>
		/// Rebuilds the arrays from saved data; returns false, leaving other fields untouched, if
		/// the saved spec id no longer resolves.
		/// </summary>
		public bool ReadData(InteractiveDecorationStructureData pData) 
		{
			m_pSpec = InteractiveDecorationSpecManager.Get.GetSpec(pData.UniqueID);
			
			if(m_pSpec == null) {
				return false;
			}
			
			m_iUniqueInstanceID = pData.UniqueInstanceID;
			m_iUniqueBuildingID = pData.UniqueBuildingID;
			m_iNumSlots = m_pSpec.MaxFulfillmentSlots;
			m_ary_bFilledResourceSlots = new bool[m_iNumSlots];
			m_ary_bOccupiedSlots = new bool[m_iNumSlots];
			m_ary_pInteractiveDecorationPersons = new InteractiveDecorationInfo[m_iNumSlots];

			for(int i = 0; i < m_iNumSlots; i++) {
				// Saved flags beyond the current slot count are ignored, and missing ones default
				// to unfilled, so a changed MaxFulfillmentSlots still loads.
				if(i < pData.FilledSlots.Count) {
					m_ary_bFilledResourceSlots[i] = pData.FilledSlots[i];
				} else {
					m_ary_bFilledResourceSlots[i] = false;
				}
			}

			// Saved persons go into entries 0, 1, 2 and so on in saved order, and the position
			// claims they held are re-marked as occupied.
			for(int i = 0; i < pData.InteractiveDecorations.Count; i++) {
				InteractiveDecorationInfo info = new InteractiveDecorationInfo(pData.InteractiveDecorations[i]);
				m_ary_pInteractiveDecorationPersons[i] = info;

				if(info.SlotIndex != -1) {
					m_ary_bOccupiedSlots[info.SlotIndex] = true;
				}
			}

			return true;
		}


		/// <summary>
		/// Per-person record of activity phase: running until MomentActivityEnds, then
		/// NeedsResource, then ReadyToGrantReward after a resource is consumed.
		/// </summary>
		public class InteractiveDecorationInfo {
			private Person m_pPerson = null;
			/// <summary>
			/// -1 means no position is claimed; set by GetSlotForPerson and cleared by ClaimReward.
			/// </summary>
			private int m_iSlotIndex = 0;
			private bool m_bNeedsResource = false;
			private bool m_bReadyToGrantReward = false;
			/// <summary>
			/// End of the current activity as a TimeManager moment, compared in Update through
			/// HasMomentBeenReached.
			/// </summary>
			private int m_iMomentActivityEnds = 0;
			public bool m_bWaiting = false;

			/// <summary>
			/// New records start an activity lasting the spec's ActivityTime from now, with no
			/// position claimed.
			/// </summary>
			public InteractiveDecorationInfo(Person pPerson, InteractiveDecorationSpec pSpec) {
				m_pPerson = pPerson;
				m_iMomentActivityEnds = TimeManager.Get.GetFutureMomentFromNow(pSpec.ActivityTime);
				m_bNeedsResource = false;
				m_bReadyToGrantReward = false;
				m_bWaiting = false;
				m_iSlotIndex = -1;
			}

			/// <summary>
			/// Waiting is not saved and the person is bound later by RestoreInteractiveDecoration,
			/// so both start cleared.
			/// </summary>
			public InteractiveDecorationInfo(InteractiveDecorationPersonInfoData pData) {
				m_pPerson = null;
				m_bWaiting = false;

				ReadData(pData);
			}

			public Person PersonObject
			{
				get {return m_pPerson;}
				set {m_pPerson = value;}
			}

			public int SlotIndex
			{
				get { return m_iSlotIndex; }
				set { m_iSlotIndex = value; }
			}

			public bool NeedsResource
			{
				get { return m_bNeedsResource; }
				set { m_bNeedsResource = value; }
			}

			public bool ReadyToGrantReward
			{
				get { return m_bReadyToGrantReward; }
				set { m_bReadyToGrantReward = value; }
			}

			public int MomentActivityEnds
			{
				get { return m_iMomentActivityEnds; }
				set { m_iMomentActivityEnds = value; }
			}

			public bool Waiting
			{
				get { return m_bWaiting; }
				set { m_bWaiting = value; }
			}

			public InteractiveDecorationPersonInfoData WriteData() {
				InteractiveDecorationPersonInfoData data = new InteractiveDecorationPersonInfoData();

				data.MomentActivityEnds = m_iMomentActivityEnds;
				data.NeedFulfillment = m_bNeedsResource;
				data.FulfilledWaiting = m_bReadyToGrantReward;
				data.SlotIndex = m_iSlotIndex;

				return data;
			}

			protected void ReadData(InteractiveDecorationPersonInfoData pData) {
				m_iMomentActivityEnds = pData.MomentActivityEnds;
				m_bNeedsResource = pData.NeedFulfillment;
				m_bReadyToGrantReward = pData.FulfilledWaiting;
				m_iSlotIndex = pData.SlotIndex;
			}
		}

		/// <summary>
		/// Adds the slot's active decal to the building and refreshes its view; the id comes from
		/// GetActiveDecalVisualID.
		/// </summary>
		private void ActivateVisual(int iIndex) {
			m_pBuildingObject.AddVisualId(GetActiveDecalVisualID(iIndex), null);
			m_pBuildingObject.RefreshView();
		}

		
		/// <summary>
		/// After filling, the first person who needs a resource and is waiting at the structure is
		/// fulfilled. That consumes the lowest filled slot, which may not be the one just filled.
		/// </summary>
		private void FillResourceSlot(int iSlotIndex) {
			m_ary_bFilledResourceSlots[iSlotIndex] = true;

			UpdateResourceVisuals(true, iSlotIndex);

			for(int i = 0; i < m_iNumSlots; i++) {
				InteractiveDecorationInfo info = m_ary_pInteractiveDecorationPersons[i];
				if(info != null && info.NeedsResource && info.Waiting) {
					TryFulfillInteractiveDecoration(info);
					break;
				}
			}

			GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
		}

		/// <summary>
		/// Empties the lowest filled slot and removes its decal; returns false when no slot holds a
		/// resource.
		/// </summary>
		private bool UseFirstFilledFulfillmentSlot() {
			for(int i = 0; i < m_iNumSlots; i++) {
				if(m_ary_bFilledResourceSlots[i] == true) {
					m_ary_bFilledResourceSlots[i] = false;

					UpdateResourceVisuals(false, i);

					GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Consuming a resource moves the person from needing one to awaiting a reward and notifies
		/// their AI.
		/// </summary>
		private bool TryFulfillInteractiveDecoration(InteractiveDecorationInfo pInteractiveDecoration) {
			if(UseFirstFilledFulfillmentSlot()) {
				pInteractiveDecoration.NeedsResource = false;
				pInteractiveDecoration.ReadyToGrantReward = true;

				Handle_ConsumedResource(pInteractiveDecoration);

				GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);

				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Linear search by reference; returns null for a person not attached here, which the
		/// callers then dereference.
		/// </summary>
		private InteractiveDecorationInfo GetDecorationInfoFromPerson(Person pPerson) {
			for(int i = 0; i < m_iNumSlots; i++) {
				InteractiveDecorationInfo info = m_ary_pInteractiveDecorationPersons[i];

				if(info != null && info.PersonObject == pPerson) {
					return info;
				}
			}

			return null;
		}


		/// <summary>
		/// Tells the person's AI it needs a resource and saves person state.
		/// </summary>
		private void Handle_NeedsResource(InteractiveDecorationInfo pInteractiveDecoration) {
			Person pPerson = pInteractiveDecoration.PersonObject;

			PersonAI_InteractiveDecoration ai = pPerson.AI as PersonAI_InteractiveDecoration;
			ai.Notify_NeedsResource();

			GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Persons);
		}

				
		/// <summary>
		/// Clears the person's bubbles of type 3 and tells their AI the resource was consumed.
		/// </summary>
		private void Handle_ConsumedResource(InteractiveDecorationInfo pInteractiveDecoration) {
			Person pPerson = pInteractiveDecoration.PersonObject;
			pPerson.RemoveAllBubblesOfType(3);
			PersonAI_InteractiveDecoration ai = pPerson.AI as PersonAI_InteractiveDecoration;
			ai.Notify_ResourceConsumed();

			GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Persons);
		}


		/// <summary>
		/// Adds or removes the slot's resource decal to match bFilled, then refreshes the building
		/// view.
		/// </summary>
		private void UpdateResourceVisuals(bool bFilled, int iSlotIndex) {
			if(bFilled) {
				m_pBuildingObject.AddVisualId(GetResourceDecalVisualID(iSlotIndex), null);
			} else {
				m_pBuildingObject.RemoveVisualId(GetResourceDecalVisualID(iSlotIndex));
			}

			m_pBuildingObject.RefreshView();
		}

		/// <summary>
		/// Builds a one-based, three-digit prefix plus the spec suffix; slot index 0 gives "001"
		/// followed by ResourceDecalSuffix, and slot index 11 gives "012".
		/// </summary>
		private string GetResourceDecalVisualID(int iSlotIndex) {
			return string.Format("{0:d3}{1}", (iSlotIndex + 1), m_pSpec.ResourceDecalSuffix);
		}

		private string GetActiveDecalVisualID(int iSlotIndex) {
			return string.Format("{0:d3}{1}", (iSlotIndex + 1), m_pSpec.ActiveDecalSuffix);
		}
	}
}
