/*
 * Runs a production building on a timed state machine whose finish time is kept in currentTimer
 * against Clocks.time. Jobs start at once when the building is idle, or wait in jobStack. Each
 * time a stage ends, NextState rolls the stage's drop items into the table list, the collection
 * tray. Clicks harvest that tray one item type at a time. LoadParameters and Serialize store the
 * tray and job queue as ';'-joined strings, and launch turns a saved timer back into a finish
 * time. Update checks every half second whether the current stage has finished.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityFactory : EntityBase
{
    /// <summary>
    /// Set by launch when a saved timer is found; read by ActionState and IsReadyForDrop to tell a
    /// running SOW stage from a finished one.
    /// </summary>
    [System.NonSerialized]
    public bool timerOn = false;

    /// <summary>
    /// One sprite per tray slot; updateDropSprite fills them in order and hides the rest.
    /// </summary>
    public DropSprite[] dropSprites;
    /// <summary>
    /// Collection tray: one entry per dropped unit, so three wood is three "wood" entries.
    /// </summary>
    public List<string> table = new List<string>();
    protected override void Awake()
    {
        base.Awake();
        WhoAmI = EntityTypes.FACTORY;
        jobStack = new List<string>();
        clickMe = GetComponentInChildren<clickIco>();
        if (clickMe != null)
        {
            clickMe.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        if (player == null)
        {
            Debug.LogError(name + " doesnt have player!");
        }
        // If the profile is not loaded yet, launch is left to be called later.
        if (Profile.loaded) launch(false);
    }

    public override void launch(bool forcibly = false)
    {
        // Repeated calls do nothing unless forcibly is true, so the timer conversion below runs
        // once per launch.
        if (launched && !forcibly) return;
        launched = true;
        if (currentState == null || currentState.name == string.Empty)
        {
            currentState = GetStateByName(defaultState);
        }
        // A value below -2 is a remaining duration stored as a negative number and becomes a
        // finish time: currentTimer -300 at Clocks.time 1000 gives 1300. The value -1 means "no
        // timer" and is left as is.
        if (currentTimer < -2)
        {
            timerOn = true;
            currentTimer = Clocks.time - currentTimer;
        }
        else if (currentTimer > 0)
        {
            timerOn = true;
        }
        ChangeViewState(AnimationSituation.NONE);
        if (currentState.plaintState == PlaintState.BROKEN)
        {
            ShowBox();
        }
        else if (currentState.plaintState == PlaintState.REPAIRED)
        {
            ShowBox();
            if (OnRepaired != null)
                OnRepaired();
        }
    }
    public override void stop()
    {
        launched = false;
        currentState = null;
    }

    public override void AttachToParent()
    {
        if (myTrans.parent == null)
        {
            myTrans.parent = PlayerEntities.instance.gameObject.transform;
        }
    }


    public override void LoadParameters(JSONObject data)
    {
        // The saved state name is read before stop() and base.LoadParameters so it can be applied
        // after them; stop() clears currentState.
        string stateName = string.Empty;
        if (data.HasField("state"))
        {
            stateName = data.GetField("state").str;
        }
        stop();
        base.LoadParameters(data);

        AttachToParent();


        if (data.HasField("slotAvail"))
        {
            stackSlotAvail = (int)data.GetField("slotAvail").n;
        }
        else
        {
            // With no saved slot count, the queue capacity falls back to stackSlotBase.
            stackSlotAvail = stackSlotBase;
        }

        table.Clear();
        jobStack.Clear();
        if (data.HasField("table"))
        {
            // Split on ';' and skip blank pieces: "wood;;milk" gives ["wood","milk"]. Each piece
            // is stored untrimmed, so " milk" keeps its space.
            string[] tableNames = data.GetField("table").str.Split(new char[] { ';' });
            foreach (string str in tableNames)
            {
                if (str.Trim() != string.Empty)
                {
                    table.Add(str);
                }
            }
        }
        if (data.HasField("jobs"))
        {
            string[] jobNames = data.GetField("jobs").str.Split(new char[] { ';' });
            foreach (string str in jobNames)
            {
                if (str.Trim() != string.Empty)
                {
                    jobStack.Add(str);
                }
            }
        }
        if (stateName != string.Empty)
        {
            currentState = GetStateByName(stateName);
        }
        // The timer is parsed as long, so a non-numeric string makes long.Parse throw.
        if (data.HasField("timer") && !string.IsNullOrEmpty(data.GetField("timer").str))
        {
            currentTimer = long.Parse(data.GetField("timer").str);
        }
        // On a friend's farm the click icon shows only when curFriend.canClick allows this
        // entity's ID.
        if (!Profile.MyFarm && clickMe != null)
        {
            if (Profile.curFriend.canClick(ID))
            {
                clickMe.gameObject.SetActive(true);
            }
            else if (clickMe.gameObject.activeSelf)
            {
                clickMe.gameObject.SetActive(false);
            }
        }
    }

    public override JSONObject Serialize()
    {
        string stateName = string.Empty;
        if (currentState != null)
        {
            stateName = currentState.name;
        }
        // A shop item whose name matches this entity is not saved; the returned null carries no
        // data at all.
        if (shopItem != null && shopItem.name == name)
            return null; /// DONT save moving puck

        JSONObject data = base.Serialize();

        // Joins the tray with ';', the inverse of the split in LoadParameters: ["wood","milk"]
        // becomes "wood;milk".
        if (table.Count > 0)
        {
            string tableNames = string.Empty;
            foreach (string str in table)
            {
                if (tableNames == string.Empty)
                {
                    tableNames = str;
                }
                else
                {
                    tableNames = tableNames + ";" + str;
                }
            }
            data.AddField("table", tableNames);
        }

        if (jobStack != null && jobStack.Count > 0)
        {
            string jobNames = string.Empty;
            foreach (string str in jobStack)
            {
                if (jobNames == string.Empty)
                {
                    jobNames = str;
                }
                else
                {
                    jobNames = jobNames + ";" + str;
                }
            }
            data.AddField("jobs", jobNames);
        }

        // slotAvail is always written, so a reload never falls back to stackSlotBase for a saved
        // factory.
        data.AddField("slotAvail", stackSlotAvail);

        if (stateName != string.Empty)
        {
            data.AddField("state", stateName);
        }

        return data;
    }

    private float myDeltaTime = 0;
    private long dTime;
    void Update()
    {
        if (!launched) return;
        myDeltaTime += Time.deltaTime;
        // Checks run at most about twice a second; time builds up in myDeltaTime until it reaches
        // 0.5.
        if (myDeltaTime < 0.5f) return;

        if (clickMe != null && Profile.MyFarm)
        {
            // On the player's own farm, the click icon shows once the time left drops below
            // Game.freeSpeedUpTime. A stage with no timer instead clears currentTimer and hides
            // the icon.
            if (currentTimer > 0 && currentTimer - Clocks.time < Game.freeSpeedUpTime)
            {
                if (currentState.timer == 0)
                {
                    currentTimer = 0;
                    clickMe.gameObject.SetActive(false);
                }
                else if (!clickMe.gameObject.activeSelf)
                {
                    clickMe.gameObject.SetActive(true);
                }
            }
            else if (clickMe.gameObject.activeSelf)
            {
                clickMe.gameObject.SetActive(false);
            }
        }
        myDeltaTime = 0;
        if (currentTimer != 0 && currentTimer != -1)
        {
            float remTime = currentTimer - Clocks.time;
            // A finish time further away than the stage's full duration is pulled back: a timer of
            // 60 with currentTimer at now+100 becomes now+60.
            if (remTime > currentState.timer)
            {
                currentTimer = Clocks.time + currentState.timer;
                remTime = currentState.timer;
            }
        }
        if (currentTimer < Clocks.time && currentTimer > 0)
        {
            // The overshoot is kept in dTime so ChangeState can take it off the next stage.
            // Finishing at 1000 while the clock reads 1010 gives dTime 10, and a 60-second next
            // stage then ends at 1060.
            dTime = Clocks.time - currentTimer;
            NextState();
            Traning.changeState(EnableAction.ENTITY_TIMER_END, gameObject);
        }
    }

    public override bool revert { get; set; }


    /// <summary>
    /// Gives each sprite the next tray entry that is not "experience". Tray
    /// ["experience","wood","milk"] with three sprites shows wood, milk and a hidden third sprite.
    /// </summary>
    private void updateDropSprite()
    {
        int last = 0;
        for (int i = 0; i < dropSprites.Length; i++)
        {
            int first = last;
            for (int j = last; j < table.Count; j++)
            {
                if (table[j] != "experience")
                {
                    last = j + 1;
                    dropSprites[i].gameObject.SetActive(true);
                    dropSprites[i].init(table[j]);
                    break;
                }
            }
            // When no entry was found for this sprite, last is unchanged and the sprite is hidden.
            if (first == last)
            {
                dropSprites[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Returns the required items when any is short, and removes nothing. Otherwise it removes
    /// every required item and returns null, so null means "paid" or "nothing required".
    /// </summary>
    private ItemPrice[] getPrice(string pName)
    {
        EntityStateType state = GetStateByName(pName);
        if (state.requiredItems.Length > 0)
        {
            foreach (ItemPrice cost in state.requiredItems)
            {
                if (PlayerItems.itemCount(cost.typeName) < cost.count)
                {
                    return state.requiredItems;
                }
            }
            foreach (ItemPrice cost in state.requiredItems)
            {
                PlayerItems.RemoveItem(cost.typeName, cost.count, gameObject, "seed");
            }
        }
        return null;
    }
    public override bool setJob(string pName)
    {
        // Capacity counts queued jobs only; a running job does not take a slot.
        if (jobStack.Count < stackSlotAvail)
            return AddJob(pName);
        return false;
    }
    private bool AddJob(string pName)
    {
        // Cleared so a job started here gets its stage's full duration.
        dTime = 0;
        List<string> missingItems = PlayerEntities.checkSeeds(GetStateByName(pName).requiredItems);
        if (missingItems != null)
        {
            // Missing seeds open UILastSeed and the job is refused before any payment is tried.
            UIManager.Instance.GetWindow<UILastSeed>().init(missingItems, this, pName);
            return false;
        }

        ItemPrice[] cost = getPrice(pName);
        if (cost != null)
        {
            UINeedResources ui = UIManager.Instance.GetWindow<UINeedResources>();
            string text = UINeedResources.TextTag(this);

            // When resources are short, the window's confirm callback calls AddJob again with the
            // same name and runs every check anew.
            ui.MainInit(cost, () =>
            {
                AddJob(pName);
            }, null, true, "NAWINDOW", text, "NAWBUTTON");
            return false;
        }

        // currentTimer below 1 (0 or -1) means idle, so the job starts at once; otherwise it waits
        // in the queue.
        if (currentTimer < 1)
        {
            ChangeState(pName);
        }
        else
        {
            jobStack.Add(pName);
        }
        if (NewStateEvent != null)
        {
            NewStateEvent(pName, this);
        }
        return true;
    }
    public bool sow(string plaintName)
    {
        return true;
    }
    public override int boostPrice()
    {
        if (currentTimer < 1)
        {
            return 0;
        }
        // Price is one ruby per full 30 minutes left plus one: 2700 s gives (int)(1.5+1) = 2 and
        // 1800 s gives 2. It is 0 under the free speed-up threshold or when training has not
        // enabled COST_BOOST_PRICE.
        float timeLeft = (currentTimer - Clocks.time);
        if (timeLeft < Game.freeSpeedUpTime)
        {
            return 0;
        }
        else if (Traning.IsEnabled(EnableAction.COST_BOOST_PRICE))
        {
            return ((int)(timeLeft / (60 * 30) + 1));
        }
        return 0;
    }
    public override void boost()
    {
        int ruby = PlayerItems.itemCount("ruby");
        int price = boostPrice();
        // The product is read before NextState can change the state, so SpeedUpEvent reports the
        // boosted stage's product.
        string product = currentProduct();
        if (ruby >= price)
        {
            PlayerItems.RemoveItem("ruby", price, gameObject, "boost");
            dTime = 0;
            if (SpeedUpEvent != null)
            {
                SpeedUpEvent(product, this);
            }
            if (currentState.plaintState != PlaintState.REPAIRED)
                NextState();
        }
        else
        {
            // Gets the ruby shortfall; training is notified whether or not the boost went through.
            GUID.instance.NotEnoughDelay("ruby", price - ruby, "Speed-up");
        }
        Traning.changeState(EnableAction.ENTITY_BOOST);
    }

    public override void ChangeState(string stateName)
    {
        if (states.Length == 0) return;
        currentState = GetStateByName(stateName);
        // A timed stage ends at now + timer - dTime; an untimed one gets -1, which Update and the
        // idle checks read as "no timer".
        if (currentState.timer > 0)
        {
            currentTimer = currentState.timer + Clocks.time - dTime;
        }
        else
        {
            currentTimer = -1;
        }
        dTime = 0;
        ChangeViewState();
        if (currentState.plaintState == PlaintState.REPAIRED)
        {
            if (OnRepaired != null)
                OnRepaired();
        }
    }
    public override PlaintState ActionState()
    {
        if (currentState == null || currentState.plaintState == PlaintState.NONE)
        {
            return PlaintState.NONE;
        }
        if (currentState.plaintState == PlaintState.EMPTY)
        {
            return PlaintState.EMPTY;
        }
        if (currentState.plaintState == PlaintState.READY)
        {
            return PlaintState.READY;
        }
        if (currentState.plaintState == PlaintState.SOW)
        {
            // A SOW stage reads as GROW while timerOn is set and READY once it is not. Any plaint
            // state not listed above reads as GROW.
            if (timerOn)
            {
                return PlaintState.GROW;
            }
            return PlaintState.READY;
        }
        return PlaintState.GROW;
    }

    public override void NextState()
    {
        if (currentState == null) return;
        // Drops are rolled only while launched. Random.Range(0,100) returns 0–99, so chance 30
        // passes 30 of 100 values; the count is minCount to maxCount inclusive, since the int
        // maximum is exclusive.
        if (currentState.dropItems != null && currentState.dropItems.Length > 0 && launched)
        {
            foreach (EntityDropItem item in currentState.dropItems)
            {
                if (Random.Range(0, 100) < item.chance)
                {
                    int count = Random.Range(item.minCount, item.maxCount + 1);
                    for (int i = 0; i < count; i++)
                    {
                        table.Add(item.itemType);
                    }
                }
            }
            Traning.changeState(EnableAction.ENTITY_DROP, gameObject);
        }
        // A queued job takes priority over the stage's own nextState.
        if (jobStack != null && jobStack.Count > 0)
        {
            string jobName = jobStack[0];
            jobStack.RemoveAt(0);
            ChangeState(jobName);
        }
        else if (currentState.nextState != string.Empty)
        {
            dTime = 0;
            // A stage whose nextState is itself is left as it is, and no new timer starts.
            if (currentState.nextState == currentState.name)
            {
                return;
            }
            ChangeState(currentState.nextState);
        }
    }

    public static SituationView getSituation(EntityStateType state, string pName, AnimationSituation pSit = AnimationSituation.NONE, SituationView cs = null)
    {
        SituationView defaultSituation = null;
        if (state == null) return null;
        // The first situation that matches the name or the kind wins, whichever comes first in the
        // array. Otherwise the last DEFAULT found is used. Failing that, the one after cs is used,
        // wrapping to index 0 when cs is last or absent.
        foreach (SituationView item in state.situations)
        {
            if (item.name == pName && pName != string.Empty)
            {
                return item;
            }
            if (item.situation == pSit && pSit != AnimationSituation.NONE)
            {
                return item;
            }
            if (item.situation == AnimationSituation.DEFAULT)
            {
                defaultSituation = item;
            }
        }
        if (defaultSituation == null)
        {
            if (cs != null)
            {
                for (int i = 0; i < state.situations.Length - 1; i++)
                {
                    if (state.situations[i] == cs)
                    {
                        return state.situations[i + 1];
                    }
                }
            }
            return state.situations[0];
        }
        return defaultSituation;
    }
    public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
    {
        if (dropType == DropType.TABLE)
        {
            return table.Count > 0;
        }
        // Only a stage whose timer is off and which has drops is checked. A full storage opens
        // UIExtendStorage. getPrice on nextState must return null, which also removes those items
        // when all are held.
        if (!timerOn && currentState.dropItems.Length > 0)
        {
            if (EntityStorage.instance.canAccommodate(currentState.dropItems))
            {
                if (getPrice(currentState.nextState) == null)
                {
                    return true;
                }
            }
            else
            {
                UIManager.Instance.OpenWindow<UIExtendStorage>();
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the run of entries equal to table[0] at the front. ["wood","wood","milk"] gives 2,
    /// and with del the table becomes ["wood","milk"]; table[0] itself is never removed.
    /// </summary>
    private int tableDropCount(bool del = false)
    {
        int baseCount = 1;
        int count = 1;
        while (table.Count > baseCount && table[baseCount] == table[0])
        {
            if (del)
            {
                table.RemoveAt(baseCount);
            }
            else
            {
                baseCount++;
            }
            count++;
        }
        return count;
    }
    public override void harvest()
    {
        if (table.Count > 0)
        {
            dropFromTable();
        }
        else
        {
            NextState();
            Traning.changeState(EnableAction.ENTITY_HARVEST);
        }
    }
    void dropFromTable()
    {
        if (!Traning.IsEnabled(EnableAction.ENTITY_DROP_TABLE))
        {
            return;
        }
        if (table.Count < 1)
        {
            return;
        }
        int count;

        // Experience and coin skip the storage check. Other items are counted without deleting
        // first, so a failed check leaves the tray untouched.
        if (table[0] != "experience" && table[0] != "coin")
        {
            count = tableDropCount();
            if (!EntityStorage.canAccommodate(count))
            {
                UIManager.Instance.OpenWindow<UIExtendStorage>();
                return;
            }
        }
        count = tableDropCount(true);
        dropItem(table[0], count, "Harvest");
        table.RemoveAt(0);
        Traning.changeState(EnableAction.ENTITY_DROP_TABLE);
        // An experience entry that follows is collected in the same click; the sprites are
        // refreshed only when the chain ends.
        if (table.Count > 0 && table[0] == "experience")
        {
            dropFromTable();
        }
        else
        {
            updateDropSprite();
        }
    }
    void destroyMe()
    {
        Entities.DestroyEntity(gameObject);
        gameObject.SendMessage("Destroy", SendMessageOptions.DontRequireReceiver);
    }

    public override void Show()
    {
        // A state marked showHider keeps the model hidden.
        if (texturedObject && !texturedObject.activeSelf && !currentState.showHider)
        {
            texturedObject.SetActive(true);
        }
    }
    public override void Hide()
    {
        if (texturedObject && texturedObject.activeSelf)
        {
            texturedObject.SetActive(false);
        }
    }

    // View settings
    public override void ChangeViewState(AnimationSituation pSituation = AnimationSituation.NONE)
    {
        currentSituation = getSituation(currentState, string.Empty, pSituation, null);
        // Only the first view is used; the model is shown only when playAnimation reports success,
        // and an empty view name hides it.
        var view = currentSituation.views[0];
        if (view.name != string.Empty)
        {
            if (playAnimation(view, 0, false))
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
        else
        {
            Hide();
        }
        updateDropSprite();
    }

    public string currentProduct()
    {
        if (currentState == null || currentState.dropItems == null)
        {
            return string.Empty;
        }
        foreach (EntityDropItem item in currentState.dropItems)
        {
            // Coin and ruby are skipped, so the first other drop type counts as the product; with
            // none, the empty string is returned.
            if (item.itemType != "coin" && item.itemType != "ruby")
            {
                return item.itemType;
            }
        }
        return string.Empty;
    }
    public override void Placed()
    {
        // A set shopItem means the building was just placed from the shop, so it enters the
        // "build" state.
        if (shopItem != null)
        {
            ChangeState("build");
            Traning.changeState(EnableAction.ENTITY_PLACED_BUILD);
            if (SoundControl.instance.enableSounds)
            {
                SoundControl.instance.PlaySound(soundName);
            }
        }
        base.Placed();
    }

    public override void OnClick()
    {
        base.OnClick();
        IsoCameraMove.SetTarget(mapObject.ObjectWorldCenter);
        // On a friend's farm the click is used only through an active click icon, and nothing else
        // runs.
        if (!Profile.MyFarm)
        {
            if (clickMe != null && clickMe.gameObject.activeSelf)
                clickMe.go(this);
            return;
        }
        // A REPAIRED building moves on to its next state when clicked, with no menu.
        if (currentState.plaintState == PlaintState.REPAIRED)
        {
            NextState();
            return;
        }

        Control.instance.ChangeCurrentTarget(gameObject);
        // A non-empty tray is harvested first; otherwise the factory menu opens.
        if (IsReadyForDrop(DropType.TABLE))
        {
            harvest();
        }
        else
        {
            ShowMenu();
        }
    }

    public override void ShowMenu()
    {
        Control.ShowFactoryMenu(this);
    }
}
