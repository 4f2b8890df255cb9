using UnityEngine;

namespace RALREVAN.WB {
    /// <summary>
    /// <see cref="PersonAI"/> encapsulates <see cref="PersonAction"/>s to
    /// collectively achieve an emergent behaviour. This particular
    /// type of AI places a grabbed <see cref="Person"/> at a screen position.
    /// </summary>
    public class PersonAI_Grab : PersonAI {
        
        /// <summary>
        /// Instantiates the AI.
        /// </summary>
        /// <param name="pPerson"></param>
        /// <param name="pWalkableObject"></param>

        public PersonAI_Grab(
            Person pPerson,
            WorldObject_Walkable pWalkableObject,
            WorldObjectPedFlowNodeSpec pNode
            ) : base(pPerson, pWalkableObject, pNode) {
        }
        public PersonAI_Grab(Person pPerson, PersonAIData pData) : base(pPerson, pData) {

        }
        public override float GetWalkSpeedMultiplier() {
            // Grabbing keeps the normal walk speed.
            return 1f;
        }
        public override string GetAIText() {
            return "Grab";
        }
        public void SetGrabLocation(Vector2 vScreenPosition) {
            // The screen position becomes a precise grid location, so the person lands exactly
            // under the pointer.
            Person.SetGridLocation(WorldView.Get.GetPreciseGridLocationFromScreenPosition(vScreenPosition), false);
        }
        protected override int GetAITypeID() {
            return (int)PersonAIType.Grab;
        }
        protected override bool ShouldSaveActions() {
            return true;
        }
        /// <summary>
        /// Left empty, so an unreachable destination is ignored.
        /// </summary>
        protected override void OnDestinationUnreachable(bool bWasAtDestination) {
        }
    }
}
