/// <summary>
/// Kind of an item. COIN (0: coins, rubies, experience) and TOOL take no room in the storage.
/// </summary>
public enum ItemCategory
{
	COIN,
	SEED,
	PRODUCT,
	TOOL,
	HIDDEN
}
