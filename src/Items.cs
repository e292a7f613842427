using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Every item type of the game, read from the tab-separated "items" table (columns name,
/// category, plantable) on first use.
/// </summary>
public class Items
{
	private static Items _instance;
	public List<ItemType> types = new List<ItemType>();

	public static Items instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Items();
				_instance.Load();
			}
			return _instance;
		}
	}

	private void Load()
	{
		Hashtable index = new Hashtable();
		foreach (string line in Tables.GetTable("items").lines)
		{
			string[] row = line.Split('\t');
			if (row[0] == string.Empty)
				continue;

			if (row[0] == "name")
			{
				for (int i = 0; i < row.Length; i++)
				{
					index.Add(row[i], i);
				}
				continue;
			}
			ItemType type = new ItemType();
			type.name = row[0];
			type.category = (ItemCategory)Enum.Parse(typeof(ItemCategory), TableBase.GetCell(row, index["category"]), true);
			type.plantable = TableBase.GetInt(row, index["plantable"]) != 0;
			types.Add(type);
		}
	}

	/// <summary>
	/// Null for a name the table doesn't hold.
	/// </summary>
	public static ItemType GetItemType(string pName)
	{
		return instance.types.Find(t => t.name == pName);
	}

	public List<ItemType> GetByCategory(ItemCategory pCategory)
	{
		return types.FindAll(t => t.category == pCategory);
	}

	public List<ItemType> AllItemTypes()
	{
		return types;
	}
}
