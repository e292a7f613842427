/*
 * Server base for BannerRouter and the name used for its cache folder and PlayerPrefs key.
 */
namespace Mimenia.SDK.BannerRouter
{
	public static class BannerRouterConfig
	{
		public static string serverURL 		= "http://twist.mimenia.com/content/";
		public static readonly string folderName 		= "twist";
	}
}
