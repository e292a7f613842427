/// <summary>
/// Where a quest item is made: on a garden bed, by an animal, in a factory, or nowhere.
/// </summary>
public enum CraftComplexetyType
{
	None,
	Plant,
	Pet,
	Factory
}
