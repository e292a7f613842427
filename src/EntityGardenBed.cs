/*
 * A garden plot entity that moves through named states. When its state is EMPTY, setJob and sow
 * pay the chosen plant state's required items and switch to it. The state's timer is kept in
 * currentTimer as an absolute Clocks time, or -1 for none, and Update polls it every half second
 * through dataUpdate. When the timer runs out, TimerEnd either advances to a next state that needs
 * no items or shows the ripe view. Harvesting goes through NextState and ChangeState, which roll
 * drops for the state being left. ChangeViewState and getSituation choose which situation and view
 * frame to play.
 */
using UnityEngine;

public class EntityGardenBed : EntityBase
{
	
	#region Inspector Values

	#endregion

	#region Tipical part	

	public override bool revert { get; set; }


	// percent sprite
	private PercentView currentView;
	/// <summary>
	/// Growth percent at which the next PERCENT view frame is due. A value of -1 makes the next
	/// ChangeViewState pick a frame again, because any percent is at least -1.
	/// </summary>
	private int nextPercent;
	
	
	#endregion

	#region awake/start()
	protected override void Awake()
	{
		base.Awake();
		WhoAmI = EntityTypes.GARDENBED;
	}
	
	void Start()
	{
		if(player != null)
		{
			player.AnimationComplete += OnAnimationComplete;
		}
		else
		{
			Debug.LogError(name + " doesnt have player!");
		}
		// If the profile is not loaded yet, launch is not called here, so it has to come from
		// elsewhere before Update does anything.
		if(Profile.loaded) launch();
	}
	public override void launch(bool forcibly = false)
	{
		// Passing forcibly re-runs the setup on an entity that is already launched.
		if(launched && !forcibly) return;
		launched = true;
		
		if(currentState == null || currentState.name == string.Empty)
		{
			currentState = GetStateByName(defaultState);
			currentSituation = null;
		}
		if(currentState != null && currentSituation == null)
		{
			currentSituation = getSituation(currentState, string.Empty);
		}
		// A value below -2 is read as a remaining duration stored as a negative number and is
		// turned into an absolute time. For example, -600 becomes Clocks.time + 600. Values from
		// -2 to 0 count as no running timer, so TimerEnd runs at once.
		if(currentTimer < -2)
		{
			currentTimer = Clocks.time - currentTimer;
		}
		else if(currentTimer < 1) TimerEnd();				
	}
	#endregion

	#region stop
	public override void stop()
	{		
		launched = false;
		currentState = null;
		currentSituation = null;
	}
	#endregion

	#region Update
	/// <summary>
	/// Accumulates frame time so that dataUpdate runs at most once every 0.5 seconds.
	/// </summary>
	[System.NonSerialized]
	public float myDeltaTime;
	void Update()
	{
		if(!launched) return;

		myDeltaTime += Time.deltaTime;
		if(myDeltaTime < 0.5f) return;
		myDeltaTime = 0;
		
		dataUpdate();
	}
	private void dataUpdate()
	{
		if(currentTimer > 0)
		{	
			if(currentTimer <= Clocks.time)
			{
				TimerEnd();
			}
			else
			{
				float dt = currentTimer-Clocks.time;
				// Clamps a deadline that lies further ahead than the state's own duration. For
				// example, with a timer of 600 and a deadline 900 ahead, the deadline is reset to
				// Clocks.time + 600.
				if(dt > currentState.timer)
				{
					currentTimer = Clocks.time + currentState.timer;
					dt = currentState.timer;
				}					
				// The view is refreshed only once growth passes the stored threshold, not on every
				// tick.
				if(percent >= nextPercent) ChangeViewState(AnimationSituation.NONE);
			}
		}
	}
	#endregion

	#region Timer End
	public void TimerEnd()
	{
		Traning.changeState(EnableAction.ENTITY_TIMER_END, gameObject);
		
		// Both resets come first, so the view logic below sees a finished timer and picks its
		// frame again.
		currentTimer = -1;
		nextPercent = -1;
		// A state with no drop items advances on its own, but only if the next state costs
		// nothing. Otherwise it waits for the player to sow. A state with drops stays and shows
		// its ready view until it is harvested.
		if(currentState.dropItems == null || currentState.dropItems.Length < 1)
		{
			if(currentState != null && currentState.nextState != null && currentState.nextState != string.Empty){
				EntityStateType nextState = GetStateByName(currentState.nextState);
				if (nextState.requiredItems == null || nextState.requiredItems.Length < 1){
					NextState();
				}
			}
		}
		else
		{
			ChangeViewState(AnimationSituation.NONE);
		}
	}
	

