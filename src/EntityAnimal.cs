/*
 * Runs a timed state machine for an animal that lives in a yard. It saves and loads its state and
 * parent link as JSON, attaches itself to a yard, moves through named states on timers or
 * harvests, and chooses which animation to play. Start subscribes to the player's
 * AnimationComplete and launches once Profile is loaded. launch restores the state and timer.
 * Update polls about twice a second and calls TimerEnd when the absolute end time has passed, and
 * TimerEnd either moves to nextState or waits for a harvest. ChangeState and the view methods
 * share currentState, currentSituation and currentView, and getSituation picks the situations.
 */
using UnityEngine;

public class EntityAnimal : EntityBase
{
    #region data
    /// <summary>
    /// ID of the parent yard. Values above zero mean the parent is known. AttachToParent and
    /// ParentID fill it in when it is still unset.
    /// </summary>
    public int parentID;
    /// <summary>
    /// View that is playing now. Setting it to null makes ChangeViewState start views[0] of the
    /// current situation again.
    /// </summary>
    private PercentView currentView = null;
    public Pather pather;
    /// <summary>
    /// Collects frame time so that Update checks the timer only once every half second or more.
    /// </summary>
    private float myDeltaTime;
    #endregion

    protected override void Awake()
    {
        base.Awake();
        WhoAmI = EntityTypes.ANIMAL;
    }

    void Start()
    {
        if (player != null)
        {
            // OnAnimationComplete chooses the next situation and view each time the player
            // finishes an animation.
            player.AnimationComplete += OnAnimationComplete;
        }
        else
        {
            Debug.LogError(name + " doesnt have player!");
        }
        // When the profile is not loaded yet, launch is not called here.
        if (Profile.loaded)
            launch();
    }
    public override void launch(bool forcibly = false)
    {
        // A second call does nothing unless forcibly is set.
        if (launched && !forcibly)
            return;
        launched = true;
        // After stop, or with no saved state, the entity falls back to defaultState and chooses
        // its DEFAULT situation below.
        if (currentState == null || currentState.name == string.Empty)
        {
            currentState = GetStateByName(defaultState);
            currentSituation = null;
        }
        if (currentState != null && currentSituation == null)
        {
            currentSituation = getSituation(currentState, string.Empty, AnimationSituation.DEFAULT);
        }
        // A value below -2 holds minus the seconds left and becomes an absolute end time. For
        // example, -300 at Clocks.time 1000 becomes 1300.
        if (currentTimer < -2)
        {
            currentTimer = Clocks.time - currentTimer;
        }
        else if (currentTimer < 1)//времени вышло
        {
            // Values from -2 to 0, including -1 for "no timer", count as already ended.
            TimerEnd();
        }
        else
        {
            // A positive value is already an absolute end time, so only the view is refreshed.
            // Update notices the expiry later.
            ChangeViewState(AnimationSituation.NONE);
        }
    }
    public override void stop()
    {
        // Clearing currentState makes the next launch start from defaultState.
        launched = false;
        currentState = null;
        currentSituation = null;
    }
    /// <summary>
    /// Tries three ways in order: look up the known parentID, match the saved PARENT_ID against
    /// each yard's serialized ID, or, when renestPets is set, use the first yard whose canAdd
    /// accepts this name. If none of these set a parent, the entity goes under the PlayerEntities
    /// object.
    /// </summary>
    public override void AttachToParent()
    {
        if (parentID > 0 && !myBuildingObject)
        {
            var par = PlayerEntities.GetEntityByID<EntityYard>(parentID);
            if (par)
            {
                myBuildingObject = par;
                myTrans.parent = myBuildingObject.transform;
                par.added(this);
                pather.JumpToPoint(0, true);
            }
            else
            {
                Debug.LogError("Animal " + name + " attach error");
            }
        }
        else if (parentID < 1 && !myBuildingObject
            && serialized != null && serialized.HasField("PARENT_ID") && serialized.GetField("PARENT_ID").type == JSONObject.Type.NUMBER)
        {
            var yards = PlayerEntities.GetEntities<EntityYard>();
            if (yards != null && yards.Length > 0)
            {
                foreach (var e in yards)
                {
                    if (e.serialized != null
                        && e.serialized.HasField("ID")
                        && e.serialized.GetField("ID").type == JSONObject.Type.NUMBER
                        && e.serialized.GetField("ID").n == serialized.GetField("PARENT_ID").n)
                    {
                        // The runtime ID of the matched yard replaces the saved one, so later
                        // calls take the first branch.
                        parentID = e.ID;
                        myBuildingObject = e;
                        myTrans.parent = myBuildingObject.transform;
                        var animalParent = e as EntityYard;
                        if (animalParent)
                        {
                            animalParent.added(this);
                        }

                        pather.JumpToPoint(0, true);
                        break;
                    }
                }
            }
        }
        else if (PlayerEntities.instance.renestPets)
        {
            // The true argument also returns yards on inactive objects. The first yard that
            // accepts the animal wins, and the return skips the fallback parenting.
            var yards = PlayerEntities.instance.GetComponentsInChildren<EntityYard>(true);
            foreach (EntityYard e in yards)
            {
                if (e.canAdd(name))
                {
                    parentID = e.GetComponent<EntityBase>().ID;
                    myBuildingObject = e;
                    myTrans.parent = myBuildingObject.transform;
                    e.added(this);
                    pather.JumpToPoint(0, true);
                    return;
                }
            }
        }
        // Keeps the transform out of the scene root when no yard was found.
        if (myTrans.parent == null)
            myTrans.parent = PlayerEntities.instance.gameObject.transform;
    }
    public int ParentID()
    {
        // The cached parentID comes first. Otherwise the building's ID is read, cached and
        // returned, and 0 means there is no parent.
        if (parentID > 0) return parentID;
        if (myBuildingObject)
        {
            var building = myBuildingObject.GetComponent<EntityBase>();
            if (building != null && building.ID > 0)
            {
                parentID = building.ID;
                return building.ID;
            }
        }
        return 0;
    }

