/*
 * Defines the story quest kinds and a single quest requirement. The requirement measures its own
 * completion from the player's entities or from a progress counter that StoryList's event handlers
 * raise. checkProgress and checkDone feed completePrice, and forceComplete charges that price in
 * rubies to fill the counter. ShowInfo guides the player to the requirement: it points the camera
 * at a matching clicker, building, flower or garbage object, or opens the shop instead.
 */
using UnityEngine;

public enum StoryQuestType
{
	ENTITY,
	GETITEM,
	STATE,
	SPEEDUP,
	DESTROY
}

public enum StoryQuestPriority
{
	DEFAULT,
	Major
}

[System.Serializable]
public class StoryItem
{
	public string name;
	public string target;

	public StoryQuestType type;
	public int count;
	[System.NonSerialized]
	public int progress = 0;

	/// <summary>
	/// ENTITY items pass on either the current entity count or progress, which forceComplete sets
	/// to count; other types rely on progress alone. The result is false while no farm profile is
	/// loaded.
	/// </summary>
	public bool checkDone ()
	{
		if (!Profile.MyFarm)
			return false;

		if (this.type == StoryQuestType.ENTITY) {
			EntityBase[] objects = PlayerEntities.getEnteties (this.name, string.Empty, -1, 0f, 0f, false, true);

            int objectsCount = objects != null ? objects.Length : 0;
			if (objectsCount >= this.count)
				return true;

			//now check if we get 1 of count objects, but need more - need check progress
			return this.progress >= this.count;
		} else if (this.progress >= this.count)
			return true;

		return false;
	}

	/// <summary>
	/// Returns -1 without a farm, otherwise progress clamped to count; ENTITY items use the higher
	/// of entity count and progress, so count 5 with 7 entities and progress 2 gives 5.
	/// </summary>
	public int checkProgress ()
	{
		if (!Profile.MyFarm)
			return -1;

		if (type == StoryQuestType.ENTITY)
		{
			EntityBase[] objects = PlayerEntities.getEnteties(name, string.Empty, -1, 0f, 0f, false, false);

		    int objectsCount = objects != null ? objects.Length : 0;
            return Mathf.Min(Mathf.Max(objectsCount, progress), this.count);
		}
		else
			return Mathf.Min(progress, count);
	}

	/// <summary>
	/// Icon key is the target for wildcard or DESTROY items, the state's own icon for STATE items
	/// (falling back to the state name), and otherwise the item name.
	/// </summary>
	public string getIcon ()
	{
		if (this.name == StoryList.anyTag || this.type == StoryQuestType.DESTROY) {
			return this.target;
		} else if (this.type == StoryQuestType.STATE) {
			EntityStateType state = Entities.GetEntityPrefab (this.target).GetComponent<EntityBase> ().GetStateByName (this.name);

			if (state.iconName != string.Empty)
				return state.iconName;
			else
				return this.name;
		} else
			return this.name; //draw item icon
	}

	/// <summary>
	/// Skip cost scales with the remaining fraction, from 3 down to 1. With count 4, progress 1
	/// gives ceil(3 × 0.75) = 3, progress 2 gives 2 and progress 3 gives ceil(0.75) = 1. It is -1
	/// without a farm or once complete.
	/// </summary>
	public int completePrice ()
	{
		float progress = this.checkProgress ();
		if (progress < 0 || progress >= this.count) {
			return -1;
		} else {
			return Mathf.CeilToInt (3 * (1 - progress / count));
		}
	}

	public bool forceComplete ()
	{		
		int price = completePrice ();
		if (price <= 0) {
			return false;
		}

		// Progress is filled only when the ruby removal succeeds, so a failed payment leaves the
		// item unchanged.
		if (PlayerItems.RemoveItem ("ruby", price, null, "QuestSkip")) {
			progress = count;
			return true;
		}
		return false;
	}

