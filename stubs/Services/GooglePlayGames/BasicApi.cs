// Stands in for the Google Play Games plugin's basic API: the client configuration and the status codes.
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
		SignInRequired,
	}

	public class PlayGamesClientConfiguration
	{
		public readonly string[] Scopes;

		private PlayGamesClientConfiguration(List<string> lst_strScopes)
		{
			Scopes = lst_strScopes.ToArray();
		}

		public class Builder
		{
			private readonly List<string> m_lst_strScopes = new List<string>();

			public Builder AddOauthScope(string strScope)
			{
				m_lst_strScopes.Add(strScope);
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(m_lst_strScopes);
			}
		}
	}
}
