/*
 * Walks a person from one random destination within 20 of its position to the next, picking a new
 * one on every arrival. The spawning constructor also starts a walking animation, the restoring
 * one only picks a destination.
 */
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.WB {

public class PersonAI_WeightedWander : PersonAI {

    public PersonAI_WeightedWander(Person pPerson,WorldObject_Walkable pWalkableObject,WorldObjectPedFlowNodeSpec pNode)  : base(pPerson,pWalkableObject,pNode) {

        Person.View.PlayAnimationChain(new List<string>(){"Walking_001"},true,true);
        FindRandomDestinationCloseby(MAX_DISTANCE_TO_DESTINATION);
    }

    public PersonAI_WeightedWander(Person pPerson,PersonAIData pData) : base(pPerson,pData) {
        FindRandomDestinationCloseby(MAX_DISTANCE_TO_DESTINATION);	
    }

    public override string GetAIText() {
        return("W.Wander");
    }

    protected override void OnDestinationReached() {
        
        base.OnDestinationReached();
        FindRandomDestinationCloseby(MAX_DISTANCE_TO_DESTINATION);
    }

	/// <summary>
	/// Falls back to a random destination anywhere in the walkable area.
	/// </summary>
	protected override void OnDestinationUnreachable(bool bWasAtDestination) {
        
		WalkableAreaManager.Get.TryGetRandomDestination(out m_vFinalDestinationLocation,out m_pFinalDestinationWalkableObject,out m_pFinalDestinationPoint);
	}

    protected override int GetAITypeID() {
        return((int)PersonAIType.WeightedWander);
    }

    protected override bool ShouldSaveActions() {
        return(false);
    }

	private const float MAX_DISTANCE_TO_DESTINATION = 20;
}

}