    /// <summary>
    /// загрузка
    /// </summary>
    /// <param name="data">массив состояний</param>
    public override void LoadParameters(JSONObject data)
    {
        string stateName = string.Empty;
        if (data.HasField("state"))
            stateName = data.GetField("state").str;
        // Clears launched and the state before the new values are applied. If "state" is missing,
        // currentState stays null after this.
        stop();
        if (data.HasField("PARENT_ID"))
        {
            parentID = (int)data.GetField("PARENT_ID").n;
        }
        else
        {
            // Reset so that a parent from an earlier load is not kept.
            parentID = 0;
        }
        if (stateName != string.Empty)
        {
            currentState = GetStateByName(stateName);
            currentSituation = null;
        }
        base.LoadParameters(data);
        AttachToParent();
        // NONE keeps any situation already chosen and only starts its view when none is playing.
        ChangeViewState(AnimationSituation.NONE);
    }
    public override JSONObject Serialize()
    {
        // An entity whose name matches its shop item is not written out, and callers get null.
        if (shopItem != null && shopItem.name == name)
        {
            return null;
        }
        JSONObject res = base.Serialize();
        // ParentID() may resolve the ID from myBuildingObject and cache it before writing.
        res.AddField("PARENT_ID", ParentID());
        if (currentState != null && currentState.name != null && currentState.name != string.Empty)
        {
            res.AddField("state", currentState.name);
        }
        return res;
    }

    #region update
    void Update()
    {
        if (!launched) return;
        myDeltaTime += Time.deltaTime;
        // For example, at 60 frames per second the timer is checked about every 30 frames.
        if (myDeltaTime < 0.5f) return;
        myDeltaTime = 0;
        // Only positive timers can expire here, so -1 ("no timer") never ends through Update.
        if (currentTimer > 0 && currentTimer < Clocks.time)//время вышло
        {
            TimerEnd();
        }
    }
    #endregion

