using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Flowers hidden on the map: a tap on one picks it (its item goes to the player) instead of
/// reaching the map. They are kept, with their places, in the "flowers" profile string.
/// </summary>
public class FlowersProcessor : MonoBehaviour
{
	[System.Serializable]
	public class flowerSetting
	{
		public string name;
		public string itemName;
		public int count = 1;
	}

	public static FlowersProcessor instance;
	public static List<hiddenGameObject> HObjects = new List<hiddenGameObject>();
	public static string serialized = string.Empty;

	public flowerSetting[] flowerSettings = new flowerSetting[0];
	public hiddenGameObject flowerPrefab;

	void Awake()
	{
		instance = this;
	}

	/// <summary>Puts back the saved flowers after a load, or hides new ones on a farm that has none.</summary>
	public void reGenerate()
	{
		foreach (hiddenGameObject h in HObjects)
			if (h) Destroy(h.gameObject);
		HObjects.Clear();
		if (!string.IsNullOrEmpty(serialized))
		{
			foreach (JSONObject f in new JSONObject(serialized).list)
				Create(f.GetField("name").str, new Vector3(f.GetField("x").n, 0f, f.GetField("z").n));
		}
		else if (Profile.MyFarm)
		{
			foreach (flowerSetting s in flowerSettings)
				for (int i = 0; i < s.count; i++)
					Create(s.name, TheMap.FindRandomFreePlace(1, 1));
		}
		Serialize();
	}

	public hiddenGameObject GenerateOfType(string pItemName)
	{
		foreach (flowerSetting s in flowerSettings)
		{
			if (s.itemName != pItemName) continue;
			hiddenGameObject h = Create(s.name, TheMap.FindRandomFreePlace(1, 1));
			Serialize();
			return h;
		}
		return null;
	}

	private hiddenGameObject Create(string pName, Vector3 pPos)
	{
		hiddenGameObject h = Instantiate(flowerPrefab);
		h.name = pName;
		h.spriteName = pName;
		h.transform.position = pPos;
		h.gameObject.SetActive(true);
		HObjects.Add(h);
		return h;
	}

	/// <summary>Picks the flower under the pointer, if any; true when the tap was taken.</summary>
	public static bool hit()
	{
		if (instance == null || HObjects.Count == 0) return false;
		RaycastHit rh;
		if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out rh, 100, Control.instance.groundMask)) return false;
		foreach (hiddenGameObject h in HObjects)
		{
			Vector3 p = h.transform.position;
			if (Vector3.Distance(new Vector3(p.x, 0f, p.z), new Vector3(rh.point.x, 0f, rh.point.z)) > TheMap.cellW * 2f) continue;
			foreach (flowerSetting s in instance.flowerSettings)
				if (s.name == h.spriteName)
					PlayerItems.AddItem(s.itemName, 1, h.gameObject, false, false);
			Effects.Spawn("magic", p, 0f);
			HObjects.Remove(h);
			Destroy(h.gameObject);
			Serialize();
			return true;
		}
		return false;
	}

	private static void Serialize()
	{
		JSONObject data = new JSONObject(JSONObject.Type.ARRAY);
		foreach (hiddenGameObject h in HObjects)
		{
			JSONObject f = new JSONObject();
			f.AddField("name", h.spriteName);
			f.AddField("x", h.transform.position.x);
			f.AddField("z", h.transform.position.z);
			data.Add(f);
		}
		serialized = data.print();
	}
}
