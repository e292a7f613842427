using System;
using UnityEngine;

/// <summary>
/// Starts the game: loads the tables and signs in, which loads the own profile; doGameLoaded
/// finishes a farm load (own or a friend's) and tells the listeners.
/// </summary>
public class Game : MonoBehaviour
{
	public static Game instance;
	public static bool Show;
	public static string platform = "android";
	/// <summary>
	/// Jobs with less time left than this (seconds) finish for free.
	/// </summary>
	public static long freeSpeedUpTime = 300;
	public static event Action gameLoaded;

	public GameObject fencePrefab;

	public static string storePlace
	{
		get { return CurrentBundle.identifier; }
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		QuestTable.Load();
		ShopTable.Load();
		WrapperBase.instance.login();
	}

	public static void Log(object pMessage)
	{
		Debug.Log(Convert.ToString(pMessage));
	}

	public static void doGameLoaded()
	{
		if (Profile.MyFarm)
		{
			EntityStorage.instance.launch(false);
			Quests.Unserialize();
			Profile.loaded = true;
			FarmMobs.ReGenerate();
			if (Traning.Active)
			{
				Traning.Resume();
			}
			else
			{
				GUID.instance.facedQList.init();
			}
			GUID.instance.showDailyBonusWindow();
		}
		if (gameLoaded != null)
		{
			gameLoaded();
		}
	}
}
