using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Google.Protobuf;
using RALREVAN.DictionaryList;

namespace RALREVAN.WB
{
    /// <summary>
    /// Controls a person's pathing behaviour, saving, and restoring.
    /// State transitions are handled by subclasses. Ie. City people wander around in 
    /// in ways distinct from police, citizen, driver, etc.
    /// </summary>
    public abstract class PersonAI : IDestroyable
    {
        // currently-active walkable object for the person
        private WorldObject_Walkable m_pCurrentWalkableObject;

        // currently active point spec the person is standing at/heading towards
        protected WorldObjectPedFlowNodeSpec m_pCurrentNode;

        // cached by person, for player to not be able to click on them while editing the world
        protected bool m_bCurrentlyEditingWorld;

        // if an update is needed due to world objects' changes
        protected bool m_bMustUpdatePath;

        // if the pathfind should try to find a new destination (that should be within a similar distance as the originally planned one)
        protected bool m_bMustFindNewDestination;

        // if person has reached a destination
        protected bool m_bReachedFinalDestination;

        // for transition animations, to know what should be the "idle" version, as some idle animations are split into chunks
        protected string m_strCurrentAction;

        // reference, cached for quick access since its often needed
        private Person m_pPerson;

        // the current in-game height of the person
        private float m_fCurrentElevation;

        // index of the next path step to queue
        private int m_iCurrentQueueIndex;

        // walkable object the final destination is on
        protected WorldObject_Walkable m_pFinalDestinationWalkableObject;

        // point spec of the final destination
        protected WorldObjectPedFlowPointSpec m_pFinalDestinationPoint;

        // current pathfinding state
        protected PathfindState m_ePathfindState;

        // queued actions, the first one is the current one
        private List<PersonAction> m_lst_pQueuedActions = new List<PersonAction>();

        // location of the final destination
        protected Vector2 m_vFinalDestinationLocation = Vector2.zero;

        // steps of the current path
        private List<PersonPathfinding.PathStep> m_lst_currentPaths = new List<PersonPathfinding.PathStep>();

        // walkable objects on the current path, with how often they are referenced
        private Dictionary<WorldObject_Walkable, int> m_dct_pWalkableObjectOnPath_to_nNumReferences = new Dictionary<WorldObject_Walkable, int>();

        // walkable objects already walked on
        private HashSet<WorldObject_Walkable> m_set_pWalkedObjects = new HashSet<WorldObject_Walkable>();

        // pathfinding state
        protected enum PathfindState
        {
            /// <summary>
            /// No path or queued steps are driven; Update does not pull new steps from the path
            /// list in this state.
            /// </summary>
            None,
            /// <summary>
            /// Following m_lst_currentPaths step by step; queue index and reference counts are
            /// meaningful.
            /// </summary>
            Valid,
            /// <summary>
            /// Walking in a straight line to m_vFinalDestinationLocation with no walkable object or
            /// node; VerifyCurrentWorldObject switches back to Valid once a walkable object with
            /// active points is stepped onto.
            /// </summary>
            DirectToPoint
        }

        /// <summary>
        /// Construct a new AI state and init starting data.
        /// To be used when creating a completely new person.
        /// </summary>
        public PersonAI( Person pPerson, WorldObject_Walkable pWalkable, WorldObjectPedFlowNodeSpec pNode )
        {
            m_pPerson = pPerson;
            // Goes through the setter rather than the field so the person's view gets the walkable
            // object's scaling context from the start.
            SetCurrentWalkableObject( pWalkable );
            m_pCurrentNode = pNode;

            // Elevation is only known for point nodes; other node types leave it at its default of
            // zero.
            if ( m_pCurrentNode is WorldObjectPedFlowPointSpec )
            {
                m_fCurrentElevation = ( ( WorldObjectPedFlowPointSpec )m_pCurrentNode ).Elevation;
            }
        }

        /// <summary>
        /// Construct AI data. To be used when restoring a person.
        /// </summary>
        public PersonAI( Person pPerson, PersonAIData pData )
        {
            m_pPerson = pPerson;
            // Must run after m_pPerson is set, because restoring actions and the walkable object
            // both use the person.
            ReadData( pData );
        }

        /// <summary>
        /// Non-null; person's reference, used by other classes often.
        /// </summary>
        public Person Person { get { return m_pPerson; } }

        /// <summary>
        /// Null possible; walkable representing road, area, etc. that the person is heading from or standing at.
        /// </summary>
        public WorldObject_Walkable CurrentWalkableObject { get { return m_pCurrentWalkableObject; } }

        /// <summary>
        /// Null possible; track ped flow step the person is on currently.
        /// </summary>
        public WorldObjectPedFlowNodeSpec CurrentNode { get { return m_pCurrentNode; } }

        /// <summary>
        /// The current person elevation.
        /// </summary>
        public float CurrentElevation { get { return m_fCurrentElevation; } }

        /// <summary>
        /// If true, the person has a destination they're going to go towards.
        /// </summary>
        public bool HasDestination { get { return m_pFinalDestinationPoint != null && m_pFinalDestinationWalkableObject != null; } }

        /// <summary>
        /// Called when the destination can't be reached anymore.
        /// </summary>
        protected abstract void OnDestinationUnreachable( bool bWasAtDestination = false );

        /// <summary>
        /// Type ID of the AI, for saving.
        /// </summary>
        protected abstract int GetAITypeID();

        /// <summary>
        /// True if the queued actions should be saved.
        /// </summary>
        protected abstract bool ShouldSaveActions();

        /// <summary>
        /// Save AI data for later recreation.
        /// </summary>
        public virtual PersonAIData WriteData()
        {
            PersonAIData pData = new PersonAIData();

            // save type
            pData.TypeID = GetAITypeID();

            // save queued actions
            if ( ShouldSaveActions() )
            {
                // Action type IDs and action payloads are written to two parallel lists; ReadData
                // pairs them back up by index, so both must always grow together.
                foreach ( PersonAction pAction in m_lst_pQueuedActions )
                {
                    pData.ActionTypeIDs.Add( pAction.GetActionTypeID() );
                    pData.QueuedActions.Add( pAction.WriteData().ToByteString() );
                }
            }

            // save location

            // check if saving location
            if ( ( m_pCurrentWalkableObject != null ) && ShouldSaveLocation() )
            {
                // save that at least a reference to a walkable area was correct
                pData.HasCurrentWalkableObject = true;

                // save object's grid coords
                pData.CurrentObjectX = m_pCurrentWalkableObject.GridLocation.x;
                // The object is saved by grid location, not by identity, and is looked up again by
                // footprint on load; if a different object covers that cell then, it is picked up
                // instead.
                pData.CurrentObjectY = m_pCurrentWalkableObject.GridLocation.y;

                // save point spec reference (if applicable)
                if ( m_pCurrentNode != null )
                {
                    // The node is stored as integer ID plus type; ReadData rebuilds the same
                    // NodeID from both.
                    pData.CurrentNodeIDInt = m_pCurrentNode.ID.id;
                    pData.CurrentNodeType = ( int )m_pCurrentNode.ID.type;
                }
            }
            else
            {
                // don't save the object
                pData.HasCurrentWalkableObject = false;
            }

            // done
            return pData;
        }

