/// <summary>
/// The special offer: the first product on the bank's "offer" page not bought yet, offered for
/// the rest of the current day (game time, Clocks.time).
/// </summary>
public class SpecialOffer
{
	private const long period = 24 * 60 * 60;

	public static SpecialOffer instance = new SpecialOffer();

	public virtualGood good;
	public long validThru;

	public static void checkCurrentOffer()
	{
		instance.good = null;
		foreach (virtualGood offer in BankAssets.virtualGoods)
		{
			if (offer.page == "offer" && !Profile.wasBought(offer.tag))
			{
				instance.good = offer;
				break;
			}
		}
		instance.validThru = (Clocks.time / period + 1) * period;
	}

	public static void showOffer()
	{
		checkCurrentOffer();
		if (instance.good != null)
		{
			UIManager.Instance.GetWindow<UISuperOffer>().Init(instance.good);
		}
	}
}
