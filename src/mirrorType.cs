/// <summary>
/// Three mirror choices; NO is 0, so it is the default value.
/// </summary>
public enum mirrorType
{
	NO,
	YES,
	RANDOM,
}
