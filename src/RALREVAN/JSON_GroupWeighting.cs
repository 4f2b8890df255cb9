/*
 * Two string-keyed maps: one to string values, one to float weights.
 */
using System.Collections.Generic;

namespace RALREVAN {
	public class JSON_GroupWeighting : RALREVAN.Util.JSON_Base {
		public Dictionary<string, string> Groups;
		public Dictionary<string, float> RelativeWeightingOfGroups;
	}
}
