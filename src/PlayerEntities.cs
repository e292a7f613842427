/*
 * Central access to the placed entities, which all live as children of the instance's object. It
 * adds entities from JSON or by asset name, saves them as a JSON array, destroys them, and finds
 * them by name, state, territory, position, type or ID. checkSeeds finds the required plantable
 * items a player is about to spend completely, feeding the last-seed warning.
 */
using UnityEngine;
using System.Collections;

public class PlayerEntities : MonoBehaviour
{
    public static PlayerEntities instance;
    public bool renestPets = false;
    public string serializedEntities;
    void Awake()
    {
        instance = this;
    }
    public static EntityBase AddEntity(MonoBehaviour sender, JSONObject entityData)
    {
        EntityBase newE = Entities.LoadEntity(entityData, false);
        // DontRequireReceiver lets senders without an OnAddEntity method pass in.
        if (sender) sender.SendMessage("OnAddEntity", newE, SendMessageOptions.DontRequireReceiver);
        return newE;
    }
    /// <summary>
    /// Adds the entity and switches straight into placement: it becomes the control target, normal
    /// control is disabled, and move mode is enabled. Failure to enter move mode is only logged.
    /// </summary>
    public static EntityBase AddEntity(MonoBehaviour sender, string name, bool frozen = false)
    {
        JSONObject newData = new JSONObject();
        newData.AddField("asset", name);
        if (frozen) newData.AddField("frozen", true);
        EntityBase newE = AddEntity(sender, newData);
        Control.instance.ChangeCurrentTarget(newE.gameObject);
        Control.Disable();
        newE.AttachToParent();
        if (!ControlMoveTarget.Enable(true)) Debug.Log("cant move");
        return newE;
    }
    public static string Serialize()
    {
        JSONObject data = new JSONObject(JSONObject.Type.ARRAY);

        EntityBase[] entities = getEnteties();

        foreach (EntityBase entity in entities)
        {
            JSONObject entityData = entity.Serialize();

            // Entities whose Serialize returns null are left out of the saved array.
            if (entityData != null) data.Add(entityData);
        }
        return data.print();
    }

    public static void destroyNow()
    {
        EntityBase[] entities = getEnteties();

        foreach (EntityBase entity in entities)
        {
            if (entity != null && entity.gameObject != null)
            {
                Entities.DestroyEntity(entity.gameObject);
            }
        }
    }
    public static EntityBase[] getEnteties(string pName = "", string pState = "", int pTerrID = -1, float pX = 0f, float pZ = 0f, bool first = false, bool skipNotBought = false, EntityTypes entityType = EntityTypes.NONE)
    {
        // With no filter, the full child list, inactive children included, is returned as is,
        // possibly empty. The filtered path returns null instead of an empty array.
        if (pName == string.Empty && pState == string.Empty && entityType == EntityTypes.NONE && pTerrID == -1 && !first && !skipNotBought) return instance.gameObject.GetComponentsInChildren<EntityBase>(true);
        System.Collections.Generic.List<EntityBase> list = new System.Collections.Generic.List<EntityBase>();
        EntityBase[] items = getEnteties();
        foreach (EntityBase item in items)
        {

            // An entity whose shopItem carries its own name counts as not bought.
            if (skipNotBought && item.shopItem != null && item.shopItem.name == item.name) continue;
            if (pName == string.Empty || item.name == pName)
            {
                if (pState == string.Empty || (item.currentState != null && item.currentState.name == pState))
                {
                    if (entityType == EntityTypes.NONE || item.WhoAmI == entityType)
                    {
                        // Position filters apply only together with a territory ID, and 0 means no
                        // filter, so an entity at exactly x = 0 can't be selected by x.
                        // Coordinates are compared exactly.
                        if (pTerrID > -1)
                        {
                            if (item.territory_id == pTerrID)
                            {
                                if (pX != 0f)
                                {
                                    Vector3 position = item.gameObject.transform.position;
                                    if (position.x != pX) continue;
                                }
                                if (pZ == 0f || item.gameObject.transform.position.z == pZ)
                                {
                                    list.Add(item);
                                    // first keeps only the earliest match in child order.
                                    if (first) break;
                                }
                            }
                        }
                        else
                        {
                            list.Add(item);
                            if (first) break;
                        }
                    }
                }
            }
        }
        if (list.Count < 1) return null;
        return list.ToArray();
    }