	#endregion

	#region OnStateUpdate
	public void OnStateUpdate(AnimationSituation pSituation)
	{
		if(currentState == null) return;
		
		Show();
		// Lets other components on this object and its children react to the new state. No
		// receiver is required.
		gameObject.BroadcastMessage("OnStateChange", this, SendMessageOptions.DontRequireReceiver);

		ChangeViewState(pSituation);
		if(gameObject != null && Control.instance != null){
			Control.instance.updateState(gameObject);
		}
	}
	/// <summary>
	/// Returns the full requirement list if any one item is short, and in that case removes
	/// nothing. When every item is available, it removes all of them and returns null. It also
	/// returns null when the state needs nothing. So null means the state has been paid for, and
	/// calling this has that side effect.
	/// </summary>
	private ItemPrice[] getPrice(string pName)
	{
		var stateType = GetStateByName(pName);
		if (stateType.requiredItems.Length > 0){
			foreach (ItemPrice itemPrice in stateType.requiredItems){
				if (PlayerItems.itemCount(itemPrice.typeName) < itemPrice.count){
					return stateType.requiredItems;
				}
			}
			foreach (ItemPrice itemPrice in stateType.requiredItems){
				PlayerItems.RemoveItem(itemPrice.typeName, itemPrice.count, gameObject, "seed");
			}
		}
		return null;
	}
	#endregion

	#region SetJobs Methods

	public override bool setJob(string pName)
	{
		// Sowing is allowed only on a bed whose current state is EMPTY.
		if(currentState == null || currentState.plaintState != PlaintState.EMPTY) return false;
		return sow(pName);
	}

	#region SowMethods
	public bool sow(string plaintName)
	{
		ItemPrice[] req = getPrice(plaintName);
		// When the player is short, the resource window opens with a callback that calls sow again
		// with the same plant, so the purchase can be retried.
		if (req != null){
			UINeedResources window = UIManager.Instance.GetWindow<UINeedResources>();
			var label = UINeedResources.TextTag(this);
			window.MainInit(req, (() => sow(plaintName)), null, true, "NAWINDOW", label);
			return false;
		}
		ChangeState(plaintName);

		// The event fires only after a successful state change.
		if (NewStateEvent != null) NewStateEvent(plaintName, this);
		
		return true;
	}
	#endregion
	
	#endregion

	#region Boost
	public override int boostPrice()
	{
		// Without a running timer there is nothing to speed up. For example, with 4000 remaining
		// the price is (int)(4000/1800 + 1) = 3.
		if(currentTimer < 1) return 0;		
		float rTime = currentTimer-Clocks.time;
		if(Traning.IsEnabled(EnableAction.COST_BOOST_PRICE)) return (int)(rTime/1800 + 1);
		return 0;	
	}

	public override void boost()
	{
		int count = PlayerItems.itemCount("ruby");
		int price = boostPrice();
		// The product is read before the timer ends, because ending it can change the state.
		var prod = currentProduct();
		// When the price is 0 this branch always runs and removes zero rubies.
		if(count >= price)
		{
			PlayerItems.RemoveItem("ruby", price, gameObject, "boost");
			// Moves the control target to a similar nearby entity.
			var another = findNearSimilar(this, true);
			if(another != null) StartCoroutine(Control.instance.delayChangeTarget(another.gameObject));
			// Setting the deadline to now makes the dataUpdate call below run TimerEnd straight
			// away.
			currentTimer = Clocks.time;
			dataUpdate();

			if (SpeedUpEvent != null) SpeedUpEvent(prod, this);
		}
		else
		{
			GUID.instance.NotEnoughDelay("ruby", price-count, "Speed-up");
		}
		Traning.changeState(EnableAction.ENTITY_BOOST);
	}
	#endregion

