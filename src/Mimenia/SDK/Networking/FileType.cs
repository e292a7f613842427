/*
 * Byte-backed file kinds: NONE is 0, PICTURE is 1 and SETTINGS is 2.
 */
namespace Mimenia.SDK.Networking
{
	public enum FileType : byte
	{
		NONE,
		PICTURE,
		SETTINGS
	}
}
