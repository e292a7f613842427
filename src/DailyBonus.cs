/*
 * Daily login bonus calendar: shows today's reward from the rewards array, fills a horizontally
 * scrolled list of day cells one per frame, and grants the bonus when the window closes.
 * Player.BonusDayNo picks the reward and wraps to 0 past the end. Closing adds the reward plus one
 * coin per real friend, advances the day, records today's date and then shows the rate window. The
 * prev and next buttons shift the list by one cell width within bounds set by the cell count.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonus : WindowBase
{
    private const float CELL_WIDTH = 126.5f;
    private const float LIST_DEF_POS = -400f;
    /// <summary>
    /// Count of cells subtracted from the total when computing the right-hand scroll limit.
    /// </summary>
    private const int CELL_SHOWN = 7;
    public UIItemsList daysList;
    public Button prevButton;
    public Button nextButton;
    public ItemPrice[] rewards;
    public Text bonusCount;
    public Image bonusItem;
    public Button GetButton;

    public Image[] bonus;

    private ItemPrice todayReward;
    private int friendCount;
    private bool canGet = true;

    private DayItemPrefab[] allDays = new DayItemPrefab[0];

    /// <summary>
    /// Shifts the grid right by one cell, refused once x has reached LIST_DEF_POS.
    /// </summary>
    private void MoveLeft()
    {
        var pos = daysList.grid.transform.localPosition;
        if (pos.x >= LIST_DEF_POS)
        {
            return;
        }
        pos.x += CELL_WIDTH;
        daysList.grid.transform.localPosition = pos;
    }

    private void MoveRight()
    {
        var pos = daysList.grid.transform.localPosition;
        // The limit is LIST_DEF_POS minus one cell width per day beyond the shown seven; e.g. 30
        // days gives -400 - 126.5 * 23 = -3309.5.
        if (pos.x <= LIST_DEF_POS - (CELL_WIDTH * (allDays.Length - CELL_SHOWN)))
        {
            return;
        }
        pos.x -= CELL_WIDTH;
        daysList.grid.transform.localPosition = pos;
    }

    private IEnumerator LoadDays()
    {
        int i = 0;

        // Sized to match rewards so each cell can be reached by its day index.
        allDays = new DayItemPrefab[rewards.Length];

        foreach (var itemPrice in rewards)
        {
            var day = daysList.getElement(i, true) as DayItemPrefab;
            allDays[i] = day;
            day.Init(itemPrice, i + 1);
            i++;
            yield return null;
        }
    }

    public void Init()
    {
        // Wraps back to the first day after the last reward.
        if (Player.BonusDayNo >= rewards.Length)
        {
            Player.BonusDayNo = 0;
        }
        todayReward = rewards[Player.BonusDayNo];
        // Captured at open, so the coin bonus granted on close uses this count.
        friendCount = Friends.instance.countReal();
        bonusCount.text = todayReward.count.ToString();
        bonusItem.sprite = Sprites.GetSpriteByName(todayReward.typeName);

        Sprite itemSprite = Sprites.GetSpriteByName(todayReward.typeName);
        foreach (var item in bonus)
        {
            item.sprite = itemSprite;
        }

        StartCoroutine(LoadDays());
    }

    public override void OnOpen()
    {
        GetButton.onClick.AddListener(() =>
        {
            Close(false);
        });
        prevButton.onClick.AddListener(MoveLeft);
        nextButton.onClick.AddListener(MoveRight);
        Control.Disable();
        Init();
        base.OnOpen();
    }

    public override void OnClose()
    {
        // The bonus is granted on every close path, since the Get button only closes the window.
        GetBonus();
        daysList.Clear();
        prevButton.onClick.RemoveAllListeners();
        nextButton.onClick.RemoveAllListeners();
        GetButton.onClick.RemoveAllListeners();
        Control.Enable();
        GUID.instance.showRateWindow();
        base.OnClose();
    }

    public void GetBonus()
    {
        // canGet is never set back to true here, so each instance grants at most once.
        if (!canGet)
        {
            return;
        }
        canGet = false;
        Player.lastBonusDay = DateTime.Now.ToString("yyyy-MM-dd");
        Player.BonusDayNo++;
        PlayerItems.AddItem(todayReward.typeName, todayReward.count, UIShop.instance.gameObject, false, true);
        PlayerItems.AddItem("coin", friendCount, UIShop.instance.gameObject, false, true);
    }
}
