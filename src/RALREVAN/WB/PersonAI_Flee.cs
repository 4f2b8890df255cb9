using UnityEngine;

namespace RALREVAN.WB {
    /// <summary>
    /// <see cref="PersonAI"/> encapsulates <see cref="PersonAction"/>s to
    /// collectively achieve an emergent behaviour. This particular
    /// type of AI causes a <see cref="Person"/> to flee from a position.
    /// If there are no further actions to follow, the <see cref="Person"/> will wander. 
    /// </summary>
    public class PersonAI_Flee : PersonAI {

        /// <summary>
        /// Instantiates the AI and queues a flee action away from the given grid location.
        /// </summary>
        /// <param name="pPerson"></param>
        /// <param name="pWalkableObject"></param>
        public PersonAI_Flee(
            Person pPerson,
            WorldObject_Walkable pWalkableObject,
            WorldObjectPedFlowNodeSpec pNode,
            Vector2 vGridLocationToFleeFrom,
            float fDistanceToFlee
            ) : base(pPerson, pWalkableObject, pNode) {

            // Queue the flee action at construction so the person starts running at once.
            // Wandering only begins after this action is gone.
            PersonAction_Flee action = new PersonAction_Flee(this.Person, vGridLocationToFleeFrom, fDistanceToFlee);
            this.QueueAction(action);
        }
        public PersonAI_Flee(Person pPerson, PersonAIData pData) : base(pPerson, pData) {

        }
        /// <summary>
        /// Only a current flee action is changed. If another action or none is current, the call
        /// does nothing.
        /// </summary>
        public void SetParameters(Vector2 vGridLocationToFleeFrom, float fFleeDistance) {
            PersonAction_Flee pActionFlee = this.GetCurrentAction() as PersonAction_Flee;
            if (pActionFlee != null) {
                pActionFlee.SetParameters(vGridLocationToFleeFrom, fFleeDistance);
            }
        }
        /// <summary>
        /// Updates the AI. When no action is left, the person wanders.
        /// </summary>
        /// <param name="fDeltaTime">The time elapsed since the last update call.</param>
        public override void Update(float fDeltaTime) {
            base.Update(fDeltaTime);
            // Run the base update first, then wander only while no action is left, so the flee is
            // never cut short.
            if (GetCurrentAction() != null) {
                return;
            }

            this.Person.WeightedWander();
        }
        public override float GetWalkSpeedMultiplier() {            
            // Fleeing moves at three times the normal walk speed.
            return 3f;
        }
        public override string GetAIText() {
            return "Flee";
        }
        protected override void DestroyImpl() {
            base.DestroyImpl();
            
        }
        protected override int GetAITypeID() {
            return (int)PersonAIType.Flee;
        }
        protected override bool ShouldSaveActions() {
            return true;
        }
        /// <summary>
        /// Left empty, so an unreachable destination triggers no reaction here.
        /// </summary>
        protected override void OnDestinationUnreachable(bool bWasAtDestination) {
            
        }
    }
}
