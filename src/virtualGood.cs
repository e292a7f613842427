/// <summary>
/// A bank product: its store tag, bank page, shown item, count and prices, sticker icon and the
/// items it grants. exPrice and bonusInside describe a special offer (old price, extra percent).
/// </summary>
public class virtualGood
{
	public string tag;
	public string page;
	public string item;
	public string count;
	public string price;
	public string OkPrice;
	public string exPrice;
	public string bonusInside;
	public string icon;
	public virtualBonus[] bonuses;
}
