namespace Mimenia.SDK.BannerRouter
{
	/// <summary>
	/// Events reported to the banner server; the byte value is what the request sends.
	/// </summary>
	public enum RouterEvent : byte
	{
		NONE,
		FIRST,
		LOGIN,
		LEVEL,
		BUY,
		CLICK,
		SHOWB
	}
}