        /// <summary>
        /// Called after the person has been restored.
        /// </summary>
        public virtual void PostRestore()
        {
        }

        /// <summary>
        /// Per-frame update.
        /// </summary>
        public virtual void Update( float fDeltaTime )
        {
            // check if path needs to be changed
            VerifyPath();

            // track time left over
            float fRemainingTimeToUse = fDeltaTime;

            // handle actions while there's time left over
            while ( fRemainingTimeToUse > 0 )
            {
                // get the current action (if there is one)
                PersonAction pCurrentAction = GetCurrentAction();

                // check if there is an action to handle
                if ( pCurrentAction != null )
                {
                    // continue the action. use the whole move operation if within the same waypoint
                    bool bFinished;
                    // Time the action did not need, for example 0.016 seconds of frame with 0.006
                    // spent finishing a walk leaves 0.010 for the next action.
                    float fLeftOverTime;
                    pCurrentAction.Handle( fRemainingTimeToUse, out bFinished, out fLeftOverTime );

                    // check if the action is done to move onto the next one
                    if ( bFinished )
                    {
                        // Removes only the front action; the leftover time then flows into
                        // whichever action is next in the same frame.
                        FinishCurrentAction();
                        fRemainingTimeToUse = fLeftOverTime;
                    }
                    else
                    {
                        // destination not reached or no other waypoint to go to, end this frame
                        fRemainingTimeToUse = 0.0f;
                    }
                }
                else
                {
                    // nothing to handle, end this frame
                    fRemainingTimeToUse = 0.0f;
                }

                // verify that the person is still located correctly
                VerifyCurrentWorldObject();
            }

            // check if should code out and start queueing next round of actions
            if ( m_ePathfindState != PathfindState.None
                 && GetCurrentAction() == null )
            {
                // New steps are only queued once every queued action has finished, so at most one
                // path step's actions are in the queue at a time.
                if ( m_iCurrentQueueIndex < m_lst_currentPaths.Count )
                {
                    TryQueueNextStepFromList();
                }
                else
                {
                    // Reaching the end of the path list clears the state to None before the
                    // callback, so a subclass that plans a new path in OnDestinationReached is not
                    // overwritten.
                    m_iCurrentQueueIndex = 0;
                    m_ePathfindState = PathfindState.None;
                    OnDestinationReached();
                }
            }
        }

        // make sure the object that this thinks the person's on is correct
        private void VerifyCurrentWorldObject()
        {
            // calculate grid of person
            Vector2i pGridLocation = Person.GridLocation.ToV2I();

            // verify object
            WorldObject_Walkable pNewObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( pGridLocation ) as WorldObject_Walkable;

            // Checked every iteration of the time loop, so a state switch takes effect in the
            // middle of a frame.
            switch ( m_ePathfindState )
            {
                case PathfindState.Valid:
                {
                    // verify new object
                    if ( ( pNewObject != m_pCurrentWalkableObject ) && ( pNewObject == null ) )
                    {
                        // check if at least a recent object's not on top of the person now, i.e. size change of last walkable while going
                        WorldObject pVisibleObject = WorldObjectManager.Get.GetWorldObjectVisibleAtGridLocation( pGridLocation );
                        // Footprint lookup can miss an object that is still visible, for example
                        // while its size changes under the walking person; that case does not
                        // abort the path.
                        if ( pVisibleObject != m_pCurrentWalkableObject )
                        {
                            // The person has stepped off every walkable, so the path is dropped
                            // and the direct walk takes over.
                            ResetPathAndWalkDirectlyToDestination();
                        }
                    }

                    break;
                }
                // While walking directly, the first new walkable with active points, or any
                // walkable once the direct walk has ended, is used to re-enter normal pathfinding.
                case PathfindState.DirectToPoint:
                {
                    // check if there's a new object now
                    if ( pNewObject != null
                         && ( ( !m_set_pWalkedObjects.Contains( pNewObject )
                                && pNewObject.GetActivePoints().Count > 0 )
                              || ( GetCurrentAction() == null ) ) )
                    {
                        // ignore can be destroyed or relocated while walking it
                        Person.ResetIgnoreForObjectRelocation();

                        // object change, so remove references and clear current walking queue
                        ResetCurrentPathData();

                        // assign new object and node
                        SetCurrentWalkableObject( pNewObject );
                        // Marked as walked so the direct-walk check does not keep re-triggering on
                        // the same object.
                        m_set_pWalkedObjects.Add( m_pCurrentWalkableObject );
                        // The node closest to the person becomes the start node for the new path.
                        m_pCurrentNode = pNewObject.GetClosestPoint( Person.GridLocation );
                        UpdateElevation();
                        Person.UpdateSortingDepth( m_pCurrentWalkableObject );

                        // get a new path now that the point has details
                        CreatePathToFinalDestination( false );

                        // now valid
                        m_ePathfindState = PathfindState.Valid;
                    }
                    // None needs no location checks because nothing is being followed.
                    break;
                }
            }
        }

        /// <summary>
        /// Null if there is none.
        /// </summary>
        public PersonAction GetCurrentAction()
        {
            // check if there's any activities to do
            if ( m_lst_pQueuedActions.Count == 0 )
            {
                // An empty queue means idle; Update relies on null here to know when to queue the
                // next path step.
                return null;
            }

            // The front of the list is always the running action; FinishCurrentAction removes from
            // index 0.
            return m_lst_pQueuedActions[ 0 ];
        }

        /// <summary>
        /// True if the AI has multiple walk actions on their queue.
        /// </summary>
        public bool HasMultipleWalkableAction()
        {
            // Both straight and circular-curve walks count toward the total.
            int iActionCount = 0;

            // count up walks
            foreach ( PersonAction pAction in m_lst_pQueuedActions )
            {
                if ( pAction is PersonAction_Walk || pAction is PersonAction_Walk_CircularCurve )
                {
                    iActionCount++;
                }
            }

            // check if multiple
            return iActionCount > 1;
        }

        /// <summary>
        /// Clears queue for the current action.
        /// </summary>
        public void FinishCurrentAction()
        {
            // queue next action
            m_lst_pQueuedActions.RemoveAt( 0 );
        }

        /// <summary>
        /// 1.0 is normal walk speed.
        /// </summary>
        public virtual float GetWalkSpeedMultiplier()
        {
            // Base value; subclasses override to walk faster or slower.
            return 1.0f;
        }

        /// <summary>
        /// Text for debugging purposes.
        /// </summary>
        public virtual string GetAIText()
        {
            return "AI";
        }

