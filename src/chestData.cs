/*
 * Describes one treasure chest: its tier, timers, map position, progress strings and six drop
 * slots. The parameterless constructor rolls a random tier and drops from the crops the player can
 * produce plus a fixed list of materials and tools. The JSON constructor and serialize carry that
 * state through profile data, but counts are not saved, so restored slots always have a count of
 * 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data of chest
/// </summary>
public class chestData
{
	/// <summary>
	/// Materials and tools, generated with count 1, that join the pool for slots 2 to 4.
	/// </summary>
	private static readonly ItemPrice[] dropItemsGood = new[]
	{
		new ItemPrice("stone", 1), new ItemPrice("metal", 1), new ItemPrice("plank", 1), new ItemPrice("icon_saw", 1), new ItemPrice("icon_axe", 1), new ItemPrice("icon_pick", 1), new ItemPrice("icon_shovel", 1)
	};

	/// <summary>
	/// Crops, generated with count 2; only those Entities.canMake lists for the player's current
	/// level are used.
	/// </summary>
	private static readonly ItemPrice[] dropItemsBad = new[]
	{
		new ItemPrice("wheat", 2), new ItemPrice("corn", 2), new ItemPrice("cabbage", 2), new ItemPrice("beet", 2), new ItemPrice("cane", 2), new ItemPrice("carrot", 2), new ItemPrice("potato", 2), new ItemPrice("pumpkin", 2), new ItemPrice("cotton", 2), new ItemPrice("flux", 2)
	};

	public chestType type;
	public long nextGenTime;
	public long reposGenTime;
	public float x, y;

	public ItemPrice[] dropItems = new ItemPrice[6];

	public ItemPrice superiorDrop = new ItemPrice("ruby", 50);
    public string opened = "01";
    public string chestsOpened = string.Empty;

    /// <summary>
    /// Generate new chest
    /// </summary>
    public chestData(long pNext = 0)
	{
        // Random.Range with int bounds excludes the upper one, so the tier's underlying value is 0
        // to 3.
        type = (chestType)UnityEngine.Random.Range(0, 4);
        nextGenTime = pNext;

		// сформировать сундук
		string[] makeable = Entities.canMake(Player.instance.level);
		List<ItemPrice> allows = new List<ItemPrice>();
		foreach (ItemPrice item in dropItemsBad)
		{
			if (Extensions.IndexOf(makeable, item.typeName) >= 0)
			{
				allows.Add(item);
			}
		}
		// Slots 0 and 1 get two different crops because each pick is removed from the pool.
		int i = UnityEngine.Random.Range(0, allows.Count);
		dropItems[0] = allows[i];
		allows.RemoveAt(i);
		i = UnityEngine.Random.Range(0, allows.Count);
		dropItems[1] = allows[i];
		allows.RemoveAt(i);

		// сундуки выше уровнем дают больше бонусов - удаляем из списка несколько неценных предметом
		i = Mathf.Max(0, 3 - (byte)type);
		while (allows.Count > i)
		{
			allows.RemoveAt(UnityEngine.Random.Range(0, allows.Count));
		}

		allows.AddRange(dropItemsGood);

		i = UnityEngine.Random.Range(0, allows.Count);
		dropItems[2] = allows[i];
		allows.RemoveAt(i);

		i = UnityEngine.Random.Range(0, allows.Count);
		dropItems[3] = allows[i];
		allows.RemoveAt(i);

		i = UnityEngine.Random.Range(0, allows.Count);
		dropItems[4] = allows[i];
		
		// Slot 5 always holds the ruby drop.
		dropItems[5] = superiorDrop;
        opened = "01";
	}

	/// <summary>
	/// Restore chest data
	/// </summary>
	public chestData(JSONObject data)
	{
		if (data.HasField("type"))
		{
			// The tier is saved by its enum name and parsed back by that name.
			type = (chestType)Enum.Parse(typeof(chestType), data["type"].str);
		}
		if (data.HasField("time"))
		{
			nextGenTime = long.Parse(data["time"].str);
		}

		if (data.HasField("x"))
		{
			x = data["x"].n;
		}
		if (data.HasField("y"))
		{
			y = data["y"].n;
		}

		if (data.HasField("repos"))
		{
			reposGenTime = long.Parse(data["repos"].str);
		}

        // serialize never writes the default "01", so a missing field restores it.
        if (data.HasField("opened"))
        {
            opened = data["opened"].str;
        }
        else
        {
            opened = "01";
        }


        if (data.HasField("chests"))
	    {
	        chestsOpened = data["chests"].str;
	    }
	    else
	    {
	        chestsOpened = string.Empty;
	    }

		// Only the item name is read back, so every slot, the ruby one included, restores with
		// count 1; a missing slot becomes wheat.
		for (int i = 0; i < dropItems.Length; ++i)
		{
			if (data.HasField("itm" + i) && data["itm" + i] != null)
			{
				dropItems[i] = new ItemPrice(data["itm" + i].str, 1);
			}
			else
			{
				dropItems[i] = new ItemPrice("wheat", 1);
			}
		}
	}

	/// <summary>
	/// Save chest data
	/// </summary>
	public JSONObject serialize()
	{
		JSONObject serializedData = new JSONObject();

		serializedData.AddField("type", type.ToString());
		serializedData.AddField("time", nextGenTime.ToString());
		serializedData.AddField("repos", reposGenTime.ToString());
		serializedData.AddField("x", x);
		serializedData.AddField("y", y);

        if(opened != string.Empty && opened != "01")
            serializedData.AddField("opened", opened);
        if (chestsOpened != string.Empty)
	    {
            serializedData.AddField("chests", chestsOpened);
	    }
		for (int i = 0; i < dropItems.Length; ++i)
		{
			if (dropItems[i] != null)
			serializedData.AddField("itm" + i, dropItems[i].typeName);
		}
		
		return serializedData;
	}

	/// <summary>
	/// Used by chestObject to pick animation symbols: BRONZE 2, SILVER 3, GOLD 4, any other tier 1.
	/// </summary>
	public int intType
	{
		get
		{
			switch (type)
			{
				case chestType.BRONZE:
					return 2;
				case chestType.SILVER:
					return 3;
				case chestType.GOLD:
					return 4;
				default:
					return 1;
			}
		}
	}
}
