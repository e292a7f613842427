/*
 * Callback signature that is passed an item name, a count and a GameObject.
 */
using UnityEngine;

namespace Mimenia.SDK.Collections.Shops
{
	public delegate void ItemUpdatedHandler(string pName, int pCount, GameObject pObject);
}
