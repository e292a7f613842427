/// <summary>
/// The action state of a visitor ready to be asked for its wish.
/// </summary>
public static class ChooseActionState
{
	public const PlaintState IDLE = PlaintState.EMPTY;
}
