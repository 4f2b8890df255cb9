/*
 * Holds two integers: a save version and an upgrade version number.
 */
using SimpleJSON;

namespace RALREVAN {
	public class JSON_SaveGame : RALREVAN.Util.JSON_Base {
		public int VersionNumber;
		public int UpgradeVersionNumber;
	}
}
