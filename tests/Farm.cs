using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as `dotnet run --project host` does, in a save folder of its own, and types the
// start's commands.
public static class Farm
{
	static GameServer server;
	public static string Save;

	public static string NewSave()
	{
		return Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N"));
	}

	// A player's farm on the server stand-in (SAVE/server/PLAYER): the starting farm with the given
	// texts put over its files (user_KEY.txt); gives the folder.
	public static string MakeFarm(string save, string player, params (string key, string text)[] files)
	{
		string folder = Path.Combine(save, "server", player);
		Directory.CreateDirectory(folder);
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "StartProfile")))
			File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
		foreach (var file in files)
			File.WriteAllText(Path.Combine(folder, "user_" + file.key + ".txt"), file.text);
		return folder;
	}

	// Adds an entity (its saved text) to the entities of a farm made by MakeFarm.
	public static void AddEntity(string folder, string entity)
	{
		string entities = File.ReadAllText(Path.Combine(folder, "user_entities.txt")).TrimEnd();
		File.WriteAllText(Path.Combine(folder, "user_entities.txt"), entities.Substring(0, entities.Length - 1) + "," + entity + "]");
	}

	// The same random draws each time, so a test sees the same farm. A new player unless the save
	// folder of an earlier start is given; a player profile text (user_profile) makes the new farm's
	// player that one (e.g. past the tutorial).
	public static void Start(string save = null, string profile = null)
	{
		if (server != null) server.Dispose();
		Save = save ?? NewSave();
		if (profile != null)
			MakeFarm(Save, "local-player", ("profile", profile));
		UnityEngine.Random.InitState(1);
		server = Program.Boot(Save, null);
	}

	// A second start, as its own process (a new run of the program), on the same save folder; gives
	// what it printed.
	public static string Restart(string commands)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" \"" + Save + "\"");
		start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Write(commands);
			process.StandardInput.Close();
			process.ErrorDataReceived += (sender, e) => { };
			process.BeginErrorReadLine();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	// The log lines (standard error) and printed lines (standard output) while the action runs.
	public static string Logged(Action action)
	{
		TextWriter error = Console.Error, output = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetError(error);
			Console.SetOut(output);
		}
		return log.ToString();
	}

	public static string Do(params string[] lines)
	{
		StringWriter output = new StringWriter();
		foreach (string line in lines) Commands.Execute(line, output);
		return output.ToString();
	}
}
