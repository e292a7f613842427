/*
 * Loads a saved game profile from a server over HTTP and pushes each section into the game's
 * static state. A coroutine first asks the server for the base path of a user's profile files and
 * stores it in the shared profURI. Then one request per key fetches "user_<key>.txt" under that
 * path into the shared data dictionary. doLoadMyProfile fetches every key in Profile.keys and
 * restores the full player state, while doLoad fetches six map-related keys of a friend's farm.
 * The static entry points check the shared loading flag, so a second load is not started while one
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Achievements;

public class NetworkProfile : MonoBehaviour
{
	public static NetworkProfile instance;

	public static string ProfServer = "profiles/";

	/// <summary>
	/// Filled by the loaders with one entry per fetched key and cleared at the start of each online
	/// load, so it holds only the latest load.
	/// </summary>
	private static Dictionary<string, string> data = new Dictionary<string, string>();

	/// <summary>
	/// Set true when a load starts and back to false when it ends; loadMyProfile, Load and doLoad
	/// check it.
	/// </summary>
	public static bool loading = false;

	/// <summary>
	/// Empty when the path request failed or the server answered "-"; otherwise it always ends with
	/// '/'.
	/// </summary>
	public static string profURI = string.Empty;

	/// <summary>
	/// doLoad starts loadProfileURI without yielding on it, so it polls this flag to know when
	/// profURI is ready.
	/// </summary>
	private bool uriloaded;
	/// <summary>
	/// Holds the second line of the path reply, when the reply has one.
	/// </summary>
	private string serverMess = string.Empty;

	private void Awake()
	{
		instance = this;
	}

	public IEnumerator loadProfileURI(string pFBID, bool CanCopy)
	{
		uriloaded = false;
		var url = Profile.Server + ProfServer + "?id=" + pFBID + "&mode=PATH" + (!CanCopy ? string.Empty : "&cc=1") + "&rand=" + Clocks.time;
		Game.Log(" prof uri loader = " + url);
		var www = new WWW(url);
		yield return www;
		// The loop keeps waiting until the request is done or reports an error.
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return null;
		}
		if (!string.IsNullOrEmpty(www.error) || www.text == "-")
		{
			profURI = string.Empty;
		}
		else{
			// The reply is split on '\r', giving the path first and an optional message second;
			// for example "a/b\rhi" gives profURI "a/b/" and serverMess "hi".
			var lines = www.text.Split('\r');
			profURI = lines[0];
			// The trailing slash lets fname append "user_..." directly; an empty path stays empty.
			if (profURI.Length > 0 && profURI[profURI.Length -1] != '/') {
				profURI += '/';
			}
			if (lines.Length > 1)
			{
				serverMess = lines[1];
			}
		}
		uriloaded = true;
		Game.Log("profuri setted " + profURI);
	}
	/// <summary>
	/// Example: fname("p/", "items") returns "p/user_items.txt?rand=" followed by the current
	/// Clocks.time.
	/// </summary>
	public string fname(string uri, string file) {
		return uri + "user_" + file + ".txt?rand=" + Clocks.time;
	}

	/// <summary>
	/// Does nothing while another load runs; Awake must have set instance first.
	/// </summary>
	public static void loadMyProfile(Friend pFriend)
	{
		if (!loading)
		{
			instance.StartCoroutine(instance.doLoadMyProfile(pFriend, string.Empty));
		}
	}

	public IEnumerator doLoadMyProfile(Friend pFriend, string pID = "")
	{
		Game.Show = false;
		// pID is used only when no friend is given.
		var fbid = (pFriend != null) ? pFriend.FBid : pID;
		var vURI = string.Empty;
		var cntFail = 0;
		loading = true;
		var loaded = true;
		WWW www = null;
		if (Onliner.isOnline)
		{
			// Yielding on the nested coroutine guarantees profURI is set before it is read.
			yield return StartCoroutine(loadProfileURI(fbid, true));
			vURI = profURI;
			data.Clear();
			// This unbraced if covers the whole foreach, and the else below belongs to it, so an
			// empty path shows the not-connected message.
			if(!string.IsNullOrEmpty (vURI))
			foreach (var key in Profile.keys)
			{
				www = new WWW(fname(vURI,key));
				while(!www.isDone && string.IsNullOrEmpty(www.error))
				{
					yield return null;
				}
				// A missing or empty file still stores an empty string under its key, so the key
				// exists for the restore below; it counts as a failure.
				if (www == null || www.error != null || string.IsNullOrEmpty(www.text))
				{
					cntFail++;
					Debug.Log(key + " not found");
					data.Add(key, string.Empty);
				}
				else
				{
					data.Add(key, www.text);
				}
				if (www.text == string.Empty)
				{
					Debug.Log(key + " empty");
				}
				// The 11th failure stops fetching and skips the restore.
				if (cntFail > 10)
				{
					GUID.instance.message(Language.GetValue("INTERNET"), Language.GetValue("NOT_CONNECTED"), string.Empty, string.Empty);
					loaded = false;
					break;
				}
			}
			else
			{
				GUID.instance.message(Language.GetValue("INTERNET"), Language.GetValue("NOT_CONNECTED"), string.Empty, string.Empty);
				loaded = false;
			}
			if (loaded)
			{
				// Order matters: training stops, entities are destroyed, and the map is cleared
				// before new data arrives. Every key read below except "cq" must have been
				// fetched, or the indexer throws KeyNotFoundException.
				Profile.gameVersion = "0";
				Profile.loaded = false;
				Traning.Stop();
				yield return new WaitForEndOfFrame();
				PlayerEntities.destroyNow();
				yield return null;
				TheMap.clear();
				PlayerEntities.instance.serializedEntities = data["entities"];
				EntityStorage.Serialized = data["store"];
				TheMap.SerializedObjects = data["terrains"];
				Sections.SerializedObjects = data["sections"];
				PlayerItems.instance.serializedItems = data["items"];
				WrapperBase.serializedData = data["FB"];
				Friends.SerializedData = data["Friends"];
				Quests.serializedQuests = data["quests"];
				if (data.ContainsKey("cq"))
				{
					ClickerQuest.UnSerialize(data["cq"]);
				}
				Player.instance.serializedProfile = data["profile"];
				StoryList.serializedData = data["story"];
				FlowersProcessor.serialized = data["flowers"];
				AchievementManager.SerializedData = data["achieves"];
				FestivalManager.serializedData = data["festival"];
				EntityHome.SerializedData = data["home"];
				Language.doLoad(data["lang"]);
				// The unserializers run after all assignments because they read those fields;
				// PlayerItems.Unserialize, for one, reads the serializedItems set above.
				StoryList.unSerialize();
				Player.Unserialize();
				yield return null;
				PlayerItems.Unserialize();
				TheMap.instance.doLoadData(new JSONObject(TheMap.SerializedObjects));
				Sections.instance.loadData();
				AchievementManager.Instance.Deserialize();
				FestivalManager.Current.Deserialize();
				Game.Show = true;
				Entities.loadPlayerEntities(new JSONObject(PlayerEntities.instance.serializedEntities));
				Entities.PostLoader(pFriend);
				Control.Enable();
				Game.doGameLoaded();
			}
		}
		else
		{
			GUID.instance.message(Language.GetValue("INTERNET"), Language.GetValue("NOT_CONNECTED"), string.Empty, string.Empty);
		}
		loading = false;
	}

	public static void Load(Friend pFriend)
	{
		if (!loading)
		{
			instance.StartCoroutine(instance.doLoad(pFriend));
		}
	}

	public IEnumerator doLoad(Friend pFriend)
	{
		if (!loading)
		{
			Game.Show = false;
			string vURI = string.Empty;
			// Saves the player's own profile before replacing the scene with the friend's farm.
			Profile.instance.SaveNow(true, false);
			loading = true;
			var loaded = true;
			WWW www = null;
			if (Onliner.isOnline)
			{
				data.Clear();
				// Only these six sections are fetched for a friend's farm.
				String[] keys = new String[] {"entities","mobs","profile","sections","terrains","store"};

				uriloaded = false;
				// Started without yielding, hence the polling loop on uriloaded.
				StartCoroutine(loadProfileURI(pFriend.FBid, false));
				while(!uriloaded) yield return null;
				vURI = profURI;
				
				// This unbraced if guards the foreach; its else marks the load as failed.
				if(!string.IsNullOrEmpty (vURI))

				foreach (var key in keys)
				{
					var addr = fname(vURI,key);
					www = new WWW(addr);
					yield return www;
					while(!www.isDone && string.IsNullOrEmpty(www.error))
					{
						yield return null;
					}
					// A text shorter than 10 characters counts as failure, and the first failure
					// aborts the whole load.
					if (www == null || string.IsNullOrEmpty(www.text) || www.text.Length < 10)
					{
						Game.Log(key + " empty error:" + www.error + " by address [" + addr + "]");
						GUID.instance.message(Language.GetValue("INTERNET"), Language.GetValue("NOT_CONNECTED") + " ..", string.Empty, string.Empty);
						loaded = false;
						break;
					}
					else
						data.Add(key, www.text);
				} else {
					loaded = false;
				}
				
				if (loaded)
				{
					yield return null;
					// Marks the scene as a friend's farm rather than the player's own.
					Profile.MyFarm = false;
					Profile.curFriend = pFriend;
					PlayerEntities.destroyNow();
					yield return null;
					TheMap.clear();
					PlayerEntities.instance.serializedEntities = data["entities"];
					TheMap.SerializedObjects = data["terrains"];
					Sections.SerializedObjects = data["sections"];
					EntityStorage.Serialized = data["store"];
					// Runs after EntityStorage.Serialized is assigned, so storage launches with
					// the friend's data.
					EntityStorage.instance.launch(false);
					TheMap.instance.doLoadData(new JSONObject(TheMap.SerializedObjects));
					Sections.instance.loadData();
					Game.Show = true;
					Entities.loadPlayerEntities(new JSONObject(PlayerEntities.instance.serializedEntities));
					Entities.PostLoader(pFriend);
					Control.Enable();
					Game.doGameLoaded();
				}
				else
				{
					Game.Show = true;
					GUID.instance.message(Language.GetValue("INTERNET"), Language.GetValue("NOT_CONNECTED") + " ...", string.Empty, string.Empty);
				}
				loading = false;
			}
			else
			{
				Game.Show = true;
				GUID.instance.message(Language.GetValue("INTERNET"), Language.GetValue("NOT_CONNECTED") + " ...", string.Empty, string.Empty);
				loading = false;
			}
		}
	}
}