	public void ShowInfo ()
	{		
		switch (this.type) {
		case StoryQuestType.ENTITY:			
			EntityBase entityFirst = Entities.GetEntityPrefab (this.name);
			if (entityFirst != null) {
				// Decor entities open the shop by the prefab's own name, other types by the item
				// name.
				UIShop.instance.OpenForEntity (entityFirst.WhoAmI == EntityTypes.DECOR ? entityFirst.name : name);
			}
			break;
		
		case StoryQuestType.GETITEM:
			// Search order is a live clicker that drops the item, then a building that makes it
			// (or the shop for that building), then a flower that yields it.
			EntityClicker produceClicker = GetProduceClicker (name);
			if (produceClicker != null) {
				IsoCameraMove.SetTarget (produceClicker.gameObject);
				IsoCameraZoom.instance.ZoomWithBackToDefault ();
			} else {
				EntityBase maker = Entities.getWaysToMake (this.name).First ();
				if (maker != null) {
					EntityBase[] buildings = PlayerEntities.getEnteties (maker.name, string.Empty, -1, 0f, 0f, false, false);
					if (buildings != null && buildings.Length > 0) {
						IsoCameraMove.SetTarget (buildings.First ().gameObject);
						IsoCameraZoom.instance.ZoomWithBackToDefault ();
					} else {
						UIShop.instance.OpenForEntity (maker.name);
					}
				} else {
					// The last hidden object with the setting's sprite wins, and a new one is
					// generated only while the item is unfinished; the break leaves the settings
					// loop once the camera has a target.
					foreach (FlowersProcessor.flowerSetting setting in FlowersProcessor.instance.flowerSettings) {
						if (setting.itemName == this.name) {
							hiddenGameObject flower = null;
							foreach (hiddenGameObject hidden in FlowersProcessor.HObjects) {

								if (hidden.spriteName == setting.name) {
									flower = hidden;
								}
							}
							if ((flower == null) && (!this.checkDone ())) {
								flower = FlowersProcessor.instance.GenerateOfType (setting.itemName);
							}
							if (flower != null) {
								IsoCameraMove.SetTarget (flower.gameObject);
								IsoCameraZoom.instance.ZoomWithBackToDefault ();
								break;
							}
						}
					}
				}
			}
			break;
		
		case StoryQuestType.STATE:
			EntityBase[] buildingWithState = PlayerEntities.getEnteties (target, string.Empty, -1, 0f, 0f, false, false);
			if (buildingWithState != null && buildingWithState.Length > 0) {
				IsoCameraMove.SetTarget (buildingWithState.First ().gameObject);
				IsoCameraZoom.instance.ZoomWithBackToDefault ();
			} else {
				UIShop.instance.OpenForEntity (target);
			}
			break;
		
		case StoryQuestType.SPEEDUP:
			EntityBase[] buildingForSpeedUp = PlayerEntities.getEnteties (target, string.Empty, -1, 0f, 0f, false, false);
			if (buildingForSpeedUp != null && buildingForSpeedUp.Length > 0) {
				IsoCameraMove.SetTarget (buildingForSpeedUp.First ().gameObject);
				IsoCameraZoom.instance.ZoomWithBackToDefault ();
			} else {
				UIShop.instance.OpenForEntity (target);
			}
			break;
		
		case StoryQuestType.DESTROY:
			EntityBase[] garbageObjects = PlayerEntities.GetEntities<EntityGarbage> ();
			EntityBase closestGarbage = null;
			foreach (EntityBase g in garbageObjects) {
				// Only the entity name is lowered, so DESTROY names must be lowercase to match.
				// Garbage counts only when its territory flag in enTerrs is set, and the first hit
				// in list order is used.
				if (g.name.ToLower ().StartsWith (name) && TheMap.instance.enTerrs [g.territory_id]) {
					closestGarbage = g;
					break;
				}
			}

			if (closestGarbage != null) {
				IsoCameraMove.SetTarget (closestGarbage.gameObject);
				IsoCameraZoom.instance.ZoomWithBackToDefault ();
			}
			break;
		}
	}

	/// <summary>
	/// The inner break only leaves the drop loop, so the last clicker whose drops include the item
	/// and whose level range holds the player's level is chosen; its scene object is then looked
	/// up.
	/// </summary>
	private EntityClicker GetProduceClicker (string itemName)
	{
		Clicker produceClicker = null;
		foreach (Clicker c in ClickerQuest.instance.clickers) {
			foreach (EntityDropItem drop in c.dropItems) {
				if (drop.itemType == itemName &&
				    c.playerLevelMin <= Player.instance.level && c.playerLevelMax >= Player.instance.level) {
					produceClicker = c;
					break;
				}
			}
		}
		EntityClicker result = ClickerQuest.clickerObjects.Find (delegate (EntityClicker x) {
			return x.myClicker == produceClicker;
		});
		return result;
	}
}
