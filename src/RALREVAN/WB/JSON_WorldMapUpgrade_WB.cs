/*
 * Reads the "WorldMapUpgrades" object of a JSON node into a string-keyed dictionary of nested
 * JSON_MapChanges entries, each holding a CSV file name.
 */
using System.Collections.Generic;
using RALREVAN.Util;
using SimpleJSON;

namespace RALREVAN.WB
{
	public class JSON_WorldMapUpgrade_WB : JSON_BaseSimple
	{		
		public Dictionary<string,JSON_MapChanges> WorldMapUpgrades;
		public JSON_WorldMapUpgrade_WB () {}
	
		public override void Deserialize( JSONNode pNode ) {
			// Assigns a new dictionary instead of merging, so a second Deserialize call keeps only
			// that node's upgrades.
			WorldMapUpgrades = pNode.GetStringToObjectDictionary<JSON_MapChanges>( "WorldMapUpgrades" );
		}
		
		public class JSON_MapChanges : JSON_BaseSimple
		{
			public string CSVFile;
			public JSON_MapChanges() { }
			
			public override void Deserialize( JSONNode pNode ) {
				CSVFile = pNode.GetString( "CSVFile" );
			}
		}
	}
}
