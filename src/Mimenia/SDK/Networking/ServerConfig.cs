/*
 * Static networking settings: server base and endpoint paths, profile storage flags, and the
 * timeouts used by FileLoader.
 */
namespace Mimenia.SDK.Networking
{
    public static class ServerConfig
    {
        public const string EDITOR_SERVER_FOLDER_FORMAT = "/Resources/Islands/";
        private const string TEST_ENEMY_ID = "0";

        public static string uServer = "https://farmtown-fb.mimenia.com/clash/";
        public static string uProfile = "profiles/";
        public static string uStatistic = "statistic/";
        public static string uOffers = "offers/";
        public static string uPayCheck = string.Empty;

        public static bool storeProfileOnServer = true;
        public static bool storeLocalProfile = true;

        /// <summary>
        /// FileLoader.loader stops polling a request after this many seconds, counted in 0.5 second
        /// steps.
        /// </summary>
        public static readonly float LOADING_TIMEOUT = 10.0f;
        public static readonly float REPEAT_TIMEOUT = 5.0f;

        public static string Sole = "YOUR_SALT_HERE";
    }
}
