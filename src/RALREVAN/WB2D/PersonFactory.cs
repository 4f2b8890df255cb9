/*
 * Supplies the base person factory with 2D person views, built either from a person or from a
 * person spec.
 */
using UnityEngine;

using RALREVAN.WB;
using RALREVAN.WB2D;

namespace RALREVAN.WB2D
{
	public abstract class PersonFactory : RALREVAN.WB.PersonFactory
	{
		protected PersonFactory()
		{
		}


		public override PersonView	CreatePersonView( Person pPerson )
		{
			return new PersonView_2D( pPerson );
		}

		public override PersonView	CreatePersonView( PersonSpec pPersonSpec )
		{
			return new PersonView_2D( pPersonSpec );
		}
	}
}
