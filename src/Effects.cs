/*
 * Keeps effect prefabs on a scene singleton set in Awake; Spawn looks one up by prefab name,
 * places a copy and schedules its destruction.
 */
using UnityEngine;

/// <summary>
/// Effects management
/// </summary>
public class Effects : MonoBehaviour
{
	public GameObject[] prefabs;
	public static Effects instance;

	void Awake()
	{
		instance = this;
	}

    /// <summary>
    /// Get FX prefab
    /// </summary>
    private static GameObject GetEffectPrefab(string name)
	{
		foreach (GameObject pref in instance.prefabs)
		{
			if (pref.name == name)
			{
				return pref;
			}
		}
		return null;
	}

	/// <summary>
	/// Create fx at position, to be destroyed soon
	/// </summary>
	public static GameObject Spawn(string name, Vector3 position, float autoDestruct = 0)
	{
		GameObject fx = Instantiate(GetEffectPrefab(name));
		fx.transform.position = position;
		// An autoDestruct of zero or less means a 5 second lifetime.
		Destroy(fx, autoDestruct > 0 ? autoDestruct : 5);

		return fx;
	}
}