        /// <summary>
        /// Teleport the person somewhere, bypassing pathfinding.
        /// </summary>
        public virtual void TeleportPerson( WorldObject_Walkable pWalkableObject, WorldObjectPedFlowPointSpec pPointSpec )
        {
            // reset current data
            ResetCurrentPathData();

            // set details
            SetCurrentWalkableObject( pWalkableObject );
            // The node is assumed to belong to the given walkable object, since its ID indexes
            // that object's cached world locations.
            m_pCurrentNode = pPointSpec;

            // teleport to location
            Person.SetGridLocation( m_pCurrentWalkableObject.PointSpecCachedWorldLocations[ m_pCurrentNode.ID.id ].Value );
            // Refreshes elevation and sorting because the person may now stand on an object with a
            // different height or draw order.
            ForcePersonSortingOrderUpdate();
        }

        // world event handlers

        // world

        /// <summary>
        /// Object events that might force to recreate person's state when they are involved.
        ///	This happens when someone starts moving an object with the pathfind going through it.
        ///	The person stops and waits for the object to finish moving because if they tried to path
        ///	right away they would fail getting around the object that is moving and be saved in a completely
        ///	unintended position.
        /// </summary>
        public virtual void Notify_WorldObjectRelocationBegan( WorldObject pObject )
        {
        }

        /// <summary>
        /// An object that was being moved is being put back in its original position, the people
        /// needn't be notified anymore that the object is moving and thus must not propose a different route.
        /// </summary>
        public virtual void Notify_WorldObjectRelocationCanceled( WorldObject pObject )
        {
        }

        /// <summary>
        /// An object that affects movement has been moved to another position,
        /// or its walkable footprint size has changed, which in turn
        /// affects the points the people walk on when walking past this particular one.
        /// </summary>
        public virtual void Notify_WorldObjectRelocated( WorldObject pObject )
        {
            // check if walkable
            WorldObject_Walkable pWalkableObject = pObject as WorldObject_Walkable;
            // Idle people do not re-plan when objects move.
            if ( ( pWalkableObject == null ) || ( m_ePathfindState == PathfindState.None ) )
            {
                return;
            }

            // ignore can be destroyed or relocated while walking it
            m_set_pWalkedObjects.Remove( pWalkableObject );

            // check if it's the final destination
            bool bFinalDestination = m_pFinalDestinationWalkableObject == pWalkableObject;

            // check if currently walking directly to a point in range
            if ( m_ePathfindState == PathfindState.DirectToPoint )
            {
                // requires a new direct location even if its the same destination as that has changed
                if ( bFinalDestination )
                {
                    // The destination point moved with its object, so the cached destination
                    // location is refreshed before a new straight walk is queued towards it.
                    UpdateFinalLocation();
                    ResetPathAndWalkDirectlyToDestination();
                }

                // Objects other than the destination do not matter while walking directly.
                return;
            }

            // was already at the final destination
            if ( m_bReachedFinalDestination )
            {
                // A person who had already arrived snaps to the destination point's new location
                // instead of walking there.
                TeleportPerson( m_pFinalDestinationWalkableObject, m_pFinalDestinationPoint );
                return;
            }

            // verify destination matches
            bool bCurrentObject = m_pCurrentWalkableObject == pWalkableObject;
            // Only objects that are the destination, the current object, or still referenced by an
            // upcoming step on the path force a re-plan.
            if ( bFinalDestination
                 || bCurrentObject
                 || ( m_dct_pWalkableObjectOnPath_to_nNumReferences.TryGetValueOrReturnDefault( pWalkableObject ) > 0 ) )
            {
                if ( bFinalDestination )
                {
                    // May set m_bMustFindNewDestination if the destination point no longer has a
                    // cached location.
                    UpdateFinalLocation();
                }

                if ( bCurrentObject )
                {
                    // The old node's position is stale after the move; CheckCurrentWorldObject
                    // finds the closest node again before re-planning.
                    m_pCurrentNode = null;
                }

                // Re-planning is deferred to VerifyPath in the next Update rather than done inside
                // the event.
                m_bMustUpdatePath = true;
            }
        }

        /// <summary>
        /// An object that affects movement has been moved to another position,
        /// or its walkable footprint size has changed, which in turn
        /// affects the points the people walk on when walking past this particular one.
        /// </summary>
        public virtual void Notify_WorldObjectRemoved( WorldObject pObject )
        {
            // check if walkable
            WorldObject_Walkable pWalkableObject = pObject as WorldObject_Walkable;
            // Unlike relocation, removal is handled even while the pathfind state is None.
            if ( pWalkableObject == null )
            {
                return;
            }

            // ignore can be destroyed or relocated while walking it
            m_set_pWalkedObjects.Remove( pWalkableObject );

            // check if it's the final destination
            bool bFinalDestination = m_pFinalDestinationWalkableObject == pWalkableObject;

            // verify destination matches
            if ( bFinalDestination
                 || ( m_dct_pWalkableObjectOnPath_to_nNumReferences.TryGetValueOrReturnDefault( pWalkableObject ) > 0 ) )
            {
                // final destination? The person is perpetually lost...
                // can't reliably try again unfortunately. nothing for it
                if ( bFinalDestination )
                {
                    // Handled in the next VerifyPath, which calls OnDestinationUnreachable and
                    // also forces a path rebuild.
                    m_bMustFindNewDestination = true;
                }

                // check if standing on said object
                if ( m_pCurrentWalkableObject == pWalkableObject )
                {
                    // The person no longer stands on anything; the re-plan will fall back to
                    // walking directly.
                    m_pCurrentNode = null;
                    SetCurrentWalkableObject( null );
                }

                m_bMustUpdatePath = true;
            }
        }

        /// <summary>
        /// An Object such as a blocking one, or a road, or anything else has changed its state.
        /// </summary>
        public virtual void Notify_WorldObjectChangedState( WorldObject pWorldObject )
        {
            // check if walkable
            WorldObject_Walkable pWalkableObject = pWorldObject as WorldObject_Walkable;
            // Non-walkable objects never appear on a path, so their state changes are ignored.
            if ( pWalkableObject == null )
            {
                return;
            }

            // ignore can be destroyed or relocated while walking it
            m_set_pWalkedObjects.Remove( pWalkableObject );

            // check if it's the final destination
            bool bCurrentObject = ( m_pCurrentWalkableObject != null ) && ( m_pCurrentWalkableObject == pWalkableObject );
            // Compared before the reached check so the destination location can be refreshed
            // first.
            bool bFinalDestination = pWalkableObject == m_pFinalDestinationWalkableObject;

            // verify destination matches
            if ( bCurrentObject
                 || bFinalDestination
                 || ( m_dct_pWalkableObjectOnPath_to_nNumReferences.TryGetValueOrReturnDefault( pWalkableObject ) > 0 ) )
            {
                if ( bFinalDestination )
                {
                    // Refreshes the location from the object's current point positions before it
                    // is used below.
                    UpdateFinalLocation();
                }

                // final destination? The person may already be at it
                if ( m_bReachedFinalDestination )
                {
                    // Removal of the destination was flagged earlier; with the person already
                    // there it is resolved here with the at-destination flag set.
                    if ( m_bMustFindNewDestination )
                    {
                        OnDestinationUnreachable( true ); // procedural call back
                        m_bMustFindNewDestination = false;
                    }
                    else
                    {
                        // Snaps the person back onto the destination point, which may have moved
                        // with the state change.
                        TeleportPerson( m_pFinalDestinationWalkableObject, m_pFinalDestinationPoint );
                    }
                    return;
                }

                // ignore if not currently in the road
                if ( m_pCurrentNode == null )
                {
                    // Without a node the person is already walking directly or has no path, so
                    // there is nothing to re-plan here.
                    return;
                }

                // object is walkable again, so check point validity
                if ( bCurrentObject && !m_pCurrentWalkableObject.HasActiveNode( m_pCurrentNode.ID ) )
                {
                    // A node that became inactive is dropped so re-planning starts from the
                    // closest active node instead.
                    m_pCurrentNode = null;
                }

                // The path itself is rebuilt in the next VerifyPath call.
                m_bMustUpdatePath = true;
            }
        }

