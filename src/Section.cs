/*
 * Represents one map section that opens once the player's level reaches userLevel.
 * Sections.loadData first calls loadData on each saved section, then CheckCollider on every
 * section. CheckCollider removes the blocking collider when the section is open, reactivates child
 * entities, enables their colliders by level and launches them. Serialize writes the section
 * number and its non-garbage child entities only while the section is open. Otherwise it returns
 * null, so the caller leaves that section out of the saved array.
 */
using UnityEngine;

public class Section : MonoBehaviour, iClickable
{
    public int sectionNumber;
    /// <summary>
    /// Minimum Player.instance.level at which the section counts as open; every check compares with
    /// &gt;=.
    /// </summary>
    public int userLevel; //with this opennd level 
    public Collider collide;

    public GameObject[] notifyObjectsOnLevelUp;
    public string notificationMethodName;

    /// <summary>
    /// Sends notificationMethodName to each listed object. DontRequireReceiver lets objects without
    /// that method be skipped silently instead of raising an error.
    /// </summary>
    public void NotifyObjectsOnLevelUp()
    {
        for (int i = 0; i < notifyObjectsOnLevelUp.Length; i++)
        {
            notifyObjectsOnLevelUp[i].SendMessage(notificationMethodName, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void CheckCollider()
    {
        NotifyObjectsOnLevelUp();

        if (Player.instance.level >= userLevel && collide != null)
        {
            Destroy(collide);
        }

        // includeInactive is true so entities hidden earlier are found and switched back on.
        EntityBase[] enteties = GetComponentsInChildren<EntityBase>(true);
        foreach (EntityBase e in enteties)
        {
            if (!(e.gameObject.activeSelf))
                e.gameObject.SetActive(true);
            Collider c = e.gameObject.GetComponent<Collider>();
            if (c != null)
                c.enabled = Player.instance.level >= userLevel;

            e.launch(false); 
        }
    }

    public JSONObject Serialize()
    {
        if (Player.instance.level >= userLevel)
        {
            JSONObject sect = new JSONObject(JSONObject.Type.OBJECT);
            sect.AddField("sectionNumber", sectionNumber);

            JSONObject entLis = new JSONObject(JSONObject.Type.ARRAY);
            EntityBase[] enteties = GetComponentsInChildren<EntityBase>(true);
            foreach (EntityBase e in enteties)
            {
                // EntityGarbage children are left out of the save data, and loadData skips them as
                // well.
                if (e.GetType() != typeof(EntityGarbage))
                {
                    JSONObject param = e.Serialize();
                    if (param != null)
                        entLis.Add(param);
                }
            }

            sect.AddField("entities", entLis);

            return sect;
        }
        return null;
    }

    public void loadData(JSONObject data)
    {
        if (data.HasField("entities"))
        {
            JSONObject entities = data.GetField("entities");
            EntityBase[] enteties = GetComponentsInChildren<EntityBase>(true);

            // Saved entries are matched to children by GameObject name against the "asset" field.
            // Each entry goes to the first non-garbage child with that name, so two entries with
            // the same asset name both load into the same child.
            foreach (JSONObject ent in entities.list)
            {
                string assetName = ent.GetField("asset").str;
                foreach (EntityBase e in enteties)
                {
                    if (e.GetType() != typeof(EntityGarbage))
                    {
                        if (e.name == assetName)
                        {
                            e.LoadParameters(ent);
                            break;
                        }
                    }
                }
            }
        }
    }

    public bool operationEnabled()
    {
        if (Player.instance.level >= userLevel)
            return true;

        return false;
    }

    public void OnClick()
    {
        if (Player.instance.level >= userLevel)
        {
            Destroy(collide);
        }
        // The level text is shown on every click, whether or not the section was opened.
        SoaringText.instance.Show(userLevel);

    }

    public void ShowMenu() { /*nou op*/ }

    public EntityBase getElementAtPoint(Vector3 pPoint, PlaintState pState) { return null; }

    public void AnimateClick() { /*nou op*/ }

    public bool canMove()
    {
        return false;
    }

    /// <summary>
    /// Clicks are accepted only when Profile.MyFarm is true.
    /// </summary>
    public bool canClick()
    {
        if (Profile.MyFarm)
            return true;
        return false;
    }
}
