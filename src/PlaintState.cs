/// <summary>
/// Stages a plant or factory goes through; PlayingState.Pause maps to EMPTY.
/// </summary>
public enum PlaintState
{
	NONE,
	EMPTY,
	SOW,
	GROW,
	READY,
	HARVEST,
	BROKEN,
	REPAIRED,
	FREE,
	UNACTIVE,
}
