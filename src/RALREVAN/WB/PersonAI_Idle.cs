/*
 * Idle person behaviour: supplies its display label and type ID to the PersonAI base, answers true
 * when asked to save actions, and does nothing when a destination proves unreachable.
 */
using UnityEngine;

namespace RALREVAN.WB
{
	public class PersonAI_Idle : PersonAI
	{
		public PersonAI_Idle(Person pPerson, WorldObject_Walkable pWalkableObject, WorldObjectPedFlowNodeSpec pNode) : base(pPerson, pWalkableObject, pNode)
		{
		}

		public PersonAI_Idle(Person pPerson, PersonAIData pData) : base(pPerson, pData)
		{
		}

		public override string GetAIText()
		{
			return "Idle";
		}

		protected override int GetAITypeID()
		{
			return (int)PersonAIType.Idle;
		}

		protected override bool ShouldSaveActions()
		{
			return true;
		}

		/// <summary>
		/// The body is empty, so reaching or missing a destination causes no reaction in this
		/// behaviour.
		/// </summary>
		protected override void OnDestinationUnreachable(bool bWasAtDestination)
		{
		}
	}
}
