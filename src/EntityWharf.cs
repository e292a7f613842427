/*
 * Runs the tourist wharf: a repeating ship cycle of six hours away and six hours docked, kept as
 * absolute Clocks.time values in nextArrivalTime and nextEscapeTime, plus the tourists in mobs who
 * walk to the pier, wait for a task and walk back. Update ticks about once a second, moves
 * wharfState between WAITING and TASK and drives ShipController. OnShipStop, the docking handler,
 * starts SwitchOnTouristsCoroutine to bring tourists out. Tourist models report finished walks
 * through MobStateChanged, and MakeTask sets the departure to now once TaskDone reports every slot
 * finished. Serialize and LoadParameters save and restore the schedule plus each unfinished
 * tourist's wait data and MobState.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Пристань для прибытия/отплытия туристов
/// </summary>
public class EntityWharf : EntityBase
{
    // Таймер (в секундах) --- прибавляется с корабля и остается с него
    private const long   SHIP_ARRIVAL_TIMER  = 21600; // 6 часов
    private const long   SHIP_STAYING_TIMER  = 21600; // 6 часов
    /// <summary>
    /// Player level at which WharfAvailable becomes true; ShowMenu also passes it to SoaringText
    /// when a locked wharf is clicked.
    /// </summary>
    public  const int LEVEL_TO_OPEN = 5;
    /// <summary>
    /// Update leaves the ship state alone for the first 25 seconds of each phase, then forces it to
    /// AWAY or STOP.
    /// </summary>
    private const int SHIP_FLOW_TIME = 25;

    /// <summary>
    /// Delay of the departure message coroutine, and also the lower bound on time left: with 60 s
    /// or less remaining no message is queued.
    /// </summary>
    private const float MIN_TIME_TO_NOTIFY_USER_ABOUT_DEPARTURE = 60f;
    private const long TIME_TO_NOTIFY = 1800; //notification about departure is sent 30 minutes before actual departure

    private enum WharfState { WAITING, TASK };

    public static EntityWharf instance;
    /// <summary>
    /// False while SwitchOnTouristsCoroutine is still placing tourists; during that time TaskDone
    /// does not count Idle tourists as done.
    /// </summary>
    private static bool deployed = true;

    /// <summary>
    /// One slot per tourist; index i keys the saved fields "t"+i and "mob_state"+i, and tourist(i)
    /// builds each slot's model on first use.
    /// </summary>
    public  MobItem[] mobs;
    private WharfState wharfState;     
    private bool       isLoaded;
    /// <summary>
    /// Set when the departure message is queued and cleared only when the ship leaves, so each
    /// docking queues the message once.
    /// </summary>
    private bool isUserNotifiedAboutShipDeparture = false;
    /// <summary>
    /// When true, OnShipStop also shows the arrival message.
    /// </summary>
    public  bool showArrivalNotification;

    /// <summary>
    /// long.MinValue marks "no schedule yet": Serialize then omits the timers, and OnLevelUp
    /// creates a fresh schedule.
    /// </summary>
    private long  nextArrivalTime = long.MinValue;
    private long  nextEscapeTime  = long.MinValue;
    /// <summary>
    /// Accumulates frame time so that Update's logic runs about once per second rather than every
    /// frame.
    /// </summary>
    private float myDeltaTime = 0.0f;

    /// <summary>
    /// True only while tourists have tasks and the ship has fully stopped; TaskDone relies on it
    /// for Idle slots.
    /// </summary>
    public bool isTask {
        get { return wharfState == WharfState.TASK && 
            ShipController.Instance.GetShipState() == ShipController.ShipState.STOP; }
    }

    /// <summary>
    /// Выдает награду
    /// </summary>
    public void GetReward()
    {
      // Grants one of each of five fixed items, credited to this object.
      PlayerItems.AddItem("metal", 1, gameObject);
      PlayerItems.AddItem("icon_saw", 1, gameObject);
      PlayerItems.AddItem("icon_pick", 1, gameObject);
      PlayerItems.AddItem("icon_axe", 1, gameObject);
      PlayerItems.AddItem("icon_shovel", 1, gameObject);
    }   

    /// <summary>
    /// Publishes this component as the static instance that the static helpers use, and starts the
    /// ship in AWAY before any schedule is known.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        instance = this;
        WhoAmI   = EntityTypes.BUILDING;
        
       ShipController.Instance.SetShipState(ShipController.ShipState.AWAY);
    }

    #region View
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
    #endregion
    
    /// <summary>
    /// The asset name is always written. The timers are written as strings only when both are
    /// scheduled. Tourist data is written only in TASK and only for slots TaskDone reports
    /// unfinished: slot 2, for example, gives "t2" with its wait-state data and "mob_state2" with
    /// its MobState as a byte in text.
    /// </summary>
    public override JSONObject Serialize () {
        JSONObject result = new JSONObject(JSONObject.Type.OBJECT);
        result.AddField("asset", gameObject.name);
        
        if (WharfAvailable)
        {
            if (nextArrivalTime != long.MinValue && nextEscapeTime != long.MinValue)
            {
                result.AddField("nextArrive", nextArrivalTime.ToString());
                result.AddField("nextEscape", nextEscapeTime.ToString());
            }
            if(wharfState == WharfState.TASK)
            {
                for (int i = mobs.Length - 1; i >= 0; --i)
                    if (!TaskDone(i))
                    {
                        result.AddField("t" + i, tourist(i).GetStateByName("wait").serialize());
                        result.AddField("mob_state" + i, ((byte)mobs[i].state).ToString());
                    }            
            }
        }
  
        return result;
    }
    
    /// <summary>
    /// Reading either timer field marks the schedule as loaded, which stops UpdateWharfNextTimers
    /// from replacing it with a fresh cycle.
    /// </summary>
    public override void LoadParameters (JSONObject data) {

        if (data.HasField("nextArrive"))
        {
            nextArrivalTime = long.Parse(data.GetField("nextArrive").str);
            isLoaded        = true;
        }
        
        if (data.HasField("nextEscape"))
        {
            nextEscapeTime = long.Parse(data.GetField("nextEscape").str);
            isLoaded       = true;
        }

        // если корабль стоит у причала, восстанавливаем задания туристов
        if (nextEscapeTime < nextArrivalTime && Clocks.time < nextEscapeTime)
        {
            // Restoring runs only when the saved escape comes before the saved arrival and has not
            // passed yet. A slot with no saved data has its model hidden, but only if the model
            // already exists; no model is created for it.
            for (int i = mobs.Length - 1; i >= 0; --i)
            {
                string requirement = "t" + i;
                
                if (data.HasField(requirement))
                {
                    tourist(i).GetStateByName("wait").unserialize(data.GetField(requirement));
                    
                    string requiredMobState = "mob_state" + i;
                    if (data.HasField(requiredMobState) && !string.IsNullOrEmpty(data.GetField(requiredMobState).str))
                    {
                        // A tourist saved in Forward is restored straight into Wait, which also
                        // shows it and starts its random walk; every other saved state is applied
                        // unchanged.
                        MobState pointedState = (MobState)(byte.Parse(data.GetField(requiredMobState).str));
                        switch (pointedState)
                        {
                            case MobState.Forward:
                                instance.setTouristState(i, MobState.Wait);
                                break;
                            default:
                                instance.setTouristState(i, pointedState);    
                                break;
                        }
                    }
                }
                else if (mobs[i].mob != null)
                {               
                    tourist(i).Hide();  
                }
            }
        }
    }

    /// <summary>
    /// Ignores forcibly and only refreshes the schedule and wharfState.
    /// </summary>
    public override void launch(bool forcibly = false)
    {
        UpdateWharfNextTimers();
    }
    
    /// <summary>
    /// When rubies are short, the shortfall is reported and nothing changes. Otherwise the arrival
    /// moves to now, so the next WAITING tick of Update docks the ship. The price is removed only
    /// when it is nonzero; under Traning.Active it is zero.
    /// </summary>
    public override void boost()
    {
        if (PlayerItems.itemCount("ruby") < boostPrice())
        {
            GUID.instance.NotEnoughDelay("ruby", boostPrice() - PlayerItems.itemCount("ruby"), "Speed-up");
            return;
        }
        nextArrivalTime = Clocks.time;
        
        if(boostPrice() != 0)
            PlayerItems.RemoveItem("ruby", boostPrice(), gameObject, "boost");
    }

    /// <summary>
    /// Charges one ruby per started half hour of currentTimer, which Update keeps as the seconds
    /// left in the current phase. Example: 5000 s left gives 5000 / 1800 + 1 = 3.78, truncated to
    /// 3; 0 s gives 1.
    /// </summary>
    public override int boostPrice()
    {
        float remain = currentTimer;
        if (Traning.Active)
        {
            return 0;
        }
        
        return (int)(remain / 1800 + 1); // получасовой ускоритель, цена 1 ед. за ускорение
    }

    /// <summary>
    /// Builds or repairs the schedule. Without a loaded schedule it starts a fresh cycle: arrival
    /// in 6 hours and departure 6 hours after that. If either stored time is still ahead, it only
    /// picks wharfState, and it treats the ship as docked when the arrival is later than the
    /// escape.
    /// </summary>
    private void UpdateWharfNextTimers()
    {
        if(!WharfAvailable)
            return;

        if(!isLoaded)
        {
            nextArrivalTime = Clocks.time + SHIP_ARRIVAL_TIMER;
            nextEscapeTime  = nextArrivalTime + SHIP_STAYING_TIMER;
            isLoaded = true;
            return;
        }
        if(Clocks.time < nextArrivalTime || Clocks.time < nextEscapeTime)
        {
            // корабль у причала
            if(nextArrivalTime > nextEscapeTime)
            {
                wharfState = WharfState.TASK;
            }
            // ждем прихода
            else
            {
                wharfState = WharfState.WAITING;
                
                ShipController.Instance.SetShipState(ShipController.ShipState.AWAY);
            }
        }
        else
        {
            // счетчики устарели, нужны новые, но кораблик дожен прийти через 
            // штатное время
            long rest = (SHIP_ARRIVAL_TIMER + SHIP_STAYING_TIMER) - (Clocks.time - nextArrivalTime) % 
                (SHIP_ARRIVAL_TIMER + SHIP_STAYING_TIMER);
            // When both times are past, the schedule is rolled forward in whole 12-hour cycles
            // counted from the old arrival. Example: 50000 s since the old arrival gives 50000 %
            // 43200 = 6800 and rest = 36400, so the next arrival is now + 36400; the last arrival
            // was 6800 s ago, so the ship is docked until now + 14800. With 30000 s instead, rest
            // = 13200 and that stay has already ended, so the wharf waits.
            nextArrivalTime = Clocks.time + rest;     // ожидание до конца цикла
            
	    // The stay that precedes nextArrivalTime by one cycle ends 6 hours before it. If that end
	    // is still in the future, the ship counts as docked and the escape is set to that end.
	    if(nextArrivalTime - SHIP_ARRIVAL_TIMER > Clocks.time)
	    {
	      wharfState = WharfState.TASK;
	      nextEscapeTime = nextArrivalTime - SHIP_ARRIVAL_TIMER;
	    }
	    else
	    {                
                ShipController.Instance.SetShipState(ShipController.ShipState.AWAY);                
            wharfState = WharfState.WAITING;
	      nextEscapeTime  = nextArrivalTime + SHIP_STAYING_TIMER;
            }
	}
    }

    /// <summary>
    /// Share of the current phase already elapsed, as a percentage. Example: waiting with 5400 s to
    /// go gives (1 - 5400 / 21600) * 100 = 75.
    /// </summary>
    public override float percent {
        get {
            if (wharfState == WharfState.WAITING) {
                float timer = nextArrivalTime - Clocks.time;
                return (1 - (timer / SHIP_ARRIVAL_TIMER)) * 100;
            }
            else {
                float timer = nextEscapeTime - Clocks.time;
                return (1 - (timer / SHIP_ARRIVAL_TIMER)) * 100;
            }
        }
    }
    
    /// <summary>
    /// Counts down to the same target time that percent uses for the current phase.
    /// </summary>
    public override string timeToReady() {
        float remain = 0;
        
        if (wharfState == WharfState.WAITING) {
            remain = nextArrivalTime - Clocks.time;
        }
        else {
            remain = nextEscapeTime - Clocks.time;
        }
        
        // это означает, что кораблик малость задержался,
        // в этот момент игроку отдавать текущее время невежливо
        if(remain < 0)
        {
            return string.Empty;
        }
        
        return Clocks.secToStr(remain);
    }

    /// <summary>
    /// Shows the departure message 60 s after Update queues this coroutine.
    /// </summary>
    private System.Collections.IEnumerator NotifyUserAboutDeparture() {
        yield return new UnityEngine.WaitForSeconds(MIN_TIME_TO_NOTIFY_USER_ABOUT_DEPARTURE);
        UIManager.Instance.GetWindow<UIMessage>().init("SHIP_NAME", "WHARF_DEP_MSG", null);
    }
    
    /// <summary>
    /// The body runs at most once per accumulated second, and only after a schedule exists on an
    /// available wharf.
    /// </summary>
    void Update()
    {
        myDeltaTime += Time.deltaTime;

        if(myDeltaTime < 1.0f)
        {
            return;
        }
        myDeltaTime = 0f;
        
        if(!isLoaded || !WharfAvailable)
            return;
        
        if(wharfState == WharfState.WAITING)
        {
            // currentTimer holds the seconds left in this phase; boostPrice reads it.
            currentTimer = nextArrivalTime - Clocks.time;

            // корабль показываем в полном объеме, только если началось осенение на 25 сек
            if(ShipController.Instance.GetShipState() != ShipController.ShipState.AWAY && 
                SHIP_ARRIVAL_TIMER - (nextArrivalTime - Clocks.time) > SHIP_FLOW_TIME)
            {
                // Example: 30 s into waiting, 21600 - 21570 = 30 > 25, so a ship that is not yet
                // AWAY is switched to AWAY.
                ShipController.Instance.SetShipState(ShipController.ShipState.AWAY);
            }

            // The next times are derived from the scheduled arrival, not from now, so a late tick
            // does not shift the schedule: an arrival at T gives escape at T + 21600 and the next
            // arrival at T + 43200.
            if(Clocks.time >= nextArrivalTime)
            {                                
                ShipController.Instance.SetShipState(ShipController.ShipState.ARRIVING);

                wharfState = WharfState.TASK;
                
                nextEscapeTime  = nextArrivalTime + SHIP_STAYING_TIMER;
                nextArrivalTime = nextEscapeTime  + SHIP_ARRIVAL_TIMER;
                
                //If wharf window is opened close it
                WindowBase.Close<UIWharf>();
            }
        }
        else
        {
            currentTimer = nextEscapeTime  - Clocks.time;

                    // корабль показываем в полном объеме, только если началось осенение на 25 сек
            if(ShipController.Instance.GetShipState() != ShipController.ShipState.STOP && 
              SHIP_STAYING_TIMER - (nextEscapeTime  - Clocks.time) > SHIP_FLOW_TIME &&
               nextEscapeTime >= Clocks.time)
            {    
                // Past the 25 s grace and before departure, a ship that has not yet stopped is
                // forced to STOP, with finalGesture true only when every slot is Idle.
                bool finalGesture = true;
                foreach(MobItem mob in mobs)
                {
                    if(mob.state != MobState.Idle)
                    {
                      finalGesture = false;
                    }
                }

                ShipController.Instance.SetShipState(ShipController.ShipState.STOP, finalGesture);
            }

            if(Clocks.time >= nextEscapeTime)
            {                
                // At departure time, tourists still out are sent back and the ship stays. This
                // repeats every tick until MobStateChanged has turned them all Idle; then the ship
                // departs, and the next arrival is one waiting period after the escape time. If
                // MakeTask moved the escape to now, the next arrival is 6 hours after that moment.
                if(IsAnyMobActive())
                {
                    SendMobsBack();
                }
                else
                {
                    wharfState = WharfState.WAITING;
                    isUserNotifiedAboutShipDeparture = false;
                    
                    nextArrivalTime = nextEscapeTime + SHIP_ARRIVAL_TIMER;

                    ShipController.Instance.SetShipState(ShipController.ShipState.DEPARTURE);

                    //If wharf window is opened close it
                    WindowBase.Close<UIWharf>();
                }
            }

            // The message is queued once per docking when between 60 and 1800 s remain. Example:
            // with 1700 s left it is queued and shows about 1640 s before departure.
            long timeLeft = nextEscapeTime - Clocks.time;
            if(!isUserNotifiedAboutShipDeparture && timeLeft > MIN_TIME_TO_NOTIFY_USER_ABOUT_DEPARTURE && timeLeft < TIME_TO_NOTIFY) {
               StartCoroutine(NotifyUserAboutDeparture());
               isUserNotifiedAboutShipDeparture = true;
            }
        }
    }
    
    /// <summary>
    /// The wharf gives these EntityBase hooks no behaviour: they are empty or return fixed values.
    /// </summary>
    public override void NextState()
    {
    }
    
    public override bool revert {
        get; set;
    }
    
    public override void stop()
    {
    }
    
    public override void AttachToParent()
    {
    }
    
    public override void ChangeViewState(AnimationSituation pSituation)
    {
    }
    
    public override PlaintState ActionState()
    { return PlaintState.NONE; }
    
    public override bool setJob(string pName)
    {
        return false;
    }

    public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
    {
        return false;
    }

    public override void harvest()
    { }
    
    public override void ChangeState (string stateName)
    { }

    /// <summary>
    /// Creates the first schedule when the wharf becomes available and no arrival is set yet; an
    /// existing or loaded schedule is left as it is.
    /// </summary>
    public void OnLevelUp()
    {
        if(!WharfAvailable)
            return;

        if(nextArrivalTime == long.MinValue)
        {
            nextArrivalTime = Clocks.time + SHIP_ARRIVAL_TIMER;
            nextEscapeTime  = nextArrivalTime + SHIP_STAYING_TIMER;
            wharfState      = WharfState.WAITING;
            isLoaded        = true;
            
        }
    }
    
    /// <summary>
    /// Skips null slots; any other state than Idle counts as active, including Back and Home.
    /// </summary>
    private bool IsAnyMobActive()
    {
        foreach (MobItem anItem in mobs) {
            if (anItem == null) {
                continue;
            }
            
            if (anItem.state != MobState.Idle) {
                return true;
            }
        }
        return false;
    }
    
    public override void OnClick()
    {
        ShowMenu();
    }

    /// <summary>
    /// Under Traning.Active the boost is free and the arrival then lands 10 s after now, so the
    /// window opens on a short countdown. A locked wharf shows the required level instead of the
    /// window.
    /// </summary>
    public override void ShowMenu()
    {
        if (WharfAvailable)
        {
            if (Traning.Active)
            {
                boost();
                // прибавляем к времени, чтоб гарантированно был ход
                nextArrivalTime += 10;
            }
            UIManager.Instance.OpenWindow<UIWharf>();
        }
        else
        {
            SoaringText.instance.Show(LEVEL_TO_OPEN);
        }
    }
    
    /// <summary>
    /// Requires the player's own farm and a player level of at least LEVEL_TO_OPEN.
    /// </summary>
    private bool WharfAvailable
    {
        get
        {
            return Profile.MyFarm && Player.instance.level >= LEVEL_TO_OPEN;
        }
    }

    /// <summary>
    /// Событие: корабль причалил
    /// </summary>
    public void OnShipStop(bool firstInit = true)
    {
        // With firstInit true, every tourist is sent out fresh in Forward; with false, the states
        // already stored in mobs are replayed. ReGenerate runs at once, before the coroutine's
        // first 0.7 s delay.
        StartCoroutine(SwitchOnTouristsCoroutine(firstInit));
        ReGenerate();
        
        if (showArrivalNotification)
        {
            UIManager.Instance.GetWindow<UIMessage>().init("SHIP_NAME", "WHARF_ARR_MSG", instance.gameObject);            
        }
    }
        
    /// <summary>
    /// Обновляет видимость туристов
    /// </summary>
    public static void ReGenerate()
    {
        // Needs an instance. On the own farm it shows non-Idle tourists whose models exist and
        // reruns UpdateWharfNextTimers via launch; elsewhere it hides every model already created.
        if (instance == null) {
            return;
        }

        if (Profile.MyFarm) {
            for(int i = instance.mobs.Length - 1; i >= 0; --i)
            {
                if(instance.mobs[i].mob != null && instance.mobs[i].state != MobState.Idle)
                {
                    instance.mobs[i].mob.Show();
                }
            }
            instance.launch(true);
        }
        else
        {
            for(int i = instance.mobs.Length - 1; i >= 0; --i)
            {
                if(instance.mobs[i].mob != null)
                {
                    instance.mobs[i].mob.Hide();
                }
            }
        }
    }
    
    /// <summary>
    /// Creates the model on first use from Mobs by the slot's name and gives it the section's mob
    /// paths; later calls return the cached model.
    /// </summary>
    private EntityTourist tourist(int pNo)
    {
        if (mobs[pNo].mob == null) {
            mobs[pNo].mob             = (EntityTourist) Mobs.getMob(mobs[pNo].name);
            mobs[pNo].mob.path.pather = Sections.instance.mobWays;
        }
        
        return (EntityTourist) mobs[pNo].mob;
    }
    
    /// <summary>
    /// Обрабатывает событие изменения состояния модели моба
    /// </summary>
    /// <param name="pTourist">
    /// A <see cref="EntityTourist"/>
    /// </param>
    public static void MobStateChanged(EntityTourist pTourist)
    {
        // Called when a tourist finishes a walk or its wait; it moves that slot from Forward to
        // Wait, Wait to Back and Back to Idle, and needs instance to be set. A matching slot in
        // any other state is logged as unexpected.
        for(int i = instance.mobs.Length - 1; i >= 0; --i)
        {            
            MobItem anItem = instance.mobs[i];
            if (anItem.mob == pTourist)
            {
                switch (anItem.state)
                {
                    // после того как дошел до причала, ждет задания
                    case MobState.Forward:
                        instance.setTouristState(i, MobState.Wait);
                        return;

                    // после того как пришел "домой", убираем его с пристани
                    case MobState.Back:
                        instance.setTouristState(i, MobState.Idle);
                        return;

                    // конец работы, необходимо устанавливаем туристу новые координаты
                    case MobState.Wait:
                        instance.setTouristState(i, MobState.Back);
                        return;

                    default:
                        Debug.LogError("unexpected state " + anItem.state);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Устанавливает состояние туриста
    /// </summary>
    /// <param name="pTouristNo">
    /// A <see cref="System.Int32"/>
    /// </param>
    /// <param name="pState">
    /// A <see cref="MobState"/>
    /// </param>
    private void setTouristState(int pTouristNo, MobState pState, bool pJump = false)
    {
        // The new state is stored before the model reacts. pJump teleports the tourist first: to
        // home before a Forward walk, or to the trade point for Wait. SwitchOnTouristsCoroutine
        // passes true. Idle and Home both deactivate the model.
        EntityTourist abstractTourist = tourist(pTouristNo);
        mobs[pTouristNo].state = pState;
        
        switch(pState)
        {
            // мАлчит и не отсвечивает
            case MobState.Idle:
                abstractTourist.gameObject.SetActive(false);
                break;
                
            // турист идет на причал
            case MobState.Forward:
                abstractTourist.ChangeState("start");

                if(pJump)
                    abstractTourist.path.JumpToPoint(abstractTourist.path.homePoint, true);
                
                // генерируем задание этому туристу, если нужно, конечно
                abstractTourist.GenerateNewTask();
                // показ модели
                abstractTourist.gameObject.SetActive(true);
                
                // бежит на причал
                abstractTourist.path.Walk (abstractTourist.path.tradePoint);
                break;
                
            // ходит по пристани и ждет выполнения задания
            case MobState.Wait:
                abstractTourist.gameObject.SetActive(true);
                abstractTourist.ChangeState("wait");
 
                if (pJump)
                    abstractTourist.path.JumpToPoint(abstractTourist.path.tradePoint, false);

                // ходит по пристани
                abstractTourist.path.WalkRandom (true);
                break;
                
            // возвращается в город
            case MobState.Back:
                abstractTourist.gameObject.SetActive(true);
                abstractTourist.ChangeState("back");
                
                // возвращается домой
                abstractTourist.path.Walk (abstractTourist.path.homePoint);
                break;
                
            // из круга в круг (just to Hide)
            case MobState.Home:
                abstractTourist.gameObject.SetActive(false);
                break;
                
            default:
                Debug.LogError("Unknown tourist state!");
                break;
        }
    }
    
    /// <summary>
    /// Закончен ли турист(номер в массиве) своим трудом
    /// </summary>
    /// <param name="pTouristNo">
    /// A <see cref="System.Int32"/>
    /// </param>
    /// <returns>
    /// A <see cref="System.Boolean"/>
    /// </returns>
    public static bool TaskDone(int pTouristNo)
    {
        // A missing instance or an index past the end counts as done. An Idle slot is done only
        // after deployment has finished and while isTask holds, so it reports false during
        // SwitchOnTouristsCoroutine. Any other slot is unfinished in Forward or Wait and done in
        // Back or Home.
        if(instance == null)
            return true;
        
        if (pTouristNo >= instance.mobs.Length)
            return true;
        
        if(instance.mobs[pTouristNo].state == MobState.Idle)
        {
            //Если все работают тогда пристань деактивирована
            return deployed && instance.isTask;
        }
        return instance.mobs[pTouristNo].state != MobState.Forward &&
               instance.mobs[pTouristNo].state != MobState.Wait;
    }

    /// <summary>
    /// Skips null slots and those already Idle or Back, so calling it again does not restart walks.
    /// </summary>
    private void SendMobsBack()
    {
        for(var i = 0; i < mobs.Length; i++)
        {
            var mob = mobs[i];
            if(mob != null && mob.state != MobState.Idle && mob.state != MobState.Back)
            {
                setTouristState(i, MobState.Back);
            }
        }
    }
    
    /// <summary>
    /// Проводит анимированную сдачу заказа
    /// </summary>
    /// <param name="pTourist">
    /// A <see cref="EntityTourist"/>
    /// </param>
    public void MakeTask(EntityTourist pTourist)
    {
        // The handing tourist is switched to Back, which TaskDone counts as done, and then every
        // slot is counted; comparing through tourist(i) also builds any model not yet made.
        // Example: three slots, one Back now, one Back earlier and one Idle while the ship is
        // stopped and deployment is over give done = 3. The gift window then opens, the rest are
        // sent back, and the escape is set to now for Update to process.
        int done = 0;
        
        for(int i = mobs.Length - 1; i >= 0; --i)
        {            
            if(pTourist == tourist(i))
            {
                setTouristState(i, MobState.Back);
            }
            
            if(TaskDone(i))
            {
                ++done;
            }
        }
        
        if(done == mobs.Length)
        {
            UIManager.Instance.OpenWindow<UIWharfGift>();
            SendMobsBack();
            nextEscapeTime  = Clocks.time;
        }
    }

    /// <summary>
    /// Выводит на причал туристов
    /// </summary>
    /// <returns>
    /// The switch on tourists coroutine.
    /// </returns>
    public IEnumerator SwitchOnTouristsCoroutine(bool firstInit) {

        // deployed stays false for the whole run. Tourists appear from the last slot down, placed
        // with pJump true and 0.7 s apart after an initial 0.7 s, so four slots take 3.5 s.
        deployed = false;
        
        yield return new WaitForSeconds(0.7f);
        for(int i = mobs.Length - 1; i >= 0; --i)
        {
            if (firstInit)
            {
                mobs[i].state = MobState.Forward;
            }            
            setTouristState(i, mobs[i].state, true);
            yield return new WaitForSeconds(0.7f);
        }
        deployed = true;
    }
}
