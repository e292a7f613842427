using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as `dotnet run --project host` does, in a save folder of its own, and types the
// start's commands.
public static class Farm
{
	static GameServer server;
	public static string Save;

	// A new player unless the save folder of an earlier start is given.
	public static void Start(string save = null)
	{
		if (server != null) server.Dispose();
		Save = save ?? Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N"));
		server = Program.Boot(Save, null);
	}

	public static string Do(params string[] lines)
	{
		StringWriter output = new StringWriter();
		foreach (string line in lines) Commands.Execute(line, output);
		return output.ToString();
	}
}
