/*
 * Shared behaviour of walking mobs: a state machine over EntityStateType entries, whose situations
 * choose which animation plays. launch sets the default state and situation, and ChangeState
 * switches state and resets the view. ChangeViewState resolves a situation through getSituation,
 * then plays its first view or starts a random walk. Update counts down the situation's PlayTime
 * and then falls back to the default situation, and OnAnimationComplete does the same when the
 * player reports an ended animation. Badge icons go through bage and appear only while the Pather
 * is at a trade point; loading does nothing and Serialize returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class EntityMOBBase : EntityBase
{
    public Pather path;

    private PercentView currentView;

    private float curDeltaTime;

    public Bage bage;

    private Vector3 p;
    /// <summary>
    /// Items this mob may request, filled by calcCanAsk and consumed by quest generation in
    /// subclasses.
    /// </summary>
    protected List<string> canAsk;  //Кого просить?

    public abstract bool execQuest(bool firstStart);
    public virtual void CancelQuest(){ }
    protected void StateChanged() { }
    #region Engine Methods
    protected override void Awake()
    {
        base.Awake();
        // Components are looked up only when not already assigned.
        if (bage == null) bage = GetComponent<Bage>();

        if (path == null)
        {
            path = GetComponent<Pather>();
        }

        WhoAmI = EntityTypes.MOB;
        // Without a player the mob gets no animation-complete callbacks, so situations end only by
        // their PlayTime; the missing player is only logged.
        if(player != null) player.AnimationComplete += OnAnimationComplete;
        else Debug.LogError(name + " doesnt have player!"); 
    }

	/// <summary>
	/// Seconds left before the current situation expires; zero or less means no timeout.
	/// </summary>
	private float situationTimeLeft = -1;

    #endregion

    #region Entityreloads and overloading

    public override void launch(bool forcibly = false)
    {
        // Repeated launches are ignored unless forcibly is set.
        if (launched && !forcibly) return;
        launched = true;
        switchIconsOff();
        // A missing or unnamed state falls back to defaultState, and clearing the situation makes
        // the next check pick that state's DEFAULT one.
        if (currentState == null || currentState.name == string.Empty)
        {
            currentState = GetStateByName(defaultState);
            currentSituation = null;
        }
        if (currentState != null && currentSituation == null)
        {
            currentSituation = getSituation(currentState, string.Empty, AnimationSituation.DEFAULT);
        }

        ChangeViewState(AnimationSituation.NONE);
    }

    public override void stop()
    {
        launched = false;
        currentState = null;
        currentSituation = null;
    }

    public override void AttachToParent(){}

    public override void LoadParameters(JSONObject data){}

    public override JSONObject Serialize()
    {
        return null;
    }


#endregion
    public override bool revert
    {
        get { return player != null && player.revert; }
        set {   if (player != null) player.revert = value; }
    }    

    public void switchIconsOff() {
        if (bage != null) {
            bage.switchIconsOff();
		}
    }
    public void SmileVisible()
    {
        bage.ShowSmile();
    }
    public void switchIconsOn(int div = 1) {
        if (bage != null && path.IsTradePoint() )
        {
            bage.switchIconsOn(div);
        }
    }

    public void ShowQuestitem(string sprite)
    {
        if (bage != null)
        {
            bage.switchIconsOn(sprite);
        }
    }
    /// <summary>
    /// Returns the state's required items as soon as any count is short, taking nothing. Otherwise
    /// it removes all of them and returns null, so null means paid; a state with no requirements is
    /// free.
    /// </summary>
    private ItemPrice[] getPrice(string pName) {
		EntityStateType state = GetStateByName(pName);

		if(state.requiredItems.Length > 0) {
            foreach (ItemPrice ip in state.requiredItems) {
                if (PlayerItems.itemCount(ip.typeName) < ip.count)
                    return state.requiredItems;
			}
            foreach (ItemPrice ip in state.requiredItems) {
                PlayerItems.RemoveItem(ip.typeName, ip.count, gameObject, "seed");
			}
		}
		return null;
	}

    public override bool setJob(string pName) {
        bool sown = false;    
        // Only an EMPTY state accepts a new job.
        if (currentState != null && currentState.plaintState == PlaintState.EMPTY)
            sown = sow(pName);
        return sown;
    }
    /// <summary>
    /// On a shortfall the need-resources window gets a retry callback that calls sow again; once
    /// paid, the mob switches to the named state.
    /// </summary>
    public bool sow(string plaintName) {
        ItemPrice[] requiredItems = getPrice(plaintName);
        if(requiredItems != null) {

            var window = UIManager.Instance.GetWindow<UINeedResources>();
            var text = UINeedResources.TextTag(this);
            window.MainInit(requiredItems, () => { sow(plaintName); }, null, true, "NAWINDOW", text, "NAWBUTTON");
            return false;
        }
        ChangeState(plaintName);
        return true;
    }
    
    public override int boostPrice() {
        return 0;
    }
    public override void boost() {
    }

    public override void ChangeState(string stateName)
    {
        currentState = GetStateByName(stateName);
        // Clearing view and situation makes ChangeViewState resolve the new state's DEFAULT
        // situation before the icons are hidden.
        currentView = null;
        currentSituation = null;
        ChangeViewState(AnimationSituation.NONE);
        switchIconsOff();
    }

    public override PlaintState ActionState()
    {
        // Away from a trade point every state reads NONE. SOW reports READY, and any state other
        // than NONE, EMPTY, READY or SOW reports GROW.
        if (currentState == null || currentState.plaintState == PlaintState.NONE || !path.IsTradePoint()) return PlaintState.NONE;
        else if (currentState.plaintState == PlaintState.EMPTY) return PlaintState.EMPTY;
        else if (currentState.plaintState == PlaintState.READY) return PlaintState.READY;
        else if (currentState.plaintState == PlaintState.SOW) return PlaintState.READY;
        return PlaintState.GROW;
    }

    public override void NextState() {
        if (currentState == null) return;
        if (currentState.nextState != string.Empty) {
            // A state whose next state is itself, or empty, is treated as final.
            if (currentState.nextState == currentState.name)
                return;
            ChangeState(currentState.nextState);
        }
    }

    #region states & parameters
    #region infoLine


    /// <summary>
    /// Lookup order is: the first situation matching pName (when non-empty) or pSit (when not
    /// NONE); otherwise the last DEFAULT one. With no DEFAULT, RANDOM states pick by chance and
    /// SERIESLY states step past cs.
    /// </summary>
    public static SituationView getSituation(EntityStateType state, string pName, AnimationSituation pSit = AnimationSituation.NONE, SituationView cs = null)
    {
        SituationView def = null;
        if (state == null) return null;
        foreach (SituationView sit in state.situations){
            if ((sit.name == pName && pName != string.Empty) || ((sit.situation == pSit) && (pSit != AnimationSituation.NONE)))
                return sit;
            if (sit.situation == AnimationSituation.DEFAULT)
                def = sit;
        }

        if (def == null) {
            if (state.AutoChangeType == changeViewType.RANDOM) {
                // Weighted pick with rolls from 0 to 98. With chances 30 and 50, a roll of 40
                // passes the first (sum 30) and stops at the second (sum 80).
                int roll = UnityEngine.Random.Range(0, 99);
                int chanceSum = 0;
                SituationView firstChanced = null;
                for (int i = 0; i < state.situations.Length; i++)
                {
                    SituationView sit = state.situations[i];
                    if (sit.AutoUseChance > 0) {
                        if (firstChanced == null) firstChanced = sit;
                        chanceSum += sit.AutoUseChance;
                        if (chanceSum > roll)
                            return sit;
                    }
                }

                // When the roll exceeds every running sum, the first chanced situation is used, or
                // else the first situation of any kind.
                if (firstChanced != null)
                    return firstChanced;
                if (def != null)
                    return def;
                if (state.situations.Length > 0)
                    return state.situations[0];
            }
            else if (state.AutoChangeType == changeViewType.SERIESLY) {
                if(cs != null) {
                    // Returns the situation after cs; when cs is last, absent or null, the series
                    // starts again at the first.
                    for (int i = 0; i < state.situations.Length - 1; i++) {
                        if (state.situations[i] == cs)
                            return state.situations[i+1];
                    }
                }
                return state.situations[0];
            }
        }
        // May be null when nothing matched.
        return def;
    }

    public override bool IsReadyForDrop(DropType dropType = DropType.FIELD){
        return false;
    }
    public override void harvest() {
        ChangeViewState(AnimationSituation.HARVEST);
        Traning.changeState(EnableAction.ENTITY_HARVEST);
    }
    private void Drop() {
        foreach(EntityDropItem drop in currentState.dropItems) {
			// Each drop rolls separately, so chance 100 always drops; count includes maxCount
			// because the int Random.Range excludes its upper bound.
			if(Random.Range(0, 100) < drop.chance) {
				int count = Random.Range(drop.minCount, drop.maxCount + 1);

				dropItem(drop.itemType, count, "Harvest");
			}
		}
        // After dropping, the state advances and the tutorial is notified.
        NextState();
        Traning.changeState(EnableAction.ENTITY_DROP, gameObject);
    }

    /// <summary>
    /// Takes the given items without re-checking stock, then plays the harvest situation.
    /// </summary>
    public void OnSuccess(ItemPrice[] requiredItems) {
        foreach (ItemPrice ip in requiredItems)
        {
            PlayerItems.RemoveItem(ip.typeName, ip.count, gameObject, "seed");
        }
        ChangeViewState(AnimationSituation.HARVEST);
    }
    #endregion
    #endregion
    public override void Show(){
        // Icons return only when the textured object was hidden, so repeated Show calls don't
        // re-show them.
        if (texturedObject && !texturedObject.activeSelf){
            texturedObject.SetActive(true);
            switchIconsOn(3);
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        
    }
    public override void Hide(){
        if (texturedObject && texturedObject.activeSelf)
        {
            texturedObject.SetActive(false);
        }

        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
    #region Animations
    void OnAnimationComplete(){
        ChangeViewState(AnimationSituation.NONE);
    }
    private void OnEnable() {
        ChangeViewState(AnimationSituation.NONE);
    }

    public override void ChangeViewState(AnimationSituation pSituation) {
        // A new situation is looked up only when none is set, or when a different situation other
        // than NONE is asked for. NONE with no current situation resolves to the DEFAULT one.
        if (currentSituation == null || ((currentSituation.situation != pSituation) && pSituation != AnimationSituation.NONE))            {
            currentSituation = getSituation(currentState, string.Empty, pSituation);
            currentView = null;
        }

        if (currentSituation != null) {
            // A RANDOMMOVE situation is re-resolved and starts a random walk instead of playing a
            // view; other situations play their first view from time 0.
            if (currentSituation.situation == AnimationSituation.RANDOMMOVE) {
                currentSituation = getSituation(currentState, string.Empty, pSituation);
                path.WalkRandom(true);
            } else {
                if (currentSituation.views != null && currentSituation.views.Length > 0) currentView = currentSituation.views[0];
                if (currentView != null && !string.IsNullOrEmpty(currentView.name)) playAnimation(currentView, 0f, false);
            }
			// Arms the Update countdown with the situation's PlayTime.
			situationTimeLeft = currentSituation.PlayTime;

        }
    }

	private void Update() {
		if (situationTimeLeft > 0) {
			situationTimeLeft -= Time.deltaTime;
			// On expiry the situation is cleared, so ChangeViewState(NONE) returns to the DEFAULT
			// one.
			if(situationTimeLeft <= 0) {
				currentSituation = null;
				ChangeViewState(AnimationSituation.NONE);
			}
		}
	}
    #endregion

    public string currentProduct() {
        if (currentState == null || currentState.dropItems == null)
            return string.Empty;
        foreach (EntityDropItem item in currentState.dropItems) {
            // The product is the first drop that is neither coin nor ruby; the result is an empty
            // string if there is none.
            if (item.itemType != "coin" && item.itemType != "ruby")
                return item.itemType;
        }
        return string.Empty;
    }

    /// <summary>
    /// Rebuilds canAsk from the quest table entries for this object's name, keeping only items
    /// listed by Entities.canMake(999). A null table result leaves it empty.
    /// </summary>
    public void calcCanAsk() {
        if (canAsk == null)
            canAsk = new List<string>();
        else
            canAsk.Clear();
        var makeable = Entities.canMake(999);
        List<ItemQuestType> available = QuestTable.AvailItem(name);
        if (available == null) return;
        foreach(ItemQuestType iqt in available) {
            if (System.Array.IndexOf(makeable, iqt.itemName) >= 0) {
                canAsk.Add(iqt.itemName);
            }
        }
    }
}
