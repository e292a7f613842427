using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's data tables by name ("shop", "quest", "items"): read once from Resources/&lt;name&gt;.txt
/// and kept.
/// </summary>
public static class Tables
{
	private static Dictionary<string, Table> tables = new Dictionary<string, Table>();

	public static Table GetTable(string pName)
	{
		if (!tables.ContainsKey(pName))
		{
			tables[pName] = new Table(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", pName + ".txt")));
		}
		return tables[pName];
	}
}
