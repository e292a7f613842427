/*
 * Lets the player choose how many of one item to load into a festival export box. Show records the
 * box index in a static field and fills the shared window through SetItem; Up and Down step the
 * count between zero and a maximum, and each change refreshes bar, count text and sell price
 * through SetProgress. Sending passes the choice to UIFestival, and the item button returns to the
 * storage view for the same box.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadGoods : WindowBase
{
    [SerializeField]
    private Button sendOrder;
    [SerializeField]
    private Button itemButton;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Text itemInStorageText;
    [SerializeField]
    private Text itemForLoadText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Button upButton;
    [SerializeField]
    private Button downButton;
    [SerializeField]
    private StoreProgressBar progressBar;

    string _myItem;
    int _currentCount, _currentMax;

    static int _boxIndex = -1;

    /// <summary>
    /// Возврашет на склад.
    /// </summary>
    void ResetItem()
    {
        UIStorage.Show(_boxIndex);
    }
    /// <summary>
    /// Отправляет заказ
    /// </summary>
    void SendOrder()
    {
        // A count of zero is sent as a null ItemPrice rather than an entry with zero items.
        var _itemPrice = _currentCount <= 0 ? null : new ItemPrice(_myItem, _currentCount);
        UIFestival.Instance.AddItem(_itemPrice, _boxIndex);
    }
    /// <summary>
    /// Увеличивает количество предмета в заказе
    /// </summary>
    void Up()
    {
        if(_currentCount < _currentMax)
        {
            _currentCount++;
            SetProgress();
        }
    }
    /// <summary>
    /// Уменьшает количество предмета в заказе
    /// </summary>
    void Down()
    {
        if(_currentCount > 0)
        {
            _currentCount--;
            SetProgress();
        }
    }
    void SetProgress()
    {
        progressBar.calcProgress(_currentCount, _currentMax);
        itemForLoadText.text = _currentCount + "/" + _currentMax;
        // The festival is asked for a price only when the count is positive; zero shows "0".
        priceText.text = _currentCount <= 0 ? "0" : FestivalManager.Current.GetSellPrice(_myItem, _currentCount).ToString();
    }
    void SetItem(string myItem, bool reset)
    {
        if(!IsOpened)
            Open();

        _myItem = myItem;
        itemImage.sprite = Sprites.GetSpriteByName(myItem);

        // The maximum becomes the smaller of the festival buy limit and the stock not yet placed
        // in festival boxes.
        _currentMax = FestivalManager.Current.GetMaxBuyCount(myItem);
        var inFestShop = UIFestival.Instance.ItemInListCount(myItem);
        if (reset)
        {
            // When a filled box is reopened, its current count is taken back out of inFestShop so
            // those items count as available again: with 10 in stock, 4 in festival boxes and 3 of
            // them in this box, storage shows 9 and the count starts at 3.
            _currentCount = UIFestival.Instance.exportItemArray[_boxIndex].count;
            inFestShop -= _currentCount;
            itemInStorageText.text = (PlayerItems.itemCount(myItem) - inFestShop).ToString();
            if (_currentMax > (PlayerItems.itemCount(myItem) - inFestShop))
            {
                _currentMax = (PlayerItems.itemCount(myItem) - inFestShop);
            }
            SetProgress();
        }
        else
        { 
            itemInStorageText.text = (PlayerItems.itemCount(myItem) - inFestShop).ToString();
            if (_currentMax > (PlayerItems.itemCount(myItem) - inFestShop))
            {
                _currentMax = (PlayerItems.itemCount(myItem) - inFestShop);
            }
            // A fresh item starts at one piece when any are available, else at zero.
            _currentCount = _currentMax <= 0 ? 0 : 1 ;
            SetProgress();
        }
    }

    public override void OnOpen()
    {
        closeButton.onClick.AddListener(() => Close());
        sendOrder.onClick.AddListener(SendOrder);
        itemButton.onClick.AddListener(ResetItem);
        upButton.onClick.AddListener(Up);
        downButton.onClick.AddListener(Down);
    }
    public override void OnClose()
    {
        sendOrder.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        itemButton.onClick.RemoveAllListeners();
        upButton.onClick.RemoveAllListeners();
        downButton.onClick.RemoveAllListeners();
    }

    public static void Show(string myItem, int box, bool reset = false)
    {
        _boxIndex = box;
        var itemLoadWindow = UIManager.Instance.GetWindow<UILoadGoods>();
        itemLoadWindow.SetItem(myItem, reset);
    }
}
