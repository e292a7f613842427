/*
 * Creates mobs from prefabs on demand and caches them by name, so each name is instantiated once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mobs : MonoBehaviour
{

    public EntityBase[] mobPrefabs;
    static List<EntityBase> mobs = new List<EntityBase>();
    static Mobs instance;
    void Awake()
    {
        instance = this;
    }

    public static EntityBase getMob(string pName)
    {
        // The m != null test skips cached mobs that Unity has since destroyed.
        EntityBase search = mobs.Find(m => m != null && m.name == pName);
        if (search == null)
        {
            foreach (EntityBase item in instance.mobPrefabs)
            {
                if (item.name == pName)
                {
                    search = Instantiate(item);
                    search.transform.parent = instance.transform;
                    search.transform.localScale = Vector3.one;
                    // Renaming drops Unity's (Clone) suffix so later name lookups find this
                    // instance. Null is returned when no prefab has the name.
                    search.name = pName;
                    mobs.Add(search);
                    break;
                }
            }
        }
        return search;
    }
}