	#region State inteface
	public override void ChangeState(string stateName)
	{
		if(states.Length == 0) return;
		// Drops are rolled only for a launched bed that is leaving a state with drop items.
		// Changing state during setup grants nothing.
		if(currentState != null && currentState.dropItems != null && currentState.dropItems.Length > 0 && launched)
		{
			Traning.changeState(EnableAction.ENTITY_DROP, gameObject);
			Traning.changeState(EnableAction.ENTITY_HARVEST, gameObject);
			
			// Set Droppable Items
			foreach(EntityDropItem ed in currentState.dropItems)
			{
				// The roll is an integer from 0 to 99, so a chance of 30 drops 30% of the time.
				// The count range includes maxCount because of the + 1.
				if(Random.Range(0,100) < ed.chance)
				{
					int dropCount = UnityEngine.Random.Range(ed.minCount, ed.maxCount + 1);
					dropItem(ed.itemType, dropCount, "Harvest");
                }
			}
		}
		currentState = GetStateByName(stateName);
		// Resetting the threshold and clearing the view makes the new state choose its first frame
		// from scratch.
		nextPercent = -1;
		
		currentView = null;
		currentSituation = null;
		if(currentState.timer > 0)
		{
			currentTimer = Clocks.time + currentState.timer;
		}
		else
		{
			currentTimer = -1;
		}

		OnStateUpdate(AnimationSituation.NONE);
	}

	public override PlaintState ActionState()
	{
		// A SOW state reports GROW while its timer runs and READY after it ends. Any other state
		// not listed here reports GROW.
		if(currentState == null || currentState.plaintState == PlaintState.NONE) return PlaintState.NONE;
		if(currentState.plaintState == PlaintState.EMPTY) return PlaintState.EMPTY;
		if(currentState.plaintState == PlaintState.READY) return PlaintState.READY;
		else
		if(currentState.plaintState == PlaintState.SOW)
		{
			if(currentTimer > 0) return PlaintState.GROW;
			else return PlaintState.READY;
		}
		else return PlaintState.GROW;		
	}

	public override void NextState()
	{
		if(currentState == null) return;
		
		if(currentState.nextState != string.Empty)
		{
			// Getting feel state
			if(currentState.nextState == currentState.name) return;
			ChangeState(currentState.nextState);
		}
	}

	
	#endregion

	#region ViewState (animation interface)

	/// <summary>
	/// The first pass returns the first situation that matches a non-empty name or a requested
	/// situation other than DEFAULT. It also remembers the last DEFAULT situation, which is
	/// returned if one exists. Without a DEFAULT, RANDOM picks by adding up AutoUseChance values.
	/// For example, with chances 30 and 50, a roll of 40 picks the second one. SERIESLY returns the
	/// situation after cs and wraps to the first. Any other type returns null.
	/// </summary>
	public static SituationView getSituation(EntityStateType state, string pName, AnimationSituation pSit = AnimationSituation.NONE, SituationView cs = null)
	{
		SituationView defSit = null;
		if(state == null) return null;
		foreach(SituationView sit in state.situations)
		{
			if( (sit.name == pName && pName != string.Empty) || (sit.situation == pSit && pSit != AnimationSituation.DEFAULT) )
			{
				return sit;
			}
			else if(sit.situation == AnimationSituation.DEFAULT)
			{
				defSit = sit;
			}
		}
		if(defSit == null)
		{
			if(state.AutoChangeType == changeViewType.RANDOM)
			{
				int roll = Random.Range(0, 99);
				int chanceSum = 0;
				SituationView firstChanced = null;
				for(int i = 0; i < state.situations.Length; i++)
				{
					SituationView sit = state.situations[i];
					if(sit.AutoUseChance > 0)
					{
						if(firstChanced == null) firstChanced = sit;
						chanceSum += sit.AutoUseChance;
						if(chanceSum > roll)
						{
							return sit;
						}
					}
				}
				if(firstChanced != null) return firstChanced;
				if(defSit != null) return defSit;
				if(state.situations.Length > 0) return state.situations[0];
			}
			else
			if(state.AutoChangeType == changeViewType.SERIESLY)
			{
				if(cs != null)
				{
					for(int i = 0 ; i < state.situations.Length - 1; i++)
					{
						if(state.situations[i] == cs)
						{
							return state.situations[i+1];
						}	
					}
				}
					return state.situations[0];
			}
		}
		return defSit;
	}
		
	#endregion

	#region Harvest Methods

