/*
 * Three strings naming a server's branch, instance and format.
 */
using SimpleJSON;

namespace RALREVAN {
	public class JSON_Server : RALREVAN.Util.JSON_Base {
		public string ServerBranch;
		public string ServerInstance;
		public string ServerFormat;
	}
}
