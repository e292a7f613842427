using System.Collections.Generic;

/// <summary>
/// One data table as text lines: a header line of column names, then tab-separated rows.
/// </summary>
public class Table
{
	public List<string> lines = new List<string>();

	public Table(string pText)
	{
		foreach (string line in pText.Split('\n'))
		{
			lines.Add(line.TrimEnd('\r'));
		}
	}
}
