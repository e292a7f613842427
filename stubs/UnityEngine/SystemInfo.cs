// Stand-in for Unity's SystemInfo: the device id is made once and kept in a file under
// Application.persistentDataPath, so it stays the same from run to run.
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "device-id");
				if (File.Exists(path))
				{
					return File.ReadAllText(path).Trim();
				}
				string id = Guid.NewGuid().ToString("N");
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(path, id);
				return id;
			}
		}
	}
}
