namespace Mimenia.SDK.Tools
{
	using UnityEngine;

	public static class NativeTools
	{
		/// <summary>
		/// The device's unique id.
		/// </summary>
		public static string IMEI
		{
			get { return SystemInfo.deviceUniqueIdentifier; }
		}

		public static void QuitApplication()
		{
			Application.Quit();
		}
	}
}
