// Stand-in for the Tapjoy ad SDK (TapjoyUnity.Tapjoy): connects at once, shows an offer wall with no
// offers (the view events still open and close it), has a balance of 0, and logs what it is told.
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public delegate void OnConnectSuccessHandler();
		public delegate void OnConnectFailureHandler();
		public delegate void OnViewWillOpenHandler(int viewType);
		public delegate void OnViewDidOpenHandler(int viewType);
		public delegate void OnViewWillCloseHandler(int viewType);
		public delegate void OnViewDidCloseHandler(int viewType);
		public delegate void OnGetCurrencyBalanceResponseHandler(string currencyName, int balance);
		public delegate void OnGetCurrencyBalanceResponseFailureHandler(string errorMessage);
		public delegate void OnEarnedCurrencyHandler(string currencyName, int amount);

		public static event OnConnectSuccessHandler OnConnectSuccess;
		/// <summary>
		/// Never raised here, because Connect succeeds at once; the real SDK connects in the
		/// background and can fail.
		/// </summary>
		public static event OnConnectFailureHandler OnConnectFailure;
		public static event OnViewWillOpenHandler OnViewWillOpen;
		public static event OnViewDidOpenHandler OnViewDidOpen;
		public static event OnViewWillCloseHandler OnViewWillClose;
		public static event OnViewDidCloseHandler OnViewDidClose;
		public static event OnGetCurrencyBalanceResponseHandler OnGetCurrencyBalanceResponse;
		public static event OnGetCurrencyBalanceResponseFailureHandler OnGetCurrencyBalanceResponseFailure;
		/// <summary>
		/// Never raised in this stub, so no currency is ever earned.
		/// </summary>
		public static event OnEarnedCurrencyHandler OnEarnedCurrency;

		const string Currency = "currency";
		const int OfferwallView = 0;

		public static void Connect()
		{
			Debug.Log("Tapjoy: connected");
			if (OnConnectSuccess != null)
				OnConnectSuccess();
		}

		public static void ShowOffers()
		{
			Debug.Log("Tapjoy: offer wall, no offers");
			if (OnViewWillOpen != null)
				OnViewWillOpen(OfferwallView);
			if (OnViewDidOpen != null)
				OnViewDidOpen(OfferwallView);
			if (OnViewWillClose != null)
				OnViewWillClose(OfferwallView);
			if (OnViewDidClose != null)
				OnViewDidClose(OfferwallView);
		}

		public static void GetCurrencyBalance()
		{
			// Answers at once with a balance of 0; the real SDK asks its server and answers later.
			if (OnGetCurrencyBalanceResponse != null)
				OnGetCurrencyBalanceResponse(Currency, 0);
		}

		public static void SpendCurrency(int amount)
		{
			Debug.Log("Tapjoy: spend " + amount);
		}

		public static void TrackEvent(string category, string name, string parameter1, string parameter2,
			string value1Name, long value1, string value2Name, long value2, string value3Name, long value3)
		{
			Debug.Log("Tapjoy: event " + category + " " + name + " " + parameter1 + " " + parameter2 + " "
				+ value1Name + "=" + value1 + " " + value2Name + "=" + value2 + " " + value3Name + "=" + value3);
		}

		public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId)
		{
			Debug.Log("Tapjoy: purchase " + productId + " " + price + " " + currencyCode);
		}

		public static void SetUserLevel(int level)
		{
			Debug.Log("Tapjoy: user level " + level);
		}

		public static void SetUserFriendCount(int friendCount)
		{
			Debug.Log("Tapjoy: friend count " + friendCount);
		}
	}
}
