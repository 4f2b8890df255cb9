/*
 * Game-specific person spec that reads a person type and an optional placing cost from the spec's
 * string property dictionary when it is constructed.
 */
using System.Collections.Generic;

using RALREVAN;
using RALREVAN.WB;

namespace Game
{
	public class PersonSpec_Game : PersonSpec
	{
		private PersonType m_ePersonType;
		private ResourceCollection m_pPlacingCost;
		public PersonSpec_Game(Dictionary<string, string> properties)
			: base(properties)
		{
			m_ePersonType = Extensions_PropertiesDictionary.GetPersonType(properties, "Type");
			// Placing Cost is read as optional, so a spec without that key still constructs.
			m_pPlacingCost = RALREVAN.Extensions_PropertiesDictionary.GetResourceCollection_Optional(properties, "Placing Cost", true);
		}

		public PersonType PersonType
		{
			get { return m_ePersonType; }
		}

		public ResourceCollection PlacingCost
		{
			get { return m_pPlacingCost; }
		}
	}
}
