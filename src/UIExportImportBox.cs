/*
 * Slot views for the festival market. An export slot is empty, holds goods loaded for sale with
 * their coin price, or holds a coin reward ready to collect. Clicking an export slot opens
 * storage, collects the coins, or reopens loading for that good. An import slot shows an offered
 * item with its buy price, or a greyed icon with a check once bought. Clicking an import slot buys
 * the item through FestivalManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExportFestivaleBox : UIItems, IPointerClickHandler
{
	[SerializeField]
	Text priceText;
	[SerializeField]
	Text emptyText;
	[SerializeField]
	Text itemCountText;

	[SerializeField]
	Text gemPriceText;
	[SerializeField]
	Image itemIcon;
	[SerializeField]
	Image okIcon;
	[SerializeField]
	Image boxIcon;
	/// <summary>
	/// Index 0 is the plain box used for empty and goods slots; index 1 is the box for a coin
	/// reward.
	/// </summary>
	[SerializeField]
	Sprite[] boxSprite = new Sprite[2];

	private ItemPrice _myItem;

	public void ShowEmpty()
	{
		// Each price label is hidden through its parent object, which hides the whole price block.
		priceText.transform.parent.gameObject.SetActive(false);
		gemPriceText.transform.parent.gameObject.SetActive(false);
		emptyText.enabled = true;
		itemIcon.enabled = false;
		boxIcon.sprite = boxSprite[0];
		okIcon.enabled = false;
		itemCountText.enabled = false;
		// Null marks the slot as empty for OnPointerClick.
		_myItem = null;
	}

	public void ShowItem(ItemPrice item)
	{
		priceText.transform.parent.gameObject.SetActive(true);
		// The coin price comes from FestivalManager for this good and count.
		priceText.text = FestivalManager.Current.GetSellPrice(item.typeName, item.count).ToString();
		gemPriceText.transform.parent.gameObject.SetActive(false);
		emptyText.enabled = false;
		itemIcon.enabled = true;
		itemIcon.sprite = Sprites.GetSpriteByName(item.typeName);
		boxIcon.sprite = boxSprite[0];
		okIcon.enabled = false;
		itemCountText.enabled = true;
		itemCountText.text = "x" + item.count;
		_myItem = item;
	}

	public void ShowCoin(ItemPrice item)
	{
		priceText.transform.parent.gameObject.SetActive(true);
		priceText.text = FestivalManager.Current.GetSellPrice(item.typeName, item.count).ToString();
		gemPriceText.transform.parent.gameObject.SetActive(false);
		emptyText.enabled = false;
		itemIcon.enabled = true;
		itemIcon.sprite = Sprites.GetSpriteByName(item.typeName);
		boxIcon.sprite = boxSprite[1];
		okIcon.enabled = true;
		itemCountText.enabled = false;
		_myItem = item;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (_myItem == null)
		{
			// An empty slot opens storage with this slot's index, so the chosen good lands back in
			// the same place.
			UIStorage.Show(index);
			return;
		}

		// A coin slot collects its reward through FestivalManager and then shows itself as empty.
		if (_myItem.typeName == "coin")
		{
			FestivalManager.Current.GetReward(_myItem);
			ShowEmpty();
			return;
		}

		// Any other good reopens loading for this slot's index.
		UILoadGoods.Show(_myItem.typeName, index, true);
	}
}

public class ImportFestivalBox : UIItems, IPointerClickHandler
{
	[SerializeField]
	Text priceText;
	[SerializeField]
	Text itemCountText;
	[SerializeField]
	Image itemIcon;
	[SerializeField]
	Image okIcon;
	[SerializeField]
	Image boxIcon;
	[SerializeField]
	Sprite[] boxSprite = new Sprite[2];

	private FestivalManager.ItemFlagged _myItem;

	public void ShowEmpty(Sprite itemSprite)
	{
		priceText.transform.parent.gameObject.SetActive(false);
		itemIcon.sprite = itemSprite;
		// The grey material marks a bought item; ShowItem resets it to null when the slot is
		// reused.
		itemIcon.material = Materials.Get(MaterialType.Grayscale);
		boxIcon.sprite = boxSprite[0];
		okIcon.enabled = true;
		itemCountText.enabled = false;
	}

	public void ShowItem(FestivalManager.ItemFlagged item)
	{
		// An already bought offer shows the greyed look with the check mark, and the price block
		// is hidden.
		if (item.IsBought)
		{
			ShowEmpty(Sprites.GetSpriteByName(item.name));
			return;
		}

		priceText.transform.parent.gameObject.SetActive(true);
		priceText.text = FestivalManager.Current.GetBuyPrice(item.name, item.Count).ToString();
		itemIcon.material = null;
		itemIcon.sprite = Sprites.GetSpriteByName(item.name);
		boxIcon.sprite = boxSprite[1];
		okIcon.enabled = false;
		_myItem = item;

		itemCountText.enabled = true;
		itemCountText.text = "x" + item.Count;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (_myItem == null)
		{
			return;
		}

		// The slot switches to the bought look only when Buy reports success.
		if (FestivalManager.Current.Buy(_myItem))
		{
			ShowEmpty(Sprites.GetSpriteByName(_myItem.name));
		}
	}
}