        /// <summary>
        /// World edit (play mode button off)  started event. Acts as enter editor catch-all for AIs.
        /// </summary>
        public virtual void Notify_WorldEditBegan()
        {
            // reset paths
            ResetCurrentPathData();

            // hide
            Person.Hide();
        }

        /// <summary>
        /// World edit (play mode button off) completed event, time to resume normal business and update pathing. Acts as resume normal business for all AIs.
        /// </summary>
        public virtual void Notify_WorldEditCompleted()
        {
            // restore visibility
            Person.Show();

            // if current destination is already valid, re-calculate path
            if ( m_pFinalDestinationWalkableObject != null )
            {
                // The destination point may have moved during editing, so its location is
                // refreshed before the teleport.
                UpdateFinalLocation();
                // Teleports instead of walking, so people appear at their destinations when
                // editing ends.
                if ( !m_bMustFindNewDestination )
                {
                    CreatePathToFinalDestination( true );
                }
            }
        }

        /// <summary>
        /// Force subclasses to specialize how they are destroyed.
        /// </summary>
        public void Destroy()
        {
            // Routes through the virtual DestroyImpl so subclasses can add their own cleanup.
            DestroyImpl();
        }

        /// <summary>
        /// Called by person on click event to handle being selected and making an AI selected.
        /// </summary>
        public virtual bool HandleClicked()
        {
            // Base AI does not consume clicks.
            return false;
        }

        /// <summary>
        /// True if the given house's door is a valid point to go into.
        /// </summary>
        public virtual bool CanEnterHome( BuildingObject pHouse )
        {
            // Base AI never enters homes.
            return false;
        }

        // methods

        /// <summary>
        /// Read data about the person from the given struct.
        /// </summary>
        protected virtual void ReadData( PersonAIData pData )
        {
            // load queued actions
            for ( int i = 0; i < pData.QueuedActions.Count; ++i )
            {
                // Relies on ActionTypeIDs having the same count as QueuedActions, as written by
                // WriteData.
                m_lst_pQueuedActions.Add( PersonFactory.Get.CreatePersonAction( m_pPerson, pData.ActionTypeIDs[ i ], pData.QueuedActions[ i ] ) );
            }

            // load location
            if ( pData.HasCurrentWalkableObject )
            {
                // load walkable object state
                int iCurrentObjectX = ( int )pData.CurrentObjectX;
                // Saved coordinates are cast back to int grid cells for the footprint lookup.
                int iCurrentObjectY = ( int )pData.CurrentObjectY;
                // Nullable: an unset integer ID falls back to the string ID below.
                int? iCurrentNodeIDInt = pData.CurrentNodeIDInt;

                // Set through the setter so scaling is applied even if the lookup returns null.
                SetCurrentWalkableObject( WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( new Vector2i( iCurrentObjectX, iCurrentObjectY ) ) as WorldObject_Walkable );

                // give up if it doesn't exist
                if ( m_pCurrentWalkableObject == null )
                {
                    // Without an object, restored actions remain but the person has no walkable or
                    // node.
                    return;
                }

                // does object usually have a pedflow point spec?
                if ( iCurrentNodeIDInt.HasValue )
                {
                    // get the point (P2P ID)
                    m_pCurrentNode = m_pCurrentWalkableObject.GetActiveNode( new WorldObjectPedFlowNodeSpec.NodeID( iCurrentNodeIDInt.Value, ( WorldObjectPedFlowNodeSpec.Type )pData.CurrentNodeType ) );
                }
                else if ( !string.IsNullOrEmpty( pData.CurrentNodeID ) )
                {
                    // get the point (non-P2P ID)
                    m_pCurrentNode = m_pCurrentWalkableObject.GetActiveNode( new WorldObjectPedFlowNodeSpec.NodeID( pData.CurrentNodeID ) );
                }

                // give up only if the point doesn't exist
                if ( m_pCurrentNode == null )
                {
                    // Leaves the walkable object set but the node null, which later re-planning
                    // resolves via the closest point.
                    return;
                }
            }

            // done, the next update should move the person as far as possible automatically
        }

        /// <summary>
        /// Not relevant by default.
        /// </summary>
        protected virtual bool ShouldSaveLocation()
        {
            // Subclasses return false to save no position.
            return true;
        }

        // event

        /// <summary>
        /// Check for updates to pathing.
        /// </summary>
        protected void VerifyPath()
        {
            // check if needs new destination
            if ( m_bMustFindNewDestination )
            {
                // rebuild path anyway, since the old one's destination are now unusable
                m_bMustUpdatePath = true;

                // callback
                OnDestinationUnreachable();
                // Cleared after the callback, so a callback that picks a new destination is not
                // left flagged again.
                m_bMustFindNewDestination = false;
            }

            // check if path needs to be changed
            if ( m_bMustUpdatePath )
            {
                // Runs once per Update at most, batching all events that arrived since the last
                // frame.
                UpdateInvalidatedPath();
                // Cleared after the rebuild; a flag set during the rebuild is therefore lost.
                m_bMustUpdatePath = false;
            }
        }

        /// <summary>
        /// When the person has reached its destination.
        /// </summary>
        protected virtual void OnDestinationReached()
        {
            // Set first so later object events know to teleport rather than re-walk.
            m_bReachedFinalDestination = true;

            // set to actual location
            Person.SetGridLocation( m_vFinalDestinationLocation );
            // Snaps exactly onto the destination to remove any walking drift.
            SetCurrentWalkableObject( m_pFinalDestinationWalkableObject );
            m_pCurrentNode = m_pFinalDestinationPoint;
            // Elevation and sort depth follow the destination node.
            ForcePersonSortingOrderUpdate();
        }

        // methods

        /// <summary>
        /// Set a random point on a road as the destination.
        /// </summary>
        protected void CreatePathToRandomRoadPoint()
        {
            // get the location
            WalkableAreaManager.Get.GetRandomRoad( out m_vFinalDestinationLocation, out m_pFinalDestinationWalkableObject, out m_pFinalDestinationPoint );

            // on / off road?
            if ( m_pCurrentNode == null )
            {
                // Without a start node the path cannot be computed, so the person heads straight
                // to the chosen road point.
                ResetPathAndWalkDirectlyToDestination();
            }
            else
            {
                // move there
                CreatePathToFinalDestination( false );
            }
        }

