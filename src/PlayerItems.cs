/*
 * Keeps the player's item counts in a dictionary from item name to counter and reports changes
 * through two static events. AddItem and RemoveItem change counts, then go through OnItemsUpdate,
 * which recomputes TotalCount, may show a drop effect and raises the events. "experience" goes to
 * the player instead of the dictionary. Serialize writes the counts as a JSON array of {type,
 * count} objects into serializedItems, and Unserialize rebuilds the dictionary from that string or
 * seeds a starting inventory.
 */
using UnityEngine;
using Mimenia.SDK.Achievements;
using Mimenia.SDK.Collections.Shops;
using Mimenia.SDK.Plugins;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class PlayerItems : MonoBehaviour
{
	/// <summary>
	/// AddItem, RemoveItem and Unserialize compare against literals with these same values, so
	/// changing a constant here does not change them.
	/// </summary>
	public const string ExperienceName = "experience";
	public const string rubyName = "ruby";
	public const string coinName = "coin";
	public const string nailName = "metal";
	/// <summary>
	/// Assigned by the profile loader before Unserialize, and rewritten by every Serialize.
	/// </summary>
	public string serializedItems;
	public static PlayerItems instance;
	/// <summary>
	/// Cached sum from totalCount, refreshed on each OnItemsUpdate.
	/// </summary>
	public static int TotalCount;
	/// <summary>
	/// RemoveItem deletes an entry when its count drops exactly to zero.
	/// </summary>
	private Dictionary<string, counter> items = new Dictionary<string, counter>();
	private static PlayerItemsHandler itemsUpdated;
	private static ItemUpdatedHandler itemUpdatedExtended;

	public static event PlayerItemsHandler ItemsUpdatedEvent
	{
		// The synchronized accessors lock while combining delegates, so concurrent subscribe and
		// unsubscribe calls do not lose handlers.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			itemsUpdated += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			itemsUpdated -= value;
		}
	}

	public static event ItemUpdatedHandler ItemUpdatedExtendedEvent
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			itemUpdatedExtended += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			itemUpdatedExtended -= value;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	public static void callEvent()
	{
		// Requires at least one ItemsUpdatedEvent subscriber, since the delegate is invoked
		// without a null check.
		itemsUpdated();
	}

	/// <summary>
	/// The drop effect needs a source object and a non-zero count. The extended event is skipped
	/// for an empty name, a free grant or a missing object.
	/// </summary>
	public static void OnItemsUpdate(string pName, int pCount, GameObject pObject, bool free = false)
	{
		TotalCount = totalCount();
		if (pObject != null && pCount != 0)
		{
			// Unity's bool conversion treats a destroyed object as false, and in that case the
			// drop falls back to Control.currentTarget.
			GUID.instance.DropContainer.DropItem(pName, (!pObject) ? Control.currentTarget : pObject, pCount);
		}
		itemsUpdated();
		if (!string.IsNullOrEmpty(pName) && !free && pObject != null)
		{
			itemUpdatedExtended(pName, pCount, pObject);
		}
	}

	public static void adddelayed(string pName, int count, GameObject obj)
	{
		instance.StartCoroutine(instance.delayer(pName, count, obj));
	}

	private IEnumerator delayer(string pName, int count, GameObject obj)
	{
		// After the wait it adds with delay false, so the grant is not rescheduled again.
		yield return new WaitForSeconds(2f);
		AddItem(pName, count, obj, false, false);
	}

	/// <summary>
	/// Positive bonuses are added as non-free grants coming from the storage object. The purchase
	/// is then recorded, the profile is saved at once and the purchase is tracked.
	/// </summary>
	public static void purchase(string sku)
	{
		var virtualGood = BankAssets.getGood(sku);
		if (virtualGood == null)
		{
			Debug.LogError("not found good for " + sku);
		}
		else
		{
			if (virtualGood.bonuses != null && virtualGood.bonuses.Length > 0)
			{
				foreach (var virtualBonus in virtualGood.bonuses)
				{
					if (virtualBonus.count > 0)
					{
						AddItem(virtualBonus.name, virtualBonus.count, EntityStorage.instance.gameObject, true, false);
					}
				}
			}
			Mimenia.SDK.BannerRouter.BannerRouter.SetEvent(Mimenia.SDK.BannerRouter.RouterEvent.BUY, virtualGood.item + ":" + virtualGood.price + "/" + virtualGood.tag);
			GUID.instance.message(Language.GetValue("BUY"), Language.GetValue("BUY_" + virtualGood.item.ToUpper(), virtualGood.count), string.Empty, string.Empty);
			Profile.addBuy(sku);
			SpecialOffer.checkCurrentOffer();
			Profile.instance.SaveNow(true, false);
			Statistics.TrackPurchase(virtualGood);
		}
	}

	/// <summary>
	/// A null instance makes this a no-op. With delay, the grant runs two seconds later.
	/// "experience" goes to Player.AddExperience and is never stored. The coin sound plays before
	/// the empty-name check.
	/// </summary>
	public static void AddItem(string pName, int count, GameObject obj = null, bool delay = false, bool free = false)
	{
		if (instance == null)
			return;
		if (delay)
		{
			adddelayed(pName, count, obj);
		}
		else if (pName == "experience")
		{
			if (obj != null)
			{
				SoundControl.instance.PlaySound(SoundControl.instance.expSound);
			}
			Player.AddExperience(count);
			OnItemsUpdate(pName, count, obj);
		} else {
			if (pName == "coin" && obj != null)
			{
				SoundControl.instance.PlaySound(SoundControl.instance.coinSound);
			}
			if (string.IsNullOrEmpty(pName))
			{
				return;
			}
			if (instance.items.ContainsKey(pName))
			{
				instance.items[pName].Add(count);
			} 
			else 
			{
				instance.items[pName] = new counter(count);
			}
			OnItemsUpdate(pName, count, obj, free);
		}
	}

	/// <summary>
	/// Example with 5 held: removing 5 deletes the entry, removing 3 leaves 2, and removing 7
	/// returns false and changes nothing; an unknown name also returns false.
	/// </summary>
	public static bool RemoveItem(string pName, int count, GameObject obj, string pStatisticTag)
	{
		if (pName == null || pName == string.Empty)
		{
			return false;
		}
		if (instance.items.ContainsKey(pName))
		{
			var have = instance.items[pName].count;
			if (have < count)
			{
				return false;
			}
			if (pName == "ruby")
			{
				Statistics.TrackEvent("Monetization", "SpentRuby", !(obj == null) ? obj.name : " ", count);
			}
			if (have == count)
			{
				instance.items.Remove(pName);
			}
			else
			{
				instance.items[pName].count = have - count;
			}
			OnItemsUpdate(pName, -count, obj);
			if (pName == "coin")
			{
				SoundControl.instance.PlaySound(SoundControl.instance.coinSound);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starter items are granted as free, so they raise no extended event. This happens only when
	/// no data is stored and the player is below level 2.
	/// </summary>
	public static void Unserialize()
	{
		instance.items.Clear();
		if (string.IsNullOrEmpty(instance.serializedItems) && Player.instance.level < 2)
		{
			AddItem("coin", 100, null, false, true);
			AddItem("ruby", 10, null, false, true);
			AddItem("corn", 4, null, false, true);
			AddItem("wheat", 5, null, false, true);
			AddItem("feed_chicken", 6, null, false, true);
			AddItem("egg", 6, null, false, true);
			AddItem("batton", 5, null, false, true);
			AddItem("honey", 5, null, false, true);
			AddItem("icon_axe", 1, null, false, true);
			AddItem("icon_shovel", 2, null, false, true);
			AddItem("icon_saw", 2, null, false, true);
			AddItem("icon_pick", 2, null, false, true);
		}
		else
		{
			var json = new JSONObject(instance.serializedItems);
			var list = json.list;
			foreach (var item in list)
			{
				if (item.HasField("type"))
				{
					// A later duplicate type overwrites an earlier one, and the JSON number is
					// truncated by the int cast.
					instance.items[item.GetField("type", null).str] = new counter((int)item.GetField("count", null).n);
				}
			}
			// Stored straw is converted to coins at 15 each, so 4 straw gives 60 coins, and the
			// straw entry is removed.
			if (instance.items.ContainsKey("straw"))
			{
				if (instance.items["straw"].count > 0)
				{
					AddItem("coin", instance.items["straw"].count * 15, null, false, true);
				}
				instance.items.Remove("straw");
			}
			// With an empty name and no object, only TotalCount and ItemsUpdatedEvent fire.
			OnItemsUpdate(string.Empty, 0, null);
		}
	}

	/// <summary>
	/// Each entry looks like {"type":"coin","count":100}. The result is also cached in
	/// serializedItems.
	/// </summary>
	public static string Serialize()
	{
		var json = new JSONObject(JSONObject.Type.ARRAY);
		var enumerator = instance.items.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				var current = enumerator.Current;
				var entry = new JSONObject(JSONObject.Type.OBJECT);
				entry.AddField("type", current.Key);
				entry.AddField("count", current.Value.count);
				json.Add(entry);
			}
		}
		finally
		{
			enumerator.Dispose();
		}
		instance.serializedItems = json.print();
		return instance.serializedItems;
	}

	public string[] itemsKeys()
	{
		// The array is sized to the dictionary count and filled in its enumeration order.
		var keys = new string[items.Count];
		var index = 0;
		var enumerator = items.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				var current = enumerator.Current;
				keys[index++] = current.Key;
			}
		}
		finally
		{
			enumerator.Dispose();
		}
		return keys;
	}

	/// <summary>
	/// Raises no event and leaves TotalCount stale; a zero count keeps the entry.
	/// </summary>
	public static void SetItemCount(string pName, int pCount)
	{
		if (instance.items.ContainsKey(pName))
		{
			instance.items[pName].count = pCount;
		}
		else
		{
			instance.items[pName] = new counter(pCount);
		}
	}

	public static int itemCount(string pName)
	{
		if (string.IsNullOrEmpty(pName))
		{
			return 0;
		}
		return instance.items.ContainsKey(pName) ? instance.items[pName].count : 0;
	}

	/// <summary>
	/// An empty array returns true. Prices are checked one at a time, not summed, so two prices of
	/// 3 coins pass with only 4 coins held.
	/// </summary>
	public static bool Enough(ItemPrice[] items)
	{
		foreach (var itemPrice in items)
		{
			if (itemCount(itemPrice.typeName) < itemPrice.count)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// RemoveItem's result is not checked, so an item held short is skipped while the others are
	/// still taken; Enough is the check that all can be paid.
	/// </summary>
	public static void pay(ItemPrice[] items, GameObject go)
	{
		foreach (var itemPrice in items)
		{
			RemoveItem(itemPrice.typeName, itemPrice.count, go, "pay");
		}
	}

	/// <summary>
	/// Sums the counts of known types outside the COIN and TOOL categories; unknown types are
	/// logged and not counted.
	/// </summary>
	private static int totalCount()
	{
		var total = 0;
		var enumerator = instance.items.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				var current = enumerator.Current;
				var itemType = Items.GetItemType(current.Key);
				if (itemType != null && itemType.category != ItemCategory.COIN)
				{
					if (itemType.category != ItemCategory.TOOL)
					{
						total += current.Value.count;
					}
				}
				else if (itemType == null)
				{
					Debug.Log(current.Key + " have not category!");
				}
			}
		}
		finally
		{
			enumerator.Dispose();
		}
		return total;
	}
}
