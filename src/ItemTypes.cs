/// <summary>
/// What a seed-menu tile offers, by the entity that opened the menu.
/// </summary>
public enum ItemTypes
{
	None,
	Plant,
	Farm,
	Basket,
	Animal,
	Buisnes
}
