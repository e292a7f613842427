/// <summary>
/// Cell readers for the tables: index is the column number found in the header line (null when
/// the table has no such column).
/// </summary>
public class TableBase
{
	/// <summary>
	/// The trimmed cell, or def when the column is missing or the cell is empty.
	/// </summary>
	public static string GetCell(string[] row, object index, string def = "")
	{
		if (index == null || (int)index >= row.Length || row[(int)index].Trim() == string.Empty)
		{
			return def;
		}
		return row[(int)index].Trim();
	}

	/// <summary>
	/// An empty cell gives 0; a non-numeric one throws from int.Parse.
	/// </summary>
	public static int GetInt(string[] row, object index)
	{
		return int.Parse(GetCell(row, index, "0"));
	}
}