        /// <summary>
        /// Find some random destination within walkable space that is within given max distance.
        /// Used for bums and shifting citizens.
        /// </summary>
        protected void FindRandomDestinationCloseby( float fMaxDistance )
        {
            // keep widening possible range until a destination is found
            while ( !WalkableAreaManager.Get.TryGetDestinationWithinDistance( out m_vFinalDestinationLocation, out m_pFinalDestinationWalkableObject, out m_pFinalDestinationPoint, Person.GridLocation, fMaxDistance ) )
            {
                // Once the range takes in every distance, no destination exists at any distance,
                // and the person is left without a path.
                if ( float.IsPositiveInfinity( fMaxDistance ) )
                {
                    return;
                }
                // Grows the search radius by half each failed try, e.g. 10, 15, 22.5, until it
                // reaches infinity.
                fMaxDistance *= 1.5f;
            }

            // on / off road?
            if ( m_pCurrentNode == null )
            {
                // Same fallback as for a random road point when not standing on a node.
                ResetPathAndWalkDirectlyToDestination();
            }
            else
            {
                // move there
                CreatePathToFinalDestination( false );
            }
        }

        /// <summary>
        /// Move towards currently set destination.
        /// </summary>
        protected virtual void CreatePathToFinalDestination( bool bTeleport )
        {
            // straight to destination? For testing purposes, or cutscenes or short distances
            if ( bTeleport )
            {
                // The teleport clears the path, so the reached callback is only fired if a path
                // was active.
                TeleportPerson( m_pFinalDestinationWalkableObject, m_pFinalDestinationPoint );
                if ( m_ePathfindState != PathfindState.None )
                {
                    OnDestinationReached();
                }
                return;
            }

            // Any new walk means the person is no longer at the destination, which changes how
            // later object events react.
            m_bReachedFinalDestination = false;

            // check if not on a walkable area
            if ( m_pCurrentWalkableObject == null )
            {
                // Off any walkable, pathfinding has no start, so the person walks straight to the
                // destination.
                ResetPathAndWalkDirectlyToDestination();
                return;
            }

            // current point might not be set but target location (e.g. floating point or off-walkable teleport) can have it
            if ( m_pCurrentNode == null )
            {
                // Picks the nearest node on the current object as the path's start.
                m_pCurrentNode = m_pCurrentWalkableObject.GetClosestPoint( Person.GridLocation );
            }

            // verify if the destination is reachable
            FindPedestrianPathToDestination( m_vFinalDestinationLocation );
        }

        // make person try to find a pedesrian path to the destination
        protected void FindPedestrianPathToDestination( Vector2 vDestination )
        {
            // check if exists
            if ( m_pCurrentNode == null )
            {
                // that's not right, destination is unresolved. last resort: go directly
                ResetPathAndWalkDirectlyToDestination();
                // Without a start node no path can be found, so walking directly is the only
                // option.
                return;
            }

            // Clears old steps, references and queued actions before the pathfinder fills the list
            // again.
            ResetCurrentPathData();

            // Queueing restarts from the first step of the new path.
            m_iCurrentQueueIndex = 0;

            // calc path
            Vector2 vDirectRouteOvershootPoint;
            // On failure, this still gives the point where the direct route overshoots, which is
            // used as a nearer target below.
            bool bSuccess = PersonPathfinding.TryCreatePedestrianPath( this, m_pCurrentWalkableObject, m_pCurrentNode, vDestination, m_lst_currentPaths, out vDirectRouteOvershootPoint );

            // failing overshoot calc, try again to even find the the first part
            if ( !bSuccess )
            {
                // get first part of the direct path
                Vector2 vRoadOvershootPoint;
                // The second attempt only aims at the overshoot point; its own success value is
                // not checked, only whether any steps were produced.
                bool bReverseSuccess = PersonPathfinding.TryCreatePedestrianPath( this, m_pCurrentWalkableObject, m_pCurrentNode, vDirectRouteOvershootPoint, m_lst_currentPaths, out vRoadOvershootPoint );

                // check if there's at least one valid stop-off
                if ( m_lst_currentPaths.Count == 0 )
                {
                    // Nothing usable was found even for the partial route.
                    ResetPathAndWalkDirectlyToDestination();
                    return;
                }

                // get last walkable in list
                WorldObject_Walkable pLastWalkableObject = m_lst_currentPaths[ m_lst_currentPaths.Count - 1 ].WorldObject_Walkable;

                // then add direct to destination
                PersonPathfinding.AddPath( m_lst_currentPaths, m_vFinalDestinationLocation, pLastWalkableObject, null, false );
            }

            // reference all walkable points for obstructions
            foreach ( PersonPathfinding.PathStep pPathStep in m_lst_currentPaths )
            {
                // Counts how many steps use each object; an object used by two steps counts 2 and
                // is released one step at a time in QueueStep.
                AddObjectToReferenceDictionary( pPathStep.WorldObject_Walkable );
            }

            // simple reset custom stepover behavior
            m_set_pWalkedObjects.Clear();

            // Set last, after the list and references are complete, so Update only starts queueing
            // a built path.
            m_ePathfindState = PathfindState.Valid;
        }

        /// <summary>
        /// Actual wrapped implementation of destruction.
        /// </summary>
        protected virtual void DestroyImpl()
        {
            // destroy paths
            m_lst_currentPaths.Clear();

            // destroy actions
            if ( m_lst_pQueuedActions.Count > 0 )
            {
                // Only the front action is destroyed here, while the rest are just cleared, unlike
                // DestroyQueuedActions.
                m_lst_pQueuedActions[ 0 ].Destroy();
            }
            // Clears all remaining actions after the front one is destroyed.
            m_lst_pQueuedActions.Clear();
        }

        /// <summary>
        /// Clear actions queue and destroy all actions.
        /// </summary>
        protected void DestroyQueuedActions()
        {
            // happens when current action is not correct anymore, so the queue gets rebuilt
            foreach ( PersonAction pAction in m_lst_pQueuedActions )
            {
                // Every action is destroyed, not just the running one, before the list is cleared.
                pAction.Destroy();
            }
            m_lst_pQueuedActions.Clear();
        }

        /// <summary>
        /// Add a new action to queue.
        /// </summary>
        protected void QueueAction( PersonAction pAction )
        {
            // Actions run in the order they are queued.
            m_lst_pQueuedActions.Add( pAction );
        }

        /// <summary>
        /// Clear all walkable references for paths.
        /// </summary>
        protected void ClearWalkableObjectReferences()
        {
            // After this, no object counts as on the path, so object events ignore everything but
            // the current object and destination.
            m_dct_pWalkableObjectOnPath_to_nNumReferences.Clear();
        }

