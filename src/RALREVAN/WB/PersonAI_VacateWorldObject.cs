/*
 * AI that has a person leave a walkable world object. It reuses the base constructors and marks
 * its actions to be saved.
 */
using RALREVAN.Util;

namespace RALREVAN.WB {
	public class PersonAI_VacateWorldObject : PersonAI {

		public PersonAI_VacateWorldObject( Person pPerson, WorldObject_Walkable pWalkableObject, WorldObjectPedFlowNodeSpec pNode ) : base( pPerson, pWalkableObject, pNode ) {
		}



		public PersonAI_VacateWorldObject( Person pPerson, PersonAIData pData ) : base (pPerson, pData) {
		}



		public override string GetAIText() {
			return "Vacate WO";
		}



		/// <summary>
		/// An unreachable destination is handled the same way as arrival.
		/// </summary>
		protected override void OnDestinationUnreachable( bool bWasAtDestination ) {
			OnDestinationReached();
		}



		protected override int GetAITypeID() {
			return (int)PersonAIType.VacateWorldObject;
		}



		protected override bool ShouldSaveActions() {
			return true;
		}
	}
}
