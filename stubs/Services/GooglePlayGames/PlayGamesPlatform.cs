// Stands in for the Google Play Games plugin's platform: no Play Games service on this machine, so nobody signs in.
using System;
using GooglePlayGames.BasicApi;
using StandIns;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform s_pInstance;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_pInstance == null)
				{
					s_pInstance = new PlayGamesPlatform();
				}
				return s_pInstance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration pConfiguration)
		{
			ServiceLog.Report("GooglePlayGames", "initialize with scopes [" + string.Join(", ", pConfiguration.Scopes) + "]");
		}

		public static PlayGamesPlatform Activate()
		{
			ServiceLog.Report("GooglePlayGames", "activate");
			return Instance;
		}

		public void SignOut()
		{
			ServiceLog.Report("GooglePlayGames", "sign out");
		}

		/// <summary>
		/// Answers that sign-in is required: nobody is signed in, so there is no code.
		/// </summary>
		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
		{
			ServiceLog.Report("GooglePlayGames", "server auth code asked: not signed in");
			callback(CommonStatusCodes.SignInRequired, null);
		}
	}
}