        /// <summary>
        /// When an object has changed it's state and this invalidates the path, rebuild it. Attempt based on current data.
        /// </summary>
        protected void UpdateInvalidatedPath()
        {
            // if the path can't be updated relative to the old nodes..
            CheckCurrentWorldObject();
            // Both a standing object and a node are needed to path from the old position;
            // otherwise the person walks straight to the destination.
            if ( ( m_pCurrentWalkableObject == null ) || ( m_pCurrentNode == null ) )
            {
                // Falls back to walking straight when the position cannot be tied to a walkable
                // object and node.
                ResetPathAndWalkDirectlyToDestination();
                return;
            }

            // object change, so remove references and clear current walking queue
            ResetCurrentPathData();

            // in case the relocated object is where the person is
            ForcePersonSortingOrderUpdate();

            // the standing object remains the same and so there's some hope
            CreatePathToFinalDestination( false );
        }

        /// <summary>
        /// Add an object to the "special" objects that control this AI's collision.
        /// </summary>
        protected void AddSpecialObjectToReferenceList( WorldObject_Walkable pObject )
        {
            // if not already present, add
            if ( !m_dct_pWalkableObjectOnPath_to_nNumReferences.ContainsKey( pObject ) )
            {
                // Special objects are counted once only, so repeated adds never raise the count
                // above 1.
                m_dct_pWalkableObjectOnPath_to_nNumReferences.Add( pObject, 1 );
            }
        }

        /// <summary>
        /// Add an active reference to the walkable object list. Adds if not already present, else increments its reference count.
        /// </summary>
        protected void AddObjectToReferenceDictionary( WorldObject_Walkable pWalkableObject )
        {
            // Missing objects start at 1; existing ones are incremented.
            int iReferenceCount;
            if ( m_dct_pWalkableObjectOnPath_to_nNumReferences.TryGetValue( pWalkableObject, out iReferenceCount ) )
            {
                // Pre-increments the count before writing it back, so the stored value is the new
                // count.
                m_dct_pWalkableObjectOnPath_to_nNumReferences[ pWalkableObject ] = ++iReferenceCount;
            }
            else
            {
                // First reference to this object on the path.
                m_dct_pWalkableObjectOnPath_to_nNumReferences.Add( pWalkableObject, 1 );
            }
        }

        /// <summary>
        /// Update the currently stored final destination such that it corresponds to the current point it's supposed to be on, not its cached value.
        /// </summary>
        protected void UpdateFinalLocation()
        {
            // check if still valid
            Vector2? vResult = m_pFinalDestinationWalkableObject.PointSpecCachedWorldLocations.Get( m_pFinalDestinationPoint.ID.id );

            // A null location means the destination point no longer exists on its object.
            if ( vResult == null )
            {
                // find something new
                m_bMustFindNewDestination = true;
                // The destination location is left at its old value; VerifyPath resolves the flag
                // on the next update.
                return;
            }

            // get it
            m_vFinalDestinationLocation = (Vector2)vResult;
        }

        /// <summary>
        /// Add a point to the path.
        /// </summary>
        protected void AddObjectToPath( Vector2 vDestination, WorldObject_Walkable pObject, WorldObjectPedFlowNodeSpec pNode = null, bool bCrossesRoad = false )
        {
            // Appends to the current path list after any existing steps.
            PersonPathfinding.AddPath( m_lst_currentPaths, vDestination, pObject, pNode, bCrossesRoad );
        }

        /// <summary>
        /// Reset current path and set the person to go straight to its destination.
        /// </summary>
        protected void ResetPathAndWalkDirectlyToDestination()
        {
            // The direct walk replaces every queued action and step.
            ResetCurrentPathData();

            // The direct walk is queued before the walkable object is cleared below, so it uses
            // the stored destination location only.
            QueueAction( new PersonAction_Walk( Person, m_vFinalDestinationLocation, true ) );
            // Switches the location checks in VerifyCurrentWorldObject to the direct-walk rules.
            m_ePathfindState = PathfindState.DirectToPoint;

            // ignore can be destroyed or relocated while walking it (in the case of walking onto a further object)
            m_set_pWalkedObjects.Add( m_pCurrentWalkableObject );

            // verify nothing else might be used
            m_iCurrentQueueIndex = 0;
            // No node or walkable is kept while walking directly.
            m_pCurrentNode = null;
            // Through the setter, so scaling resets to the off-walkable context.
            SetCurrentWalkableObject( null );
        }

        /// <summary>
        /// Clear the current person path.
        /// </summary>
        protected void ResetCurrentPathData()
        {
            // Resets the step index, steps, reference counts and queued actions together; callers
            // rely on all four being cleared at once.
            m_iCurrentQueueIndex = 0;
            m_lst_currentPaths.Clear();
            ClearWalkableObjectReferences();
            // Destroys every queued action, including the running one.
            DestroyQueuedActions();
        }

        /// <summary>
        /// To avoid rendering issues when object's sorting changes while person is standing on it, refresh the person.
        /// </summary>
        protected void ForcePersonSortingOrderUpdate()
        {
            // Elevation must be updated before sort depth, which depends on the current object.
            UpdateElevation();
            Person.UpdateSortingDepth( m_pCurrentWalkableObject );
        }

        /// <summary>
        /// Play a final animation, transitioning from current idle to given move animation.
        /// </summary>
        protected void TransitionToMoveAnimation( string strFinalAnimation )
        {
            WorldObjectPedFlowPointSpec pSpec = m_pCurrentNode as WorldObjectPedFlowPointSpec;
            // Without a point node or an animation graph containing the current action, no
            // transition is possible, so the move animation plays directly.
            if ( pSpec == null || m_strCurrentAction == null || pSpec.AnimGraph == null || !pSpec.AnimGraph.Contains( m_strCurrentAction ) )
            {
                QueueAction( new PersonAction_Animate( Person, strFinalAnimation ) );
                return;
            }

            // Finds the animation steps from the current idle chunk back to Idle.
            var pDirectPath = pSpec.AnimGraph.Traverse( m_strCurrentAction, "Idle" );
            // The idle chain is consumed, so the next transition starts from nothing.
            m_strCurrentAction = null;

            // end the animation with given move animation
            pDirectPath[ pDirectPath.Count - 1 ] = new string[] { strFinalAnimation };
            // Plays the whole transition chain as a single queued action.
            QueueAction( new PersonAction_Animate( Person, pDirectPath ) );
        }

        /// <summary>
        /// Update which object is considered to be walkable walkable and person scaling.
        /// </summary>
        protected void SetCurrentWalkableObject( WorldObject_Walkable pObject )
        {
            m_pCurrentWalkableObject = pObject;
            // Scaling falls back to null when there is no walkable, so people off any object use
            // the default scale.
            Person.View.Handle_PersonTransitionScale( m_pCurrentWalkableObject != null ? m_pCurrentWalkableObject.BaseSpec.PersonScalingContext : null );
        }

