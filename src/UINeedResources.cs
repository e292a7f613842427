/*
 * Shows a window asking the player to pay rubies for items they lack, or for one more room slot.
 * Either MainInit overload fills the shared fields: item dictionary, ruby price, accept and
 * decline callbacks, and the addItems flag. It then opens the window and fills the item list one
 * entry per frame. OnBuyClick checks the ruby balance. On success it optionally grants the items
 * and runs the accept callback a frame later through ExecuteBuyAction. Otherwise it shows a
 * not-enough prompt. Closing without buying runs the decline callback and Clear resets the shared
 * state for the next use.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class UINeedResources : WindowBase
{
    public Text Label;
    public Text Comment;
    public Text ButLabel;
    public Text PriceText;
    public GridLayoutGroup Grid;
    public Button CloseButton;
    public Button BuyButton;
    public UIItemsList ItemsList;
    /// <summary>
    /// Item name to missing count. Clear empties this same object, so after MainInit it is the
    /// caller's dictionary that gets emptied.
    /// </summary>
    Dictionary<string, int> myItems = new Dictionary<string, int>();
    System.Action onCancel;
    System.Action onBuyAction;

    /// <summary>
    /// Rubies charged by OnBuyClick; 0 means not yet computed, and MainInit only computes it when
    /// it is still 0 or less.
    /// </summary>
    int price;
    /// <summary>
    /// Grid cell size from the prefab, captured on the first SetCellSize call so later calls can
    /// restore it.
    /// </summary>
    Vector2 cellSize;

    bool addItems = true;
    /// <summary>
    /// True between a successful purchase and ExecuteBuyAction, so OnClose skips Clear and the
    /// state survives until the accept callback has run.
    /// </summary>
    bool isBuying = false;

    /// <summary>
    /// Picks a localization tag for the entity kind. A tree named "Chest" must be tested before the
    /// general tree case or it would get the tools tag.
    /// </summary>
    public static string TextTag(EntityBase pEntity)
    {

        if (pEntity.WhoAmI == EntityTypes.GARDENBED)
            return "RUBY_SEEDS";
        if (pEntity.WhoAmI == EntityTypes.ANIMAL)
            return "RUBY_FEED";
        if (pEntity.WhoAmI == EntityTypes.TREE && pEntity.name == "Chest")
            return "RUBY_KEY"; 
        if (pEntity.WhoAmI == EntityTypes.TREE || pEntity.WhoAmI == EntityTypes.DEADPLANT)
            return "RUBY_TOOLS";
        if (pEntity.WhoAmI == EntityTypes.BUILDING)
            return "RUBY_BUILD";
        return "RUBY_CRAFT";//крафт
    }

    public override void OnOpen()
    {
        // Listeners are added on every open and removed in OnClose, so reopening never stacks
        // duplicate handlers.
        CloseButton.onClick.AddListener(delegate { Close(); });
        BuyButton.onClick.AddListener(OnBuyClick);
        Control.Disable();
    }

    public override void OnClose()
    {
        CloseButton.onClick.RemoveAllListeners();
        BuyButton.onClick.RemoveAllListeners();
        // Runs only when no purchase cleared it, so the decline callback fires on a plain close or
        // on a failed purchase, never after a successful one.
        if (onCancel != null)
        {
            onCancel();
            onCancel = null;
        }
        if (!isBuying)
            Clear();
        Control.Enable();
    }

    void SetCellSize(int count)
    {
        // Restoring the cached size first keeps shrinking from compounding across openings.
        if (cellSize.Equals(Vector2.zero)) cellSize = Grid.cellSize;
        Grid.cellSize = cellSize;
        // Up to four cells keep the prefab size. With more, the cells share 440 units of width: 8
        // items give 55 wide by 75 high.
        if (count > 4)
        {
            var width = 440f / count;
            var height = width + 20;
            Grid.cellSize = new Vector2(width, height);
        }
    }

    /// <summary>
    /// Waits one frame, then fills one list row per frame in the dictionary's enumeration order.
    /// </summary>
    public IEnumerator SetItems()
    {
        yield return null;
        int i = 0;
        foreach (KeyValuePair<string, int> element in myItems)
        {
            ((UIItemIC)ItemsList.getElement(i++, true)).Init(Sprites.GetSpriteByName(element.Key), element.Value);
            yield return null;
        }
    }

    public void MainInit(Dictionary<string, int> needItem, System.Action acceptAction, System.Action declineAction = null, bool addItems = true, string titleTag = "NAWINDOW", string textTag = "RUBY_TRADE", string buttonTextTag = "NAWBUTTON")
    {

        onBuyAction = acceptAction;
        // Appending this makes running the accept callback drop any pending decline callback.
        onBuyAction += delegate { onCancel = null; };
        onCancel = declineAction;
        this.addItems = addItems;
        myItems = needItem;
        Label.text = Language.GetValue(titleTag);
        Comment.text = Language.GetValue(textTag);
        ButLabel.text = Language.GetValue(buttonTextTag);
        // A price left over from an earlier call is kept; only Clear resets it to 0. A computed
        // total of 0 is raised to 1 on the next line, so the price is never below one ruby.
        price = price <= 0 ? Price(myItems) : price;
        price = price <= 0 ? 1 : price;
        SetCellSize(myItems.Count);
        Open();
        StartCoroutine(SetItems());
        PriceText.text = price.ToString();
    }

    /// <summary>
    /// Converts required amounts into missing amounts before calling the dictionary overload.
    /// Needing 5 and owning 2 lists 3, and items already owned in full are left out. A repeated
    /// typeName makes Dictionary.Add throw.
    /// </summary>
    public void MainInit(IList<ItemPrice> needItem, System.Action acceptAction, System.Action declineAction, bool addItems = true, string titleTag = "NAWINDOW", string textTag = "RUBY_TRADE", string buttonTextTag = "NAWBUTTON")
    {
        Dictionary<string, int> dict = new Dictionary<string, int>();
        foreach (var need in needItem)
        {
            int count = need.count - PlayerItems.itemCount(need.typeName);
            if (count > 0)
                dict.Add(need.typeName, count);
        }
        MainInit(dict, acceptAction, declineAction, addItems, titleTag, textTag, buttonTextTag);
    }
    void Clear()
    {
        addItems = true;
        myItems.Clear();
        price = 0;
        ItemsList.Clear(0);
        onBuyAction = null;
    }

    /// <summary>
    /// Coins cost 1 ruby plus one per 8 coins, so 20 coins cost 1 + 2 = 3. Other items cost their
    /// quest table price times the count.
    /// </summary>
    int Price(Dictionary<string, int> myItems)
    {
        int sum = 0;
        foreach (var item in myItems)
        {
            if (item.Key == "coin")
                sum += 1 + item.Value / 8;
            else
                sum += QuestTable.ItemPrice(item.Key, true) * item.Value;
        }
        return sum;
    }

    void OnBuyClick()
    {
        int rubies = PlayerItems.itemCount("ruby");
        if (rubies >= price)
        {
            // The balance was checked just above, so this removal is expected to succeed.
            PlayerItems.RemoveItem("ruby", price, gameObject, "notEnought");
            if (addItems)
            {
                foreach (var item in myItems)
                {
                    PlayerItems.AddItem(item.Key, item.Value, null, false, false);
                }
            }
            onCancel = null;
            isBuying = true;
            // The accept callback is deferred a frame, so it runs after Close below has finished
            // OnClose.
            StartCoroutine(ExecuteBuyAction());
        }
        else
        {
            ControlMoveTarget.OnCancelButton();
            GUID.instance.NotEnoughDelay("ruby", price, "UINeedResources");
        }
        // Closes on both branches. After a failure onCancel is still set, so OnClose runs the
        // decline callback and clears.
        Close();
    }

    IEnumerator ExecuteBuyAction()
    {
        yield return null;
        // Clear follows so the next MainInit starts with price 0 and addItems true.
        onBuyAction.Execute();
        isBuying = false;
        Clear();
    }

    #region ROOM
    /// <summary>
    /// Offers one more room slot in the yard for rubies. Nothing is added to the inventory; the
    /// accept path raises the yard's slot count and then calls the caller's action.
    /// </summary>
    public void initRoom(EntityBase ent, EntityBase yard, Action acceptAction)
    {
        onBuyAction = () => { yard.stackSlotAvail++; acceptAction(); };
        addItems = false;
        Label.text = Language.GetValue("NAROOM");
        ButLabel.text = Language.GetValue("ROOMBUTTON");
        if (ent.name == "sheep")
        {
            Comment.text = Language.GetValue("RUBY_ROOM_2", Language.GetValue("SHEEPFOLD").ToLower());
        }
        else
        {
            Comment.text = Language.GetValue("RUBY_ROOM_1", Language.GetValue(yard.name).ToLower());
        }

        int missingCoins = ent.shopItem.priceVal - PlayerItems.itemCount("coin");
        // Only records the coin shortfall. The price below does not use it. Dictionary.Add throws
        // if a "coin" entry is still present from an earlier opening.
        myItems.Add("coin", missingCoins);
        SetCellSize(1);
        ((UIItemIC)ItemsList
           .getElement(0, true))
           .Init(Sprites.GetSpriteByName(ent.name),
                 Language.GetValue("ROOM_COUNT", (yard.stackSlotAvail + 1).ToString(), yard.StackSlotMax.ToString()));
        // Ten rubies per slot above the base count: with 3 slots available and a base of 2, the
        // next slot costs (3 + 1 - 2) * 10 = 20.
        price = (yard.stackSlotAvail + 1 - yard.stackSlotBase) * 10;
        PriceText.text = price.ToString();
        Open();
    }
    #endregion
}
