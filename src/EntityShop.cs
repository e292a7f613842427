/*
 * Runs a shop building as a timed state machine. LoadParameters restores the active quest, the
 * worker IDs, the state name and values, and the timer from save data, then calls launch.
 * ChangeState sets currentTimer to 0, and UpdateState turns that 0 into an absolute expiry time,
 * or into -1 when the state has no timer. Update polls every half second and calls NextState once
 * the expiry time has passed. harvest hands the active quest to the car and puts the shop into
 * "sleep". Serialize writes the workers and the quest as printed JSON strings, which
 * LoadParameters parses back with new JSONObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityShop : EntityBase
{
	/// <summary>
	/// Declared count of worker slots; the loops in this class go by workerIDs.Length.
	/// </summary>
	public int workNum = 3;
	/// <summary>
	/// One friend ID per slot, with string.Empty meaning the slot is free; it is written to save
	/// data as fields "Worker0", "Worker1" and so on.
	/// </summary>
	public string[] workerIDs = new string[] { string.Empty, string.Empty, string.Empty };
	int timer = -1;
	[System.NonSerialized]
	PercentView currentView;
	/// <summary>
	/// Adds up frame time so that Update checks the timer only about twice a second, not every
	/// frame.
	/// </summary>
	float myDeltaTime = 0;
	bool firstInit = true;
	
	public BageBase bage;
	
	public string[] myGoods;
	public QuestType currentQuest;
	public Vector3 spriteShift;
	public Vector2 drawScale;
	public List<ItemPrice> lastSet;
	
	void SwitchBage()
	{
		if (bage != null)
		{
			if (currentState == null)
				bage.switchIconsOff();
			else if (string.IsNullOrEmpty(currentState.iconName))
				bage.switchIconsOff();
			else
				bage.switchIconsOn(currentState.iconName);
		}
	}

	/// <summary>
	/// Only the owner's farm gets a state and a view; on any other farm this just sets launched.
	/// </summary>
	public override void launch(bool forcibly = false)
	{
		// Repeated calls do nothing unless forcibly is true; stop() clears launched so that
		// LoadParameters can launch again.
		if(launched && !forcibly)
			return;
		launched = true;
		if(Profile.MyFarm)
		{
			// With no saved state it enters defaultState, which also starts its timer; with a
			// saved state it only refreshes the view, so the restored timer is kept.
			if(currentState == null || currentState.name == string.Empty)
				ChangeState(defaultState);
			else
				OnStateUpdate(AnimationSituation.DEFAULT);
			SwitchBage();
		}
	}
	
	public override void stop()
	{
		launched = false;
		currentState = null;
		currentSituation = null;
	}
	
	public override void AttachToParent(){}
	
	public override void LoadParameters(JSONObject data)
	{
		// stop() clears currentState and launched before the new data is applied, so nothing from
		// the previous load remains.
		stop();
		lastSet.Clear();
		base.LoadParameters(data);

		if(data.HasField("activeQuest"))
		{
			// The quest is stored as a printed JSON string inside a field, so it is parsed a
			// second time here.
			JSONObject serialized = new JSONObject(data.GetField("activeQuest").str);
			currentQuest = new QuestType(serialized);
			// lastSet mirrors the quest's required items as name and count pairs; it was cleared
			// above, so pairs do not pile up across loads.
			foreach(QuestItem q in currentQuest.requiredItems)
				lastSet.Add(new ItemPrice(q.itemName, q.count));
			// A quest already on its way is passed to EntityCar so that it can be finished there.
			if(currentQuest.onWay)
				EntityCar.SetDoneQuest(currentQuest);
		}
		else
			currentQuest = null;
		
		if(data.HasField("shopWorkers"))
		{
			JSONObject workers = new JSONObject(data.GetField("shopWorkers").str);
			for(int i = 0; i < workerIDs.Length; i++)
			{
				if(workers.HasField("Worker" + i))
				{
					workerIDs[i] = workers.GetField("Worker" + i).str;
					// A saved ID that is not in the friends list is cleared; a known friend has
					// its works counter raised once per slot it fills.
					if(workerIDs[i] != string.Empty)
					{
						if(Friends.instance.friends.ContainsKey(workerIDs[i]))
							Friends.instance.friends[workerIDs[i]].works++;
						else
							workerIDs[i] = string.Empty;
					}
				}
			}
		}
		else
			for(int i = 0; i < workerIDs.Length; i++) workerIDs[i] = string.Empty;
		
		if(data.HasField("state"))
		{
			currentState = GetStateByName(data.GetField("state").str);
			currentSituation = null;
			if(data.HasField("stateVals"))
				currentState.unserialize(data.GetField("stateVals"));
			SwitchBage();
		}
		// An empty timer string leaves currentTimer as it is, because long.Parse would throw on
		// it.
		if(data.HasField("timer") && (data.GetField ("timer")).str != string.Empty)
			currentTimer = long.Parse((data.GetField("timer")).str);
		// stop() cleared launched above, so this launch always runs.
		launch(false);
	}

	public override JSONObject Serialize() 
	{
		JSONObject ret = base.Serialize();
		
		JSONObject workers = new JSONObject(JSONObject.Type.OBJECT);
		for(int i = 0; i < workerIDs.Length; i++)
			workers.AddField("Worker" + i, workerIDs[i]);
		ret.AddField("shopWorkers", workers.print());
		
		if(currentQuest != null)
			ret.AddField("activeQuest", currentQuest.serialize(false).print());
		if(currentState != null)
		{
			ret.AddField("state", currentState.name);
			ret.AddField("stateVals", currentState.serialize());
		}
		
		return ret;
	}
	
	void Update()
	{
		if(!launched)
			return;
		myDeltaTime += Time.deltaTime;
		if(myDeltaTime < 0.5f)
			return;
		myDeltaTime = 0;
		// A timer of 0 or -1 is never treated as expired; only a real expiry time that is now in
		// the past moves the shop to the next state.
		if(currentTimer > 0 && currentTimer < Clocks.time)
		{
			Traning.changeState(EnableAction.ENTITY_TIMER_END, gameObject);
			currentTimer = -1;
			NextState();
		}
	}

	public override bool revert{get;set;}

	/// <summary>
	/// action is not read here; success only matters when the state has no timer.
	/// </summary>
	public void UpdateState(bool action, bool success, AnimationSituation pSituation)
	{
		if(states.Length == 0)
			return;
		// 0 is the "just entered" mark set by ChangeState. For example, with state.timer 60 and
		// Clocks.time 1000, currentTimer becomes 1060.
		if(currentTimer == 0)
		{
			if(currentState.timer > 0)
				currentTimer = Clocks.time + currentState.timer;
			else
				currentTimer = -1;
		}
		// A state without a timer advances only on a successful action. ChangeState passes success
		// as false, so entering a state never chains straight into the next one.
		if(currentTimer == -1)
		{
			if(success)
				NextState();
		}
		OnStateUpdate(pSituation);
	}
	
	public void OnStateUpdate(AnimationSituation pSituation)
	{
		if(currentState == null)
			return;
		Show();
		ChangeViewState(pSituation);
		if(gameObject != null && Control.instance != null)
			Control.instance.updateState(gameObject);
	}
	
	/// <summary>
	/// Returns the required items of the named state if any of them is short and removes nothing.
	/// Otherwise it takes all of them from the player and returns null.
	/// </summary>
	ItemPrice[] getPrice(string pName)
	{
		//need seeds for this stance
		EntityStateType state = GetStateByName(pName);
		if(state.requiredItems.Length > 0)
			//проверим нехватку
			foreach(ItemPrice check in state.requiredItems)
				if(PlayerItems.itemCount(check.typeName) < check.count)
					return state.requiredItems;
		//сами ресурсы
		if(state.requiredItems.Length > 0)
			foreach(ItemPrice seed in state.requiredItems)
				PlayerItems.RemoveItem(seed.typeName, seed.count, gameObject, "seed");
		return null;
	}
	
	public override bool setJob(string pName)
	{	
		return false;
	}
	
	/// <summary>
	/// With the training flag on, the price is one ruby per 1800 started units left, plus one. For
	/// example, 3600 left gives 3600/1800 + 1 = 3. It is 0 below Game.freeSpeedUpTime or when no
	/// timer is running.
	/// </summary>
	public override int boostPrice()
	{
		if(currentTimer < 1)
			return 0;
		float sec = currentTimer - Clocks.time;
		if(sec < Game.freeSpeedUpTime)
			return 0;
		if(Traning.IsEnabled(EnableAction.COST_BOOST_PRICE))
			return (int)(sec / 1800f + 1);
		else
			return 0;
	}
	
	public override void boost()
	{
		int rubies = PlayerItems.itemCount("ruby");
		int price = boostPrice();
		
		// Read before the ruby check, so the speed-up event reports the product of the state being
		// sped up.
		string toAnalyticsProductName = currentProduct();
		
		if(rubies >= price)
		{
			PlayerItems.RemoveItem("ruby", price, gameObject, "boost");
			Control.Enable();
			// Sets the expiry just past the current time, so Update advances the state at one of
			// its next half-second checks.
			currentTimer = Clocks.time + 1;
			
			if (SpeedUpEvent != null)
			    SpeedUpEvent(toAnalyticsProductName, this);
			
			Sections.changed = true;
		}
		else
			GUID.instance.NotEnoughDelay("ruby", price - rubies, "Speed-up");
		
		Traning.changeState(EnableAction.ENTITY_BOOST, null);
	}
	
	public override void ChangeState(string stateName)
	{
		if(states.Length == 0)
			return;
		if(currentState != null)
			if(stateName == "repair" && SoundControl.instance.enableSounds)
				SoundControl.instance.PlaySound(soundName);
		currentState = GetStateByName(stateName);
		// Sets the 0 marker that UpdateState converts into an expiry time; clearing the view and
		// situation makes the view for the new state be picked again.
		currentTimer = 0;
		currentView = null;
		currentSituation = null;
		UpdateState(false, false, AnimationSituation.NONE);
		if(Profile.loaded && GUID.instance != null && Traning.IsEnabled(EnableAction.QUEST_CHECK))
			Sections.changed = true;
		SwitchBage();
	}
	
	public override PlaintState ActionState()
	{
		if(currentState == null || currentState.plaintState == PlaintState.NONE)
			return PlaintState.NONE;
		else if(currentState.plaintState == PlaintState.EMPTY)
			return PlaintState.EMPTY;
		else if(currentState.plaintState == PlaintState.READY)
			return PlaintState.READY;
		else if(currentState.plaintState == PlaintState.SOW)
		{
			// A sown state counts as growing while its timer is positive, and as ready once the
			// timer is 0 or -1.
			if(currentTimer > 0)
				return PlaintState.GROW;
			return PlaintState.READY;
		}
		else
			return PlaintState.GROW;
	}
	
	public override void NextState()
	{
		if(currentState == null)
			return;
		// An empty next state, or one naming itself, leaves the shop where it is.
		if(currentState.nextState != string.Empty)
		{
			if(currentState.nextState == currentState.name)
				return;
			ChangeState(currentState.nextState);
		}
	}
	
	/// <summary>
	/// Looks for a situation by name or by situation kind and falls back to the DEFAULT one. Only
	/// when the state has no DEFAULT situation does it use AutoChangeType to choose at random or in
	/// turn.
	/// </summary>
	public static SituationView getSituation(EntityStateType state, string pName, 
	                                         AnimationSituation pSit = AnimationSituation.NONE, 
                                             SituationView cs = null)
	{
		SituationView defaultSituation = null;
		
		if(state == null)
			return null;
		
		//find by name and sit
		foreach(SituationView model in state.situations)
		{
			if((model.name == pName && pName != string.Empty)
			   ||(model.situation == pSit && pSit != AnimationSituation.NONE))
				return model;
			//get default
			if(model.situation == AnimationSituation.DEFAULT)
				defaultSituation = model;
		}
		if(defaultSituation == null)
		{
			//when some animations set in AutoUseChance
			if(state.AutoChangeType == changeViewType.RANDOM)
			{
				//select animator by Random and AutoUseChance
				int random = Random.Range(0, 99);
				int current = 0;
				
				SituationView notZero = null;
				for(int i = 0; i < state.situations.Length; i++)
				{
					SituationView s = state.situations[i];
					if(s.AutoUseChance > 0)
					{
						if(notZero == null)
							notZero = s;
						current += s.AutoUseChance;
						if(current > random)
							return s;
					}
				}
				//return by first with AutoUseChance != 0
				if(notZero != null)
					return notZero;
				if(defaultSituation != null)
					return defaultSituation;
				if(state.situations.Length > 0)
					return state.situations[0];
			}
			else if(state.AutoChangeType == changeViewType.SERIESLY)
			{
				// SERIESLY steps to the situation after cs. The loop stops one before the end, so
				// when cs is the last one, or is not found, it wraps to the first.
				if(cs != null)
				{
					//the next in queue
					for(int i = 0; i < state.situations.Length - 1; i++)
						if(state.situations[i] == cs)
							return state.situations[i + 1];
				}
				//first in queue
				return state.situations[0];
			}
		}
		return defaultSituation;
	}
	
	#region DROP
	public override bool IsReadyForDrop(DropType dropType = DropType.FIELD){return false;}
	
	public override void harvest()
	{
		if(currentQuest != null)
		{
			//есть машина
			if(GUID.instance.Car.carState == CarStateEnum.IDLE)
			{
				//отправим
				GUID.instance.Car.setQuest(currentQuest, CarStateEnum.GO_FOR_MONEY);
				ChangeState("sleep");
				Sections.changed = true;
			}
			else
			{
				//машина занята
				SoaringText.instance.Show("WAIT_FOR_CAR");
				GUID.instance.Car.MoreQuests = true;
			}
		}
	}
	
	/// <summary>
	/// Takes the required items from the player again, then advances as if an action had succeeded.
	/// </summary>
	public void OnSuccess(ItemPrice[] requiredItems)
	{
		//второй раз
		foreach(ItemPrice seed in requiredItems)
			PlayerItems.RemoveItem(seed.typeName, seed.count, gameObject, "seed");
		UpdateState(true, true, AnimationSituation.HARVEST);
	}
	#endregion

	public override void Show()
	{
		if(texturedObject && !texturedObject.activeSelf)
			texturedObject.SetActive(true);
	}
	public override void Hide()
	{
		if(texturedObject && texturedObject.activeSelf)
			texturedObject.SetActive(false);
	}

	void OnAnimationComplete()
	{
		// For TODEFAULT states a finished non-default animation switches back to DEFAULT. In other
		// cases the first view is replayed only when no view is set.
		if(currentState.AutoChangeType == changeViewType.TODEFAULT && 
		   currentSituation.situation != AnimationSituation.DEFAULT)
		{
			currentSituation = getSituation(currentState, string.Empty, AnimationSituation.DEFAULT);
		}
		else if(currentView != null)
			return;
		currentView = currentSituation.views[0];
		if(currentView.name != string.Empty)
		{
			if(playAnimation(currentView, 0))
				Show();
			else
				Hide();
		}
		else
			Hide();
	}
	
	public override void ChangeViewState(AnimationSituation pSituation)
	{
		// NONE keeps the current situation; any other kind replaces it when it differs from the
		// current one.
		if(currentSituation == null || (currentSituation.situation != pSituation && pSituation != AnimationSituation.NONE))
		{
			currentSituation = getSituation(currentState, string.Empty, pSituation);
			currentView = null;
		}
		if(currentSituation != null) 
		{
			currentView = currentSituation.views[0];
			// A view with an empty name, or one whose animation fails to start, hides the sprite.
			if(currentView.name != string.Empty)
			{
				if(playAnimation(currentView, 0))
					Show();
				else
					Hide();
			}
			else
				Hide();
		}
	}
	
	//первый продукт
	public string currentProduct()
	{
		// Returns the first drop item that is neither coin nor ruby; boost sends it to
		// SpeedUpEvent as the product name.
		if(currentState == null || currentState.dropItems == null)
			return string.Empty;
		foreach(EntityDropItem item in currentState.dropItems)
		{
			if(item.itemType != "coin" && item.itemType != "ruby")
				return item.itemType;
		}
		return string.Empty;
	}
	
	#region input
	public override void OnClick()
	{
	}
	
	//сними отрисовку - для магазина не требуется
	public override void ShowMenu(){}
	#endregion
}