        /// <summary>
        /// Attempt to find the correct object the person is on top of currently. This might detect
        /// objects that may be still missing references after a relocation, but things will be coherent with the current situation.
        ///
        /// This also (eventually) re-adds paths after an object change, which happens when the person
        /// starts walking again after a road/area change while waiting after walking towards a further object.
        /// </summary>
        private void CheckCurrentWorldObject()
        {
            // Grid location is taken from the person's actual position, not the path.
            Vector2i pGridLocation = Person.GridLocation.ToV2I();

            // find object
            WorldObject_Walkable pObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( pGridLocation ) as WorldObject_Walkable;

            // check if correct
            if ( pObject != m_pCurrentWalkableObject )
            {
                // possibility: spot it as someone is removing something from the world, but we need to keep the old one around
                WorldObject_Walkable pVisibleObject = WorldObjectManager.Get.GetWorldObjectVisibleAtGridLocation( pGridLocation ) as WorldObject_Walkable;
                // An object still visible at the spot is kept as current while it is being removed
                // or resized.
                if ( pVisibleObject == m_pCurrentWalkableObject )
                {
                    // Keeps the old object rather than switching while it is still visible.
                    return;
                }
            }
            else
            {
                // already fine, with a destination and point spec
                if ( m_pCurrentWalkableObject != null )
                {
                    // On the right object but without a node, the nearest one is picked so a path
                    // can start.
                    if ( m_pCurrentNode == null )
                    {
                        m_pCurrentNode = pObject.GetClosestPoint( Person.GridLocation );
                    }
                    // Nothing else to fix when the object is already correct.
                    return;
                }
            }

            // check various failsafe valid conditions, if the thing is walkable, it should NEVER have no points in it to walk on!
            if ( pObject != null )
            {
                // A walkable with no points gives a null node here.
                m_pCurrentNode = pObject.GetClosestPoint( Person.GridLocation );

                // verify existence of valid land
                if ( m_pCurrentNode == null )
                {
                    // Clearing the object makes UpdateInvalidatedPath fall back to walking
                    // directly.
                    SetCurrentWalkableObject( null ); // stops everything

                    return;
                }
                else
                {
                    // reference switch
                    int referenceCount;
                    // The object being left drops one reference so it no longer counts as ahead on
                    // the path.
                    if ( m_pCurrentWalkableObject != null && m_dct_pWalkableObjectOnPath_to_nNumReferences.TryGetValue( m_pCurrentWalkableObject, out referenceCount ) )
                    {
                        // Pre-decrements the count before writing it back.
                        m_dct_pWalkableObjectOnPath_to_nNumReferences[ m_pCurrentWalkableObject ] = --referenceCount;
                    }
                }
            }

            // fix references
            SetCurrentWalkableObject( pObject );
            // Also reached with pObject null, which clears the current object and adds null to the
            // walked set.
            m_set_pWalkedObjects.Add( m_pCurrentWalkableObject );
        }

        /// <summary>
        /// Update the person's in-game height to the one from its current point.
        /// </summary>
        private void UpdateElevation()
        {
            // set elevation from the current point
            if ( m_pCurrentNode is WorldObjectPedFlowPointSpec )
            {
                // Only point nodes carry an elevation; the last value is kept otherwise.
                m_fCurrentElevation = ( ( WorldObjectPedFlowPointSpec )m_pCurrentNode ).Elevation;
            }
        }

        /// <summary>
        /// Return true if there was a queueable step.
        /// </summary>
        private bool TryQueueNextStepFromList()
        {
            // Only called while the index is below the path count, as checked in Update.
            PersonPathfinding.PathStep pStepInfo = m_lst_currentPaths[ m_iCurrentQueueIndex ];
            // Index of the following step, used to look ahead.
            int iCurrentIndexPlusOne = m_iCurrentQueueIndex + 1;

            // calculate stepover conditions
            bool bCurrentlyOffRoad = ( pStepInfo.WorldObject_Walkable != null ? false : pStepInfo.NodeSpec is WorldObjectPedFlowConnectionPointSpec );
            // Steps on objects that are not walkable or are moving are not queued.
            bool bCurrentlyOnIdleWalkable = ( pStepInfo.WorldObject_Walkable != null ) && pStepInfo.WorldObject_Walkable.IsCurrentlyWalkable() && !pStepInfo.WorldObject_Walkable.IsRelocating;
            // Two crossing nodes in a row mean the person crosses an intersection.
            bool bCurrentIsCrossingIntersection = false;
            // Look-ahead only applies when the current step is itself a crossing node.
            if ( pStepInfo.NodeSpec is WorldObjectPedFlowCrossingSpec )
            {
                // The bounds check keeps the look-ahead from reading past the end of the path.
                if ( ( iCurrentIndexPlusOne < m_lst_currentPaths.Count ) && ( m_lst_currentPaths[ iCurrentIndexPlusOne ].NodeSpec is WorldObjectPedFlowCrossingSpec ) )
                {
                    // Road steps with this flag need an intersection before they can be queued.
                    bCurrentIsCrossingIntersection = true;
                }
            }

            // stepover conditions: off-walkable
            if ( bCurrentlyOffRoad )
            {
                // next path object must exist
                PersonPathfinding.PathStep pNextPath = m_lst_currentPaths[ iCurrentIndexPlusOne ];
                // An off-road step is only taken when the next step's object can be walked on.
                bool bNextObjectExists = ( pNextPath.WorldObject_Walkable != null ) && ( pNextPath.WorldObject_Walkable.IsCurrentlyWalkable() ) && !pNextPath.WorldObject_Walkable.IsRelocating;
                // This indexes past the end if an off-road step is the last one in the path.
                if ( bNextObjectExists )
                {
                    // check road crossing extra possibility
                    if ( ( pStepInfo.WorldObject_Walkable is RoadObject ) && bCurrentIsCrossingIntersection )
                    {
                        // there has to be an intersection for that to work
                        if ( ( ( RoadObject )pStepInfo.WorldObject_Walkable ).TrafficPoints.Intersection == null )
                        {
                            // Returning false leaves the index unchanged, so the same step is
                            // retried on a later frame.
                            return false;
                        }
                    }

                    // otherwise all fine, queue it
                    QueueStep( pStepInfo );
                    // Advances only after the step's actions are queued.
                    m_iCurrentQueueIndex++;
                    // A step was queued for this frame.
                    return true;
                }

                // The next object is not walkable yet, so the person waits and retries.
                return false;
            }

            // stepover condition: on-walkable
            else if ( bCurrentlyOnIdleWalkable )
            {
                // check road crossing extra possibility
                if ( ( pStepInfo.WorldObject_Walkable is RoadObject ) && bCurrentIsCrossingIntersection )
                {
                    // there has to be an intersection for that to work
                    if ( ( ( RoadObject )pStepInfo.WorldObject_Walkable ).TrafficPoints.Intersection == null )
                    {
                        // Retried next frame, with the person idle in the meantime.
                        return false;
                    }
                }

                // otherwise all fine, queue it
                QueueStep( pStepInfo );
                // Advances only after queueing.
                m_iCurrentQueueIndex++;
                // A step was queued for this frame.
                return true;
            }
            else
            {
                // not doable
                return false;
            }
        }

