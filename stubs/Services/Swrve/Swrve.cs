// Stands in for the Swrve analytics SDK: named events are written to the console, nothing is sent.
using System.Collections.Generic;
using StandIns;

public class SwrveComponent
{
	private static SwrveComponent s_pInstance;

	public readonly SwrveSDK SDK = new SwrveSDK();

	public static SwrveComponent Instance
	{
		get
		{
			if (s_pInstance == null)
			{
				s_pInstance = new SwrveComponent();
			}
			return s_pInstance;
		}
	}
}

public class SwrveSDK
{
	public void NamedEvent(string name, Dictionary<string, string> payload)
	{
		ServiceLog.Report("Swrve", "event " + name + ServiceLog.Payload(payload));
	}
}

namespace Swrve.Messaging
{
	public class SwrveMessage
	{
	}

	public class SwrveMessageFormat
	{
	}
}

namespace Swrve.REST
{
	public class RESTResponse
	{
	}
}
