/// <summary>
/// The state of a tourist waiting for the item it wishes.
/// </summary>
public static class StatePlain
{
	public const PlaintState Wish = PlaintState.EMPTY;
}
