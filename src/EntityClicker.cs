/*
 * A clickable map entity whose looks follow a state machine of situations and views, and which
 * drops items and then destroys itself when clicked. launch selects the default state, and
 * ChangeState grants the outgoing state's drops and rebuilds the view. ChangeViewState uses the
 * static getSituation to choose what to play, and OnAnimationComplete returns to DEFAULT after
 * non-movement animations. The Clicker in myClicker supplies the drop table for OnClick, and the
 * optional RandomAreaMove handles RANDOMMOVE situations. Nothing is saved: Serialize returns null
 * and LoadParameters ignores its data.
 */
using UnityEngine;
using System.Collections;

public class EntityClicker : EntityBase
{
    PercentView currentView;
    /// <summary>
    /// Time accumulated in the current FRAME or SITUATION situation. It is compared with PlayTime
    /// and reset when that runs out.
    /// </summary>
    float seriesTimer = 0;
    [System.NonSerialized]
    public RandomAreaMove mover;

    float myDeltaTime = 0;
    float curDeltaTime = 0;

    [System.NonSerialized]
    public Clicker myClicker = null;

    /// <summary>
    /// When set in the inspector, Awake scales the entity up from nothing over 0.75 seconds.
    /// </summary>
    [SerializeField]
    bool growingAppearence = false;

    protected override void Awake()
    {
        base.Awake();
        mover = GetComponent<RandomAreaMove>();
        if (growingAppearence)
        {
            StartCoroutine(PlayAppearance(0.75f));
        }
    }

    void Start()
    {
        // Subscribes once here so that finished animations can fall back to the default situation.
        if (player != null)
        {
            player.AnimationComplete += OnAnimationComplete;
        }
        else
        {
            Debug.LogError(name + " doesnt have player!");
        }
        launch(false);
    }

