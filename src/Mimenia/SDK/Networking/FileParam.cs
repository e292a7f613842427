/*
 * Byte-backed file parameter keys, numbered 0 through 7 in the declared order.
 */
namespace Mimenia.SDK.Networking
{
	public enum FileParam : byte
	{
		FILETYPE,
		CHECK,
		LINK,
		URL,
		WIDTH,
		HEIGHT,
		EVENT,
		PERCENT
	}
}
