/// <summary>
/// Kind of drop that IsReadyForDrop checks readiness for; FIELD by default.
/// </summary>
public enum DropType
{
	FIELD,
	TABLE,
	NONE,
}
