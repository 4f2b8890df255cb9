/*
 * Plain data holders for AI configuration: named states, each with a location type, location,
 * conditions (start and end strings plus a float weight) and actions naming a type and node, plus
 * groups mapping names to arrays of string-to-int dictionaries.
 */
using System;
using System.Collections.Generic;

using RALREVAN.Util;

namespace RALREVAN.WB
{
	public class JSON_AIStates:JSON_Base
	{
		public class AIState_State:JSON_Base
		{
			public string LocationType;
			public string Location;
			public List<AIGraph_Condition> Conditions;
			public List<AIGraph_Action> Actions;
		}
		
		public class AIGraph_Condition:JSON_Base
		{
            public string StartTime;
            public string EndTime;
            public float Weight;
		}
		
		public class AIGraph_Action:JSON_Base
		{
            public string Type;
			public string Node;
            public ScreenString Duration;
            public string EndBuffer;
		}
		
		public Dictionary<string, AIState_State> States;
        public Dictionary<string, Dictionary<string, int>[]> Groups;
    }
}
