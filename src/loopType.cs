/// <summary>
/// Three loop modes; PERMANENT is 0, so it is the default value.
/// </summary>
public enum loopType
{
	PERMANENT,
	DELAYED,
	PLAY_ONCE,
}