    public override bool revert
    {
        get
        {
            // Delegates to the player. With no player, the getter returns false and the setter is
            // ignored.
            if (player == null)
                return false;
            return player.revert;
        }
        set
        {
            if (player != null)
                player.revert = value;
        }
    }

    /// <summary>
    /// таймер истек
    /// </summary>
    public void TimerEnd()
    {
        Traning.changeState(EnableAction.ENTITY_TIMER_END, gameObject);
        // -1 marks the timer as finished, so Update and boostPrice treat the state as done.
        currentTimer = -1;
        // A state that drops nothing moves on by itself. A state with drops waits for harvest and
        // only refreshes its view.
        if (currentState.dropItems == null || currentState.dropItems.Length < 1)
        {
            if (currentState != null && currentState.nextState != null && currentState.nextState != string.Empty)
            {
                EntityStateType nstate = GetStateByName(currentState.nextState);
                // A next state that needs items is not entered automatically. It must go through
                // setJob or sow so the items are paid for.
                if (nstate.requiredItems == null || nstate.requiredItems.Length < 1)
                    NextState();
            }
        }
        else
        {
            ChangeViewState(AnimationSituation.NONE);
        }
    }

    #region action
    /// <summary>
    /// просит ресурсы
    /// </summary>
    /// <param name="pName">имя следующего состояния</param>
    /// <returns>массив требуемых ресурсов</returns>
    private ItemPrice[] getPrice(string pName)
    {
        // Checks every requirement before removing anything, so payment is never partial. If any
        // item is short, the whole array is returned and nothing is removed. If all are present,
        // every item is removed and null is returned. For example, a need of 2 with 1 owned
        // returns the array.
        EntityStateType target = GetStateByName(pName);
        if (target.requiredItems.Length > 0)
        {
            foreach (ItemPrice e in target.requiredItems)
            {
                if (PlayerItems.itemCount(e.typeName) < e.count)
                {
                    return target.requiredItems;
                }
            }
            foreach (ItemPrice e in target.requiredItems)
            {
                PlayerItems.RemoveItem(e.typeName, e.count, gameObject, "seed");
            }
        }
        return null;
    }
    /// <summary>
    /// установка нового рабочего задания
    /// </summary>
    /// <returns>
    /// false если не хватает ресурсов, true в случае успешного завершения
    /// </returns>
    public override bool setJob(string pName)
    {
        // A new job can start only from a state marked EMPTY. Any other case returns false.
        if (currentState != null)
        {
            if (currentState.plaintState == PlaintState.EMPTY)
            {
                return sow(pName);
            }
        }
        return false;
    }
    /// <summary>
    /// производство продуктов
    /// </summary>
    /// <param name="plaintName">тип продукта</param>
    /// <returns>
    /// false если посадка невозможна из-за нехватки рессурсов
    /// </returns>
    public bool sow(string plaintName)
    {
        // A null result means the price was paid or nothing was required.
        ItemPrice[] needResources = getPrice(plaintName);
        if (needResources != null)
        {
            UINeedResources window = UIManager.Instance.GetWindow<UINeedResources>();
            string needTitle = UINeedResources.TextTag(this);
            // The retry callback runs sow again, which checks and charges the items once more.
            window.MainInit(needResources,
                                 () => sow(plaintName),
                                 null,
                                 true,
                                 "NAWINDOW",
                                 needTitle,
                                 "NAWBUTTON");

            return false;
        }
        else
        {
            // ChangeState runs before NewStateEvent, so listeners see the new state already set.
            ChangeState(plaintName);
            if (NewStateEvent != null)
            {
                NewStateEvent(plaintName, this);
            }
            return true;
        }
    }

