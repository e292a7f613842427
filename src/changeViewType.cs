/// <summary>
/// Four view-change modes; TODEFAULT is 0, so it is the default value.
/// </summary>
public enum changeViewType
{
	TODEFAULT,
	RANDOM,
	SERIESLY,
	MOVINGBACK,
}
