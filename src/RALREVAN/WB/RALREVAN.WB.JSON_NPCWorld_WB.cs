/*
 * Holds one NPC world read from JSON: a file path string, a world-name text key and an integer
 * WorldXp.
 */
using UnityEngine;
using SimpleJSON;
using RALREVAN.Util;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;

namespace RALREVAN.WB
{
	//====================================================================================================================
	//====================================================================================================================
	public class JSON_NPCWorld_WB : JSON_BaseSimple
	{
		public string FilePath;
		public string TextKey_WorldName;
		public int WorldXp;

		//--------------------------------
		public override void Deserialize(JSONNode pNode)
		{
			FilePath = pNode["FilePath"];
			TextKey_WorldName = pNode["TextKey_WorldName"];
			// SimpleJSON's AsInt gives 0 when the value is missing or is not a number.
			WorldXp = pNode["WorldXp"].AsInt;
		}
	} // JSON_NPCWorld_WB
} // RALREVAN.WB
