/*
 * Shows a required item with its have/need count and a button that buys the shortfall with rubies
 * at QuestTable's unit price.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class UIItemsBuyButton : UIItemIC
{
    public Button   BuyButton;
	public Image	okImage;
    public Text     price;

    public event System.Action ClickEvent;


    public  void    Init(string pName, int needCount, System.Action refresh)
    {
		image.sprite = Sprites.GetSpriteByName(pName);
		int haveCount = PlayerItems.itemCount(pName);
		int missingCount = needCount - haveCount;
        int needPrice = 0;

        // A surplus clamps to zero, and any shortfall costs at least 1 ruby. For example, need 5,
        // have 2 at a unit price of 3 costs 9.
        if (missingCount < 0)
        {
            missingCount = 0;
        }
        else if (missingCount > 0)
        {
            needPrice = QuestTable.ItemPrice(pName) * missingCount;
            if (needPrice < 1) needPrice = 1;
        }

        price.text = needPrice.ToString();
        BuyButton.onClick.RemoveAllListeners();
        BuyButton.onClick.AddListener(() => {
            Control.GUIClick = true;
            // An empty item name skips the purchase and only raises ClickEvent.
            if (String.IsNullOrEmpty(pName))
            {
                if (ClickEvent != null) ClickEvent();
            }
            else if (PlayerItems.itemCount("ruby") >= needPrice)
            {
                PlayerItems.RemoveItem("ruby", needPrice, Control.currentTarget, "rubyButton");
                PlayerItems.AddItem(pName, missingCount, EntityStorage.instance.gameObject);
                if (refresh != null) refresh();
                if (ClickEvent != null) ClickEvent();
                // Subscribers are dropped after a successful purchase, so later clicks no longer
                // raise them.
                ClickEvent = null;
            }
            else
            {
                GUID.instance.notEnough("ruby", needPrice, "Bank Button");
            }
        });

        // The button's parent object is shown only when something is missing.
        BuyButton.transform.parent.gameObject.SetActive(missingCount > 0);
        text.text       = missingCount <= 0 ? needCount + "/" + needCount : haveCount + "/" + needCount;
        text.color      = missingCount <= 0 ? GoodColor : BadColor;
		okImage.enabled = missingCount <= 0;
	}
}