    public override int boostPrice()
    {
        // A finished timer or no timer costs nothing.
        if (currentTimer < 1)
            return 0;
        float timeLeft = currentTimer - Clocks.time;
        if (Traning.IsEnabled(EnableAction.COST_BOOST_PRICE, string.Empty))
        {
            // One unit per started 1800 units of remaining Clocks.time. For example, 2700 left
            // gives 2700/1800+1 = 2.5, which becomes 2. Unless training enables COST_BOOST_PRICE,
            // the boost is free.
            return (int)(timeLeft / (60 * 30) + 1);
        }
        return 0;
    }
    /// <summary>
    /// ускорение роста культуры
    /// </summary>
    public override void boost()
    {
        int rubies = PlayerItems.itemCount("ruby");
        int price = boostPrice();
        string product = currentProduct();
        if (rubies >= price)
        {
            PlayerItems.RemoveItem("ruby", price, gameObject, "boost");
            // Control moves its target to a nearby similar entity after the boost.
            var similar = findNearSimilar(this, true);
            if (similar)
            {
                StartCoroutine(Control.instance.delayChangeTarget(similar.gameObject));
            }
            // Setting the timer just ahead keeps it positive, so Update's check fires TimerEnd
            // once the clock passes it.
            currentTimer = Clocks.time + 1;
            if (SpeedUpEvent != null)
            {
                SpeedUpEvent(product, this);
            }
        }
        else
        {
            // Reports how many rubies are missing.
            GUID.instance.NotEnoughDelay("ruby", price - rubies, "Speed-up");
        }
        // Runs whether or not the boost was paid.
        Traning.changeState(EnableAction.ENTITY_BOOST, null);
    }

    #region state
    /// <summary>
    /// меняет состояние
    /// </summary>
    /// <param name="stateName">имя состояния</param>
    public override void ChangeState(string stateName)
    {
        // Does nothing while the entity has no states or PlayerItems is not ready.
        if (states.Length == 0 || !PlayerItems.instance)
            return;
        // Leaving a state with drops harvests it, but only while launched. Loading and placing
        // with launched false do not produce items.
        if (currentState != null && currentState.dropItems != null && currentState.dropItems.Length > 0 && launched)//сбор ресурса
        {
            Traning.changeState(EnableAction.ENTITY_DROP, gameObject);
            foreach (EntityDropItem drop in currentState.dropItems)
            {
                // Random.Range(0, 100) on ints gives 0..99, so chance is a percentage. For
                // example, 100 always drops and 30 drops about 30% of the time.
                if (Random.Range(0, 100) < drop.chance)
                {
                    // The int max is exclusive, so +1 makes maxCount possible. For example, min 1
                    // and max 3 gives 1, 2 or 3.
                    int dropCount = Random.Range(drop.minCount, drop.maxCount + 1); ;
                    dropItem(drop.itemType, dropCount, "Harvest");
                }
            }
        }
        currentState = GetStateByName(stateName);
        if (currentState.timer > 0)//таймер
        {
            // Stores the absolute end time. For example, a timer of 600 at Clocks.time 1000 gives
            // 1600.
            currentTimer = Clocks.time + currentState.timer;
        }
        else
            currentTimer = -1;//нет таймера

        // Clearing both fields forces ChangeViewState to choose a situation from the new state.
        currentView = null;
        currentSituation = null;
        ChangeViewState(AnimationSituation.NONE);

        if (gameObject != null && Control.instance != null)
        {
            Control.instance.updateState(gameObject);
        }
    }

