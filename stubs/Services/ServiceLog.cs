// Shared by the service stand-ins: writes one console line for each call a service receives.
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
	internal static class ServiceLog
	{
		internal static void Report(string strService, string strText)
		{
			UnityEngine.Debug.Log("[" + strService + "] " + strText);
		}

		internal static string Payload(IDictionary<string, string> dct_Data)
		{
			if (dct_Data == null || dct_Data.Count == 0)
			{
				return string.Empty;
			}
			return " {" + string.Join(", ", dct_Data.Select(kvp => kvp.Key + "=" + kvp.Value)) + "}";
		}
	}
}
