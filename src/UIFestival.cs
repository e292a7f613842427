/*
 * Festival market window. Four export slots are filled through AddItem. Each refresh first shows
 * pending coin rewards, then loaded goods clamped to current stock, then the import offers, the
 * wait time and whether an order can leave. It refreshes on FestivalManager updates and ticks the
 * restock clock each second while open. TryOpen blocks players below the festival level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class UIFestival : WindowBase
{
	[SerializeField]
	Button closeButton;

	[SerializeField]
	UIItemsList itemsExport;
	[SerializeField]
	Text timeExport;
	[SerializeField]
	GameObject textExport;

	[SerializeField]
	UIItemsList itemsImport;
	[SerializeField]
	Text timeImport;
	[SerializeField]
	Button sendOrder;
	[SerializeField]
	Button reRollItems;

	public static UIFestival Instance;

	/// <summary>
	/// Gems spent per reroll of the offers.
	/// </summary>
	private int reRollPrice = 5;
	/// <summary>
	/// One entry per export slot by position, with null meaning empty. The array survives closing
	/// and is reset only after a successful sale.
	/// </summary>
	internal ItemPrice[] exportItemArray = new ItemPrice[4];

	/// <summary>
	/// This is a fresh copy of the array, null entries included, so slot positions are kept.
	/// </summary>
	private List<ItemPrice> exportItemList
	{
		get
		{
			List<ItemPrice> tempList = new List<ItemPrice>();
			foreach (var item in exportItemArray)
			{
				tempList.Add(item);
			}
			return tempList;
		}
	}

	private void SendOrder()
	{
		if (FestivalManager.Current.Sell(exportItemList))
		{
			Close();
			// The slots are cleared only when Sell succeeds; a failed sale keeps them loaded.
			exportItemArray = new ItemPrice[4];
		}
	}

	private void TryReRoll()
	{
		var rubies = PlayerItems.itemCount("ruby");

		if (rubies >= reRollPrice)
		{
			PlayerItems.RemoveItem("ruby", reRollPrice, gameObject, "festival");
			DoReRoll();
		}
		else
		{
			// Without enough gems, the move target is cancelled, a delayed notice is shown, and
			// the window closes.
			ControlMoveTarget.OnCancelButton();
			GUID.instance.NotEnoughDelay("ruby", reRollPrice, "UINeedResources");
			Close();
		}
	}

	private void DoReRoll()
	{
		FestivalManager.Current.GenerateItems(false);
		Refresh();
	}

	public void AddItem(ItemPrice item, int index)
	{
		exportItemArray[index] = item;
		// Opening after the assignment shows the new slot; a window that is already open still
		// gets a refresh through its other triggers.
		Open();
	}

	public int ItemInListCount(string myItem)
	{
		int count = 0;
		foreach (var item in exportItemArray)
		{
			// Counts of the same good are added over all slots. Two slots holding wheat ×3 and ×2
			// give 5.
			if (item != null && myItem == item.typeName) count += item.count;
		}
		return count;
	}

	public IEnumerator RefreshImportTime()
	{
		var sec = new WaitForSeconds(1);
		while (true)
		{
			timeImport.text = Clocks.HourToString(FestivalManager.Current.nextRestock);
			yield return sec;
		}
	}

	private void Refresh()
	{
		var reward = FestivalManager.Current.Reward;
		int index = 0;

		// Rewards take the first slots. With one reward, the goods loop starts at slot 1 and the
		// good stored at slot 0 isn't shown.
		if (reward != null && reward.Count > 0)
		{
			foreach (var item in reward)
			{
				var box = (ExportFestivaleBox)itemsExport.getElement(index);
				box.ShowCoin(item);
				index++;
			}
		}

		for (int i = index; i < exportItemArray.Length; i++)
		{
			var itemName = exportItemArray[i] != null ? exportItemArray[i].typeName : string.Empty;
			var count = itemName.Equals(string.Empty) ? 0 : PlayerItems.itemCount(itemName);
			var box = (ExportFestivaleBox)itemsExport.getElement(i);

			// A slot whose good is no longer in stock is emptied in the array as well as on
			// screen.
			if (exportItemArray[i] == null || count <= 0)
			{
				box.ShowEmpty();
				exportItemArray[i] = null;
				continue;
			}


			// The load is clamped to stock. Loading 10 while holding 6 replaces the entry with 6.
			if (exportItemArray[i].count > count)
			{
				exportItemArray[i] = new ItemPrice(itemName, count);
			}
			box.ShowItem(exportItemArray[i]);
		}

		itemsImport.Clear(0);
		int j = 0;

		foreach (var item in FestivalManager.Current.BuyingItems)
		{
			var box = (ImportFestivalBox)itemsImport.getElement(j);
			box.ShowItem(item);
			j++;
		}

		float secToWay = FestivalManager.Current.GetWaitTime(exportItemList);

		timeExport.text = Clocks.secToStr(secToWay);

		// The depart hint appears only when FestivalManager allows the current load to leave.
		textExport.SetActive(FestivalManager.Current.CanDepart(exportItemList));
	}


	public override void OnOpen()
	{
		// The subscription here is removed in OnClose, so a closed window doesn't refresh.
		FestivalManager.OnFestivalItemUpdate += OnFestivalItemUpdate;
		closeButton.onClick.AddListener(() => Close());
		sendOrder.onClick.AddListener(SendOrder);
		reRollItems.onClick.AddListener(TryReRoll);
		StartCoroutine(RefreshImportTime());
		Refresh();
	}

	private void OnFestivalItemUpdate()
	{
		Refresh();
	}

	public override void OnClose()
	{
		FestivalManager.OnFestivalItemUpdate -= OnFestivalItemUpdate;
		// This also stops the endless RefreshImportTime loop.
		StopAllCoroutines();
		sendOrder.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
		reRollItems.onClick.RemoveAllListeners();
	}

	protected override void Awake()
	{
		Instance = this;
		base.Awake();
	}

	protected override bool TryOpen()
	{
		// The required level is shown as floating text and the window stays closed.
		if (Player.instance.level < FestivalManager.Current.Level)
		{
			SoaringText.instance.Show(FestivalManager.Current.Level);
			return false;
		}

		// FestivalManager is checked before every successful open.
		FestivalManager.Current.Check();
		return true;
	}

}
