/*
 * Runs the order desk window. On open it asks Quests to prepare its list, fills one sticker per
 * quest over several frames, and selects one sticker. The selection shows either the order details
 * panel or the cooldown timer panel. The static instance lets those panels and the stickers call
 * back into ChoiceItem, Send, Delete and SpeedUpCoolDown. Sending needs a parked truck and enough
 * seeds, and it either dispatches at once or goes through the resource buying window. Player
 * control is disabled while the window is open and enabled again on close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDeskOrder : WindowBase
{
    public UIItemsList StickerItems;

    public UnityEngine.UI.Button CloseButton;

    /// <summary>
    /// Set in Awake. The child panels, the stickers and the static runQuest all reach this window
    /// through it.
    /// </summary>
    public static UIDeskOrder instance;

    public UIDeskOrderInfo OrderInfo;
    public UIDeskOrderTimer OrderTimer;

    /// <summary>
    /// Holds the stickers of the current fill in quest order; ChoiceItem switches the highlight off
    /// on each of them.
    /// </summary>
    List<UIDeskOrderItem> items = new List<UIDeskOrderItem>();

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }

    public override void OnOpen()
    {
        // The listener is added on every open and removed in OnClose, so handlers don't pile up
        // across openings.
        CloseButton.onClick.AddListener(() => Close());

        FillQuests();

        Control.Disable();
    }

    public override void OnClose()
    {
        CloseButton.onClick.RemoveAllListeners();
        Control.Enable();
        StickerItems.Clear(0);
        UIManager.Instance.GetWindow<UIHint>().Close(false);
    }

    /// <summary>
    /// After one empty frame, one sticker is filled per frame. The first quest whose checkDone is
    /// true gets selected. For quests [A, B done, C done], B is selected and C is not.
    /// </summary>
    System.Collections.IEnumerator loadItems()
    {
        bool topItem = true;
        yield return null;
        for (int i = 0; i < Quests.quests.Count; i++)
        {
            var stickerItem = (UIDeskOrderItem)StickerItems.getElement(i);
            stickerItem.Init(Quests.quests[i]);
            items.Add(stickerItem);
            if(topItem && Quests.quests[i].checkDone())
            {
                this.ChoiceItem(stickerItem);
                topItem = false;
            }
            yield return null;
        }
        // If no quest was done, the first sticker is selected once all are filled.
        if (topItem && items != null && items.Count >0) this.ChoiceItem(items[0]);
    }

    public void FillQuests()
    {
        Quests.prepareQuests();
        // The list is reset before the coroutine refills it, so ChoiceItem only touches stickers
        // of this fill.
        items = new List<UIDeskOrderItem>();
        StartCoroutine(loadItems());
    }

    public void ChoiceItem(UIDeskOrderItem uiDeskOrderItem)
    {
        foreach (UIDeskOrderItem item in items)
        {
            item.SetAnimation(false);
        }
        uiDeskOrderItem.SetAnimation(true);

        // Exactly one of the two panels is shown. With coolDown 0, for example, the details panel
        // appears.
        if (uiDeskOrderItem.myQuest.coolDown < Clocks.time)
        {
            OrderTimer.Active = false;
            OrderInfo.Active = true;
            OrderInfo.Init(uiDeskOrderItem.myQuest);
        }
        else
        {
            OrderInfo.Active = false;
            OrderTimer.Active = true;
            OrderTimer.Init(uiDeskOrderItem.myQuest);
        }
    }

    /// <summary>
    /// A static variant of Send that acts on the quest held by the details panel and never closes
    /// the window.
    /// </summary>
    public static void runQuest()
    {
        if(GUID.instance.Car.carState == CarState.Parking)
        {
            // A non-null result marks a seed shortage, which goes to UILastSeed and sends nothing.
            var resourcesNotEnough = PlayerEntities.checkSeeds(instance.OrderInfo.myQuest.requiredItems);

            if (resourcesNotEnough != null)
            {
                UIManager.Instance.GetWindow<UILastSeed>().init(resourcesNotEnough);
            }
            else
            {
                var shortfall = new Dictionary<string,int>();
                foreach (var item in instance.OrderInfo.myQuest.requiredItems)
                {
                    // This is the shortfall per required item. Needing 5 and holding 3 adds 2, and
                    // items already in stock are left out. Item names must be distinct, since
                    // Dictionary.Add throws on a repeated key.
                    var needToBuy = item.count - PlayerItems.itemCount(item.itemName);
                    if (needToBuy > 0)
                    {
                        shortfall.Add(item.itemName, needToBuy);
                    }
                }
                if (shortfall.Count > 0 )
                { 
                    // The buying window gets the shortfall and a callback that sends the truck
                    // with the details panel's quest.
                    UIManager.Instance.GetWindow<UINeedResources>().MainInit(shortfall,
                        () => GUID.instance.DoSendCar(instance.OrderInfo.myQuest));
                }
                else
                {
                    GUID.instance.DoSendCar(instance.OrderInfo.myQuest);
                }
            }
        }
        else
        {
            SoaringText.instance.Show("WAIT_FOR_CAR");
            // While the truck is away, MoreQuests is flagged on the car as well as the message
            // being shown.
            GUID.instance.Car.MoreQuests = true;
        }
    }

    /// <summary>
    /// Follows the same checks as runQuest for the given quest, but closes the window on every
    /// path.
    /// </summary>
    public void Send(QuestType myQuest)
    {
        if (GUID.instance.Car.carState == CarState.Parking)
        {
            var resourcesNotEnough = PlayerEntities.checkSeeds(myQuest.requiredItems);
           
            if (resourcesNotEnough != null)
            {
                UIManager.Instance.GetWindow<UILastSeed>().init(resourcesNotEnough);
                Close();
            }
            else
            {
                var shortfall = new Dictionary<string,int>();
                foreach (var item in instance.OrderInfo.myQuest.requiredItems)
                {
                    var needToBuy = item.count - PlayerItems.itemCount(item.itemName);
                    if (needToBuy > 0)
                    {
                        shortfall.Add(item.itemName, needToBuy);
                    }
                }
                if (shortfall.Count > 0 )
                { 
                    UIManager.Instance.GetWindow<UINeedResources>().MainInit(shortfall,
                        () => GUID.instance.DoSendCar(instance.OrderInfo.myQuest));
                    Close();
                }
                else
                {
                    GUID.instance.DoSendCar(myQuest);
                    Close();
                }
            }
        }
        else
        {
            Close();
            SoaringText.instance.Show("WAIT_FOR_CAR");
            GUID.instance.Car.MoreQuests = true;
        }
    }

    /// <summary>
    /// Works only when training allows it. After deleting, the quest pool is refilled, DeskBuilding
    /// rechecks, and the stickers are rebuilt.
    /// </summary>
    public void Delete(QuestType myQuest)
    {
        if(!Traning.IsEnabled(EnableAction.CAR_DESK_DELETE)) return;
        Quests.delQuest(myQuest);
        Quests.fillQuests(true);
        DeskBuilding.instance.check();
        FillQuests();
    }

    /// <summary>
    /// The price is one gem per started 180 seconds of remaining cooldown. With 400 seconds left,
    /// 400 / 180 truncates to 2, plus 1 gives 3 gems. A cooldown that has run out costs 0.
    /// </summary>
    public static int SpeedUpPrice(QuestType myQuest)
    {
        return myQuest.coolDown > Clocks.time ? (int)((myQuest.coolDown - Clocks.time) / 180) + 1 : 0;
    }

    public void SpeedUpCoolDown(QuestType myQuest)
    {
        var cost = SpeedUpPrice(myQuest);
        if (PlayerItems.itemCount("ruby") >= cost)
        {
            PlayerItems.RemoveItem("ruby", cost, DeskBuilding.instance.gameObject, "DeskSpeedUp");
            // After paying, coolDown becomes 1 and the desk refills, so the stickers are rebuilt
            // against the new value.
            myQuest.coolDown = 1;
            FillQuests();
        }
        else
        {
            // Not enough gems: nothing is removed and notEnough gets the gem price and a source
            // label.
            GUID.instance.notEnough("ruby", cost, "Desk Speed Up");
        }
    }
}
