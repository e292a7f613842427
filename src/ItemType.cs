using System;

/// <summary>
/// One row of the "items" table.
/// </summary>
[Serializable]
public class ItemType
{
	public string name;
	public ItemCategory category;
	public bool plantable;
}