	public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
	{
		// A garden bed never drops onto a table.
		if (dropType == DropType.TABLE) return false;

		// The bed is ready only when its timer has ended and the state has drops. Storage must be
		// able to hold them. The next state must also be paid for, and because getPrice removes
		// the items, this check spends them.
		if (currentTimer < 1 && currentState.dropItems.Length > 0){
			if (EntityStorage.instance.canAccommodate(currentState.dropItems)){
				if (getPrice(currentState.nextState) == null){
					return true;
				}
				return false;
			}
			UIManager.Instance.OpenWindow<UIExtendStorage>();
			return false;
		}
		
		return false;
	}

	public override void harvest()
	{
		// Moving to the next state makes ChangeState roll and grant this state's drops.
		NextState();
	}

	#endregion

	#region Visual

 	#region Show/Hide
	public override void Show()
	{
		if(texturedObject && !texturedObject.activeSelf) texturedObject.SetActive(true);
		
	}
	public override void Hide()
	{
		if(texturedObject && texturedObject.activeSelf) texturedObject.SetActive(false);
	}
 	#endregion

	#region OnAnimationComplete
	private void OnAnimationComplete()
	{
		// In TODEFAULT mode, the bed returns to the default situation after a non-default
		// animation. Otherwise, a view that is already chosen is left alone.
		if(currentState.AutoChangeType == changeViewType.TODEFAULT && currentSituation.situation != AnimationSituation.DEFAULT)
		{
			currentSituation = getSituation(currentState, string.Empty, AnimationSituation.DEFAULT); 
		}
		else if (currentView != null) return;

		// The first view of the situation is played. An empty view name hides the sprite.
		currentView = currentSituation.views[0];
		if(currentView.name != string.Empty)
		{
			if(playAnimation(currentView)){
				Show();
			} else {
				Hide();
			}
		}
		else
		{
			Hide();
		}

	}
	#endregion

	public override void ChangeViewState(AnimationSituation pSituation)
	{
		// A new situation is chosen when there is none, or when a different non-DEFAULT one is
		// asked for. Asking for DEFAULT keeps the current one.
		if(currentSituation == null || ( currentSituation.situation != pSituation && pSituation != AnimationSituation.DEFAULT ))
		{
			currentSituation = getSituation(currentState, string.Empty, pSituation);
			currentView = null;
		}
		if(currentSituation == null) return;

		// PERCENT views pick a frame again once growth reaches nextPercent or the timer has ended.
		// Other view types pick one only when no view is set.
		if((currentSituation.animation == AnimationType.PERCENT && (percent >= nextPercent || currentTimer < 1)) || (currentSituation.animation != AnimationType.PERCENT && currentView == null))
		{
			int count = currentSituation.views.Length;			
			for(int i = 0; i < count; i++)
			{
				// The loop keeps the last view whose percent has been reached. For views at 0, 50
				// and 100 with a percent of 60, it ends on the 50 view and sets nextPercent to
				// 100. The first view is always taken.
				if(percent < currentSituation.views[i].percent && currentView != null) break;
				currentView = currentSituation.views[i];
				if(i < count - 1)
				{
					nextPercent = currentSituation.views[i+1].percent;
				}
				else
				{
					nextPercent = 100;
				}
			}
			

			if(currentView.name != string.Empty)
			{
				if(currentView.playSound && SoundControl.instance.enableSounds) SoundControl.instance.PlaySound(soundName);
				if(playAnimation(currentView, 0, true))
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
	#endregion

	#region Product
	/// <summary>
	/// Returns the first drop item that is neither coin nor ruby, or an empty string if there is
	/// none.
	/// </summary>
	public string currentProduct()
	{
		if(currentState == null || currentState.dropItems == null) return string.Empty;
		foreach(EntityDropItem e in currentState.dropItems)
		{
			if(e.itemType != "coin" && e.itemType != "ruby") return e.itemType;
		}
		return string.Empty;
	}
	#endregion

	#region OnPlace

	public override void Placed()
	{
		base.Placed();
	}
	#endregion

	public override void OnClick()
	{
		IsoCameraMove.SetTarget(transform.position);
		// Clicking a bed in the HARVEST state collects it before the menu opens.
		if(currentState.plaintState == PlaintState.HARVEST) NextState();
		ShowMenu();
	}

	public override void ShowMenu()
	{
		Control.ShowSimpleMenu(this);
	}
}
