/*
 * Gathers all Section children of one object and converts their state to and from a single JSON
 * array string kept in the static SerializedObjects. Serialize rebuilds that string when it is
 * empty, forced or flagged as changed, keeping only sections that return data. loadData parses the
 * same static string and resets every friend's works counter. It then hands each entry to the
 * section with the matching number and runs CheckCollider on all sections. getEnteties lets
 * callers query entities under this root by name and state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sections : MonoBehaviour
{
    public static Sections instance = null;
    /// <summary>
    /// Static, so the cache outlives this component; loadData reads from it, so it must be filled
    /// before loading.
    /// </summary>
    public static string SerializedObjects = string.Empty;

    public static bool changed = false;
    public FixPather mobWays;
    void Awake()
    {
        instance = this;
    }

    public string Serialize(bool reBuild = false)
    {
        if( (SerializedObjects == string.Empty) || (reBuild) || (changed)  )
        {
            // Called without includeInactive, so only active sections are serialized.
            Section[] secs = this.gameObject.GetComponentsInChildren<Section>();
       
            SerializedObjects = string.Empty;
            JSONObject root = new JSONObject(JSONObject.Type.ARRAY);
            foreach (Section sec in secs)
            {
                JSONObject param = sec.Serialize();
                if (param != null)
                    root.Add(param);
            }
            SerializedObjects = root.print();
        }
        return SerializedObjects;
    }

    public void loadData()
    {
        if (SerializedObjects == null || SerializedObjects == string.Empty) return;

        foreach (KeyValuePair<string, Friend> pair in Friends.instance.friends)
        {
            // Works counters are zeroed before entities load their parameters.
            pair.Value.works = 0;
        }

        JSONObject sections = new JSONObject(SerializedObjects);
        Section[] secs = this.gameObject.GetComponentsInChildren<Section>();
        foreach (JSONObject sect in sections.list)
        {
            int secNumber = (int)sect.GetField("sectionNumber").n;
            foreach (Section s in secs)
            {
                if (s.sectionNumber == secNumber)
                {
                    s.loadData(sect);
                    break;
                }
            }
        }

        // CheckCollider also runs for sections missing from the saved array, so their locks and
        // entity launches still happen.
        foreach (Section s in secs)
        {
            s.CheckCollider();
        }
    }

    /// <summary>
    /// An empty pName or pState matches anything, and the method returns null when no instance
    /// exists. For example, getEnteties("", "grow") returns every entity whose current state is
    /// named grow. Entities with a null currentState are excluded whenever a state is given.
    /// </summary>
    public static EntityBase[] getEnteties(string pName = "", string pState = "")
    {
        if (!instance)
            return null;

        if (pName == string.Empty && pState == string.Empty)
        {
            return instance.gameObject.GetComponentsInChildren<EntityBase>(true);
        }
        else
        {
            System.Collections.Generic.List<EntityBase> collected = new System.Collections.Generic.List<EntityBase>();

            EntityBase[] all = getEnteties();
            foreach (EntityBase eb in all)
            {
                if (pName == string.Empty || eb.name == pName)
                {
                    if (pState == string.Empty || (eb.currentState != null && eb.currentState.name == pState))
                    {
                        collected.Add(eb);
                    }
                }
            }

            all = new EntityBase[collected.Count];
            for (int i = 0; i < collected.Count; i++)
            {
                all[i] = collected[i];
            }
            return all;
        }
    }
}
