/*
 * Turns Tapjoy currency into the game's rubies. Start subscribes to connection, view and currency
 * events and connects, and OnDestroy removes the same handlers. A successful connect, an
 * earned-currency event and a closed offer view all lead to a balance check, and any positive
 * amount is spent on the Tapjoy side and granted as rubies. A failed connect or balance query
 * retries the connection after ten seconds.
 */
using UnityEngine;
using System.Collections;
using TapjoyUnity;

public class TapjoyMimenia : MonoBehaviour
{
	/// <summary>
	/// Set true on a successful connect; nothing in this class clears it.
	/// </summary>
	public static bool isConnected;
	/// <summary>
	/// Clocks.time of the last grant, which addItems uses to space grants at least 5 apart.
	/// </summary>
	private long lastTimeAdd = 0;

	void Start ()
	{
		Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		Tapjoy.OnConnectFailure += HandleConnectFailure;

		Tapjoy.OnViewWillOpen += HandleViewWillOpen;
		Tapjoy.OnViewDidOpen += HandleViewDidOpen;
		Tapjoy.OnViewWillClose += HandleViewWillClose;
		Tapjoy.OnViewDidClose += HandleViewDidClose;

		Tapjoy.OnGetCurrencyBalanceResponse += OnGetCurrencyBalanceResponseHandler;
		Tapjoy.OnGetCurrencyBalanceResponseFailure += OnGetCurrencyBalanceResponseFailureHandler;
		Tapjoy.OnEarnedCurrency += OnGetCurrencyEarnedHandler;

		Tapjoy.Connect();
	}

	void OnDestroy ()
	{
		Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
		Tapjoy.OnConnectFailure -= HandleConnectFailure;

		Tapjoy.OnViewWillOpen -= HandleViewWillOpen;
		Tapjoy.OnViewDidOpen -= HandleViewDidOpen;
		Tapjoy.OnViewWillClose -= HandleViewWillClose;
		Tapjoy.OnViewDidClose -= HandleViewDidClose;

		Tapjoy.OnGetCurrencyBalanceResponse -= OnGetCurrencyBalanceResponseHandler;
		Tapjoy.OnGetCurrencyBalanceResponseFailure -= OnGetCurrencyBalanceResponseFailureHandler;
		Tapjoy.OnEarnedCurrency -= OnGetCurrencyEarnedHandler;
	}

	public static void ShowOffers ()
	{
		Tapjoy.ShowOffers();
	}

	IEnumerator lateAsk ()
	{
		yield return new WaitForSeconds (3);
		Tapjoy.GetCurrencyBalance();
	}

	void addItems(int balance)
	{
		// A grant within 5 of the previous one is put off: the balance is asked for again after
		// three seconds, and its response handler calls addItems with the amount current then.
		if(Clocks.time - lastTimeAdd < 5)
		{
			StartCoroutine(lateAsk());
			return;
		}
		lastTimeAdd = Clocks.time;
		// Spends the whole amount on the Tapjoy side, then grants the same count of rubies through
		// PlayerItems.
		Tapjoy.SpendCurrency(balance);
		PlayerItems.AddItem ("ruby", balance, EntityStorage.instance.gameObject, false, true);
	}

	//on Earned data
	void OnGetCurrencyEarnedHandler (string currencyName, int balance)
	{
		Debug.Log("C#: Handle Currency " + currencyName + " " + balance.ToString());
		if(balance > 0)
			addItems(balance);
	}

	void OnGetCurrencyBalanceResponseHandler (string currencyName, int balance)
	{
		Debug.Log("C#: Handle Ballance " + currencyName + " " + balance.ToString ());
		if (balance > 0)
			addItems(balance);
	}

	void OnGetCurrencyBalanceResponseFailureHandler (string errorMessage)
	{
		Debug.Log("C#: Handle Ballance responce fail");
		StartCoroutine(lateConnect());
	}


	public void HandleConnectSuccess ()
	{
		Debug.Log("C#: Handle Connect Success");
		Tapjoy.GetCurrencyBalance();
		isConnected = true;
	}

	public void HandleConnectFailure ()
	{
		Debug.Log("C#: Handle Connect Failure");
		StartCoroutine (lateConnect ());
	}

	IEnumerator lateConnect ()
	{
		yield return new WaitForSeconds (10);
		Tapjoy.Connect ();
	}

	public void HandleViewWillOpen (int viewType)
	{
		Debug.Log ("C#: HandleViewWillOpen, viewType: " + viewType);
	}

	public void HandleViewDidOpen (int viewType)
	{
		Debug.Log ("C#: HandleViewDidOpen, viewType: " + viewType);
	}

	public void HandleViewWillClose (int viewType)
	{
		Debug.Log ("C#: HandleViewWillClose, viewType: " + viewType);
	}

	public void HandleViewDidClose (int viewType)
	{
		Debug.Log ("C#: HandleViewDidClose, viewType: " + viewType);
		// Each closed offer view starts a fresh balance query.
		Tapjoy.GetCurrencyBalance();
	}
}
