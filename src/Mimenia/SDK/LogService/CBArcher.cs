using UnityEngine;

namespace Mimenia.SDK.LogService
{
	/// <summary>
	/// The ad network's "more games" page; no ad network is linked, so it shows no page.
	/// </summary>
	public static class CBArcher
	{
		public static void ShowMore()
		{
			Debug.Log("CBArcher: more games page requested, no ad network linked");
		}
	}
}