    /// <summary>
    /// Scales linearly with elapsed frame time. With time 0.75, after 0.375 s the scale is Lerp(0,
    /// 1, 0.5), which is half size.
    /// </summary>
    IEnumerator PlayAppearance(float time)
    {
        transform.localScale = Vector3.zero;
        float currentTime = 0;
        do
        {

            transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, currentTime / time);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= time);
    }

    public void setpoint(Vector3 pPoint)
    {
        mover.myPoint = pPoint;
    }

    public override void launch(bool forcibly = false)
    {
        // Repeated calls are ignored unless forcibly is true, which reinitialises the entity to
        // the default state.
        if (launched && !forcibly)
        {
            return;
        }
        launched = true;
        currentState = GetStateByName(defaultState);
        currentSituation = null;
        ChangeViewState(AnimationSituation.DEFAULT);
    }

    public override void stop()
    {
        launched = false;
        currentState = null;
        currentSituation = null;
    }

    /// <summary>
    /// Only an unparented clicker is moved under the PlayerEntities object.
    /// </summary>
    public override void AttachToParent()
    {
        if (myTrans.parent == null)
        {
            myTrans.parent = PlayerEntities.instance.gameObject.transform;
        }
    }

    public override void LoadParameters(JSONObject data)
    {
    }

    public override JSONObject Serialize()
    {
        return null;
    }


    /// <summary>
    /// Mirrors the animation player's revert flag. Without a player it reads false and writes are
    /// dropped.
    /// </summary>
    public override bool revert
    {
        get
        {
            if (player != null)
            {
                return player.revert;
            }
            return false;
        }
        set
        {
            if (player != null)
            {
                player.revert = value;
            }
        }
    }

    public override bool setJob(string pName)
    {
        return false;
    }

    public override int boostPrice()
    {
        return 0;
    }
    public override void boost()
    {
    }
    public override void ChangeState(string stateName)
    {
        if (states.Length == 0 || PlayerItems.instance == null)
        {
            return;
        }
        // Drops belong to the state being left, so they are granted before currentState is
        // replaced. Each item rolls 0..99 against its chance, so a chance of 30 passes for 30 of
        // the 100 values. The count range includes maxCount because the integer Random.Range
        // excludes its upper bound.
        if (currentState != null && currentState.dropItems != null && currentState.dropItems.Length > 0)
        {
            Traning.changeState(EnableAction.ENTITY_DROP, gameObject);
            foreach (EntityDropItem item in currentState.dropItems)
            {
                if (Random.Range(0, 100) < item.chance)
                {
                    int value = Random.Range(item.minCount, item.maxCount + 1);
                    dropItem(item.itemType, value, "Harvest");
                }
            }
        }
        currentState = GetStateByName(stateName);
        // currentTimer holds an absolute Clocks.time deadline, or -1 when the state has no timer.
        if (currentState.timer > 0)
        {
            currentTimer = Clocks.time + currentState.timer;
        }
        else
        {
            currentTimer = -1;
        }
        // Clearing the view and situation forces ChangeViewState to pick a fresh situation for the
        // new state.
        currentView = null;
        currentSituation = null;
        ChangeViewState(AnimationSituation.DEFAULT);
        if (gameObject != null && Control.instance != null)
        {
            Control.instance.updateState(gameObject);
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
        // A sown state counts as growing while currentTimer is above 1 and as ready otherwise, so
        // a state with no timer (-1) reports READY.
        if (currentState.plaintState == PlaintState.SOW)
        {
            if (currentTimer > 1)
            {
                return PlaintState.GROW;
            }
            else
            {
                return PlaintState.READY;
            }
        }
        return PlaintState.GROW;
    }

    public override void NextState()
    {
        if (currentState == null)
        {
            return;
        }
        // An empty nextState, or one naming the current state, ends the chain, so a self-loop
        // never grants the drops again.
        if (currentState.nextState != string.Empty)
        {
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
        if (state == null)
        {
            return null;
        }
        foreach (SituationView sit in state.situations)
        {
            // && binds tighter than ||, so a situation matches either by a non-empty name or by a
            // requested non-DEFAULT type. The first match wins; otherwise the last DEFAULT
            // situation seen is kept as the fallback.
            if (sit.name == pName && pName != string.Empty || (sit.situation == pSit && pSit != AnimationSituation.DEFAULT))
            {
                return sit;
            }
            if (sit.situation == AnimationSituation.DEFAULT)
            {
                defaultSituation = sit;
            }
        }
        if (defaultSituation == null)
        {
            // Weighted pick: roll is 0..98 and chances accumulate in order. With chances 30 and
            // 50, rolls 0..29 pick the first, 30..79 pick the second, and 80..98 fall back to the
            // first chanced situation.
            if (state.AutoChangeType == changeViewType.RANDOM)
            {
                int roll = UnityEngine.Random.Range(0, 99);
                int chanceSum = 0;
                SituationView firstChanced = null;
                for (int i = 0; i < state.situations.Length; i++)
                {
                    SituationView sit = state.situations[i];
                    if (sit.AutoUseChance > 0)
                    {
                        if (firstChanced == null)
                        {
                            firstChanced = sit;
                        }
                        chanceSum += sit.AutoUseChance;
                        if (chanceSum > roll)
                        {
                            return sit;
                        }
                    }
                }
                if (firstChanced != null)
                {
                    return firstChanced;
                }
                if (defaultSituation != null)
                {
                    return defaultSituation;
                }
                if (state.situations.Length > 0)
                {
                    return state.situations[0];
                }
            }
            else if (state.AutoChangeType == changeViewType.SERIESLY)
            {
                // Steps to the situation after cs. If cs is the last one, absent or null, it wraps
                // to the first situation.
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
        }
        // Null is returned here when no DEFAULT situation exists and the change type is neither
        // RANDOM nor SERIESLY.
        return defaultSituation;
    }

    public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
    {
        // Returns true only when the state has drops and storage can hold all of them. If storage
        // cannot, the storage-extension window opens and false is returned.
        if (currentState.dropItems.Length > 0)
        {
            if (EntityStorage.instance.canAccommodate(currentState.dropItems))
            {
                return true;
            }
            else
            {
                UIManager.Instance.OpenWindow<UIExtendStorage>();
            }
        }
        return false;
    }

    public override void harvest()
    {

    }

    public override void Show()
    {
        if (texturedObject && !texturedObject.activeSelf)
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



    void OnCome()
    {
        currentSituation = null;
        ChangeViewState(AnimationSituation.DEFAULT);
    }

    void OnAnimationComplete()
    {
        // Movement situations keep running when an animation cycle ends; any other situation
        // resets to DEFAULT.
        if (currentSituation != null && (currentSituation.situation == AnimationSituation.MOVEBACK
            || currentSituation.situation == AnimationSituation.MOVEFORW
            || currentSituation.situation == AnimationSituation.MOVELEFT
            || currentSituation.situation == AnimationSituation.MOVERIGHT))
        {
            return;
        }
        currentSituation = null;
        ChangeViewState(AnimationSituation.DEFAULT);
    }

    public override void ChangeViewState(AnimationSituation pSituation)
    {
        // A new situation is looked up only when none is active or a different non-DEFAULT one is
        // requested. A DEFAULT request keeps whatever is already playing.
        if (currentSituation == null || (currentSituation.situation != pSituation && pSituation != AnimationSituation.DEFAULT))
        {
            currentSituation = getSituation(currentState, string.Empty, pSituation);
            currentView = null;
        }
        if (currentSituation != null)
        {
            if (currentSituation.situation == AnimationSituation.RANDOMMOVE)
            {
                if (mover != null)
                {
                    mover.Walk(-1);
                }
                else
                {
                    currentSituation = getSituation(currentState, string.Empty, pSituation);
                }
            }
            else if (currentSituation.animation == AnimationType.FRAME ||
                     currentSituation.animation == AnimationType.SITUATION)
            {
                seriesTimer += curDeltaTime;
                // Clearing currentView for CLICK makes the first view replay on every call.
                if (currentSituation.situation == AnimationSituation.CLICK)
                {
                    currentView = null;
                }

                // Once PlayTime is exceeded the situation is dropped, so the next call chooses a
                // situation again.
                if (currentSituation.PlayTime > 0 && seriesTimer > currentSituation.PlayTime)
                {
                    currentView = null;
                    currentSituation = null;
                    seriesTimer = 0;
                }
                else if (currentView == null)
                {
                    // Only the first view of the situation is played. An empty view name or a
                    // failed playAnimation hides the textured object.
                    currentView = currentSituation.views[0];
                    if (currentView.name != string.Empty)
                    {
                        if (currentView.playSound && SoundControl.instance.enableSounds)
                        {
                            SoundControl.instance.PlaySound(soundName);
                        }
                        if (playAnimation(currentView, 0, true))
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
    public string currentProduct()
    {
        // Returns the first drop item that is neither coin nor ruby, or an empty string when there
        // is none.
        if (currentState == null || currentState.dropItems == null)
        {
            return string.Empty;
        }
        foreach (EntityDropItem item in currentState.dropItems)
        {
            if (item.itemType != "coin" &&
                item.itemType != "ruby")
            {
                return item.itemType;
            }
        }
        return string.Empty;
    }

    public override void OnClick()
    {
        ClickerQuest.Click(this);
        Effects.Spawn("firework", transform.position, 0f);
        foreach (EntityDropItem item in myClicker.dropItems)
        {
            int roll = Random.Range(0, 100);
            // For players below level 5 whose clicker count is above 2, the roll is forced to 0,
            // so every item with a positive chance drops.
            if (Player.instance.level < 5 && myClicker.currentCount > 2)
            {
                roll = 0;
            }
            if(roll < item.chance)  
            {
                int value = Random.Range(item.minCount, item.maxCount + 1);
                // Non-experience items drop only while storage is under 90 percent full. With 90
                // items in a capacity of 100 the ratio is 0.9, so only experience drops.
                float fullPart = (float)PlayerItems.TotalCount / EntityStorage.capacity;
                if(item.itemType == "experience" || fullPart < 0.9) 
                { 
                    dropItem(item.itemType, value, "Harvest"); 
                } 
            }
        }
        // After the drops, the entity advances its state, raises SpeedUpEvent and is destroyed
        // 0.25 seconds later.
        NextState();
        if (SpeedUpEvent != null)
        {
            SpeedUpEvent(this.name, this);
        }
        Destroy(gameObject, 0.25f);
    }

    public override void ShowMenu()
    {
        Control.ShowSimpleMenu(this);
    }
    /// <summary>
    /// Ignores itemName and looks the state up by the entity's own name.
    /// </summary>
    public override EntityStateType getCraftState(string itemName)
    {
        return GetStateByName(name);
    }
}
