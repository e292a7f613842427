using System.Collections.Generic;

/// <summary>A kind of clicker collectible: its entity name, drops, player levels, and how many were picked.</summary>
[System.Serializable]
public class Clicker
{
	public string name;
	public List<EntityDropItem> dropItems = new List<EntityDropItem>();
	public int playerLevelMin = 1;
	public int playerLevelMax = 999;
	public int currentCount;
}
