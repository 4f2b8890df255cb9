using UnityEngine;
using RALREVAN;
using WB = RALREVAN.WB;

namespace Game
{
    /// <summary>
    /// The jogger of an interactive decoration: wanders around it, comes back to a point on it
    /// when called or when it needs a resource, and once a resource is consumed feeds for the
    /// tuned feeding time before its reward is ready.
    /// </summary>
    public class PersonAI_Jogger : WB.PersonAI_InteractiveDecoration
    {
        /// <summary>
        /// The moment the current feeding ends; -1 while not feeding.
        /// </summary>
        private int m_iMomentFeedingEnds = -1;

        public PersonAI_Jogger(WB.Person pPerson, WB.WorldObject_Walkable pWalkableObject, WB.WorldObjectPedFlowNodeSpec pNode)
            : base(pPerson, pWalkableObject, pNode)
        {
        }

        public PersonAI_Jogger(WB.Person pPerson, WB.PersonAIData pData)
            : base(pPerson, pData)
        {
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            if (m_eState == State.Handling_ResourceConsumed && m_iMomentFeedingEnds != -1 && TimeManager.Get.HasMomentBeenReached(m_iMomentFeedingEnds))
            {
                m_iMomentFeedingEnds = -1;
                HandleRewardReady();
            }
        }

        /// <summary>
        /// The resource is used up at once; the jogger stays on its spot, faces the feeding
        /// direction and feeds for the tuned time.
        /// </summary>
        public override void Notify_ResourceConsumed()
        {
            m_eState = State.Handling_ResourceConsumed;
            UpdateConsumingFacingDirection();
            Person.View.PlayAnimationChain(new System.Collections.Generic.List<string>() { Person.Spec.StandardAnimation }, true, true);

            m_iMomentFeedingEnds = TimeManager.Get.GetFutureMomentFromNow(JSONData.Get.Tuning_Game.Interactive_Persons.Jogger.TimeToFeed);
        }

        /// <summary>
        /// Home is a free point on the decoration itself, where the jogger takes its seat (freed
        /// again when its reward is claimed).
        /// </summary>
        protected override void GetHomeDestination()
        {
            GetInteractiveDecorationStructure().GetSlotForPerson(Person);
            SetFinalDestinationToPointOnStructure();
        }

        protected override void GetCalledDestinationOnStructure()
        {
            SetFinalDestinationToPointOnStructure();
        }

        protected override void UpdateConsumingFacingDirection()
        {
            Person.SetFacingDirection(new Vector2(-1, -1));
        }

        private void SetFinalDestinationToPointOnStructure()
        {
            m_pFinalDestinationWalkableObject = GetInteractiveDecorationStructure().BuildingObject;
            m_pFinalDestinationPoint = m_pFinalDestinationWalkableObject.GetRandomActivePoint();
            m_vFinalDestinationLocation = m_pFinalDestinationWalkableObject.LocalToWorld(m_pFinalDestinationPoint.GridLocation);
        }
    }
}
