/*
 * Keeps the scene's entity prefabs on a singleton set in Awake and answers static queries over
 * them: which items can be produced, which prefabs make an item, which craft state makes it, and
 * which prefab a saved asset name refers to. Profile loading runs loadPlayerEntities, which
 * instantiates each saved entry through LoadEntity. A "del" entry instead picks the old base
 * profile that best matches the deleted IDs and loads that. Results of canMake and of name lookups
 * are cached in static fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Entities management
/// </summary>
public class Entities : MonoBehaviour
{
	[Tooltip("Список префабов сущностей")]public EntityBase[] prefabs;
	[Tooltip("Список старых профилей для совместимости")]public TextAsset[] OldBaseEntities;

	public static Entities instance { get; private set; }
	/// <summary>
	/// Cache from asset name to prefab index; it is never cleared, so it relies on the prefabs
	/// array keeping its order.
	/// </summary>
	private static Dictionary<string, int> prefNames = new Dictionary<string, int>();
	/// <summary>
	/// Used as a set of item names (values are always 1) that canMake and getNewProduction share.
	/// </summary>
	private static Dictionary<string, int> userItems = new Dictionary<string, int>();
	/// <summary>
	/// Level that userItems currently holds canMake's result for.
	/// </summary>
	private static int lastLevel = 0;
	private static long tm;
	/// <summary>
	/// A tick is 100 ns, so one unit here is 10 ms.
	/// </summary>
	private static long delta { get { return DateTime.Now.Ticks / 100000L - tm; } }

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Get list of items can be produced
	/// </summary>
	public static string[] canMake(int pMaxLevel = 999)
	{
		if (pMaxLevel == 999)
		{
			// The default means one level above the player's, e.g. level 5 lists what level 6 can
			// make.
			pMaxLevel = Player.instance.level + 1;
		}
		// не пересчитывать
		if (pMaxLevel == lastLevel && userItems.Count > 0)
		{
			return new List<string>(userItems.Keys).ToArray();
		}

		userItems.Clear();

		for (int i = instance.prefabs.Length - 1; i >= 0; --i)
		{
			EntityBase e = instance.prefabs[i];
			if (e == null)
			{
				Debug.LogError("NULL PREFAB " + i);
				continue;
			}
			string[] prod = e.getMyProduction(pMaxLevel);
			foreach (string pr in prod)
			{
				if (!string.IsNullOrEmpty(pr))
				{
					userItems[pr] = 1;
				}
			}
		}
		lastLevel = pMaxLevel;
		return new List<string>(userItems.Keys).ToArray();
	}

	/// <summary>
	/// Get new items for level
	/// </summary>
	public static string[] getNewProduction(int pLevel)
	{
		// Resetting lastLevel makes the next canMake rebuild, because this call overwrites
		// userItems with a different set.
		lastLevel = 0;
		userItems.Clear();
		foreach (EntityBase e in instance.prefabs)
		{
			if (e != null && e.WhoAmI != EntityTypes.FRUIT)
			{
				string[] prod = e.getNewProduction(pLevel);
				foreach (string pr in prod)
				{
					if (!string.IsNullOrEmpty(pr))
					{
						userItems[pr] = 1;
					}
				}
			}
		}
		return new List<string>(userItems.Keys).ToArray();
	}

	/// <summary>
	/// Get list of items can be produced
	/// </summary>
	public static List<EntityBase> getWaysToMake(string itemName)
	{
		List<EntityBase> outp = new List<EntityBase>();
		foreach (EntityBase e in instance.prefabs)
		{
			if (e != null)
			{
				// A prefab is added once for each matching entry in its production list.
				string[] prod = e.getMyProduction(999, true);
				foreach (string pr in prod)
				{
					if (pr == itemName)
					{
						outp.Add(e);
					}
				}
			}
		}
		return outp;
	}

	/// <summary>
    /// Get machine state for recipe
	/// </summary>
	public static EntityStateType getCraftState(string itemName)
	{
		foreach (EntityBase e in instance.prefabs)
		{
			if (e != null)
			{
				// The first prefab in array order that knows a state for the item wins.
				EntityStateType state = e.getCraftState(itemName);
				if (state != null)
				{
					return state;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Get entity prefab
	/// </summary>
	public static EntityBase GetEntityPrefab(string prefabName)
	{
		if (prefNames.ContainsKey(prefabName))
		{
			return instance.prefabs[prefNames[prefabName]];
		}
		int i;
		// Searching from the end means the last prefab with a given name wins; after that, decor
		// prefabs are matched by the name of any of their states. Misses are not cached and rescan
		// on every call.
		for (i = instance.prefabs.Length - 1; i >= 0; --i)
		{
			if (instance.prefabs[i] != null && instance.prefabs[i].name == prefabName)
			{
				prefNames.Add(prefabName, i);
				return instance.prefabs[i];
			}
		}

		EntityDecor decor = null;
		for (i = instance.prefabs.Length - 1; i >= 0; --i)
		{
			decor = instance.prefabs[i] as EntityDecor;
			if (decor != null)
			{
				foreach (var v in decor.states)
				{
					if (v.name == prefabName)
					{
						prefNames.Add(prefabName, i);
						return instance.prefabs[i];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Clear unnecessary profile items
	/// </summary>
	private static void parseOldProfile(string pData)
	{
        string[] delIDS = pData.Split(',');
		//выбирает из пришедшей строки удаленные объекты и удаляет их из сравнительного объекта
		if (delIDS == null || delIDS.Length < 1)
		{
			loadPlayerEntities(new JSONObject(instance.OldBaseEntities[0].text));
		}
		//если несколько
		else
		{
			int resLen = 0;
			JSONObject res = prepare(instance.OldBaseEntities[0].text, delIDS, out resLen);
			// The strict comparison keeps the earliest profile on ties, e.g. match counts of 2, 3
			// and 3 load the second profile.
			for (int x = 1; x < instance.OldBaseEntities.Length; x++)
			{
				//проверим количество совпадений
				int len = 0;
				JSONObject candidate = prepare(instance.OldBaseEntities[x].text, delIDS, out len);
				if (len > resLen)
				{
					resLen = len;
					res = candidate;
				}
			}
			loadPlayerEntities(res);
		}		
	}

	//удаление 
	private static JSONObject prepare(string pData, string[] delIDS, out int delCount)
	{
		delCount = 0;
		JSONObject pre = new JSONObject(pData);
		JSONObject res = new JSONObject(JSONObject.Type.ARRAY);
		foreach (JSONObject obj in pre.list)
		{
			string assetData = obj.GetField("asset", null).str;
			bool deleted = false;
			if (obj.HasField("ID"))
			{
				string currentId = obj.GetField("ID", null).str;
				foreach (string id in delIDS)
				{
					if (id == currentId)
					{
						delCount++;
						deleted = true;
						break;
					}
				}
				// Entries without an ID are dropped. The rest are kept when "deleted" and "has
				// mine in the asset name" agree, e.g. a deleted mine or an undeleted house stays,
				// and a deleted house or an undeleted mine goes.
				if ((!deleted && !assetData.Contains("mine")) || (deleted && assetData.Contains("mine")))
				{
					res.Add(obj);
				}
			}

		}

		return res;
	}

	/// <summary>
	/// Clone entity
	/// </summary>
	public static EntityBase LoadEntity(JSONObject entityData, bool onlyDefault = false)
	{
		string prefabType = entityData.GetField("asset", null).str;

		// metka for delete entity
		if (prefabType == "del")
		{
			parseOldProfile(entityData.GetStringField("ids"));
			return null;
		}

		EntityBase prefab = GetEntityPrefab(prefabType);
		if (prefab == null)
		{
			Debug.LogError("prefab " + prefabType + " not found!");
			return null;
		}
		EntityBase ent = Instantiate(prefab);
		// Removing "(Clone)" keeps the instance name equal to the prefab name, and DestroyEntity
		// later reports that name to ItemDeletedEvent.
		ent.name = ent.name.Replace("(Clone)", string.Empty);
		try
		{
			ent.LoadParameters(entityData);
		}
		catch (Exception e)
		{
			// A failed LoadParameters is only logged; the partly loaded entity is still returned.
			Debug.LogError("Error loading entity " + ent.name + " : " + e.Message);
		}

		return ent;
	}

	/// <summary>
	/// Restore entities from Profile
	/// </summary>
	public static void loadPlayerEntities(JSONObject serializedEntities)
	{
		foreach (JSONObject entityData in serializedEntities.list)
		{
			// Null entries and entities that fail to load are skipped.
			if (entityData != null)
			{
				EntityBase ent = LoadEntity(entityData);
				if (ent != null && ent.mapObject != null)
				{
					ent.mapObject.normalize();
					ent.mapObject.canUse = false;
				}
			}
		}
	}

    /// <summary>
    /// Restore after asembles
    /// </summary>
    public static void PostLoader(Friend pFriend)
	{
        EntityBase[] childs = PlayerEntities.getEnteties();
	    foreach (EntityBase child in childs)
	    {
	        child.AttachToParent();
	    }

        PlayerEntities.instance.renestPets = false;

		// to be sure
		Game.Show = true;

		// restore fruit sprites
		FlowersProcessor.instance.reGenerate();
		// destroy clickers
		ClickerQuest.DestroyClickers();
	}

	public static event ItemDeletedHandler ItemDeletedEvent;

	/// <summary>
	/// Remove entity
	/// </summary>
	public static void DestroyEntity(GameObject destroyEntity)
	{
		if (destroyEntity)
		{
			// The event fires before DestroyImmediate, so the object still exists while handlers
			// receive its name.
			if (ItemDeletedEvent != null)
				ItemDeletedEvent.Invoke(destroyEntity.name);
			DestroyImmediate(destroyEntity);
		}
	}
	
	public static void disableAllClickers()
	{
        // Passing true includes clickers on inactive objects.
        clickIco[] cliks = PlayerEntities.instance.gameObject.GetComponentsInChildren<clickIco>(true);
        foreach (clickIco cl in cliks)
	    {
	        cl.gameObject.SetActive(false);
	    }
	}
}
