// Stands in for the platform store (in-app billing). Every purchase is answered unpaid (failed or
// cancelled); only the tests can set the answer to paid, through the internal Paid flag.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace Billing
{
	public static class Store
	{
		internal static bool Paid;

		/// <summary>
		/// Asks the store to buy a product; the answer comes to onResult(sku, paid).
		/// </summary>
		public static void Purchase(string sku, Action<string, bool> onResult)
		{
			Console.Error.WriteLine("store: purchase " + sku + (Paid ? " paid" : " not paid"));
			onResult(sku, Paid);
		}
	}
}
