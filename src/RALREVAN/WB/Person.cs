/*
 * Models one pedestrian: it holds a spec, an identity, a continuous grid position and a facing,
 * hands behaviour to a replaceable PersonAI and drawing to a PersonView, and carries speech
 * bubbles. Update ticks the AI, the view and the bubbles, but freezes the AI and view while the
 * ground under the person is being relocated. World notifications hide the person during a
 * relocation and carry it along afterwards using an offset in the moved object's local
 * coordinates. WriteData and ReadData convert to and from PersonData, storing identity and AI as
 * nested byte strings. After ReadData, PostRestore repairs an unplaced person and reattaches it to
 * its interactive decoration.
 */
using RALREVAN;
using Google.Protobuf;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
    /// <summary>
    /// Destroy releases the view, AI and bubbles but does not unregister the person; DestroySelf
    /// leaves that step to PersonManager.
    /// </summary>
    public class Person : IDestroyable
    {
        private PersonView m_pView;
        /// <summary>
        /// Replaced whole by WeightedWander, SetHome, Idle, Flee, Grab and
        /// AttachToInteractiveDecorationStructure, each building the new AI from the previous AI's
        /// walkable object and node.
        /// </summary>
        private PersonAI m_pAI;
        private PersonSpec m_pSpec;
        /// <summary>
        /// Rolled once from the spec's range in the constructor, or read back from a save;
        /// ResetSpeed returns the current speed to it.
        /// </summary>
        private float m_fBaseWalkSpeed;
        private Vector2 m_vGridLocation = new Vector2(); //! Where this Person is on the grid, in continuous terms.
		private Vector2 m_vFacingDirection = new Vector2(); //! The direction this Person is facing
        private bool m_bShowing = true; //! Is this object being logically displayed? (whether or not its Hide() or Show() methods were called.)
        private PersonIdentity m_pPersonIdentity;

        private bool m_bIsWorldObjectBeingRelocated = false; //! True if this object is moving because its ground is being relocated
        private bool m_bIsIgnoringWorldObjectRelocation = false; //! True if we are coming off an edit to the world during which we were disabled
        private WorldObject m_pWorldObject_WorldObjectBeforeBeingRelocated = null; //! The world object this person had occupied before it started being relocated
        private Vector2 m_vOffset_FromWorldObjectBeingRelocated = Vector2.zero; //! The offset from an associated world object. Used to calculate the destination when the world object is moved.

        /// <summary>
        /// Copied from the spec at construction and only read through CullingGridSize here.
        /// </summary>
        private int m_iCullingGridSize;
        /// <summary>
        /// Set only by HandleCulling and kept apart from m_bShowing, so a culled person still knows
        /// whether it should reappear when culling ends.
        /// </summary>
        private bool m_bCulled;

		/// <summary>
		/// Starts at the base speed and can be changed through CurrentSpeed; GetWalkSpeed adds the
		/// shared increment and the AI multiplier on top.
		/// </summary>
		private float m_fCurrentWalkSpeed;

        /// <summary>
        /// Set when UpdateSortingDepth finds no positive depth; Update clears it and tries again,
        /// so the retry repeats each frame until a depth resolves.
        /// </summary>
        private bool m_bTryToResolveDepth = false;

        /// <summary>
        /// Shared by every Person: IncreaseWalkSpeed adds to it, ResetWalkSpeed zeroes it, and
        /// GetWalkSpeed adds it before applying the AI multiplier.
        /// </summary>
        private static float s_fValueToIncrementWalkSpeed = 0.0f;

        /// <summary>
        /// A value of -1 means the person is not attached to an interactive decoration.
        /// AttachToInteractiveDecorationStructure sets this and the slot, and HandleClicked and
        /// PostRestore check the instance ID.
        /// </summary>
        private int m_iInteractiveDecorationInstanceID = -1;
        private int m_iInteractiveDecorationSlot = -1;
        /// <summary>
        /// Replaced with a new list on every add or removal rather than changed in place, so a
        /// reference to the previous list keeps its old contents.
        /// </summary>
        protected List<BubbleInfo> m_lst_pBubbleInfos = new List<BubbleInfo>();

        /// <summary>
        /// Leaves spec, view and AI null; ReadDataImpl fills them for a person created this way.
        /// </summary>
        public Person() {}

        public Person(PersonSpec pSpec, WorldObject_Walkable pWalkableObject, WorldObjectPedFlowPointSpec pPoint, PersonIdentity pPersonIdentity)
        {
            m_pSpec = pSpec;
            m_pPersonIdentity = pPersonIdentity;
            // The base speed is a random value between the spec's MinWalkSpeed and MaxWalkSpeed.
            m_fBaseWalkSpeed = RALREVAN.Util.Math.GetRandomValueInRange(m_pSpec.MinWalkSpeed, m_pSpec.MaxWalkSpeed);

            m_fCurrentWalkSpeed = m_fBaseWalkSpeed;
			// The view is made before SetGridLocation and SetFacingDirection run, since both
			// setters call into m_pView.
			m_pView = PersonFactory.Get.CreatePersonView(this);
            // The AI exists before SetGridLocation, so the depth lookup there can use the AI's
            // current walkable object.
            m_pAI = new PersonAI_Idle(this, pWalkableObject, pPoint);

            m_iCullingGridSize = m_pSpec.CullingGridSize;

            // Without both a walkable object and a point the position stays at (0,0), which
            // PostRestore treats as unplaced.
            if (pWalkableObject != null && pPoint != null)
            {
                // The point's GridLocation is local to the walkable object, so it is converted to
                // world grid coordinates first.
                Vector2 vWorldPosition = pWalkableObject.LocalToWorld(pPoint.GridLocation);
                SetGridLocation(vWorldPosition);
                SetFacingDirection(new Vector2(1.0f, 0.0f));
            }
        }

        /* ============================
         * Public Methods
         * ============================ */
        public Vector2 GridLocation { get { return m_vGridLocation; } }
        public Vector2i GridLocationInt { get { return m_vGridLocation.ToV2I(); } }
        public Vector2 FacingDirection { get { return m_vFacingDirection; } }
        public PersonSpec Spec { get { return m_pSpec; } }
        public PersonAI AI { get { return m_pAI; } protected set { m_pAI = value; } }
        public PersonIdentity PersonIdentity { get { return m_pPersonIdentity; } }
        public bool IsWorldObjectBeingRelocated { get { return m_bIsWorldObjectBeingRelocated; } }
		public PersonView View { get { return m_pView; } protected set { m_pView = value; } }
        /// <summary>
        /// True only when the person is logically shown and not culled; either flag alone hides it.
        /// </summary>
        public bool IsShowing { get { return m_bShowing && !m_bCulled; } }
        public int CullingGridSize { get { return m_iCullingGridSize; } }
		public float CurrentSpeed { get { return m_fCurrentWalkSpeed; } set { m_fCurrentWalkSpeed = value; } }
        public int InteractiveDecorationInstanceID { get { return m_iInteractiveDecorationInstanceID; } }

        /// <summary>
        /// Saves the spec's ID rather than the spec, so ReadDataImpl can look the spec up again,
        /// plus raw floats for position and facing.
        /// </summary>
        public PersonData WriteData()
        {
            PersonData pData = new PersonData();
            pData.UniquePersonID = m_pSpec.UniquePersonID;
            pData.BaseWalkSpeed = m_fBaseWalkSpeed;

            pData.GridLocationX = m_vGridLocation.x;
            pData.GridLocationY = m_vGridLocation.y;
            pData.FacingDirectionX = m_vFacingDirection.x;
            pData.FacingDirectionY = m_vFacingDirection.y;
            pData.InteractiveDecorationInstanceID  = m_iInteractiveDecorationInstanceID;
            pData.InteractiveDecorationSlot = m_iInteractiveDecorationSlot;

            // Identity and AI are nested messages stored as bytes; a null message leaves the field
            // at its default, and that default is what the factories receive on restore.
            IMessage pMessage_PersonData_Identity = m_pPersonIdentity.WriteData();
            if (pMessage_PersonData_Identity != null)
                pData.PersonIdentity = pMessage_PersonData_Identity.ToByteString();

            IMessage pMessage_PersonData_AI = m_pAI.WriteData();
            if (pMessage_PersonData_AI != null)
                pData.PersonAI = pMessage_PersonData_AI.ToByteString();

            return pData;
        }

        /// <summary>
        /// Runs after ReadData. A person lacking a walkable object, a node or a position is moved
        /// to a random pedestrian spawn point, then the AI restores itself, then any interactive
        /// decoration is reattached.
        /// </summary>
        public void PostRestore()
        {
            // A location of exactly (0,0) counts as unset, which matches the constructor's default
            // when no spawn point was given.
            if (m_pAI.CurrentWalkableObject == null || m_pAI.CurrentNode == null || GridLocation == Vector2.zero)
            {
                WorldObject_Walkable pWalkable;
                WorldObjectPedFlowPointSpec pPedFlowPointSpec = null;

                WalkableAreaManager.Get.TryGetRandomPedSpawnPoint(out pWalkable, out pPedFlowPointSpec);
                
                // When no spawn point is found, the person is made idle where it stands instead of
                // being moved.
                if (pWalkable != null)
                    SetGridLocation(pWalkable.LocalToWorld(pPedFlowPointSpec.GridLocation));
                else
                    Idle();
            }

            if (m_pAI != null)
                m_pAI.PostRestore();

            // If a saved decoration ID no longer names an interactive decoration, or the slot
            // refuses the person, the person is removed next frame through DestroySelf.
            if (m_iInteractiveDecorationInstanceID != -1)
            {
                if (InteractiveDecorationStructureManager.Get.IsInteractiveDecorationStructure(m_iInteractiveDecorationInstanceID) == true)
                {
                    InteractiveDecorationStructure pInteractiveDecoration = InteractiveDecorationStructureManager.Get.GetInteractiveDecorationStructure(m_iInteractiveDecorationInstanceID);
                    if (pInteractiveDecoration.RestoreInteractiveDecoration(this, m_iInteractiveDecorationSlot) == false)
                        DestroySelf();
                }
                else
                    DestroySelf();
            }
        }

        public void Destroy()
        {
			RALREVANEngine.SafeDestroy<PersonView>(ref m_pView);
			RALREVANEngine.SafeDestroy<PersonAI>(ref m_pAI);
			RALREVANEngine.SafeDestroyAndClear(m_lst_pBubbleInfos);
        }

        public virtual void Update(float fDeltaTime)
        {
            if (m_bIsWorldObjectBeingRelocated == false)
            {
				// The depth retry runs before the AI moves the person, so a depth that failed
				// earlier is attempted again from the last known spot.
				if (m_bTryToResolveDepth == true)
				{
					m_bTryToResolveDepth = false;
					UpdateSortingDepth();
				}

				m_pAI.Update(fDeltaTime);
                m_pView.Update(fDeltaTime);
            }
            
            // Bubbles keep updating even while the ground is being relocated and the AI and view
            // are frozen.
            for(int i=0;i<m_lst_pBubbleInfos.Count;++i)
            {
                m_lst_pBubbleInfos[i].BubbleView.Update( fDeltaTime );
            }
        }

        public void AddBubble( BubbleInfo pBubbleInfo )
        {
            // The list is copied before adding, so the old list object keeps its contents.
            m_lst_pBubbleInfos = new List<BubbleInfo>(m_lst_pBubbleInfos);
            m_lst_pBubbleInfos.Add(pBubbleInfo);
        }

        /// <summary>
        /// Destroys every bubble of the given type and keeps the rest, in their original order, in
        /// a fresh list. The list object is replaced even when nothing matches.
        /// </summary>
        public void RemoveAllBubblesOfType( int iBubbleType )
        {
            List<BubbleInfo> pNewBubbleInfos = new List<BubbleInfo>();
            foreach( BubbleInfo pInfo in m_lst_pBubbleInfos )
            {
                if(pInfo.BubbleType != iBubbleType)
                {
                    pNewBubbleInfos.Add(pInfo);
                }
                else
                {
                    pInfo.Destroy();
                }
            }
            m_lst_pBubbleInfos = pNewBubbleInfos;
        }

        public void RemoveBubble( BubbleInfo pBubbleInfo )
        {
            // The bubble is destroyed even if it is not in the list, and Remove drops only the
            // first equal entry.
            pBubbleInfo.Destroy();

            List<BubbleInfo> pNewBubbleInfos = new List<BubbleInfo>(m_lst_pBubbleInfos);
            pNewBubbleInfos.Remove(pBubbleInfo);
            m_lst_pBubbleInfos = pNewBubbleInfos;
        }



        /* ============================
         * World Notification Methods
         * ============================ */
        public void Notify_WorldObjectRelocationBegan(WorldObject pObject)
        {
            // Only the walkable object the AI currently stands on matters. Nothing happens while
            // relocation is being ignored after IgnoreObjectRelocation.
            if (pObject == this.AI.CurrentWalkableObject && m_bIsIgnoringWorldObjectRelocation == false)
            {
                Hide();
                m_bIsWorldObjectBeingRelocated = true; // We need to hide BEFORE we change this
                m_pWorldObject_WorldObjectBeforeBeingRelocated = pObject;
                // The offset is kept in the object's local coordinates, so LocalToWorld of the
                // same offset after the move puts the person at the same spot on the object
                // wherever it lands.
                m_vOffset_FromWorldObjectBeingRelocated = m_pWorldObject_WorldObjectBeforeBeingRelocated.WorldToLocal(GridLocation);
                m_bIsIgnoringWorldObjectRelocation = false;
                if (m_pAI != null)
                    m_pAI.Notify_WorldObjectRelocationBegan(pObject);
            }
        }

        public void Notify_WorldObjectRelocationCanceled(WorldObject pObject)
        {
            // Matches only the object recorded when relocation began; the person reappears at its
            // unchanged location.
            if (pObject == m_pWorldObject_WorldObjectBeforeBeingRelocated)
            {
                m_bIsWorldObjectBeingRelocated = false;
                m_pWorldObject_WorldObjectBeforeBeingRelocated = null;
                m_vOffset_FromWorldObjectBeingRelocated = Vector2.zero;
                m_bIsIgnoringWorldObjectRelocation = false;
                if (m_pAI != null)
                    m_pAI.Notify_WorldObjectRelocationCanceled(pObject);

                Show();
            }
        }

        public void Notify_WorldObjectAdded(WorldObject pObject)
        {
            // We need to update our sorting depth in case anything that was behind us was added
            SetGridLocation(m_vGridLocation); // Calling this will force the depth to re-resolve
        }

        /// <summary>
        /// If the moved object is the recorded one, the person is carried along using the saved
        /// local offset. Every relocation still re-resolves depth and is passed to the AI.
        /// </summary>
        public void Notify_WorldObjectRelocated(WorldObject pObject)
        {
            if (pObject == m_pWorldObject_WorldObjectBeforeBeingRelocated)
            {
                m_bIsWorldObjectBeingRelocated = false;
                m_pWorldObject_WorldObjectBeforeBeingRelocated = null;
                SetGridLocation(pObject.LocalToWorld(m_vOffset_FromWorldObjectBeingRelocated));
                m_vOffset_FromWorldObjectBeingRelocated = Vector2.zero;
                Show();
            }
                
            // We need to update our sorting depth in case an object was either moved or moved in front of us
            SetGridLocation(m_vGridLocation); // Calling this will force the depth to re-resolve

            if (m_pAI != null)
                m_pAI.Notify_WorldObjectRelocated(pObject);
        }

        /// <summary>
        /// This and the following forwarders only pass the event to the AI when one exists; the
        /// person's own fields are left alone.
        /// </summary>
        public void Notify_WorldObjectRemoved(WorldObject pObject)
        {
            if (m_pAI != null)
                m_pAI.Notify_WorldObjectRemoved(pObject);
        }

        public void Notify_WorldObjectChangedState(WorldObject pWorldObject)
        {
            if (m_pAI != null)
                m_pAI.Notify_WorldObjectChangedState(pWorldObject);
        }

        public void Notify_WorldEditBegan()
        {
            if (m_pAI != null)
                m_pAI.Notify_WorldEditBegan();
        }

        public void Notify_WorldEditCompleted()
        {
            if (m_pAI != null)
                m_pAI.Notify_WorldEditCompleted();
        }

		public void Notify_SortingChanged()
		{
			// Recomputes depth at the current location without moving the person.
			UpdateSortingDepth();
		}

        /// <summary>
        /// handle this person being clicked; returns c# true if we handled it, false if we did NOT
        /// </summary>
        public virtual bool HandleClicked()
        {
            // Clicks are handled only for a person attached to an interactive decoration while in
            // the home world; otherwise false is returned without asking the AI.
            if(InteractiveDecorationInstanceID == -1 || GameLogic.Get.IsInHomeWorld() == false)
                return false;

            var pDecorationStructure = InteractiveDecorationStructureManager.Get.GetInteractiveDecorationStructure(InteractiveDecorationInstanceID);
            // A fulfilled, waiting reward in the person's slot is claimed first, and the AI never
            // sees that click.
            if (pDecorationStructure.IsFulfilledAndWaiting(this.m_iInteractiveDecorationSlot))
            {
                pDecorationStructure.ClaimReward(this.m_iInteractiveDecorationSlot);
                return true;
            }

            if (m_pAI != null)
                return m_pAI.HandleClicked();
            return false;
        }

        /* ============================
         * AI Related Methods
         * ============================ */
        public void WeightedWander()
        {
            if (m_pAI != null)
                m_pAI.Destroy();

            // The new AI starts from the previous AI's walkable object and node; SetHome, Idle and
            // Grab hand over the same way.
            m_pAI = new PersonAI_WeightedWander(this, m_pAI.CurrentWalkableObject, m_pAI.CurrentNode);
        }

        public void SetHome(BuildingObject pHouse)
        {
            if (m_pAI != null)
                m_pAI.Destroy();

            // Same hand-over as WeightedWander, with the house passed to the resident AI.
            m_pAI = new PersonAI_Resident(this, m_pAI.CurrentWalkableObject, m_pAI.CurrentNode, pHouse);
        }

        public void Idle()
        {
            if (m_pAI != null)
                m_pAI.Destroy();

            m_pAI = new PersonAI_Idle(this, m_pAI.CurrentWalkableObject, m_pAI.CurrentNode);
        }

        public void Flee(Vector2 vPreciseGridLocation, float fGridDistance)
        {
            if (m_pAI != null)
            {
                // A person that is already fleeing keeps its flee AI and only gets the new source
                // location and distance. Any other AI is replaced.
                PersonAI_Flee pExistingAI = m_pAI as PersonAI_Flee;
                if (pExistingAI != null)
                {
                    pExistingAI.SetParameters(vPreciseGridLocation, fGridDistance);
                    return;
                }
                else
                {
                    m_pAI.Destroy();
                }
            }

            m_pAI = new PersonAI_Flee(this, m_pAI.CurrentWalkableObject, m_pAI.CurrentNode, vPreciseGridLocation, fGridDistance);
        }

        public void Grab()
        {
            if (m_pAI != null)
                m_pAI.Destroy();

            m_pAI = new PersonAI_Grab(this, m_pAI.CurrentWalkableObject, m_pAI.CurrentNode);
            // Grabbed people draw on the AboveBlur layer. Release puts them back on Blurrable but
            // leaves the grab AI in place.
            m_pView.SetRenderLayer((int)RenderLayer.AboveBlur);
        }

        public void SetGrabLocation(Vector2 vScreenPosition)
        {
            // Ignored unless the current AI is a grab AI.
            PersonAI_Grab pPersonAI_Grab = m_pAI as PersonAI_Grab;
            if (pPersonAI_Grab != null)
                pPersonAI_Grab.SetGrabLocation(vScreenPosition);
        }

        public void Release()
        {
            m_pView.SetRenderLayer((int)RenderLayer.Blurrable);
        }

        public void HideAIText()
        {
            m_pView.SetText(null);
        }

        public void SetFacingDirection(Vector2 vFacingDirection)
        {
            m_vFacingDirection = vFacingDirection;
            m_pView.SetFacingDirection(m_vFacingDirection);
        }

        /// <summary>
        /// Stores the location and moves the view, then resolves depth unless bRestored is true.
        /// ReadDataImpl passes true because the AI is not built yet at that point.
        /// </summary>
        public void SetGridLocation(Vector2 vGridLocation, bool bRestored = false)
        {
            m_vGridLocation = vGridLocation;
            m_pView.SetGridLocation(m_vGridLocation);

			if (bRestored == false)
			{
				UpdateSortingDepth();
			}
        }

        public void UpdateSortingDepth()
        {
            // Prefers the AI's current walkable object; otherwise asks WorldObjectManager for the
            // walkable whose footprint covers the integer cell from GridLocationInt, which may
            // come back null.
            WorldObject_Walkable pWalkableObjectAtLocation = null;

            if(m_pAI != null && m_pAI.CurrentWalkableObject != null)
            {
                pWalkableObjectAtLocation = m_pAI.CurrentWalkableObject;
            }
            else
            {
                pWalkableObjectAtLocation = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(GridLocationInt) as WorldObject_Walkable;
            }

            UpdateSortingDepth(pWalkableObjectAtLocation);
        }

        public void UpdateSortingDepth(WorldObject_Walkable pWalkableObjectAtLocation)
        {
            // Macro depth comes from the walkable object and micro depth from its sort orders.
            // With no walkable object, the manager supplies the depth and micro depth stays 0.
            float fDepth = 0.0f;
            float fMicroDepth = 0.0f;

            if (pWalkableObjectAtLocation != null)
            {
                fDepth = pWalkableObjectAtLocation.MacroSortingDepth;
                fMicroDepth = GetMicroDepthFromWalkableObject(pWalkableObjectAtLocation);
            }
            else
            {
                fDepth = WorldObjectManager.Get.GetDepthForPersonAtGridLocation(m_vGridLocation.ToV2I());
            }

            // A depth of 0 or less counts as unresolved: the view keeps its old depth and Update
            // retries. For example, a walkable whose MacroSortingDepth is 0 causes a retry every
            // frame until that value changes.
            if (fDepth > 0.0f)
            {
                m_pView.SetSortingDepth(fDepth, fMicroDepth);
            }
            else
            {
                m_bTryToResolveDepth = true;
            }
        }

        public void BeginCrossingIntersection()
        {
            // Only an action that is waiting to cross an intersection is told to proceed; any
            // other current action is left alone.
            PersonAction pCurrentAction = m_pAI.GetCurrentAction();
            PersonAction_WaitToCrossIntersection pWaitAction = pCurrentAction as PersonAction_WaitToCrossIntersection;
            if (pWaitAction != null)
            {
                pWaitAction.SafeToEnterIntersection();
            }
        }

		/* ============================
		* SPEED
		* ============================ */
		public void ResetSpeed()
		{
			// Drops any change made through CurrentSpeed. The shared increment and the AI
			// multiplier are applied later in GetWalkSpeed, so they are not affected.
			m_fCurrentWalkSpeed = m_fBaseWalkSpeed;
		}

		public virtual float GetWalkSpeed()
		{
			// For example, a current speed of 1.5, a shared increment of 0.5 and an AI multiplier
			// of 2 give (1.5 + 0.5) * 2 = 4; the increment is added before multiplying.
			float fEffectedWalkSpeed = m_fCurrentWalkSpeed + s_fValueToIncrementWalkSpeed;
			if(m_pAI != null)
				fEffectedWalkSpeed *= m_pAI.GetWalkSpeedMultiplier();

			return fEffectedWalkSpeed;
		}

        /* ============================
         * WorldObject-Logical-Level Methods
         * ============================ */
        public void Hide() // Called when hidden by world edit prompt or World Object Relocation
        {
            m_bShowing = false; // Do this even if we are culled so we know we won't forcefully show ourselves
            // When culled, the view is already hidden, so only the flag changes.
            if (m_bCulled == false)
            {
				if (m_pView != null)
					RALREVANEngine.Get.StartCoroutine(PersonManager.Get.TrackCoroutine(m_pView.Hide()));
                for(int i=0;i<m_lst_pBubbleInfos.Count;++i)
                {
                    m_lst_pBubbleInfos[i].BubbleView.Hide();
                }
            }
        }

        public void Show() // Called when shown by world edit prompt or World Object Relocation
        {
            m_bShowing = true; // Do this even if we are culled so we know we won't forcefully show ourselves
            // While culled only the flag is set; HandleCulling shows the view and bubbles once
            // culling ends.
            if (m_bCulled == false)
            {
				if (m_pView != null)
					RALREVANEngine.Get.StartCoroutine(PersonManager.Get.TrackCoroutine(m_pView.Show()));
                for(int i=0;i<m_lst_pBubbleInfos.Count;++i)
                {
                    m_lst_pBubbleInfos[i].BubbleView.Show();
                }
            }
        }

        public void HandleCulling( bool bCulled ) // Called by World_Engine / manager; we take care of the logic
        {
            // Only a change of culled state does anything, so repeated calls with the same value
            // have no effect.
            if(bCulled == true) 
            {
                if (m_bCulled == false)
                {
                    m_bCulled = bCulled;
					if (m_bShowing && m_pView != null) // If the AI wants us hidden, do that, but we don't want things to look weird visually
						RALREVANEngine.Get.StartCoroutine(PersonManager.Get.TrackCoroutine(m_pView.Hide()));
                }
            }
            else // NOT culled
            {
                if (m_bCulled == true)
                {
                    m_bCulled = bCulled;
                    if(m_bShowing) Show(); // We don't need to conditionally change the state of each of our child classes because they will check to see if they're culled in their own Show/Hide methods
                }
            }
        }

        /* ============================
         * Static Methods
         * ============================ */
        public static bool CanVacateCurrentWorldObject(WorldObject_Walkable pWorldObject_Walkable, WorldObjectPedFlowPointSpec pPointSpec, out List<Tuple<WorldObject, List<WorldObjectPedFlowNodeSpec>>> lst_tup_pWorldObject_and_lst_pNodeSpec_Route)
        {
            // Tries each connected crossing in index order and returns the first route found, in
            // three legs. The first is the A* points from pPointSpec to a point reached from an
            // active crossing. The second is the connection point of a randomly chosen neighbour
            // crossing, with a null object. The third is the first point reachable from that
            // neighbour's crossing, on the neighbour object.
            for (int i = 0; i < pWorldObject_Walkable.ConnectedCrossings.Count; ++i)
            {
                List<WorldObject_Walkable.CrossingData> lst_CrossingDatas = pWorldObject_Walkable.ConnectedCrossings[i];
                WorldObjectPedFlowCrossingSpec pCrossingSpec = null;
                // Indexes without an active crossing are skipped.
                if (pWorldObject_Walkable.TryGetActiveCrossing(i, out pCrossingSpec))
                {
                    List<WorldObjectPedFlowPathSpec> lst_PathSpecsFromCrossing = pWorldObject_Walkable.GetActivePathsFromStartingNode(pCrossingSpec.ID);
                    foreach (WorldObjectPedFlowPathSpec pPathSpecFromCrossing in lst_PathSpecsFromCrossing)
                    {
                        if (pPathSpecFromCrossing.EndingNode is WorldObjectPedFlowPointSpec)
                        {
                            // There is a viable path from this Crossing to a Point!
                            List<WorldObjectPedFlowPointSpec> lst_pRouteFromAIToCrossing = new List<WorldObjectPedFlowPointSpec>();
                            // A path is followed only if it ends at a point and A* reaches that
                            // point from the person's point. The found points are copied into a
                            // node list for the first leg.
                            if (pWorldObject_Walkable.AStarSearch(pPointSpec, pPathSpecFromCrossing.EndingNode as WorldObjectPedFlowPointSpec, out lst_pRouteFromAIToCrossing))
                            {
                                List<WorldObjectPedFlowNodeSpec> lst_NodesFromAIToCrossing = new List<WorldObjectPedFlowNodeSpec>();
                                foreach (WorldObjectPedFlowPointSpec pPointSpec_FromAIToCrossing in lst_pRouteFromAIToCrossing)
                                {
                                    lst_NodesFromAIToCrossing.Add(pPointSpec_FromAIToCrossing);
                                }
                                Tuple<WorldObject, List<WorldObjectPedFlowNodeSpec>> pWorldObject_and_lst_pNodeSpec_FromAIToCrossing = new Tuple<WorldObject, List<WorldObjectPedFlowNodeSpec>>(pWorldObject_Walkable, lst_NodesFromAIToCrossing);

                                // The neighbour is picked at random among the crossing datas for
                                // this index, so repeated calls may return different routes.
                                WorldObject_Walkable.CrossingData pConnectedSegmentCrossingData = lst_CrossingDatas.GetRandomMember();
                                Tuple<WorldObject, List<WorldObjectPedFlowNodeSpec>> pWorldObject_and_lst_pNodeSpec_FromAIToConnectedSegment = new Tuple<WorldObject, List<WorldObjectPedFlowNodeSpec>>(null, new List<WorldObjectPedFlowNodeSpec>() { pConnectedSegmentCrossingData.ConnectionPointSpec });

                                // The neighbour walkable is found by footprint at the crossing
                                // data's grid location.
                                WorldObject_Walkable pNeighborWorldObject_Walkable = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(pConnectedSegmentCrossingData.ObjectGridLocation) as WorldObject_Walkable;
                                WorldObjectPedFlowCrossingSpec pNeighborCrossingSpec;
                                pNeighborWorldObject_Walkable.TryGetActiveCrossing(pConnectedSegmentCrossingData.NeighborCrossingID, out pNeighborCrossingSpec);
                                List<WorldObjectPedFlowPathSpec> lst_pPathSpecs_FromNeighborToPoint = pNeighborWorldObject_Walkable.GetActivePathsFromStartingNode(pNeighborCrossingSpec.ID);
                                WorldObjectPedFlowPointSpec pNeighborPointSpec = null;
                                // Only the first path from the neighbour crossing that ends at a
                                // point is used; if none does, the last leg holds a null node.
                                foreach (WorldObjectPedFlowPathSpec pPath_FromNeighborToPoint in lst_pPathSpecs_FromNeighborToPoint)
                                {
                                    if (pPath_FromNeighborToPoint.EndingNode is WorldObjectPedFlowPointSpec)
                                    {
                                        pNeighborPointSpec = pPath_FromNeighborToPoint.EndingNode as WorldObjectPedFlowPointSpec;
                                        break;
                                    }
                                }
                                Tuple<WorldObject, List<WorldObjectPedFlowNodeSpec>> pNeighborWorldObject_and_lst_pNodeSpec_FromNeighborCrossingToPoint = new Tuple<WorldObject, List<WorldObjectPedFlowNodeSpec>>(pNeighborWorldObject_Walkable, new List<WorldObjectPedFlowNodeSpec>() { pNeighborPointSpec});

                                lst_tup_pWorldObject_and_lst_pNodeSpec_Route = new List<Tuple<WorldObject, List<WorldObjectPedFlowNodeSpec>>>();
                                lst_tup_pWorldObject_and_lst_pNodeSpec_Route.Add(pWorldObject_and_lst_pNodeSpec_FromAIToCrossing);
                                lst_tup_pWorldObject_and_lst_pNodeSpec_Route.Add(pWorldObject_and_lst_pNodeSpec_FromAIToConnectedSegment);
                                lst_tup_pWorldObject_and_lst_pNodeSpec_Route.Add(pNeighborWorldObject_and_lst_pNodeSpec_FromNeighborCrossingToPoint);

                                return true;
                            }
                        }
                    }
                }
            }
            // When no route is found, the out list is null rather than empty.
            lst_tup_pWorldObject_and_lst_pNodeSpec_Route = null;
            return false;
        }

        /* ============================
         * Debug Methods
         * ============================ */
        [System.Diagnostics.Conditional("MTLDEBUG")]
        public void SetDebugAIPath(List<Vector2> lst_vDestinations)
        {
            // Calls to SetDebugAIPath are removed at compile time unless MTLDEBUG is defined, and
            // their arguments are then not evaluated either.
            PathfinderDebugManager.Get.SetPedestrianPaths(this, lst_vDestinations);
        }

        /* ============================
         * Protected and Private Methods
         * ============================ */
        
        public void AttachToInteractiveDecorationStructure(int iInstanceID, int iSlot)
        {
            // The ID and slot are saved with the person and checked again by PostRestore and
            // HandleClicked.
            m_iInteractiveDecorationInstanceID = iInstanceID;
            m_iInteractiveDecorationSlot = iSlot;
            if (m_pAI != null)
                m_pAI.Destroy();
            
            // The factory supplies the interactive AI, and a save of the Persons context is
            // requested so the attachment is stored.
            m_pAI = PersonFactory.Get.CreateInteractiveAI(this, m_pAI.CurrentWalkableObject, m_pAI.CurrentNode);
            GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.Persons );
        }

        public void IgnoreObjectRelocation()
        {
            // Drops any relocation in progress and blocks Notify_WorldObjectRelocationBegan until
            // ResetIgnoreForObjectRelocation clears the flag.
            m_pWorldObject_WorldObjectBeforeBeingRelocated = null;
            m_bIsWorldObjectBeingRelocated = false;
            m_bIsIgnoringWorldObjectRelocation = true;
        }

        public void ResetIgnoreForObjectRelocation()
        {
            m_bIsIgnoringWorldObjectRelocation = false;
        }

        public static void IncreaseWalkSpeed( float fValue )
        {
            // Accumulates across calls and affects every Person. Two calls with 0.25 add 0.5 to
            // each person's walk speed until ResetWalkSpeed.
            s_fValueToIncrementWalkSpeed += fValue;
        }

        public static void ResetWalkSpeed()
        {
            s_fValueToIncrementWalkSpeed = 0.0f;
        }

        public bool TriggerIteractiveDecoration(BubbleView pBubbleView)
        {
            // The bubble view is not used; the trigger takes the same path as a click.
            return HandleClicked();
        }

        public void DestroySelf()
        {
            // Removal is deferred one frame through a coroutine tracked by PersonManager, so the
            // person stays usable for the rest of the current frame.
            RALREVANEngine.Get.StartCoroutine(PersonManager.Get.TrackCoroutine(Handle_DestroySelf()));
        }

        /// <summary>
        /// If ReadDataImpl returns false or throws, the partly built person is destroyed; an
        /// exception is passed on to the caller afterwards.
        /// </summary>
        public bool ReadData(PersonData pData)
        {
            try
            {
                if (ReadDataImpl(pData) == true)
                    return true;

                // If the above returns false, destroy is called below
            }
            catch (System.Exception pException)
            {
                Destroy();
                throw pException;
            }

            Destroy();
            return false;
        }

        protected virtual bool ReadDataImpl(PersonData pData)
        {
            // An unknown spec ID fails the restore before anything else is created.
            m_pSpec = PersonSpecManager.Get.GetPersonSpec(pData.UniquePersonID);
            if (m_pSpec == null)
                return false;

            m_pPersonIdentity = PersonFactory.Get.CreatePersonIdentity(pData.PersonIdentity);

            m_fBaseWalkSpeed = pData.BaseWalkSpeed;
            m_fCurrentWalkSpeed = m_fBaseWalkSpeed;
            // The view must exist before SetGridLocation and SetFacingDirection, which both call
            // it. The location is set with bRestored true, so depth is not resolved yet.
            m_pView = PersonFactory.Get.CreatePersonView(this);
            SetGridLocation(new Vector2(pData.GridLocationX, pData.GridLocationY), true);
            SetFacingDirection(new Vector2(pData.FacingDirectionX, pData.FacingDirectionY));
            
            m_iInteractiveDecorationInstanceID = pData.InteractiveDecorationInstanceID;
            m_iInteractiveDecorationSlot = pData.InteractiveDecorationSlot; 

            // The AI is rebuilt last, from its saved bytes. A null AI fails the restore, and
            // ReadData then destroys the view made above.
            m_pAI = PersonFactory.Get.CreatePersonAI(this, pData.PersonAI);
            if (m_pAI == null)
                return false;

            return true;
        }

        private float GetMicroDepthFromWalkableObject(WorldObject_Walkable pWalkableObject)
        {
            // Border objects carry their own micro depth; other walkables use the sort orders for
            // their current art phase.
            BorderObject pBorderObject = pWalkableObject as BorderObject;
            if (pBorderObject != null)
                return pBorderObject.MicroDepth;

            float fMicroDepth = 0.0f;

            List<WorldObjectPedFlowSpec.MicroSortingOrderAndMinGridLocation> lst_pSortingOrderInfo;
            // Needs a ped flow spec, an art spec and sort orders for the current art phase;
            // otherwise the micro depth is 0.
            if (pWalkableObject.PedFlowSpec != null && pWalkableObject.GetArtSpec() != null && pWalkableObject.PedFlowSpec.TryGetSortingOrders(pWalkableObject.GetCurrentArtPhase(), out lst_pSortingOrderInfo) == true)
            {
                if (lst_pSortingOrderInfo.Count > 0)
                {
                    // With no AI, the elevation is taken as 0 when choosing a sort order.
                    float fCurrentElevation = m_pAI == null ? 0.0f : m_pAI.CurrentElevation;
                    float fFoundSortingOrderDepth = ResolveSortingOrderDepth(lst_pSortingOrderInfo, fCurrentElevation);
                    // ResolveSortingOrderDepth returns -1 when no entry matches, so only a
                    // positive match replaces the 0 default.
                    if (fFoundSortingOrderDepth > 0.0f)
                    {
                        fMicroDepth = fFoundSortingOrderDepth;
                    }
                }
                else
                {
                    
                    // With an empty sort-order list, only roads get a micro depth. The person's
                    // local x + y is placed on a scale from 0 to width + height: a 4 by 4 road
                    // gives a scale of 0 to 8, and local (2, 2) supplies 4.
                    Vector2 tLocalPosition = pWalkableObject.WorldToLocal(m_vGridLocation);
                    Vector2i vSize = pWalkableObject.GetCurrentSize();
                    float fMaxDepth = vSize.x + vSize.y;

                    if(pWalkableObject is RoadObject)
                    {
                        fMicroDepth = RALREVAN.Util.Math.GetInterpolatedValue(JSONData.Get.Tuning_WB.DepthSeparationForDebugPedFlow, RoadView.GetRoadDepth(), 0.0f, fMaxDepth, tLocalPosition.x + tLocalPosition.y);
                    }
                }
            }
            else
            {
                fMicroDepth = 0.0f;
            }

            return fMicroDepth;
        }

        float ResolveSortingOrderDepth(List<WorldObjectPedFlowSpec.MicroSortingOrderAndMinGridLocation> lst_pSortingOrderInfo, float fCurrentElevation)
        {
			float fFoundSortingOrder = -1.0f;
            
            WorldObjectPedFlowSpec.MicroSortingOrderAndMinGridLocation pFoundSortingOrderInfo = null;
			// Compares each entry's ID with the elevation for exact equality. If several match,
			// the last one wins; if none does, -1 is returned.
			for(int i=0,iCount=lst_pSortingOrderInfo.Count;i<iCount;++i)
            {
                WorldObjectPedFlowSpec.MicroSortingOrderAndMinGridLocation pSortingOrderInfo = lst_pSortingOrderInfo[i];
                if(pSortingOrderInfo.ID == fCurrentElevation)
                {
                    pFoundSortingOrderInfo = pSortingOrderInfo;
                }
            }

            if (pFoundSortingOrderInfo != null)
            {
                fFoundSortingOrder = pFoundSortingOrderInfo.SortingOrder;
            }


            return fFoundSortingOrder;
        }

        private IEnumerator Handle_DestroySelf()
        {
            // Waits one frame, then asks PersonManager to destroy this person.
            yield return CoroutineCaches.NextFrame;
            PersonManager.Get.DestroyPerson(this);
        }
    }
}
