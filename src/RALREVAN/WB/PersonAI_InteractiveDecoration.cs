/*
 * Moves a person tied to an interactive decoration structure through a small state machine:
 * wandering near the structure, short speed bursts when clicked, walking home when the structure
 * needs a resource, waiting there, and waiting to grant a reward. The home structure is never
 * cached; it is looked up by the instance ID captured in Initialize. Update counts down bursts and
 * ends a call to the structure once its idle moment passes, while OnDestinationReached dispatches
 * on the state to pick a new idle spot, settle at a called spot or re-enter a waiting handler.
 * Subclasses supply the home and called points, the facing used while consuming, and
 * resource-consumed handling.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB {

public abstract class PersonAI_InteractiveDecoration : PersonAI {

    /// <summary>
    /// Stays None after the data-restoring constructor, because only the spawning constructor calls
    /// StartRoutine.
    /// </summary>
    protected State m_eState;
    /// <summary>
    /// Set once in Initialize from the person and resolved through the manager on every
    /// GetInteractiveDecorationStructure call.
    /// </summary>
    private int m_iStructureHomeInstanceID;
    /// <summary>
    /// Seconds left in the current burst, seeded from Spec.BurstTime in HandleClicked and reduced
    /// in Update.
    /// </summary>
    private float m_fBurstTime;
    /// <summary>
    /// Cleared when the person settles at a called spot, so clicks stop bursting until StartRoutine
    /// sets it again.
    /// </summary>
    private bool m_bCanBurst;
    private bool m_bCalledToStructure;
    /// <summary>
    /// Stays -1 until the called person arrives, so Update's greater-than-zero check keeps waiting
    /// during the walk.
    /// </summary>
    private int m_iMomentCalledToStructureFinished;
    /// <summary>
    /// Set when the idle path only reached an intermediate walkable object; the next arrival then
    /// walks straight to the real destination.
    /// </summary>
    private bool m_bDirectFromDestination;



	public PersonAI_InteractiveDecoration(Person pPerson, WorldObject_Walkable pWalkableObject, WorldObjectPedFlowNodeSpec pNode) : base(pPerson, pWalkableObject, pNode) {
	
        Initialize();
        StartRoutine();
    }
    /// <summary>
    /// Leaves the state at None, which Notify_NeedsResource answers by teleporting the person home.
    /// </summary>
    public PersonAI_InteractiveDecoration(Person pPerson, PersonAIData pData) : base(pPerson,pData) {	
        
        Initialize();
	}



    protected enum State {

        None = 0,
        Wandering,
        Bursting,
        Returning,
        Waiting_ToConsumeResource,
        Handling_ResourceConsumed,
        Waiting_ToGrantReward
    }

    /// <summary>
    /// True only while the reward bubble is waiting to be collected.
    /// </summary>
    public bool FullfilledComplete {
        get { return m_eState == State.Waiting_ToGrantReward; }
    }




    public override void Update(float fDeltaTime) {

        base.Update(fDeltaTime);


        // A burst ends when its timer runs out or when the current action is no longer a walk or
        // empty; speed and the standard animation are then restored.
        if(m_eState == State.Bursting) {
            m_fBurstTime -= fDeltaTime;

            if(m_fBurstTime <= 0 || CheckPathForBursting() == false) {

                m_eState = State.Wandering;
                Person.ResetSpeed();
                Person.View.PlayAnimationChain(new List<string>(){Person.Spec.StandardAnimation},true,true);

            }
        }


        // A called person keeps Wandering or Bursting as its state; once the moment stamped on
        // arrival is reached, StartRoutine clears the call and resumes wandering.
        if(m_eState == State.Bursting || m_eState == State.Wandering) {

            if(m_bCalledToStructure && m_iMomentCalledToStructureFinished > 0 && TimeManager.Get.HasMomentBeenReached(m_iMomentCalledToStructureFinished)) {
            
                StartRoutine();
            }  
        }
    }

    public override string GetAIText() {
        return m_eState.ToString();
    }

    /// <summary>
    /// Returns whether the click was used; it bursts only while wandering, walking or idle, and not
    /// while settled at a called spot.
    /// </summary>
    public override bool HandleClicked() {

        if(m_eState == State.Wandering && CheckPathForBursting() && m_bCanBurst) {

            m_eState = State.Bursting;
            Person.CurrentSpeed = Person.Spec.BurstSpeed;
            m_fBurstTime = Person.Spec.BurstTime;
            Person.View.PlayAnimationChain(new List<string>(){Person.Spec.BurstAnimation},true,true);


            return(true);
        }

        return(false);
    }

    /// <summary>
    /// From None the person is placed at home and waits at once; from Wandering or Bursting it
    /// walks home as Returning and the structure is told on arrival; every other state ignores the
    /// call.
    /// </summary>
    public virtual void Notify_NeedsResource() {

        switch(m_eState) {

            case State.None: {
                
                NavigateHome(true);
                Handle_WaitingForResource();

            } break;

            case State.Wandering:
            case State.Bursting: {
                
                Person.View.PlayAnimationChain(new List<string>(){Person.Spec.StandardAnimation},true,true);

                m_eState = State.Returning;
                NavigateHome(false);


            } break;
        }

        
    }

    /// <summary>
    /// Facing (-1,-1) is a fixed diagonal, the same one used while waiting for a resource.
    /// </summary>
    public virtual void HandleRewardReady() {

        InteractiveDecorationSpec ID_Spec = GetInteractiveDecorationStructure().Spec;

        m_eState = State.Waiting_ToGrantReward;
        Person.AddBubble(BubbleFactory.Get.CreateBubble_InteractiveDecorationReward(Person,ID_Spec.Asset_RewardReady));
        Person.SetFacingDirection(new Vector2(-1,-1));
        
        Person.View.PlayAnimationChain(new List<string>(){Person.Spec.WaitingToGrantRewardAnimation},true,true);

    }

    /// <summary>
    /// Puts the person back to plain wandering: normal speed, bursting allowed, any call cleared,
    /// and a fresh idle destination.
    /// </summary>
    public virtual void StartRoutine() {
        
        Person.View.PlayAnimationChain(new List<string>(){Person.Spec.StandardAnimation},true,true);
    
        Person.ResetSpeed();
        m_eState = State.Wandering;
        m_bCanBurst = true;
        m_bCalledToStructure = false;
        m_iMomentCalledToStructureFinished = -1;

        CreateNewPathToIdleDestination();
    }

    public virtual void Notify_CalledByStructure(int iIndexCalled,int iTotalNumPeopleCalled) {

        m_bCalledToStructure = true;

        // The building is assigned before the subclass picks its point and again afterwards, so
        // the path always targets the building whatever GetCalledDestinationOnStructure leaves in
        // the field.
        m_pFinalDestinationWalkableObject = GetInteractiveDecorationStructure().BuildingObject;

        GetCalledDestinationOnStructure();

        m_pFinalDestinationWalkableObject = GetInteractiveDecorationStructure().BuildingObject;
        CreatePathToFinalDestination(false);

        
    }

    public override void Notify_WorldEditCompleted() {
    
        Person.Show();
    }

    /// <summary>
    /// Only wandering or bursting persons can answer a call from the structure.
    /// </summary>
    public virtual bool CanBeCalledByStructure() {
    
        return(m_eState == State.Wandering || m_eState == State.Bursting);
    }

    /// <summary>
    /// Faces the fixed diagonal, switches to waiting, and shows a request bubble using the asset
    /// from the structure's spec.
    /// </summary>
    public void Handle_WaitingForResource() {
    
        Person.SetFacingDirection(new Vector2(-1,-1));
        m_eState = State.Waiting_ToConsumeResource;
        Person.View.PlayAnimationChain(new List<string>(){Person.Spec.WaitingForResource},true,true);


        InteractiveDecorationSpec ID_Spec = GetInteractiveDecorationStructure().Spec;
        Person.AddBubble(BubbleFactory.Get.CreateBubble_InteractiveDecorationRequest(Person,ID_Spec.Asset_NeedsResource));
    }

    public virtual bool IsCalledByStructure() {
    
        return((m_eState == State.Wandering || m_eState == State.Bursting) && m_bCalledToStructure);
    }

    /// <summary>
    /// When an object moves, a consuming person, or a called person standing on its destination
    /// point, is placed back on that point and turned again; anyone else uses the base handling.
    /// </summary>
    public override void Notify_WorldObjectRelocated(WorldObject pObject) {

        if(m_eState == State.Handling_ResourceConsumed) {

            TeleportPerson(m_pFinalDestinationWalkableObject,m_pFinalDestinationPoint);
            UpdateConsumingFacingDirection();

        }else if(m_bCalledToStructure && m_pCurrentNode == m_pFinalDestinationPoint) {

            TeleportPerson(m_pFinalDestinationWalkableObject,m_pFinalDestinationPoint);
            
            Person.SetFacingDirection(GetCalledDestinationFacingDirection());

        } else {
            
            base.Notify_WorldObjectRelocated(pObject);
        }
    }

    protected virtual Vector2 GetCalledDestinationFacingDirection() {
        
        return(new Vector2(-1,-1));
    }

    /// <summary>
    /// With the intermediate-arrival flag set, the person walks directly to the real destination
    /// and the state dispatch below is skipped for this arrival.
    /// </summary>
    protected override void OnDestinationReached() {

        if(m_bDirectFromDestination) {

            ResetPathAndWalkDirectlyToDestination();
            m_bDirectFromDestination = false;
        } else {
        
            base.OnDestinationReached();
            switch(m_eState) {
            
                case State.Returning: {

                    InteractiveDecorationStructure IDS = GetInteractiveDecorationStructure();
                    IDS.Notify_InteractiveDecorationPersonReturned(Person);

                } break;


                case State.Wandering:
                case State.Bursting: {

                    // A called person stamps the end of its idle time from the spec, stops
                    // bursting, and turns and idles until Update sees the moment pass.
                    if(m_bCalledToStructure) {

                        m_bCanBurst = false;
                        m_iMomentCalledToStructureFinished = TimeManager.Get.GetFutureMomentFromNow(GetInteractiveDecorationStructure().Spec.CalledPeopleIdleTime);

                        Person.SetFacingDirection(GetCalledDestinationFacingDirection());
                        Person.View.PlayAnimationChain(new List<string>(){Person.Spec.InteractiveDecorationCalledIdleAnimation},true,true);

                    } else{
                        CreateNewPathToIdleDestination();
                    }

                } break;

                // Arriving while waiting reapplies the facing, animation and bubble through the
                // same handler used when waiting starts.
                case State.Waiting_ToConsumeResource: {
                
                    Handle_WaitingForResource();

                }break;

                case State.Waiting_ToGrantReward: {

                    HandleRewardReady();

                }break;
            }
        }
    }

    /// <summary>
    /// In every state an unreachable destination is answered by choosing a new idle one.
    /// </summary>
    protected override void OnDestinationUnreachable(bool bWasAtDestination) {
        CreateNewPathToIdleDestination();
    }

    /// <summary>
    /// Picks a spot within 24 of the home grid location; with no current node it walks straight
    /// there, on the same walkable object it paths directly, otherwise it tries a path across
    /// walkable objects.
    /// </summary>
    protected virtual void CreateNewPathToIdleDestination() {

        Vector2i v2HomeGridLocation = GetInteractiveDecorationStructure().BuildingObject.GridLocation;
        
        WalkableAreaManager.Get.TryGetDestinationWithinDistance(out m_vFinalDestinationLocation,out m_pFinalDestinationWalkableObject,out m_pFinalDestinationPoint,v2HomeGridLocation.ToV2(),MAX_DISTANCE_FROM_DECORATION_STRUCTURE);

        if(m_pCurrentNode == null) {

            ResetPathAndWalkDirectlyToDestination();

        }else if(m_pFinalDestinationWalkableObject == CurrentWalkableObject) {

            CreatePathToFinalDestination(false);

        }else {

            WorldObject_Walkable pCreatedFromWalkableObject;
            if(PersonPathfinding.TryCreateWalkableObjectPath(this,CurrentWalkableObject,m_pFinalDestinationWalkableObject,new List<WorldObject_Walkable>(),out pCreatedFromWalkableObject)) {

                CreatePathToFinalDestination(false);

            } else {

                // When no object path exists, the person walks to a random active point on the
                // object the search returned, and the flag makes the next arrival walk straight
                // on.
                WorldObjectPedFlowPointSpec INSpec = pCreatedFromWalkableObject.GetRandomActivePoint();
                FindPedestrianPathToDestination(pCreatedFromWalkableObject.GetPointLocation(INSpec.ID.id));

                m_bDirectFromDestination = true;
            }
        }
    }

    protected override int GetAITypeID() {
        return((int)PersonAIType.InteractiveDecoration);
    }

    protected override bool ShouldSaveActions() {
        return(false);
    }


    /// <summary>
    /// Looked up fresh on each call, so a replaced structure with the same ID is found.
    /// </summary>
    protected InteractiveDecorationStructure GetInteractiveDecorationStructure() {
    
        return(InteractiveDecorationStructureManager.Get.GetInteractiveDecorationStructure(m_iStructureHomeInstanceID));
    }

    private void Initialize() {
        
        m_iStructureHomeInstanceID = Person.InteractiveDecorationInstanceID;
    }

    
    /// <summary>
    /// Relies on GetHomeDestination to fill m_pFinalDestinationPoint; teleporting notifies the
    /// structure at once, walking notifies it in OnDestinationReached under Returning.
    /// </summary>
    private void NavigateHome(bool bTeleport) {

        InteractiveDecorationStructure IDS = GetInteractiveDecorationStructure();
        
        m_pFinalDestinationWalkableObject = IDS.BuildingObject;
        GetHomeDestination();

        if(bTeleport) {
            TeleportPerson(IDS.BuildingObject, m_pFinalDestinationPoint);
            IDS.Notify_InteractiveDecorationPersonReturned(Person);

        } else if(CurrentWalkableObject != null) {

            CreatePathToFinalDestination(false);
        } else {

            ResetPathAndWalkDirectlyToDestination();
        }
    }


    protected abstract void GetHomeDestination();
    protected abstract void GetCalledDestinationOnStructure();

    /// <summary>
    /// True when no action is running or the running one is a walk, so bursts cannot start or
    /// continue during other actions.
    /// </summary>
    private bool CheckPathForBursting() {
        
        PersonAction personAction = GetCurrentAction();
        
        if(personAction == null || personAction is PersonAction_Walk) {

            return(true);
        }

        return(false);
    }

    public abstract void Notify_ResourceConsumed();


    protected abstract void UpdateConsumingFacingDirection();

    /// <summary>
    /// Radius around the home grid location used when picking idle destinations.
    /// </summary>
    private const float MAX_DISTANCE_FROM_DECORATION_STRUCTURE = 24;
}

}
