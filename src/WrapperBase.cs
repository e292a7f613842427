using System;
using System.Collections.Generic;
using Facebook.Unity;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;

/// <summary>
/// The social sign-in over Facebook.Unity. myAcc is the signed-in account (null until a login
/// succeeds); the own profile is kept under its id, or under the device id while not signed in.
/// A login with firstLogin set (the start, or a re-login asked by the player) loads that profile.
/// </summary>
public class WrapperBase
{
	public static WrapperBase instance = new WrapperBase();
	public static bool firstLogin = true;
	public static Friend myAcc;

	/// <summary>
	/// True while a purchase is being checked with the store.
	/// </summary>
	public bool checking;

	public static Friend Self
	{
		get { return myAcc ?? new Friend(NativeTools.IMEI); }
	}

	/// <summary>
	/// The saved account ("FB" profile key): restores the account's name and picture.
	/// </summary>
	public static string serializedData
	{
		set
		{
			if (string.IsNullOrEmpty(value) || myAcc == null)
			{
				return;
			}
			var saved = new Friend(new JSONObject(value));
			if (saved.FBid == myAcc.FBid)
			{
				myAcc.Name = saved.Name;
				myAcc.picture = saved.picture;
			}
		}
	}

	public static string Serialize()
	{
		return myAcc == null ? string.Empty : myAcc.Serialize().print();
	}

	public void login()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(login);
			return;
		}
		FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, OnLogin);
	}

	public void reLogin()
	{
		FB.LogOut();
		myAcc = null;
		login();
	}

	private void OnLogin(ILoginResult pResult)
	{
		if (string.IsNullOrEmpty(pResult.Error) && FB.IsLoggedIn)
		{
			myAcc = new Friend(AccessToken.CurrentAccessToken.UserId);
		}
		if (firstLogin)
		{
			firstLogin = false;
			Profile.instance.goHome();
		}
	}

	public bool connectionValid()
	{
		return myAcc != null && FB.IsLoggedIn;
	}

	/// <summary>
	/// Posts to the player's feed; pKind names the post for the statistics.
	/// </summary>
	public void doPost(string pKind, string pMessage, string pPicture, string pLink, string pLinkName, string pCaption, string pDescription)
	{
		if (!connectionValid())
		{
			return;
		}
		FB.FeedShare(string.Empty, ToUri(pLink), pLinkName, pCaption, pMessage + "\n" + pDescription, ToUri(pPicture));
		Statistics.TrackEvent("Social", "Post", pKind, Player.instance.level);
	}

	/// <summary>
	/// Sends the player's experience as the game score.
	/// </summary>
	public void PostScore()
	{
		if (connectionValid())
		{
			FB.API("/me/scores", HttpMethod.POST, null, new Dictionary<string, string> { { "score", Player.instance.experience.ToString() } });
		}
	}

	private static Uri ToUri(string pText)
	{
		Uri uri;
		return Uri.TryCreate(pText, UriKind.Absolute, out uri) ? uri : null;
	}
}
