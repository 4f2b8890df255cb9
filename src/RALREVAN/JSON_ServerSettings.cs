/*
 * A file-versioning flag plus server configs keyed by string, each holding a URL, asset URL and
 * feature set.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace RALREVAN {

	public class JSON_ServerSettings : RALREVAN.Util.JSON_Base {

		public bool UseFileVersioning;
		public Dictionary<string, JSON_ServerConfig> Servers;

		public class JSON_ServerConfig {
			public string URL;
			public string URL_Assets;
			public string FeatureSet;
		}
	}
}
