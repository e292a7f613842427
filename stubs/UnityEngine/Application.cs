// Stand-in for Unity's Application: the save folder is set by the start program; OpenURL prints the
// address it would open.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath { get; set; } = Path.GetFullPath("save");

		// The game asks to end: it gets OnApplicationQuit and the start program stops.
		public static void Quit()
		{
			EngineHost.Quit();
			EngineHost.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL " + url);
		}
	}
}
