using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Achievements;
using Mimenia.SDK.Networking;

/// <summary>
/// The player's profile: one text per key, gathered from each holder's Serialize and stored on the
/// server (profiles/?id=..&amp;mode=SAVE, one form field per key) and in PlayerPrefs
/// ("user_&lt;key&gt;"), as ServerConfig says. NetworkProfile reads the same keys back.
/// </summary>
public class Profile
{
	public static Profile instance = new Profile();
	public static string[] keys = { "entities", "store", "terrains", "sections", "items", "FB", "Friends", "quests", "profile", "story", "flowers", "achieves", "festival", "home", "lang", "mobs", "cq" };
	public static bool loaded;
	public static bool MyFarm = true;
	public static Friend curFriend;
	public static string gameVersion = "0";

	public static string Server
	{
		get { return ServerConfig.uServer; }
	}

	/// <summary>
	/// Remembers a bought product (kept in PlayerPrefs "buys", one sku per line).
	/// </summary>
	public static void addBuy(string pSku)
	{
		PlayerPrefs.SetString("buys", PlayerPrefs.GetString("buys") + pSku + "\n");
	}

	public static bool wasBought(string pSku)
	{
		return PlayerPrefs.GetString("buys").Contains(pSku + "\n");
	}

	/// <summary>
	/// Saves the own farm; pRebuild serializes every holder afresh instead of its cached text,
	/// pLocalOnly skips the server.
	/// </summary>
	public void SaveNow(bool pRebuild, bool pLocalOnly)
	{
		if (!loaded || !MyFarm)
		{
			return;
		}
		var data = new Dictionary<string, string>();
		data["entities"] = PlayerEntities.Serialize();
		data["store"] = EntityStorage.instance.Serialize().print();
		data["terrains"] = TheMap.instance.Serialize(pRebuild);
		data["sections"] = Sections.instance.Serialize(pRebuild);
		data["items"] = PlayerItems.Serialize();
		data["FB"] = WrapperBase.Serialize();
		data["Friends"] = Friends.instance.Serialize();
		data["quests"] = Quests.Serialize(pRebuild);
		data["profile"] = Player.Serialize();
		data["story"] = StoryList.serialize(pRebuild);
		data["flowers"] = FlowersProcessor.serialized;
		data["achieves"] = AchievementManager.Instance.Serialize();
		data["festival"] = FestivalManager.Current.Serialize();
		data["home"] = EntityHome.Instance != null ? EntityHome.Instance.Serialize().print() : EntityHome.SerializedData;
		data["lang"] = Language.CurrentLanguage.ToString();
		data["mobs"] = FarmMobs.Serialize();
		data["cq"] = ClickerQuest.Serialize();

		var form = new WWWForm();
		foreach (KeyValuePair<string, string> pair in data)
		{
			if (ServerConfig.storeLocalProfile)
			{
				PlayerPrefs.SetString("user_" + pair.Key, pair.Value);
			}
			form.AddField(pair.Key, pair.Value ?? string.Empty);
		}
		if (ServerConfig.storeProfileOnServer && !pLocalOnly)
		{
			new WWW(Server + NetworkProfile.ProfServer + "?id=" + WrapperBase.Self.FBid + "&mode=SAVE", form);
		}
	}

	/// <summary>
	/// Leaves a friend's farm and loads the own one again.
	/// </summary>
	public void goHome()
	{
		MyFarm = true;
		curFriend = null;
		NetworkProfile.loadMyProfile(WrapperBase.Self);
	}
}