    public static T GetEntityByID<T>(int pID) where T : EntityBase
    {
        T[] items = instance.gameObject.GetComponentsInChildren<T>(true);
        foreach (T item in items)
        {
            if (item.ID == pID) return item;
        }
        return null;
    }

    public static EntityBase[] GetEntities<T>() where T : EntityBase
    {
        // Returns the components of type T, typed as EntityBase[].
        return instance.GetComponentsInChildren<T>(true);
    }

    public static System.Collections.Generic.List<T> GetEntities<T>(EntityTypes pType, string pName = "") where T : EntityBase
    {
        T[] items = instance.gameObject.GetComponentsInChildren<T>(true);
        System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>();
        foreach (T item in items)
        {
            if (item.WhoAmI == pType)
            {
                if (string.IsNullOrEmpty(pName) || pName == item.name) list.Add(item);
            }
        }
        return list;
    }

    /// <summary>
    /// Converts the quest items to prices and delegates to the array overload.
    /// </summary>
    public static System.Collections.Generic.List<string> checkSeeds(System.Collections.Generic.List<QuestItem> pReq)
    {
        ItemPrice[] newPrice = new ItemPrice[pReq.Count];
        int i = 0;
        foreach (QuestItem q in pReq)
        {
            newPrice[i++] = new ItemPrice(q.itemName, q.count);
        }
        return checkSeeds(newPrice);
    }
    public static System.Collections.Generic.List<string> checkSeeds(System.Collections.Generic.IList<ItemPrice> req)
    {
        // One-shot pass: after the player confirms the last-seed window, the next check clears the
        // flag and reports nothing, letting the quest go ahead.
        if (UILastSeed.confirmed)
        {
            UILastSeed.confirmed = false;
            return null;
        }
        if (req.Count > 0)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            foreach (ItemPrice r in req)
            {
                if (r == null) continue;
                // Only an exact match counts: holding 3 seeds for a request of 3 flags the item,
                // but holding 4 does not. A shortage is left to the caller's own count check.
                if (PlayerItems.itemCount(r.typeName) == r.count)
                {
                    if (Items.GetItemType(r.typeName).plantable)
                    {
						bool CanAdd=true;
						// A garden bed among the player's children whose state is named after the
						// item keeps that item off the list.
						foreach(EntityBase entity in Player.instance.GetComponentsInChildren<EntityBase>())
						{
							if(entity.WhoAmI == EntityTypes.GARDENBED && entity.currentState.name == r.typeName)
							{
								CanAdd =false;
								break;
							}
						}
						if(CanAdd)
                        list.Add(r.typeName);
                    }
                }
            }
            // A null result, rather than an empty list, means there is nothing to warn about.
            if (list.Count > 0) return list;
        }
        return null;
    }
    /// <summary>
    /// Same checks as the IList overload, except that null entries are not skipped.
    /// </summary>
    public static System.Collections.Generic.List<string> checkSeeds(ItemPrice[] req)
    {
        if (UILastSeed.confirmed)
        {
            UILastSeed.confirmed = false;
            return null;
        }
        if (req.Length > 0)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            foreach (ItemPrice r in req)
            {
                if (PlayerItems.itemCount(r.typeName) == r.count)
                {
                    if (Items.GetItemType(r.typeName).plantable)
                    {
						bool CanAdd=true;
						foreach(EntityBase entity in Player.instance.GetComponentsInChildren<EntityBase>())
						{
							if(entity.WhoAmI == EntityTypes.GARDENBED && entity.currentState.name == r.typeName)
							{
								CanAdd=false;
								break;
							}
						}
						if(CanAdd)
                        	list.Add(r.typeName);
                    }
                }
            }
            if (list.Count > 0) return list;
        }
        return null;
    }
}
