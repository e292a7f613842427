/*
 * One pack tile in the bank: a background sprite from the caller, a currency icon and amount, a
 * localised price built from "MONEY" plus the bank's money suffix with two price values, and an
 * optional sticker. A tap passes the stored good back to the caller's handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBankItem : UIItems {
    public virtualGood myGood;
    public int mult;

    public Text count;
    public Text price;

    public Image currency;
    public Image sticker;
    public Button button;
    public Image bg;

    public void Init(Sprite sprite, virtualGood good, Action<virtualGood> onClick, Sprite img = null)
    {
        bg.sprite = sprite;
        gameObject.SetActive(true);
        myGood = good;
        currency.sprite = Sprites.GetSpriteByName(good.item);
        count.text = good.count.ToString();
        price.text = Language.GetValue("MONEY" + BankAssets.moneySuffix, good.price.ToString(), good.OkPrice.ToString());
        // An empty icon name means no sticker, so the image is disabled.
        if (good.icon == string.Empty)
        {
            sticker.enabled = false;
        }
        else
        {
            sticker.sprite = Sprites.GetSpriteByName(good.icon);
            sticker.enabled = true;
        }

        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            onClick(myGood);
        });
    }
}
