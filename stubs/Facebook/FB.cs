// Stand-in for the Facebook SDK (Facebook.Unity.FB): initialises and logs in at once as the local
// user (see AccessToken); posts, app requests and Graph calls are logged, as no Facebook is reached.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST }

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		/// <summary>
		/// The permissions list is ignored here, while the real SDK asks the user to grant those
		/// permissions.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			AccessToken.CurrentAccessToken = new AccessToken();
			Debug.Log("FB: logged in as " + AccessToken.CurrentAccessToken.UserId);
			if (callback != null)
				callback(new Result(null));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture)
		{
			Debug.Log("FB: feed post " + linkName + " " + link + ": " + linkDescription);
		}

		public static void AppRequest(string message, string title = "")
		{
			Debug.Log("FB: app request " + title + ": " + message);
		}

		/// <summary>
		/// formData is dropped, and a given callback always gets an error result instead of a Graph
		/// reply.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IResult> callback, IDictionary<string, string> formData)
		{
			Debug.Log("FB: " + method + " " + query + " (no Graph here)");
			if (callback != null)
				callback(new Result("no Graph API here"));
		}
	}
}
