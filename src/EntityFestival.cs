/*
 * Runs the festival building as a chain of timed states. The current state's timer is saved as
 * "statetime" and written back into the state on load. Reaching an untimed state with pending
 * festival rewards opens the safe animation. A coroutine refreshes the countdown digits every
 * second while a timed state is shown. Update advances the state when its finish time passes, as
 * the factory does.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class EntityFestival : EntityBase
{
    private long dTime;
    private float myDeltaTime = 0;
    [SerializeField]
    private Text[] digit;
    [SerializeField]
    private Animator safe;
    /// <summary>
    /// Set by each Awake, so it holds the most recently woken festival building.
    /// </summary>
    public static EntityFestival Instance;
    /// <summary>
    /// Kept so ChangeViewState can stop the old countdown before it starts another, leaving at most
    /// one running.
    /// </summary>
    private Coroutine timeRoutine;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        jobStack = new List<string>();
        WhoAmI = EntityTypes.BUILDING;
    }

    void Start()
    {
        if (Profile.loaded) launch(false);
    }

    public override void Show()
    {
        if (texturedObject != null && !texturedObject.activeSelf)
        {
            texturedObject.SetActive(true);
        }
    }
    public override void Hide()
    {
        if (texturedObject != null && texturedObject.activeSelf)
        {
            texturedObject.SetActive(false);
        }
    }
    public override void OnClick()
    {
        ShowMenu();
        if (this.ActionState() == PlaintState.GROW)
        {
            UIProgress.instance.Init(this);
        }
        else if (FestivalManager.Current.IsPendingReward)
        {
            FestivalManager.Current.GetRewards();
        }
        else
        {
            UIManager.Instance.OpenWindow<UIFestival>();
        }
    }
    public override void ShowMenu()
    {
        AnimateClick();
        IsoCameraMove.SetTarget(transform.position);
    }

    public override void LoadParameters(JSONObject data)
    {
        stop();
        base.LoadParameters(data);
        int time;
        if (data.HasField("statetime"))
        {
            // The saved duration replaces the timer of the state object that is current; a missing
            // field gives 0.
            time = (int)data.GetField("statetime").n;
        }
        else
        {
            time = 0;
        }

        if (currentState == null)
        {
            // Falls back to the "idle" state when the base loader left none.
            currentState = GetStateByName("idle");
        }
        currentState.timer = time;
    }

    public override JSONObject Serialize()
    {
        int time;
        if (currentState != null)
        {
            time = currentState.timer;
        }
        else
        {
            time = 0;
        }
        JSONObject data = base.Serialize();
        data.AddField("statetime", time);
        return data;
    }

    public override void launch(bool forcibly = false)
    {
        // Unlike the factory, forcibly is ignored: a launched building is never relaunched.
        if (launched) return;

        if (currentState == null || currentState.name == string.Empty)
        {
            currentState = GetStateByName(defaultState);
        }
        Show();
        ChangeViewState();
        launched = true;
    }
    public override void stop()
    {
        launched = false;
        currentState = null;
    }

    private void Update()
    {
        if (!launched) return;
        myDeltaTime += Time.deltaTime;
        if (myDeltaTime < 0.5f) return;
        myDeltaTime = 0;
        // Same half-second throttle, clamp and overshoot hand-off as the factory, without the
        // click icon or training hooks.
        if (currentTimer != 0 && currentTimer != -1)
        {
            float remTime = currentTimer - Clocks.time;
            if (remTime > currentState.timer)
            {
                currentTimer = Clocks.time + currentState.timer;
                remTime = currentState.timer;
            }

        }
        if (currentTimer < Clocks.time && currentTimer > 0)
        {
            dTime = Clocks.time - currentTimer;
            NextState();
        }
    }

    private void SetProgress()
    {
        float timeLeft = (currentTimer - Clocks.time);
        // Clocks.SecToArray splits the remaining seconds into parts, one per digit Text, so digit
        // needs at least as many entries as the array.
        int[] time = Clocks.SecToArray(timeLeft);
        for (int i = 0; i < time.Length; i++)
        {
            digit[i].text = time[i].ToString();
        }
    }

    private IEnumerator setTime()
    {
        digit[0].transform.parent.gameObject.SetActive(true);

        // Loops until ChangeViewState stops it.
        while (true)
        {
            SetProgress();
            yield return new WaitForSeconds(1);
        }
    }

    public override PlaintState ActionState()
    {
        if (currentState == null || currentState.plaintState == PlaintState.NONE)
        {
            return PlaintState.NONE;
        }
        // SOW always reads as GROW here; every other state reports its own plaint state.
        if (currentState.plaintState == PlaintState.SOW)
        {
            return PlaintState.GROW;
        }
        return currentState.plaintState;
    }

    public override void ChangeState(string stateName)
    {
        if (states.Length == 0) return;
        currentState = GetStateByName(stateName);
        ChangeState(currentState);
    }

    public void ChangeState(EntityStateType nextState)
    {
        // A null state is ignored, so an unknown name passed to the string overload changes
        // nothing further.
        if (states.Length == 0 || nextState == null) return;
        currentState = nextState;

        if (currentState.timer > 0)
        {
            currentTimer = currentState.timer + Clocks.time - dTime;
        }
        else
        {
            currentTimer = -1;
            // Untimed states mark "no timer" with -1; ShowSafe then runs because currentTimer is
            // no longer positive.
            if (FestivalManager.Current.Reward.Count > 0)
                ShowSafe(true);
        }
        dTime = 0;
        ChangeViewState();
    }

    public override void NextState()
    {
        if (currentState == null) return;
        if (currentState.nextState != string.Empty)
        {
            dTime = 0;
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

    // View settings
    public override void ChangeViewState(AnimationSituation pSituation = AnimationSituation.NONE)
    {
        currentSituation = getSituation(currentState, string.Empty, pSituation, null);
        // The old countdown is always stopped; a new one starts only for timed states, and the
        // digits are hidden otherwise.
        if (timeRoutine != null)
        {
            StopCoroutine(timeRoutine);
            timeRoutine = null;
        }
        if (currentState.timer > 0)
        {
            timeRoutine = StartCoroutine(setTime());
        }
        else
        {
            digit[0].transform.parent.gameObject.SetActive(false);
        }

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
    }

    public override void boost()
    {
        int ruby = PlayerItems.itemCount("ruby");
        int price = boostPrice();

        if (ruby >= price)
        {
            PlayerItems.RemoveItem("ruby", price, gameObject, "boost");
            dTime = 0;

            if (currentState.plaintState != PlaintState.REPAIRED)
                NextState();
        }
        else
        {
            GUID.instance.NotEnoughDelay("ruby", price - ruby, "Speed-up");
        }
        Traning.changeState(EnableAction.ENTITY_BOOST);
    }
    public override int boostPrice()
    {
        if (currentTimer < 1)
        {
            return 0;
        }
        // No free speed-up threshold here: any running timer costs at least one ruby once
        // COST_BOOST_PRICE is enabled.
        float timeLeft = (currentTimer - Clocks.time);
        if (Traning.IsEnabled(EnableAction.COST_BOOST_PRICE))
        {
            return ((int)(timeLeft / (60 * 30) + 1));
        }

        return 0;
    }

    public bool AddJob(EntityStateType newJob)
    {
        dTime = 0;
        // The job starts only when idle; otherwise it is dropped. The firework still plays and
        // true is returned in every case.
        if (currentTimer < 1)
        {
            ChangeState(newJob);
        }
        UIManager.Instance.GetWindow<Firework>().Init(1.5f);
        UIManager.Instance.GetWindow<Firework>().Open(this);
        return true;
    }

    public override bool revert { get; set; }

    public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
    {
        return false;
    }

    public override bool setJob(string pName)
    {
        return false;
    }

    public override void harvest()
    {
        NextState();
    }

    public void ShowSafe(bool b)
    {
        // Does nothing while a timer is running; true plays "wait" and false plays "collect", each
        // at once with zero fade time.
        if (currentTimer > 0)
            return;
        if (b)
            safe.CrossFade("wait", 0);
        else
            safe.CrossFade("collect", 0);
    }
}