        /// <summary>
        /// Queue up a step from current walking list.
        /// </summary>
        private void QueueStep( PersonPathfinding.PathStep pStepInfo )
        {
            // update reference, as last object gets dereferenced after being left
            if ( m_ePathfindState != PathfindState.DirectToPoint && m_iCurrentQueueIndex > 0 )
            {
                // Step of the object being left.
                PersonPathfinding.PathStep pLastStepInfo = m_lst_currentPaths[ m_iCurrentQueueIndex - 1 ];
                // May be null for off-road steps, in which case the indexer below throws.
                WorldObject_Walkable pOldWalkableObject = pLastStepInfo.WorldObject_Walkable;
                // The count can reach zero but the entry stays, so a zero count means no remaining
                // steps use the object.
                m_dct_pWalkableObjectOnPath_to_nNumReferences[ pOldWalkableObject ]--;
            }

            // a new animation starting point can start from origin or current direction
            Vector2 vFacing = Person.FacingDirection;
            // The person's current facing is the turn's starting direction.
            Vector2 vStartingFacing = vFacing;
            // Walks start from the actual position, not the previous step's destination.
            Vector2 vStartPosition = Person.GridLocation;
            // Stays at -1, -1 only if no node branch below matches.
            Vector2 vEndPosition = new Vector2( -1, -1 );

            // faulty error check
            if ( pStepInfo.NodeSpec == null )
            {
                // A step without a node cannot be walked normally, so the rest of the path is
                // dropped.
                ResetPathAndWalkDirectlyToDestination();
                return;
            }

            // set point, only store reference
            if ( !( pStepInfo.NodeSpec is WorldObjectPedFlowConnectionPointSpec ) )
            {
                // Connection points are passed through without becoming the current node, so the
                // person stays tied to the last real node.
                m_pCurrentNode = pStepInfo.NodeSpec;
            }

            // stepover (update world object for future)
            if ( pStepInfo.WorldObject_Walkable != null )
            {
                // Steps without an object keep the previous one current.
                SetCurrentWalkableObject( pStepInfo.WorldObject_Walkable );
                // Marks the object so direct-walk detection does not treat it as new.
                m_set_pWalkedObjects.Add( m_pCurrentWalkableObject );
            }

            // real actions, depends on type of node
            if ( m_pCurrentNode is WorldObjectPedFlowPointSpec )
            {
                // Height comes from the node just set.
                UpdateElevation();

                WorldObjectPedFlowPointSpec pCurrentPoint = m_pCurrentNode as WorldObjectPedFlowPointSpec;
                // The step's destination is where this walk ends.
                vEndPosition = pStepInfo.Destination;
                // Facing is the direction of travel, so a zero-length step turns towards a zero
                // vector.
                vFacing = vEndPosition - vStartPosition;

                // turn in the right direction
                QueueTurn( vFacing, vStartingFacing );

                // check if the step crosses a road
                if ( pStepInfo.CrossesRoad )
                {
                    // wait for the intersection, then cross
                    RoadObject pCurrentRoad = m_pCurrentWalkableObject as RoadObject;
                    // Assumes the current object is a road with an intersection, as checked before
                    // queueing crossing steps.
                    Intersection pFreewayIntersection = pCurrentRoad.TrafficPoints.Intersection;

                    // onto it
                    QueueAction( new PersonAction_WaitToCrossIntersection( Person, pFreewayIntersection ) );
                    // Crosses to the step's destination.
                    QueueAction( new PersonAction_CrossIntersection( Person, vEndPosition, pFreewayIntersection ) );
                }
                else
                {
                    // just walk
                    QueueAction( new PersonAction_Walk( Person, vEndPosition ) );
                }

                // check if remaining at point
                if ( pCurrentPoint.WaitDuration > 0 )
                {
                    // Waits for the point's duration.
                    QueueAction( new PersonAction_Wait( Person, pCurrentPoint.WaitDuration ) );
                }
            }
            else if ( m_pCurrentNode is WorldObjectPedFlowConnectionPointSpec )
            {
                // walk to the connection point
                vEndPosition = pStepInfo.Destination;
                // Direction from the current position to the connection point.
                vFacing = vEndPosition - vStartPosition;

                // turn in the right direction
                QueueTurn( vFacing, vStartingFacing );

                // Walks to the connection point.
                QueueAction( new PersonAction_Walk( Person, vEndPosition ) );
            }
            else if ( m_pCurrentNode is WorldObjectPedFlowCrossingSpec )
            {
                // walk across the crossing
                vEndPosition = pStepInfo.Destination;
                // Direction across the crossing.
                vFacing = vEndPosition - vStartPosition;

                // turn in the right direction
                QueueTurn( vFacing, vStartingFacing );

                // Walks across the crossing.
                QueueAction( new PersonAction_Walk( Person, vEndPosition ) );
            }
            else if ( m_pCurrentNode == null )
            {
                // last point where the destination is outside a walkable area, so just move there.
                vEndPosition = pStepInfo.Destination;
                // Direction from the current position to the destination.
                vFacing = vEndPosition - vStartPosition;

                // turn in the right direction
                QueueTurn( vFacing, vStartingFacing );

                // Final walk to a destination outside any walkable area.
                QueueAction( new PersonAction_Walk( Person, vEndPosition ) );
            }

            // pass on state for next one
            vStartingFacing = vFacing;
            // Next position is the step's end point.
            vStartPosition = vEndPosition;
        }

        // turn to given vector then perform another action
        private void QueueTurn( Vector2 vFacing, Vector2 vStartingFacing )
        {
            // turn in the right direction unless target rotation is already correct
            if ( !AreSameDirection( vFacing, vStartingFacing ) )
            {
                // Turn speed comes from the person's spec.
                QueueAction( new PersonAction_Turn( Person, vFacing, vStartingFacing, Person.Spec.TurnSpeed ) );
            }
        }

        // are both vectors facing the same direction
        private bool AreSameDirection( Vector2 vFirst, Vector2 vSecond )
        {
            // Same direction requires parallel vectors (cross near zero) and a positive dot;
            // opposite directions have cross zero but a negative dot, so they still turn. The
            // tolerance is absolute, so long vectors are rarely judged parallel.
            return Approximately( vFirst.x * vSecond.y - vSecond.x * vFirst.y, 0 )  // 2D cross product
                   && Vector2.Dot( vFirst, vSecond ) > 0;                                       // dot product
        }

        // close enough, avoids floating point error
        private bool Approximately( float fFirst, float fSecond )
        {
            // Absolute tolerance, not scaled by vector length.
            const double PERSON_ROTATION_APPROXIMATION = 0.00001;
            // Equal when the difference is within the tolerance.
            return Mathf.Abs( fFirst - fSecond ) <= PERSON_ROTATION_APPROXIMATION;
        }
    }
}
