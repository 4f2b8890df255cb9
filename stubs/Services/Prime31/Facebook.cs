// Stands in for Prime31's Facebook plugin: no Facebook app on this machine, so login and dialogs fail and graph requests answer not logged in.
using System;
using System.Collections.Generic;
using StandIns;

namespace Prime31
{
	public enum HTTPVerb
	{
		GET,
	}

	public class P31Error
	{
	}

	public class FacebookGameRequestContent
	{
		public string message;
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<Dictionary<string, object>> gameDialogSucceededEvent;
		public static event Action<P31Error> gameDialogFailedEvent;

		internal static void RaiseLoginFailed(P31Error pError) { if (loginFailedEvent != null) loginFailedEvent(pError); }
		internal static void RaiseGameDialogFailed(P31Error pError) { if (gameDialogFailedEvent != null) gameDialogFailedEvent(pError); }
	}

	public static class FacebookAndroid
	{
		public static void init(bool printDebug)
		{
			ServiceLog.Report("Facebook", "init");
		}

		public static bool isSessionValid()
		{
			// Always false here, while the plugin reports whether a Facebook session is open;
			// nothing in FacebookManager raises sessionOpenedEvent, so callers never see a login
			// succeed.
			return false;
		}

		public static string getAccessToken()
		{
			return null;
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			ServiceLog.Report("Facebook", "login asking for " + string.Join(", ", permissions) + ": no Facebook app");
			P31Device.Answer(() => FacebookManager.RaiseLoginFailed(new P31Error()));
		}

		public static void logout()
		{
			ServiceLog.Report("Facebook", "logout");
		}

		public static void showGameRequestDialog(FacebookGameRequestContent content)
		{
			ServiceLog.Report("Facebook", "game request dialog \"" + content.message + "\": no Facebook app");
			P31Device.Answer(() => FacebookManager.RaiseGameDialogFailed(new P31Error()));
		}
	}

	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		/// <summary>
		/// Answers with an error: nobody is logged in.
		/// </summary>
		public void graphRequest(string graphPath, HTTPVerb httpMethod, Action<string, object> completionHandler)
		{
			ServiceLog.Report("Facebook", httpMethod + " " + graphPath + ": not logged in");
			P31Device.Answer(() => completionHandler("Not logged in to Facebook", null));
		}
	}
}
