using UnityEngine;

/// <summary>
/// The purchase entry: asks the store for a product and grants it only when the store answers
/// paid. One purchase is checked at a time.
/// </summary>
public static class IAPWrapper
{
	public static void Purchase(string pSku)
	{
		if (WrapperBase.instance.checking)
		{
			return;
		}
		WrapperBase.instance.checking = true;
		Billing.Store.Purchase(pSku, OnResult);
	}

	private static void OnResult(string pSku, bool pPaid)
	{
		WrapperBase.instance.checking = false;
		if (pPaid)
		{
			PlayerItems.purchase(pSku);
		}
		else
		{
			Debug.Log("purchase not paid: " + pSku);
		}
	}
}
