// Stand-in for PathologicalGames' SpawnPool (PoolManager): hands out copies of a prefab under the
// pool's object and takes them back for reuse; spawned objects get OnSpawned(pool) and OnDespawned.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
		readonly List<Transform> despawned = new List<Transform>();

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			Transform inst = despawned.Find(t => prefabOf[t] == prefab);
			if (inst != null)
			{
				despawned.Remove(inst);
			}
			else
			{
				inst = Instantiate(prefab);
				prefabOf[inst] = prefab;
			}
			inst.SetParent(transform);
			inst.position = pos;
			inst.rotation = rot;
			inst.gameObject.SetActive(true);
			inst.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return inst;
		}

		public void Despawn(Transform instance, Transform parent)
		{
			instance.SendMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
			instance.gameObject.SetActive(false);
			instance.SetParent(parent);
			despawned.Add(instance);
		}
	}
}
