/*
 * Describes build version data: a timestamp plus a string-to-string SaveGame map, nested under
 * VersionNumbers.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace RALREVAN {
	public class JSON_BuildVersion : RALREVAN.Util.JSON_Base {

		public JSON_VersionNumbers VersionNumbers;

		public class JSON_VersionNumbers : RALREVAN.Util.JSON_Base {
			public string Timestamp;
			public Dictionary<string, string> SaveGame;
		}
	}
}
