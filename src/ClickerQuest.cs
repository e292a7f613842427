using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Brings clicker collectibles onto the own farm now and then (kinds for the player's level, up to
/// maxClickers at once) and counts the ones picked, per kind; the counts are the "cq" profile string.
/// </summary>
public class ClickerQuest : MonoBehaviour
{
	public static ClickerQuest instance;
	public static List<EntityClicker> clickerObjects = new List<EntityClicker>();

	public List<Clicker> clickers = new List<Clicker>();
	public int maxClickers = 3;
	public float spawnTime = 60f;
	private float timer;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		timer += Time.deltaTime;
		if (timer < spawnTime) return;
		timer = 0f;
		clickerObjects.RemoveAll(c => c == null);
		if (!Profile.loaded || !Profile.MyFarm || Traning.Active || clickerObjects.Count >= maxClickers) return;
		int level = Player.instance.level;
		List<Clicker> can = clickers.FindAll(c => c.playerLevelMin <= level && level <= c.playerLevelMax);
		if (can.Count == 0) return;
		Clicker kind = can[Random.Range(0, can.Count)];
		EntityBase prefab = Entities.GetEntityPrefab(kind.name);
		if (prefab == null) return;
		EntityClicker e = (EntityClicker)Instantiate(prefab);
		e.name = kind.name;
		e.myClicker = kind;
		e.transform.position = TheMap.FindRandomFreePlace(1, 1);
		e.setpoint(e.transform.position);
		e.AttachToParent();
		clickerObjects.Add(e);
	}

	public static void Click(EntityClicker pClicker)
	{
		clickerObjects.Remove(pClicker);
		if (pClicker.myClicker != null) pClicker.myClicker.currentCount++;
	}

	public static void DestroyClickers()
	{
		foreach (EntityClicker c in clickerObjects)
			if (c) Destroy(c.gameObject);
		clickerObjects.Clear();
	}

	public static void UnSerialize(string pData)
	{
		if (instance == null || string.IsNullOrEmpty(pData)) return;
		JSONObject data = new JSONObject(pData);
		foreach (Clicker c in instance.clickers)
			c.currentCount = data.HasField(c.name) ? (int)data.GetField(c.name).n : 0;
	}

	public static string Serialize()
	{
		JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
		if (instance != null)
			foreach (Clicker c in instance.clickers)
				data.AddField(c.name, c.currentCount);
		return data.print();
	}
}