    /// <summary>
    /// Maps the state's plaintState for the UI. SOW reports GROW while a positive end time is set
    /// and READY once TimerEnd has set -1. Values not listed here also report GROW.
    /// </summary>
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
        else if (currentState.plaintState == PlaintState.SOW)
        {
            if (currentTimer > 1)
            {
                return PlaintState.GROW;
            }
            return PlaintState.READY;
        }
        return PlaintState.GROW;
    }

    /// <summary>
    /// аналог ChangeState, но автоматом подбирается nextState
    /// </summary>
    public override void NextState()
    {
        if (currentState == null)
        {
            return;
        }
        if (currentState.nextState != string.Empty)
        {
            // A state whose nextState is itself is terminal, and the call does nothing.
            if (currentState.nextState == currentState.name)
            {
                return;
            }
            ChangeState(currentState.nextState);
        }
    }
    #endregion
    #endregion

    #region animations
    /// <summary>
    /// находит SituationView по текущему состоянию сущности
    /// </summary>
    /// <param name="pSit">гарантированное значение из списка-перечисления возможных значений</param>
    public static SituationView getSituation(EntityStateType state, string pName, AnimationSituation pSit = AnimationSituation.NONE, SituationView cs = null)
    {
        SituationView first = null;
        if (state == null)
        {
            return null;
        }
        if (!string.IsNullOrEmpty(pName) || pSit != AnimationSituation.NONE)
        {
            for (int i = 0; i < state.situations.Length; i++)
            {

                // && binds tighter than ||. So a name match is enough, and a situation match
                // counts only when pSit is not NONE.
                if (state.situations[i].name == pName || state.situations[i].situation == pSit && pSit != AnimationSituation.NONE)
                {
                    return state.situations[i];
                }
            }
        }
        if (state.AutoChangeType == changeViewType.RANDOM)
        {
            // The int roll is 0..98. For example, with chances 30 and 70 a roll of 40 skips the
            // first (sum 30) and picks the second (sum 100). If the sums never pass the roll, the
            // first weighted situation is returned.
            int roll = Random.Range(0, 99);
            int chanceSum = 0;
            SituationView firstChanced = null;
            for (int i = 0; i < state.situations.Length; i++)
            {
                if (state.situations[i].AutoUseChance > 0)
                {
                    if (firstChanced == null)
                    {
                        firstChanced = state.situations[i];
                    }
                    chanceSum += state.situations[i].AutoUseChance;
                    if (chanceSum > roll)
                    {
                        return state.situations[i];
                    }
                }
            }
            if (firstChanced != null)
            {
                return firstChanced;
            }
            // With no positive chances, situations[0] is returned. With no situations at all, the
            // DEFAULT search below returns null.
            if (first != null)
                return first;
            else if (state.situations.Length > 0)
                return state.situations[0];
        }
        else if (state.AutoChangeType == changeViewType.SERIESLY)
        {
            if (cs != null)
            {
                // The loop stops before the last index, so the last situation, or a cs that is not
                // found, wraps to situations[0]. For example, with three situations, the second
                // leads to the third and the third leads to the first.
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
        // Covers every other AutoChangeType, such as TODEFAULT. It returns null when the list is
        // empty.
        foreach (SituationView s in state.situations)
        {
            if (s.situation == AnimationSituation.DEFAULT)
            {
                return s;
            }
            if (first == null)
            {
                first = s;
            }
        }
        return first;
    }

    public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
    {
        // Only FIELD drops count, and only after the timer has ended for a state that has drops.
        if (currentTimer < 1 && currentState.dropItems.Length > 0 && dropType == DropType.FIELD)
        {
            if (EntityStorage.instance.canAccommodate(currentState.dropItems))
            {
                // getPrice also removes the next state's required items when the player has all of
                // them, so a true result has already paid for that state.
                if (getPrice(currentState.nextState) == null)
                {
                    return true;
                }
                return false;
            }
            else
            {
                // When storage is full, the extend window opens and false is returned.
                UIManager.Instance.OpenWindow<UIExtendStorage>();
            }
            return false;
        }
        return false;
    }
    /// <summary>
    /// сбор урожая
    /// </summary>
    public override void harvest()
    {
        // NextState goes through ChangeState, which rolls the current state's drops while
        // launched.
        NextState();
        Traning.changeState(EnableAction.ENTITY_HARVEST, null);
    }




    #endregion

    public override void Show()
    {
        // Toggles the object only when its active flag would change.
        if (texturedObject && texturedObject.activeSelf == false)
            texturedObject.SetActive(true);
    }
    public override void Hide()
    {
        if (texturedObject && texturedObject.activeSelf == true)
            texturedObject.SetActive(false);
    }
    public override void WayDone()
    {
        // Called when the pather finishes walking. Clearing the situation lets ChangeViewState
        // choose a new one for the current state.
        currentSituation = null;
        ChangeViewState(AnimationSituation.NONE);
    }

    #region view

    void OnAnimationComplete()
    {
        // Movement situations keep their situation and replay its first view below.
        if (currentSituation != null &&
              (currentSituation.situation == AnimationSituation.MOVEBACK || currentSituation.situation == AnimationSituation.MOVEFORW
            || currentSituation.situation == AnimationSituation.MOVELEFT || currentSituation.situation == AnimationSituation.MOVERIGHT))
        {

        }
        else if (currentSituation != null && currentState.AutoChangeType == changeViewType.TODEFAULT
            && currentSituation.situation != AnimationSituation.DEFAULT)
        {
            currentSituation = getSituation(currentState, string.Empty, AnimationSituation.DEFAULT);
            currentView = null;
        }
        else if (currentSituation != null && currentState.AutoChangeType == changeViewType.RANDOM)
        {
            currentSituation = getSituation(currentState, string.Empty, AnimationSituation.NONE);
            currentView = null;
        }
        else if (currentSituation != null && currentState.AutoChangeType == changeViewType.SERIESLY)
        {
            currentSituation = getSituation(currentState, string.Empty, AnimationSituation.NONE, currentSituation);
            currentView = null;
        }
        else if (currentView != null)
        {
            // With no auto-change rule and a view already set, the current view is left alone.
            return;
        }

        if (currentSituation == null && currentState != null)
        {
            currentSituation = getSituation(currentState, string.Empty, AnimationSituation.NONE, currentSituation);
            currentView = null;
        }
        if (currentSituation.views != null && currentSituation.views.Length > 0)
        {
            // Each situation always restarts from its first view.
            currentView = currentSituation.views[0];
        }

        if (currentView != null && !string.IsNullOrEmpty(currentView.name))
        {
            // The false argument is passed to playAnimation here, while ChangeViewState calls it
            // with only two arguments. On failure, ChangeViewState chooses again.
            if (!playAnimation(currentView, 0, false))
            {
                ChangeViewState(AnimationSituation.NONE);
            }
        }
        else
        {
            ChangeViewState(AnimationSituation.NONE);
        }
    }
    /// <summary>
    /// смена состояния вида
    /// </summary>
    /// <param name="pSituation">название позиции</param>
    public override void ChangeViewState(AnimationSituation pSituation)
    {
        // NONE keeps the current situation. A specific situation that differs is looked up again,
        // and its view is restarted.
        if (currentSituation == null || (currentSituation.situation != pSituation && pSituation != AnimationSituation.NONE))
        {
            currentSituation = getSituation(currentState, string.Empty, pSituation);
            currentView = null;
        }

        if (currentSituation != null)
        {
            if (currentSituation.situation == AnimationSituation.RANDOMMOVE)
            {
                // Random walking is delegated to the pather, which calls WayDone when it finishes.
                pather.WalkRandom();
            }
            else if (currentSituation.animation == AnimationType.FRAME
                     || currentSituation.animation == AnimationType.SITUATION)//анимации покадрово или по состоянию
            {
                if (currentSituation.situation == AnimationSituation.CLICK)
                {
                    // Clearing the view makes each click restart the click animation, even though
                    // the situation has not changed.
                    currentView = null;
                }
                // A view that is already playing is not restarted.
                if (currentView == null)
                {
                    currentView = currentSituation.views[0];
                    // A view with an empty name hides the entity instead of playing.
                    if (!string.IsNullOrEmpty(currentView.name))
                    {
                        if (currentView.playSound && SoundControl.instance.enableSounds)
                        {
                            SoundControl.instance.PlaySound(soundName);
                        }
                        if (playAnimation(currentView, 0))//запускает анимацию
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
                }
            }
        }
    }
    #endregion

    public string currentProduct()
    {
        // Returns the first drop that is not coin or ruby, or an empty string when there is none.
        if (currentState == null || currentState.dropItems == null)
        {
            return string.Empty;
        }
        foreach (EntityDropItem drop in currentState.dropItems)
        {
            if (drop.itemType != "coin" && drop.itemType != "ruby")
            {
                return drop.itemType;
            }
        }
        return string.Empty;
    }

    #region event

    /// <summary>
    /// размещение на поле
    /// </summary>
    public override void Placed()
    {
        // A docked animal registers with its yard before the state is reset.
        if (docked && myBuildingObject)
        {
            EntityYard par = myBuildingObject.GetComponent<EntityYard>();
            if (par)
            {
                par.added(this);
            }
            Traning.changeState(EnableAction.ENTITY_PLACED_DOCK, null);
            pather.JumpToPoint(0, true);
        }
        // Placing always restarts the animal at defaultState.
        ChangeState(defaultState);//меняется состояние             
        base.Placed();
    }

    public override void OnClick()
    {
        ChangeViewState(AnimationSituation.CLICK);//смена анимации
    }
    public override void ShowMenu()
    {
        Control.ShowSimpleMenu(this);
    }

    public override EntityStateType getCraftState(string itemName)
    {
        // itemName is not used. The state is looked up by the entity's own name.
        return GetStateByName(name);
    }
    #endregion
}

[System.Serializable]
public class EntityControlCollider
{
    public Collider colliderObject;
    public Vector3 center;
}

/// <summary>
/// One state of the machine: its timer length, the items it needs to enter, the items it drops on
/// leaving, its animation situations, and the state that follows it.
/// </summary>
[System.Serializable]
public class EntityStateType
{
    public string name;
    [Sprite]
    public string iconName;
    /// <summary>
    /// Added to Clocks.time by ChangeState. A value of 0 or less means the state has no timer.
    /// </summary>
    public int timer;
    public ItemPrice[] requiredItems;
    public EntityDropItem[] dropItems;
    public SituationView[] situations;
    public changeViewType AutoChangeType;

    public PlaintState plaintState;
    public bool autoDrop;
    /// <summary>
    /// Followed by NextState. A value equal to name makes the state terminal.
    /// </summary>
    public string nextState;
    public int countCanDrop;
    public int droppedCount;
    public bool showHider;
    public int PlayerLevel = 1;



    /// <summary>
    /// -1 means "not computed yet". unserialize does not reset either cache, so values computed
    /// before it stay in use.
    /// </summary>
    private int cachedDropCount = -1;

    private int cachedNeedCount = -1;
    public int dropCount()
    {
        // Returns the maxCount of the first drop that is not experience. A result of 0 is not
        // cached.
        if (cachedDropCount >= 0)
        {
            return cachedDropCount;
        }
        foreach (EntityDropItem drop in dropItems)
        {
            if (drop.itemType != "experience")
            {

                cachedDropCount = drop.maxCount;
                return cachedDropCount;
            }
        }
        return 0;
    }

    public string needIcon()
    {
        // Uses only the first required item.
        if (requiredItems.Length > 0)
        {
            return requiredItems[0].typeName;
        }
        return string.Empty;
    }

    public int needCount()
    {
        if (cachedNeedCount < 0)
        {
            if (requiredItems.Length > 0)
            {
                cachedNeedCount = requiredItems[0].count;
            }
            else
            {
                cachedNeedCount = 0;
            }
        }
        return cachedNeedCount;
    }

    /// <summary>
    /// Null entries are skipped. droppedCount is written only when both countCanDrop and
    /// droppedCount are positive.
    /// </summary>
    public JSONObject serialize()
    {
        JSONObject res = new JSONObject(JSONObject.Type.OBJECT);
        res.AddField("name", name);
        JSONObject required = new JSONObject(JSONObject.Type.ARRAY);
        if (requiredItems != null)
            foreach (ItemPrice s in requiredItems)
            {
                if (s != null)
                    required.Add(s.serialize());
            }
        res.AddField("required", required);
        JSONObject drops = new JSONObject(JSONObject.Type.ARRAY);
        if (dropItems != null)
            foreach (EntityDropItem d in dropItems)
            {
                if (d != null)
                    drops.Add(d.serialize());
            }
        res.AddField("drops", drops);
        res.AddField("timer", timer);
        if (countCanDrop > 0 && droppedCount > 0)
            res.AddField("droppedCount", droppedCount);
        return res;
    }
    public void unserialize(JSONObject data)
    {
        // Data is applied only when its name matches this state. A timer that is missing or not
        // positive keeps the current value.
        if (data.HasField("name") && data.GetField("name").str == name)
        {
            int i = 0;
            if (data.HasField("timer"))
            {
                i = (int)data.GetField("timer").n;
                if (i > 0)
                    timer = i;
            }
            i = 0;
            JSONObject NewReq = data.GetField("required");
            if (NewReq != null)
            {
                // The array is sized by the list count. Entries without "name" are skipped, which
                // leaves null slots at the end. For example, three entries with one unnamed give
                // two items and a trailing null.
                requiredItems = new ItemPrice[NewReq.list.Count];
                foreach (JSONObject s in NewReq.list)
                {
                    if (s != null && s.HasField("name"))
                        requiredItems[i++] = new ItemPrice(s);
                }
            }
            JSONObject NewDrop = data.GetField("drops");
            if (NewDrop != null)
            {
                i = 0;
                dropItems = new EntityDropItem[NewDrop.list.Count];
                foreach (JSONObject s in NewDrop.list)
                {
                    if (s != null && s.HasField("name"))
                        dropItems[i++] = new EntityDropItem(s);
                }
            }
            if (data.HasField("droppedCount"))
                droppedCount = (int)data.GetField("droppedCount").n;
        }
    }
}
[System.Serializable]
public class EntityDropItem
{
    public string itemType;
    public int minCount = 1;
    public int maxCount = 1;
    public int chance = 100;

    /// <summary>
    /// Null data keeps the defaults of one item at chance 100.
    /// </summary>
    public EntityDropItem(JSONObject data)
    {
        if (data != null)
        {
            itemType = data.GetField("name").str;
            minCount = (int)data.GetField("min").n;
            maxCount = (int)data.GetField("max").n;
            chance = (int)data.GetField("chance").n;
        }
    }

    public EntityDropItem(string pName)
    {
        itemType = pName;
    }
    /// <summary>
    /// A fixed count: min and max are equal, so ChangeState always drops exactly count.
    /// </summary>
    public EntityDropItem(string pName, int count)
    {
        itemType = pName;
        minCount = count;
        maxCount = count;
    }
    public JSONObject serialize()
    {
        JSONObject res = new JSONObject(JSONObject.Type.OBJECT);
        res.AddField("name", itemType);
        res.AddField("min", minCount);
        res.AddField("max", maxCount);
        res.AddField("chance", chance);
        return res;
    }
}

/// <summary>
/// One animation situation of a state. AutoUseChance is its weight for RANDOM selection, and
/// views[0] is the view that plays.
/// </summary>
[System.Serializable]
public class SituationView
{
    public string name;
    public AnimationSituation situation = AnimationSituation.DEFAULT;
    public AnimationType animation;
    public int AutoUseChance;
    public float PlayTime;
    public bool carReverter;
    public PercentView[] views;
}
/// <summary>
/// Here, name decides whether anything plays (an empty name hides the entity) and playSound
/// triggers the entity's sound. The whole object is passed to playAnimation.
/// </summary>
[System.Serializable]
public class PercentView
{
    public string name;
    public string SymbolName;
    public int percent;
    public bool StartRandomFrame;
    public mirrorType mirrorLR;
    public loopType loop;
    public int delayMin;
    public int delayDelta;
    public bool playSound;
}
