// The start: plays Unity's part for the game (DESIGN.md "The start"). Sets the save folder (the first
// argument, default ./save), builds the scene, runs frames, then runs the commands read from standard
// input (Commands). The end of input quits as `quit` does.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
		Directory.CreateDirectory(Application.persistentDataPath);
		EngineHost.Reset();

		// The scene: the game's objects are built here as their classes join the build.

		EngineHost.Run(1f);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Commands.Execute(line, Console.Out) || EngineHost.QuitRequested)
			{
				return 0;
			}
		}
		EngineHost.Quit();
		return 0;
	}
}
