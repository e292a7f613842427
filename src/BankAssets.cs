using System;
using System.Collections.Generic;

/// <summary>
/// The bank products, read from the "bank" table: a title line, then one product a line with the
/// tab-separated columns tag, page, item, count, price, OkPrice, exPrice, bonusInside, icon and
/// bonuses (name:count pairs joined by commas).
/// </summary>
public static class BankAssets
{
	/// <summary>
	/// Picks the "MONEY" localisation key that formats the prices.
	/// </summary>
	public static string moneySuffix = string.Empty;
	public static List<virtualGood> virtualGoods = Load();

	private static List<virtualGood> Load()
	{
		var goods = new List<virtualGood>();
		List<string> lines = Tables.GetTable("bank").lines;
		for (int i = 1; i < lines.Count; i++)
		{
			string[] cells = lines[i].Split('\t');
			if (cells.Length < 10)
			{
				continue;
			}
			var good = new virtualGood { tag = cells[0], page = cells[1], item = cells[2], count = cells[3], price = cells[4], OkPrice = cells[5], exPrice = cells[6], bonusInside = cells[7], icon = cells[8] };
			string[] pairs = cells[9].Split(',');
			good.bonuses = new virtualBonus[pairs.Length];
			for (int b = 0; b < pairs.Length; b++)
			{
				string[] pair = pairs[b].Split(':');
				good.bonuses[b] = new virtualBonus { name = pair[0], count = int.Parse(pair[1]) };
			}
			goods.Add(good);
		}
		return goods;
	}

	public static virtualGood getGood(string pTag)
	{
		return virtualGoods.Find(good => good.tag == pTag);
	}
}
