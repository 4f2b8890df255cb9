/*
 * Runs a resident through a schedule of timed actions from an AIStateManager, each naming a place
 * (home, a specific building, or any building offering an animation node) and the node to play
 * there. Update waits until game time is initialized, then starts or resumes the current action
 * teleporting, and advances to the next once its end time passes. Moving to a building runs as a
 * coroutine that first waits for PersonManager to grant an outside slot, then teleports or paths
 * to the point carrying the node's animation. On arrival the person turns and plays the
 * animation-graph traversal from "Idle" to the node; only the state manager and home ID are saved.
 */
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.WB {

public class PersonAI_Resident : PersonAI_HasCar {

    /// <summary>
    /// Holds the saved home ID only while ReadData resolves it, then goes back to -1.
    /// </summary>
    private int m_iRestoredHomeInstanceID = -1;
    private AIStateManager m_pStateManager;
    private AIStateManager.Action m_pCurrentAction;
    private BuildingObject m_pHome;
    /// <summary>
    /// Stays false until the first Update after game time is initialized; no action starts before
    /// that.
    /// </summary>
    private bool m_bTimeInitialized;
    /// <summary>
    /// True while the person holds an outside slot from TryMovePersonOutside; the slot is returned
    /// on destroy or when the final animation set is null.
    /// </summary>
    private bool m_bOutside;

    public PersonAI_Resident(Person pPerson,WorldObject_Walkable pWalkableObject,WorldObjectPedFlowNodeSpec pNode,BuildingObject pHome) : base(pPerson,pWalkableObject,pNode) {
        
        Person.Hide();

        m_pCarSpec = CarSpecManager.Get.GetCarSpec(pPerson.Spec.OwnedCarUniqueID);

        m_pHome = pHome;
        // The spawning constructor registers with its home using false, while a restore registers
        // with true.
        m_pHome.AddResident(pPerson,false);


        Dictionary<string,Dictionary<string,int>[]> dic_AIStateGroups = JSONData.Get.AIStates.Groups;


        // A dictionary has no positional indexer, so the loop below walks the keys to the drawn
        // index; for example with three groups and index 2, the third enumerated key is used.
        int iRandomGroupIndex = Math.GetRandomValueInRange(0,dic_AIStateGroups.Count - 1);
        int iCurrentGroupIndex = 0;

        string strRandomGroupName = null;

        foreach(KeyValuePair<string,Dictionary<string,int>[]> pair in dic_AIStateGroups) {

            if(iCurrentGroupIndex == iRandomGroupIndex) {

                strRandomGroupName = pair.Key;
                break;
            }

            iCurrentGroupIndex++;
        }
        
        
        m_pStateManager = new AIStateManager(strRandomGroupName);
        
    }

    /// <summary>
    /// Only the car spec is set here; the state manager and home are filled in ReadData.
    /// </summary>
    public PersonAI_Resident(Person pPerson,PersonAIData pData) : base(pPerson,pData) {

        Person.Hide();
        m_pCarSpec = CarSpecManager.Get.GetCarSpec(pPerson.Spec.OwnedCarUniqueID);


    }

    public BuildingObject Home {
    
        get{return(m_pHome);}
    }

    
    public override void Update(float fDeltaTime) {

        base.Update(fDeltaTime);

        if(m_bTimeInitialized == false) {

            if(GameTimeManager.Get.Initialized) {

                m_bTimeInitialized = true;

                // With no action yet or one already past its end, the next action starts;
                // otherwise the current one resumes, in both cases teleporting so a loaded
                // resident appears in place.
                if(m_pCurrentAction == null || GameTimeManager.Get.GetAbsoluteGameTime() >= m_pCurrentAction.EndTime) {

                    StartNextState(true);

                } else {

                    RunState(true);
                }
            }

        }else if(GameTimeManager.Get.GetAbsoluteGameTime() >= m_pCurrentAction.EndTime) {

            StartNextState();
        }
    }

    public override string GetAIText() {
                
        if(m_pCurrentAction == null) {return("<Waiting>");}        
        // Remaining time is divided by 60 and truncated; for example 150 units left shows as 2.
        return(m_pCurrentAction.StateName + "." + m_pCurrentAction.Node + ": " + (long)((m_pCurrentAction.EndTime - GameTimeManager.Get.GetAbsoluteGameTime())/60d));
    }

    public override bool CanEnterHome(BuildingObject pHouse) {
        
        return(Home == pHouse);
    }

    public override PersonAIData WriteData() {
        
        PersonAIData baseData = base.WriteData();

        PersonAIResidentData derivedData = new PersonAIResidentData();
        // Resident fields are serialized to bytes and carried inside the base record's
        // DerivedData.
        derivedData.StateManager = m_pStateManager.WriteData().ToByteString();

        if(m_pHome != null) {

            derivedData.HasHome = true;
            derivedData.HomeUniqueInstanceID = m_pHome.UniqueInstanceID;

        } else {

            derivedData.HasHome = false;
        }

        baseData.DerivedData = derivedData.ToByteString();

        return(baseData);
    }

    protected override void ReadData(PersonAIData pBaseData) {

        base.ReadData(pBaseData);

        PersonAIResidentData derivedData = new PersonAIResidentData();
        derivedData.MergeFrom(pBaseData.DerivedData);

        m_pStateManager = new AIStateManager(derivedData.StateManager);
        m_pCurrentAction = m_pStateManager.GetCurrentAction();

        if(derivedData.HasHome) {

            m_iRestoredHomeInstanceID = derivedData.HomeUniqueInstanceID;

            if(m_iRestoredHomeInstanceID != -1) {
           
                m_pHome = (BuildingObject)WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(m_iRestoredHomeInstanceID);

                // If the saved home no longer resolves to an object, the resident destroys itself
                // instead of living homeless.
                if(m_pHome != null) {
                    
                    m_pHome.AddResident(Person,true);

                } else {

                    Person.DestroySelf();
                }
                
                m_iRestoredHomeInstanceID = -1;
            }
        }
    }

    protected override int GetAITypeID() {
        return((int)PersonAIType.Resident);
    }

    protected override bool ShouldSaveActions() {
        return(false);
    }

    protected override bool ShouldSaveLocation() {
        
        return(false);
    }


    

    protected override void OnDestinationReached() {
        
        base.OnDestinationReached();

        // Only an arrival at the final destination sets up the node animation; intermediate
        // arrivals are left to the base.
        if(m_bReachedFinalDestination) {

            HandleFinalDestinationReached(false);
        }
    }

    /// <summary>
    /// A teleport request skips pathing: car and path data are cleared and the current action is
    /// rerun teleporting.
    /// </summary>
    protected override void CreatePathToFinalDestination(bool bTeleport) {

        if(bTeleport) {

            ResetCarAndObjectPathData();
            RunState(true);


        } else {
            
            base.CreatePathToFinalDestination(false);
        }

    }

    /// <summary>
    /// Retries the current action, teleporting if the person was already at the destination.
    /// </summary>
    protected override void OnDestinationUnreachable(bool bWasAtDestination) {
        
        RunState(bWasAtDestination);
    }

    protected override void DestroyImpl() {
        
        // Gives back the outside slot so the count kept by PersonManager is not left holding it.
        if(m_bOutside) {

            PersonManager.Get.MovePersonInside();
        }

        base.DestroyImpl();
    }

    private void HandleFinalDestinationReached(bool bTeleported) {
        
        m_pCurrentAction.NotifyDestinationReached();

        // Flipped objects mirror the direction by swapping axes, for example North faces (0,1)
        // normally but (1,0) when flipped; NorthEast and SouthWest lie on the mirror line and stay
        // the same.
        Direction_2D_Compass_8Way eDirection = m_pFinalDestinationPoint.AnimGraph.Direction;
        Vector2 vFacingDirection = Vector2.zero;
        bool bFlipped = m_pFinalDestinationWalkableObject.Flipped;
        List<string[]> animations;

        switch(eDirection) {

            case Direction_2D_Compass_8Way.North: {vFacingDirection = bFlipped == false ?
                                                       new Vector2(0,1) : new Vector2(1,0); break;}

            case Direction_2D_Compass_8Way.NorthEast: {vFacingDirection = new Vector2(0.707106f,0.707106f); break;}

            case Direction_2D_Compass_8Way.East: {vFacingDirection = bFlipped == false ?
                                                    new Vector2(1,0) : new Vector2(0,1); break;}

            case Direction_2D_Compass_8Way.SouthEast: {vFacingDirection = bFlipped == false ? 
                                                           new Vector2(0.707106f,-0.707106f) : new Vector2(-0.707106f,0.707106f); break;}

            case Direction_2D_Compass_8Way.South: {vFacingDirection = bFlipped == false ?
                                                    new Vector2(0,-1) : new Vector2(-1,0); break;}

            case Direction_2D_Compass_8Way.SouthWest: {vFacingDirection = new Vector2(-0.707106f,-0.707106f); break;}

            case Direction_2D_Compass_8Way.West: {vFacingDirection = bFlipped == false ?
                                                     new Vector2(-1,0) : new Vector2(0,-1); break;}

            case Direction_2D_Compass_8Way.NorthWest: {vFacingDirection = bFlipped == false ?
                                                          new Vector2(-0.707106f,0.707106f) : new Vector2(0.707106f,-0.707106f); break;}
        }


        // A teleported person faces at once and plays only the last set of the traversal; a
        // walking person turns first and plays the full traversal.
        if(bTeleported) {

            Person.SetFacingDirection(vFacingDirection);

            animations = m_pFinalDestinationPoint.AnimGraph.Traverse("Idle",m_pCurrentAction.Node);
            m_strCurrentAction = m_pCurrentAction.Node;
            string[] ary_strLastAnimations = animations[animations.Count - 1];

            QueueAction(new PersonAction_Animate(Person,ary_strLastAnimations));


        } else {

            QueueAction(new PersonAction_Turn(Person,vFacingDirection,Person.FacingDirection,Person.Spec.TurnSpeed));

            animations = m_pFinalDestinationPoint.AnimGraph.Traverse("Idle",m_pCurrentAction.Node);
            m_strCurrentAction = m_pCurrentAction.Node;

            QueueAction(new PersonAction_Animate(Person,animations));
        }

        if(m_bOutside) {
        
            
            // A null last set makes PersonAction_Animate hide the person, so the outside slot is
            // returned here.
            if(animations[animations.Count - 1] == null) {

                PersonManager.Get.MovePersonInside();
                
                m_bOutside = false;
                
            }
        }


        ForcePersonSortingOrderUpdate();
    }

    private void StartNextState(bool bTeleport = false) {

        m_pCurrentAction = m_pStateManager.GetNextAction();

        RunState(bTeleport);
    }

    private void RunState(bool bTeleport = false) {
        
        // A missing specific building or no building offering the node skips straight to the next
        // action, which runs at once in the same call.
        switch(m_pCurrentAction.LocationType) {

            case AIStateManager.LocationType.Home: {

                MoveToStructure(m_pHome,bTeleport);

            } break;

            case AIStateManager.LocationType.Specific: {

                BuildingObject pBuildingObject = (BuildingObject)WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(m_pCurrentAction.LocationInstanceID);

                if(pBuildingObject != null) {

                    MoveToStructure(pBuildingObject,bTeleport);

                } else {

                    StartNextState(bTeleport);
                } 


            } break;

            case AIStateManager.LocationType.Any: {

                List<BuildingObject> lst_pBuildings = WorldObjectOrganizer.Get.GetBuildingsWithAnimationGraph(m_pCurrentAction.Node);

                if(lst_pBuildings != null) {

                    MoveToStructure(lst_pBuildings.GetRandomMember(),bTeleport);
                    
                } else {

                    StartNextState(bTeleport);
                }

                    

            } break;
        }
    }

    private void MoveToStructure(BuildingObject pStructure,bool bTeleport) {

        // Runs through RALREVANEngine's coroutine runner because waiting for an outside slot can
        // span several frames.
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HandleMoveToStructure(pStructure,bTeleport),string.Empty));
    }

    private IEnumerator HandleMoveToStructure(BuildingObject pStructure,bool bTeleport) {

        m_pFinalDestinationWalkableObject = pStructure;

        m_pFinalDestinationPoint = pStructure.GetPointWithAnimation(m_pCurrentAction.Node);

        // With no point offering the node, the action is skipped; first the current node is set to
        // the closest point when missing, so later pathing has a start.
        if(m_pFinalDestinationPoint == null) {

            if(m_pCurrentNode == null && CurrentWalkableObject != null) {

                m_pCurrentNode = CurrentWalkableObject.GetClosestPoint(Person.GridLocation);
            }

            StartNextState(bTeleport);
            yield break;
        }

        // Already standing on the point counts as arrival without moving or asking for an outside
        // slot.
        if(m_pCurrentNode == m_pFinalDestinationPoint) {

            HandleFinalDestinationReached(false);
            yield break;
        }


        if(m_bOutside == false) {

            // Polls once per frame until PersonManager grants an outside slot.
            while(PersonManager.Get.TryMovePersonOutside() == false) {

                yield return(null);
            }

            m_bOutside = true;
        } 

        m_vFinalDestinationLocation = pStructure.GetPointLocation(m_pFinalDestinationPoint.ID.id);        

        // A teleport marks the final destination reached and handles arrival directly instead of
        // waiting for OnDestinationReached.
        if(bTeleport) {
            TeleportPerson(pStructure, m_pFinalDestinationPoint);    
            m_bReachedFinalDestination = true;
            HandleFinalDestinationReached(true);
        }
        else {
            CreatePathToFinalDestination(false);
            TransitionToMoveAnimation(Person.Spec.StandardAnimation);
        }
    }
}

}
