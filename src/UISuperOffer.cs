/*
 * Limited-time offer window for one virtual good. Init fills the price, bonus and count labels and
 * then opens the window. OnOpen wires the buy and close buttons and starts a countdown. Buy starts
 * the purchase for the good's tag and closes the window. OnClose clears the stored good, so a Buy
 * after closing logs an error instead of purchasing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UISuperOffer : WindowBase
{
    public Text percentText;
    public Text oldPriceText;
    public Text newPriceText;
    public Text countText;
    public Text timeText;
    public Button closeButton;
    public Button buyNowButton;
    public static UISuperOffer Instance;
    private virtualGood myGoods;

    public void Init(virtualGood good)
    {
        this.myGoods = good;
        this.oldPriceText.text = good.exPrice;
        this.newPriceText.text = good.price;
        this.percentText.text = good.bonusInside + "%";
        this.countText.text = good.count;
        this.Open();
    }

    public void Buy()
    {
        if (this.myGoods != null)
        {
            IAPWrapper.Purchase(this.myGoods.tag);
        }
        else
        {
            Debug.LogError("mygoods is null");
        }
        // Closes whether or not a purchase was started.
        this.Close(false);
    }

    public override void OnOpen()
    {
        this.buyNowButton.onClick.AddListener(Buy);
        this.closeButton.onClick.AddListener(() => this.Close(false));
        this.StartCoroutine(this.UpdateTime());
        base.OnOpen();
    }

    public override void OnClose()
    {
        this.myGoods = null;
        this.buyNowButton.onClick.RemoveAllListeners();
        this.closeButton.onClick.RemoveAllListeners();
        base.OnClose();
    }

    protected override void Awake()
    {
        UISuperOffer.Instance = this;
        base.Awake();
    }

    private IEnumerator UpdateTime()
    {
        // One WaitForSeconds object is reused for every tick.
        WaitForSeconds wait = new WaitForSeconds(1f);
        while (true)
        {
            long secondsLeft = SpecialOffer.instance.validThru - Clocks.time;
            // The countdown stops at zero instead of showing negative time; the label refreshes
            // once per second.
            if (secondsLeft < 0L)
                secondsLeft = 0L;
            this.timeText.text = Clocks.secToStr(secondsLeft);
            yield return wait;
        }
    }
}
