/*
 * Loads the "quest" table into static lookups of item coin price, experience and which buildings
 * request each item. It also defines the serializable quest records made of required and reward
 * items. The price lookup is what FestivalManager uses to price trades and wait times. Load has to
 * run before any lookup returns nonzero values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ItemQuestType
{
    public string itemName;
    public int expReward;
    public int coinReward;
}

public class QuestTable : TableBase
{
    public QuestTable()
	{
    
	}   
	public static Dictionary<string, List<ItemQuestType>> buildings = new Dictionary<string, List<ItemQuestType>>();
    public static Dictionary<string, int> prices = new Dictionary<string, int>();
    public static Dictionary<string, int> exp = new Dictionary<string, int>();

	/// <summary>
	/// Splits each line on tabs. A row whose first cell is "name" maps column names to indices and
	/// has to come before any data row, since data rows look up "experience", "coin" and "building"
	/// through it. Rows with an empty first cell are skipped.
	/// </summary>
	public static void Load()
	{
        var header = new Hashtable();
	    var table = Tables.GetTable("quest"); 
		foreach(var line in table.lines)
		{
			string[] row = line.Split('\t');
		    string name = row[0];
            if (name == string.Empty)
		    {
		        continue;
		    }
		    if (name == "name")
		    {
		        for (int i = 0; i < row.Length; i++)
		        {
                    header.Add(row[i], i);
                }
		    }
            else
            {
                var itemQT = new ItemQuestType();
                itemQT.itemName = name;
                itemQT.expReward = GetInt(row, header["experience"]);
                itemQT.coinReward = GetInt(row, header["coin"]);

                // When a name appears on several rows, the first row sets its price and
                // experience, but every row still adds its entry to the building lists.
                if (!prices.ContainsKey(name))
                {
                    prices[name] = itemQT.coinReward;
                }
                if (!exp.ContainsKey(name))
                {
                    exp[name] = itemQT.expReward;
                }

                // The building cell can list several buildings separated by ';'; each trimmed,
                // non-empty name gets the same entry object.
                var buildingString = GetCell(row, header["building"], string.Empty);
                var cBuildings = buildingString.Split(';');
                foreach (var building in cBuildings)
                {
                    var bName = building.Trim();
                    if (bName != string.Empty)
                    {
                        if (!buildings.ContainsKey(bName))
                        {
                            buildings[bName] = new List<ItemQuestType>();
                        }
                        buildings[bName].Add(itemQT);
                    }
                }
            }
		}
	}

    /// <summary>
    /// Unknown names cost 0. The ruby price is an eighth of the coin price plus 1, truncated: 40
    /// coins gives 6, and 0 coins gives 1.
    /// </summary>
    public static int ItemPrice(string pName, bool ruby = false)
    {
        if (prices.ContainsKey(pName))
        {
            if (ruby)
            {
                return (int)(prices[pName]*0.125f + 1);
            }
            return prices[pName];
        }

        return 0;
    }

    public static int ItemExp(string pName)
    {
        if (prices.ContainsKey(pName))
        {
            return exp[pName];
        }

        return 0;
    }

    /// <summary>
    /// Returns null for a building with no entries, otherwise the stored list itself.
    /// </summary>
    public static List<ItemQuestType> AvailItem(string mob)
    {
        if (!buildings.ContainsKey(mob))
        {
            return null;
        }
        return buildings[mob];
    }
}

[Serializable]
public class QuestType
{
    public string name;
    public string building;
    public bool isDone;
    public bool onWay;
    public int minLevel;
    public int maxLevel;
    public long coolDown;
    public List<QuestItem> requiredItems = new List<QuestItem>();
    public List<QuestItem> rewardItems = new List<QuestItem>();

    public QuestType(string pName, string pBuilding)
    {
        name = pName;
        building = pBuilding;
    }

    /// <summary>
    /// The cooldown is read from the string that serialize writes, with the numeric value as the
    /// fallback, and only when the field is present.
    /// </summary>
    public QuestType(JSONObject data)
    {
        name = data.GetField("name").str;
        building = data.GetField("building").str;
        onWay = data.GetField("onway").b;
        if (data.GetField("coolDown") != null) ///inited by serialize
        {
            coolDown = data.GetField("coolDown").str.Cast<long>((long)data.GetField("coolDown").n);
        }

        requiredItems.Clear();
        var required = data.GetField("required");
        if (required != null)
        {
            foreach (var item in required.list)
            {
               requiredItems.Add(new QuestItem(item));
            }
        }
        rewardItems.Clear();
        var rewards = data.GetField("reward");
        if (rewards != null)
        {
            foreach (var reward in rewards.list)
            {
                rewardItems.Add(new QuestItem(reward));
            }
        }
    }

    /// <summary>
    /// Adds to an existing reward with the same name, so repeated calls merge into one entry
    /// instead of making duplicates.
    /// </summary>
    public void addReward(string pName, int pCount)
    {
        for (int i = 0; i < rewardItems.Count; i++)
        {
            if (rewardItems[i] != null)
            {
                if (rewardItems[i].itemName == pName)
                {
                    rewardItems[i].count += pCount;
                    return;
                }
            }
        }
        rewardItems.Add(new QuestItem(pName, pCount));
    }

    public string localeName()
    {
        return Language.GetValue(this.name.ToUpper());
    }

    public string localeBuilding()
    {
        return Language.GetValue(building.ToUpper());
    }

    /// <summary>
    /// Refreshes haveCount of each required item from the inventory and is done only when every one
    /// is covered; an empty requirement list counts as done.
    /// </summary>
    public bool checkDone()
    {
        bool allDone = true;
        foreach (QuestItem item in requiredItems)
        {
            item.haveCount = PlayerItems.itemCount(item.itemName);
            if (item.count > item.haveCount)
            {
                allDone = false;
            }
        }
        isDone = allDone;
        return allDone;
    }

    public JSONObject serialize(bool rebuild = false)
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("name", name);
        json.AddField("building", building);
        json.AddField("onway", onWay);
        // Written as a string; the JSON constructor reads this string form back first.
        json.AddField("coolDown", coolDown.ToString());

        JSONObject required = new JSONObject(JSONObject.Type.ARRAY);
        foreach (QuestItem requiredItem in requiredItems)
        {
            required.Add(requiredItem.serialize());
        }
        json.AddField("required", required);

        JSONObject rewards = new JSONObject(JSONObject.Type.ARRAY);
        foreach (QuestItem rewardItem in rewardItems)
        {
            rewards.Add(rewardItem.serialize());
        }
        json.AddField("reward", rewards);

        return json;

    }
}

[System.Serializable]
public class QuestItem
{
    public string itemName;
    public int count;
    /// <summary>
    /// Filled in by checkDone from the inventory; it is neither saved nor loaded.
    /// </summary>
    public int haveCount;

    public QuestItem(JSONObject data)
    {
        itemName = data.GetField("name").str;
        count = (int)data.GetField("count").n;
    }

    public QuestItem(string pName, int pCount)
    {
        itemName = pName;
        count = pCount;
    }

    public JSONObject serialize()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("name", itemName);
        json.AddField("count", count);
        return json;
    }
}

[System.Serializable]
public class ItemWeight
{
    [Item]
    public string itemName;
    public int weight;
    public int minLevel;
}

public class ItemQuestWeight: ItemWeight
{
    public int currentCount;
    public float craftComplexity;
    public string craftEntity = string.Empty;
    public int craftEntityCount = 1;
    public int craftEntityOthers = 1;
    public EntityStateType craftState;
    public CraftComplexetyType craftType;
    public bool isInit;
}
