/*
 * Storage window listing the player's items one category at a time. OnOpen wires the buttons,
 * fills the capacity labels, disables map control and loads the current page. changePage clears
 * the grid, refreshes the tab highlights and restarts the coroutine that adds one matching item
 * per frame. The last viewed category is kept between openings, starting at PRODUCT.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIStorage : WindowBase
{
    public UIStorageTab[] Tabs = new UIStorageTab[3];
    public UIItemsList itemsGrid;
    public StoreProgressBar storeProgress;
    public Button CloseButton;
    public Button ExtendButton;
    public Text storeLabel;
    public Text upLabel;
    public static UIStorage instance;
    /// <summary>
    /// Persists across openings because OnOpen reloads whatever page was last chosen.
    /// </summary>
    private ItemCategory currentPage = ItemCategory.PRODUCT;
    /// <summary>
    /// -1 means no box was chosen; Show sets it before opening and OnClose resets it.
    /// </summary>
    public static int _boxIndex = -1;
    protected override void Awake()
    {
        UIStorage.instance = this;
    }

    private void ResetTabs()
    {
        foreach (UIStorageTab uiStorageTab in this.Tabs)
            uiStorageTab.Reset(this.currentPage);
    }

    private IEnumerator loadItem()
    {
        int nr = 0;
        foreach (string itemName  in PlayerItems.instance.itemsKeys())
        {
            ItemType itemType = Items.GetItemType(itemName);
            // Items with an unknown type or another category are skipped without using a slot, so
            // filled slots stay contiguous from 0.
            if (itemType != null && itemType.category == this.currentPage)
            {
                var storageItem = this.itemsGrid.getElement(nr, true) as UIItemStorage;
                storageItem.Init(itemName);
                nr+=1;
                yield return null;
            }
        }
    }

    public void changePage(ItemCategory pName)
    {
        this.itemsGrid.Clear(0);
        this.currentPage = pName;
        this.ResetTabs();
        // Stops a fill still running for the previous category before starting the new one.
        this.StopAllCoroutines();
        this.StartCoroutine(this.loadItem());
    }

    public override void OnOpen()
    {
        this.storeProgress.calcProgress();
        this.CloseButton.onClick.AddListener(() => this.Close(false));
        this.ExtendButton.onClick.AddListener(() =>
        {
            UIManager.Instance.OpenWindow<UIExtendStorage>();
        });
        this.upLabel.text = Language.GetValue("STOREUP", string.Empty);
        // Shows total item count over capacity, such as "37 / 50", through the STORE text.
        this.storeLabel.text = Language.GetValue("STORE", PlayerItems.TotalCount.ToString() + " / " + EntityStorage.capacity.ToString());
        Control.Disable();
        changePage(this.currentPage);
        base.OnOpen();
    }

    public override void OnClose()
    {
        this.CloseButton.onClick.RemoveAllListeners();
        this.ExtendButton.onClick.RemoveAllListeners();
        Control.Enable();
        Control.GUIClick = false;
        _boxIndex = -1;
        base.OnClose();
    }

    public static void Show(int boxIndex = -1)
    {
        UIStorage._boxIndex = boxIndex;
        UIManager.Instance.OpenWindow<UIStorage>();
    }
}
