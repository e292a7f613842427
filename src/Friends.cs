using System;
using System.Collections.Generic;

/// <summary>
/// The friends list and the stage of the social tasks, kept in the "Friends" profile key as
/// {"stage":n,"list":[friend...]}. James is the game's own farmer, listed among the friends.
/// </summary>
public class Friends
{
	public static Friends instance = new Friends();
	public static string James = "James";
	public static int questStage;
	public static Comparison<Friend> compByLvl = (a, b) => b.level.CompareTo(a.level);

	public Dictionary<string, Friend> friends = new Dictionary<string, Friend>();

	public static string SerializedData
	{
		set
		{
			instance.friends.Clear();
			questStage = 0;
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			JSONObject data = new JSONObject(value);
			if (data.HasField("stage"))
			{
				questStage = (int)data.GetField("stage").n;
			}
			if (data.HasField("list"))
			{
				foreach (JSONObject item in data.GetField("list").list)
				{
					Friend friend = new Friend(item);
					instance.friends[friend.FBid] = friend;
				}
			}
		}
	}

	public string Serialize()
	{
		JSONObject list = new JSONObject(JSONObject.Type.ARRAY);
		foreach (Friend friend in friends.Values)
		{
			list.Add(friend.Serialize());
		}
		JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
		data.AddField("stage", questStage);
		data.AddField("list", list);
		return data.print();
	}

	/// <summary>
	/// Friends who are real players, James left out.
	/// </summary>
	public int countReal()
	{
		return friends.ContainsKey(James) ? friends.Count - 1 : friends.Count;
	}

	public void showQuestWindow()
	{
		UIManager.Instance.OpenWindow<UISuperFriendly>();
	}

	/// <summary>
	/// Social task n (done in order): 1 is signing in, each later one one more real friend. A done
	/// task gives n rubies; an undone one leads to the sign-in or the invitation.
	/// </summary>
	public void FBButtonPressed(int pStage)
	{
		if (pStage != questStage + 1)
		{
			return;
		}
		if (!WrapperBase.instance.connectionValid())
		{
			WrapperBase.instance.login();
			return;
		}
		if (countReal() < pStage - 1)
		{
			GUID.instance.ShowInviteFriends();
			return;
		}
		questStage = pStage;
		PlayerItems.AddItem(PlayerItems.rubyName, pStage, EntityStorage.instance.gameObject, false, false);
		UISuperFriendly.instance.Init();
	}
}
