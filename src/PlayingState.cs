/// <summary>
/// The state of a factory with no job running.
/// </summary>
public static class PlayingState
{
	public const PlaintState Pause = PlaintState.EMPTY;
}
