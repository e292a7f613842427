/*
 * Bank window listing purchasable packs for one page at a time, "coin" or "ruby", with two tab
 * buttons that switch the page and re-run Init. Init sets the localised title, rebuilds the list
 * one item per frame and updates the tab visuals. Tapping a pack stores it in buyingItem, starts
 * an IAP purchase by its tag and closes the window. Listeners added in OnOpen are all removed in
 * OnClose, keeping the pair balanced across reopenings.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIBank : WindowBase
{
    public static string from = string.Empty;
    public static UIBank instance;
    public UIItemsList Items;
    public Text title;
    public Button rubyButton;
    public Button coinButton;
    public Button closeButton;
    public virtualGood buyingItem;

    /// <summary>
    /// Page filter matched against each good's page, and also part of the title key; e.g. "coin"
    /// gives "BANK_COIN".
    /// </summary>
    public string currentItem = "coin";

    [SerializeField]
    private Sprite[] coinImageSprites;
    [SerializeField]
    private Sprite[] gemImageSprites;

    private UIBankTab rubyTab;
    private UIBankTab coinTab;
    private Coroutine loading;

    private void Start()
    {
        instance = this;
    }

    private IEnumerator loadItems()
    {
        int i = 0;
        Items.Clear();
        yield return null;
        // Walks the goods from last to first; i counts only goods on the current page, so it
        // indexes both the list slot and the sprite arrays.
        for (int j = BankAssets.virtualGoods.Count - 1; j >= 0; j--)
        {
            virtualGood good = BankAssets.virtualGoods[j];
            if (currentItem == good.page)
            {
                Sprite itemSprite = coinImageSprites[0];
                // Slots beyond the coin sprite count fall back to the first coin sprite.
                if (i < coinImageSprites.Length)
                {
                    itemSprite = currentItem == "coin" ? coinImageSprites[i] : gemImageSprites[i];
                }
                (Items.getElement(i, true) as UIBankItem).Init(itemSprite, good, _onClick);
                i++;
                yield return null;
            }
        }
    }

    public void Init()
    {
        title.text = Language.GetValue("BANK_" + currentItem.ToUpper(), string.Empty);
        if (loading != null)
            StopCoroutine(loading);
        loading = StartCoroutine(loadItems());
        TabChange(currentItem == "coin");
    }

    private void _onClick(virtualGood myGood)
    {
        buyingItem = myGood;
        purchase(myGood.tag);
        Close(false);
    }

    public void purchase(string pName)
    {
        IAPWrapper.Purchase(pName);
    }

    public void TabChange(bool isCoin)
    {
        // Tab components are looked up on first use and cached.
        if (rubyTab == null)
        {
            rubyTab = rubyButton.GetComponent<UIBankTab>();
        }
        if (coinTab == null)
        {
            coinTab = coinButton.GetComponent<UIBankTab>();
        }
        rubyTab.Reset(!isCoin);
        coinTab.Reset(isCoin);
    }

    public override void OnOpen()
    {
        closeButton.onClick.AddListener(() => Close(false));
        rubyButton.onClick.AddListener(() => { currentItem = "ruby"; Init(); });
        coinButton.onClick.AddListener(() => { currentItem = "coin"; Init(); });
        Control.Disable();
        Init();
        base.OnOpen();
    }

    public override void OnClose()
    {
        coinButton.onClick.RemoveAllListeners();
        rubyButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        // Clears the purchase wrapper's checking flag whenever the bank closes.
        WrapperBase.instance.checking = false;
        gameObject.SetActive(false);
        Control.Enable();
        base.OnClose();
    }

    /// <summary>
    /// Entry point for other code to open the bank on a given page, e.g. "ruby".
    /// </summary>
    internal void Init(string pItem)
    {
        currentItem = pItem;
        Open();
    }
}
