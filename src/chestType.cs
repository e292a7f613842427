/// <summary>
/// Chest tier; chests are rolled over 0 to 3, and 0 is the plain chest.
/// </summary>
public enum chestType : byte
{
	BRONZE = 1,
	SILVER = 2,
	GOLD = 3
}
