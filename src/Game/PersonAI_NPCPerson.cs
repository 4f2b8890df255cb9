/*
 * Drives a tutorial NPC pedestrian through a simple lifecycle. The first constructor paths the
 * person to a given pedestrian flow point, starts its move animation and marks it clickable.
 * HandleDismissed re-targets the person to a tuning-defined point and sets a flag. That flag
 * decides what OnDestinationReached does: remove the person and clear the tutorial's NPC
 * reference, or turn and play an idle animation. A click skips the rest of the walk by dropping
 * queued actions and running the arrival logic at once.
 */
using UnityEngine;
using RALREVAN;
using WB = RALREVAN.WB;
using WB2D = RALREVAN.WB2D;

namespace Game
{
    //NOTE: this is for NPC people
    public class PersonAI_NPCPerson : WB.PersonAI
    {
        /// <summary>
        /// Set only by HandleDismissed; when false, arriving means turn and animate in place
        /// instead of being removed. The restore constructor leaves it at its default of false.
        /// </summary>
        private bool m_bDestroyAtDestination;
        
        public PersonAI_NPCPerson(WB.Person pPerson, WB.WorldObject_Walkable pWalkableObject, WB.WorldObjectPedFlowNodeSpec pNode, WB.WorldObject_Walkable pDestinationWalkable, WB.WorldObjectPedFlowNodeSpec pDestinationNode)
            : base(pPerson, pWalkableObject, pNode)
        {
            // The destination node is cast to a flow point, and its grid location is then turned
            // into world space through the destination walkable's LocalToWorld, so the pathfinder
            // gets a world position rather than a local grid cell.
            m_pFinalDestinationPoint = pDestinationNode as WB.WorldObjectPedFlowPointSpec;
            m_pFinalDestinationWalkableObject = pDestinationWalkable;
            m_vFinalDestinationLocation = m_pFinalDestinationWalkableObject.LocalToWorld(m_pFinalDestinationPoint.GridLocation);
            FindPedestrianPathToDestination(m_vFinalDestinationLocation);
            
			//start by transitioning to their "moving" animation
            TransitionToMoveAnimation(Person.Spec.StandardAnimation);
            (Person as Person_NPCPerson).ReadyForClick = true;
        }

        /// <summary>
        /// Restore path from saved AI data: no path, animation or click flag is set here, and
        /// queued actions are not saved (see ShouldSaveActions).
        /// </summary>
        public PersonAI_NPCPerson(WB.Person pPerson, WB.PersonAIData pData)
            : base(pPerson, pData)
        {

        }

        public override string GetAIText()
        {
            return "NPC Person";
        }

        public void HandleDismissed()
        {
            JSON_Tuning_Game.Tuning_Tutorial.Tuning_Tutorial_NPCPerson pTuningData = JSONData.Get.Tuning_Game.Tutorial.NPCPerson;
            // Tuning stores the dismissed destination as a two-element array read as x then y. It
            // is looked up as the walkable whose footprint covers that grid cell.
            RALREVAN.Vector2i pDestinationGridLoc = new RALREVAN.Vector2i(pTuningData.DismissedDestination[0], pTuningData.DismissedDestination[1]);
            WB.WorldObject_Walkable pDestinationObject = WB2D.WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(pDestinationGridLoc) as WB.WorldObject_Walkable;
            // The tuning names the node as text, which is parsed into the RoadPedPoint enum and
            // passed to GetActivePoint as an int.
            int iDestinationNodeVal = (int)System.Enum.Parse(typeof(WB.RoadPedPoint), pTuningData.DismissedDestinationNode);
            WB.WorldObjectPedFlowPointSpec pDestinationPoint = pDestinationObject.GetActivePoint(iDestinationNodeVal);

            m_pFinalDestinationWalkableObject = pDestinationObject;
            m_pFinalDestinationPoint = pDestinationPoint;
            m_vFinalDestinationLocation = m_pFinalDestinationWalkableObject.LocalToWorld(m_pFinalDestinationPoint.GridLocation);
            FindPedestrianPathToDestination(m_vFinalDestinationLocation);
			//start by transitioning to their "moving" animation
            TransitionToMoveAnimation(Person.Spec.StandardAnimation);
            // Set after the new path is found, so the next arrival removes the person instead of
            // idling.
            m_bDestroyAtDestination = true;
        }

        public override bool HandleClicked()
        {
            // Dropping the remaining queued actions before calling the arrival handler makes a
            // click jump straight to the arrival result. Before dismissal that is the turn and
            // animate; after dismissal it is immediate removal.
            DestroyQueuedActions();
            OnDestinationReached();
            return true;
        }

        protected override void OnDestinationReached()
        {
            if (m_bDestroyAtDestination)
            {
                PersonManager.Get.AddPersonToDestroyList(Person);
                // Clears the tutorial's reference so it no longer points at a person queued for
                // destruction.
                TutorialManager.Get.SetNPCPerson(null);
            }
            else
            {
                // The target facing (-0.707106, -0.707106) is a unit-length diagonal with both
                // components negative. The turn is queued before the animation, so the person
                // faces that way first.
                QueueAction(new WB.PersonAction_Turn(Person, new Vector2(-0.707106f, -0.707106f), Person.FacingDirection, Person.Spec.TurnSpeed));
                QueueAction(new WB.PersonAction_Animate(Person, JSONData.Get.Tuning_Game.Tutorial.NPCPerson.DestinationAnimation));
            }
        }
        
        /// <summary>
        /// Left empty, so an unreachable destination triggers no reaction from this AI.
        /// </summary>
        protected override void OnDestinationUnreachable(bool bWasAtDestination)
        {

        }

        protected override int GetAITypeID()
        {
            return 3;
        }

        protected override bool ShouldSaveActions()
        {
            return false;
        }
    }
}
