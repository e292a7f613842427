/*
 * Shows a building's production queue. It displays the running job with its countdown and boost
 * price, the queued jobs, the empty slots, and a button to buy one more slot. Open stores the
 * entity, stops any running coroutines and restarts LoadData. LoadData fills the slot list one row
 * per frame and starts UpdateTimer while a job is active. Buying a slot or boosting changes the
 * entity and calls Open again, so the whole panel is rebuilt from the entity's new state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class UIProduction : MonoBehaviour
{
    public Button SpeedUpButton;
    public Text Label;
    public Image CurrentJobImage;
    public Text CurrentJobCountText;
    public Text TimerText;
    public Text EmptyText;
    public Text boostPrice;
    public Image rubyIcon;
    public UIItemsList SlotItemsList;
    EntityBase _entity;

    public void OnClose()
    {
        // Deactivating the object also stops its coroutines, which ends the timer loop.
        gameObject.SetActive(false);
        SlotItemsList.Clear(0);
        SpeedUpButton.onClick.RemoveAllListeners();
    }

    public void DoBoost()
    {
        if (_entity)
            _entity.boost();
        // During the tutorial, when closing UI is allowed, the seed window is closed instead of
        // refreshing this panel.
        if (Traning.Active && Traning.IsEnabled(EnableAction.UI_CLOSE, string.Empty))
        {
            WindowBase.Close<UISeed>();
        }
        else
            Open(_entity);
    }

    void BuySlot(int price)
    {
        // RemoveItem reports whether the rubies were taken. Only then is the slot count raised,
        // and the panel is reopened to show it.
        if (PlayerItems.RemoveItem("ruby", price, gameObject, "BuySlot"))
        {
            _entity.stackSlotAvail++;
            Open(_entity);
        }
        else
        {
            GUID.instance.NotEnoughDelay("ruby", price, "BuySlot");
        }
    }

    /// <summary>
    /// Puts a buy button in the first row past the owned slots. Its price doubles with each slot
    /// bought beyond the base: base + 2 slots costs 2^2 * 10 = 40. A negative result falls back to
    /// 10.
    /// </summary>
    void InitSlotUp()
    {
        int count = _entity.stackSlotAvail;
        int price = (int)Mathf.Pow(2, count - _entity.stackSlotBase) * 10;

        if (price < 0)
            price = 10;

        UIProductionSlot newItem = (UIProductionSlot)SlotItemsList.getElement(count, true);
        newItem.Init(() => BuySlot(price), price);
    }

    /// <summary>
    /// Updates the countdown and boost price. Once no time remains it hides the timer text, and
    /// that ends the UpdateTimer loop.
    /// </summary>
    void SetTimer()
    {
        var timer = _entity.currentTimer - Clocks.time;
        if (timer > 0)
        {
            timer = (long)(timer - Time.deltaTime);
            TimerText.text = Clocks.secToStr(timer);
        }
        else
        {
            TimerText.enabled = false;
        }

        int _boostPrice = _entity.boostPrice();
        if (_boostPrice <= 0)
        {
            boostPrice.text = Language.GetValue("FREE");
            // The icon is only toggled when its state differs, so a frame with no change writes
            // nothing.
            if (rubyIcon.enabled)
                rubyIcon.enabled = false;
        }
        else
        {
            boostPrice.text = _boostPrice.ToString();
            if (!rubyIcon.enabled)
                rubyIcon.enabled = true;
        }
    }

    /// <summary>
    /// Refreshes once a second until SetTimer hides the timer text.
    /// </summary>
    IEnumerator UpdateTimer()
    {
        WaitForSeconds sec = new WaitForSeconds(1);
        SetTimer();
        while (TimerText.enabled)
        {
            SetTimer();
            yield return sec;
        }

    }

    IEnumerator LoadData()
    {
        int slotCount = _entity.stackSlotAvail;
        // The title and countdown are hidden while the tutorial is active. A hidden timer also
        // keeps UpdateTimer from looping.
        Label.gameObject.SetActive(!Traning.Active);
        TimerText.enabled = !Traning.Active;
        // Removes the listener before adding it so repeated Opens keep a single boost handler.
        SpeedUpButton.onClick.RemoveAllListeners();
        SpeedUpButton.onClick.AddListener(DoBoost);

        // A paused or missing state is treated as idle: the else branch shows the empty text and
        // only blank slots.
        if (_entity.currentState != null && _entity.currentState.plaintState != PlayingState.Pause)
        {
            SpeedUpButton.gameObject.SetActive(true);
            CurrentJobImage.enabled = true;
            EmptyText.enabled = false;

            CurrentJobImage.sprite = Sprites.GetSpriteByName(_entity.currentState.iconName);

            // StartCoroutine cannot run on an inactive object, so the timer starts only when the
            // panel is visible.
            if (gameObject.activeInHierarchy)
                StartCoroutine(UpdateTimer());

            SpeedUpButton.gameObject.SetActive(true);
            yield return null;

            int dropCount = _entity.currentState.dropCount();
            // The multiplier is shown only when the job yields more than one item.
            if (dropCount > 1)
            {
                CurrentJobCountText.enabled = true;
                CurrentJobCountText.text = "x" + dropCount;
            }
            else
                CurrentJobCountText.enabled = false;

            int i = 0;
            if (_entity.jobStack != null)
            {
                foreach (var job in _entity.jobStack)
                {
                    var slot = (UIProductionSlot)SlotItemsList.getElement(i, true);
                    slot.Init(Sprites.GetSpriteByName(job));
                    i++;
                    yield return null;
                }

            }
            // Pads with blank slots after the queued jobs up to the owned slot count. With 3 slots
            // and 1 queued job, rows 1 and 2 are blank.
            if (i < slotCount)
            {
                while (i < slotCount)
                {
                    ((UIProductionSlot)SlotItemsList.getElement(i, true)).Init();
                    yield return null;
                    i++;
                }
            }
        }
        else
        {
            SpeedUpButton.gameObject.SetActive(false);
            CurrentJobImage.enabled = false;
            EmptyText.enabled = true;
            CurrentJobCountText.enabled = false;
            TimerText.enabled = false;

            for (int i = 0; i < slotCount; i++)
            {
                ((UIProductionSlot)SlotItemsList.getElement(i, true)).Init();
                yield return null;
            }
        }

        Label.text = Language.GetValue(_entity.gameObject.name);

        // The buy button is only added while below the entity's slot maximum.
        bool canBuy = slotCount < _entity.StackSlotMax;

        if (canBuy)
            InitSlotUp();
        yield return null;
    }

    public void Open(EntityBase _entity)
    {
        gameObject.SetActive(true);
        this._entity = _entity;
        // Stops a previous LoadData or timer so two entities never write into the same rows.
        StopAllCoroutines();
        if (gameObject.activeInHierarchy)
            StartCoroutine(LoadData());
    }
}
