// Stand-in for the Facebook SDK's access token (Facebook.Unity.AccessToken): set by FB's login to a
// local user whose id comes from the setting FARM_USER_ID (default "local-player").
using System;

namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }
		public string TokenString { get; private set; }

		internal AccessToken()
		{
			string userId = Environment.GetEnvironmentVariable("FARM_USER_ID");
			UserId = string.IsNullOrEmpty(userId) ? "local-player" : userId;
			TokenString = "local-" + UserId;
		}

		public override string ToString()
		{
			return TokenString;
		}
	}
}
