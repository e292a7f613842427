// The start: plays Unity's part for the game (DESIGN.md "The start"). Sets the save folder (the first
// argument, default ./save), starts the game server stand-in on 127.0.0.1 with its profiles in a
// folder (the second argument, default save/server) and points the game at it, builds the scene,
// runs frames, then runs the commands read from standard input (Commands). The end of input quits as
// `quit` does.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		using (Boot(args.Length > 0 ? args[0] : "save", args.Length > 1 ? args[1] : null))
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (!Commands.Execute(line, Console.Out) || EngineHost.QuitRequested)
				{
					return 0;
				}
			}
			Commands.Execute("quit", Console.Out);
			return 0;
		}
	}

	// Loads the main scene as Unity would, with the game pointed at a new server stand-in, and runs
	// its first seconds (the game boots and loads the profile). The tests start the game here too.
	public static GameServer Boot(string saveFolder, string serverFolder)
	{
		Application.persistentDataPath = Path.GetFullPath(saveFolder);
		Directory.CreateDirectory(Application.persistentDataPath);
		EngineHost.Reset();
		EngineHost.ReloadStatics(typeof(Game).Assembly);
		string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
		GameServer server = new GameServer(serverFolder ?? Path.Combine(Application.persistentDataPath, "server"), Path.Combine(resources, "StartProfile"));
		Mimenia.SDK.Networking.ServerConfig.uServer = server.Url;
		Mimenia.SDK.BannerRouter.BannerRouterConfig.serverURL = server.Url + "content/";
		SceneLoader.Load();
		EngineHost.Run(2f);
		return server;
	}
}
