/*
 * Serializes every EntityBase under the root object named "Entities" into a JSON array string.
 * Roots whose names contain "Test" are skipped, and an empty string is returned when no such root
 * exists.
 */
using UnityEngine;

public class Scene : MonoBehaviour
{
	public static Scene instance;

	void Awake ()
	{
		instance = this;
	}

	public string SerializeSceneEntities ()
	{
		JSONObject result = new JSONObject (JSONObject.Type.ARRAY);
		GameObject[] objects = UnityEngine.Object.FindObjectsOfType (typeof(GameObject)) as GameObject[];

		GameObject root = null;
		foreach (GameObject g in objects) {
			if (!g.transform.parent) {
				if (g.name.Contains ("Test"))
					continue;

				// If several roots share this name, the last one found is used.
				if (g.name == "Entities")
					root = g;
			}
		}

		if (root) {
			EntityBase[] entities = root.transform.GetComponentsInChildren<EntityBase> ();

			foreach (EntityBase entity in entities)
				result.Add (entity.Serialize ());

			return result.print ();
		}

		return string.Empty;
	}
}
