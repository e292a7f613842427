/*
 * A mine entity. Entering a state with drop items rolls those drops into the table list, which
 * holds one item type name per unit, and then moves straight on to the next state. The state timer
 * is polled every half second and ends with NextState. Clicking collects table entries through
 * dropFromTable, which groups runs of the same name and checks storage. The table is saved as a
 * semicolon-joined string, and updateDropSprite shows the upcoming entries that are not
 * experience.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EntityMine : EntityBase
{
	
	#region Inspector Values
	#region Table Drop Parameters
	/// <summary>
	/// Items waiting to be collected, one entry per unit, in collection order.
	/// </summary>
	public List<string> table = new List<string>();
	public DropSprite[] dropSprites;
	#endregion
	#endregion

	#region Tipical part	
	

	// percent sprite
	private PercentView currentView;
	#endregion

	#region awake/start()
	protected override void Awake()
	{
		base.Awake();
		clickMe = GetComponentInChildren<clickIco>();
		WhoAmI = EntityTypes.MINE;
		// The speed-up icon starts hidden. Update shows it only near the end of a timer.
		if(clickMe != null) clickMe.gameObject.SetActive (false);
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
		if(Profile.loaded) launch();
	}
	
	public override void launch(bool forcibly = false)
	{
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
		// Unlike the garden bed, launch does not check the timer. It only refreshes the drop
		// sprites and the views.
		StartCoroutine(updateDropSprite());
		
		ChangeViewState(AnimationSituation.NONE);
		OnStateUpdate(AnimationSituation.NONE);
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
	
#region postInit
	
	public override void AttachToParent()
	{
		if(gameObject.transform.parent == null)
		{
			gameObject.transform.parent = PlayerEntities.instance.gameObject.transform;
		}
	}
	public override void LoadParameters(JSONObject data)
	{
		// stop clears the state first, so ChangeState below starts from a clean state.
		stop();
		base.LoadParameters(data);
		AttachToParent();
		
		if(data.HasField("table"))
		{
			// Entries are added to the existing list. Blank entries are skipped, but entries are
			// stored without trimming. For example, "coin;wood;;wood" adds coin, wood and wood.
			string[] tableNames = data.GetField("table").str.Split(';');
			foreach(string s in tableNames)
			{
				if(s.Trim() != string.Empty) table.Add(s);
			}
		}
		if(data.HasField("state"))
		{
			ChangeState(data.GetField("state").str);
		}
		// The saved timer is read after ChangeState, so it replaces the deadline that ChangeState
		// just set.
		if(data.HasField("timer") && data.GetField("timer").str != string.Empty)
		{
			currentTimer = System.Int64.Parse(data.GetField("timer").str);
		}
	}
	public override JSONObject Serialize()
	{
		string _state = string.Empty;
		if(currentState != null)
		{
			_state = currentState.name;
		}
		JSONObject j = base.Serialize();
		
		if(table.Count > 0)
		{
			string tableNames = string.Empty;
			foreach(string s in table)
			{
				// Joins the entries with semicolons, the same format that LoadParameters splits.
				if(tableNames == string.Empty) tableNames = s;
				else tableNames += ";" + s;
			}
			j.AddField("table", tableNames);
		}
		if(_state != string.Empty)
		{
			j.AddField("state", _state);
		}
		return j;
	}
	#endregion
	
	#region Update

	private float myDeltaTime;

	void Update()
	{
		if(!launched) return;

		myDeltaTime += Time.deltaTime;
		// The icon check and the timer check both run at most once every 0.5 seconds.
		if (myDeltaTime < 0.5f) return;

		if(clickMe != null && Profile.MyFarm)
		{
			// The icon shows while the remaining time is below the free speed-up limit, the same
			// range in which boostPrice returns 0.
			if(currentTimer - Clocks.time < Game.freeSpeedUpTime && currentTimer > 0)
			{
				if(!clickMe.gameObject.activeSelf) clickMe.gameObject.SetActive(true);
			}
			else
			{
				if(clickMe.gameObject.activeSelf)  clickMe.gameObject.SetActive(false);
			}
		}

		myDeltaTime = 0;
		// The strict comparison means a deadline set to exactly now fires on a later tick, once
		// the clock has moved on.
		if(currentTimer > 0 && currentTimer < Clocks.time)
		{
			TimerEnd();
			Traning.changeState(EnableAction.ENTITY_TIMER_END, gameObject);
		
		}
	}
	#endregion

	#region Timer End
	public override bool revert { get; set; }

	public void TimerEnd()
	{
		currentTimer = -1;
		NextState();
	}

	#endregion

	#region Instant speed-up

	/// <summary>
	/// Plays an effect, waits half a second, then ends the timer, which advances the state.
	/// </summary>
	public IEnumerator SpeedUp()
	{
		Effects.Spawn("magic", transform.position, 0);
		yield return new WaitForSeconds(0.5f);
		TimerEnd();
	}

	#endregion

	#region OnStateUpdate

	/// <summary>
	/// Each sprite shows the next table entry that is not experience, and sprites left without an
	/// entry are hidden. For example, with [experience, coin, wood] and two sprites, they show coin
	/// and wood. All the work happens before the single yield.
	/// </summary>
	private IEnumerator updateDropSprite()
	{
		int curIndex = 0;
		for (int i = 0; i < dropSprites.Length; ++i)
		{
			int lastIndex = curIndex;
			for (int j = curIndex; j < table.Count; ++j)
			{
				if (table[j] != "experience")
				{
					curIndex = j + 1;
					dropSprites[i].gameObject.SetActive(true);
					dropSprites[i].init(table[j]);
					break;
				}
			}
			if (lastIndex == curIndex)
			{
				dropSprites[i].gameObject.SetActive(false);
			}
		}

		yield return new WaitForEndOfFrame();
	}

	public void OnStateUpdate(AnimationSituation pSituation)
	{
		// The sprites are refreshed before the null check, so they follow the table even when
		// there is no state.
		StartCoroutine(updateDropSprite());

		if(currentState == null) return;
		
		Show();
		ChangeViewState(pSituation);
		if(gameObject != null && Control.instance != null){
			Control.instance.updateState(gameObject);
		}
	}
	private ItemPrice[] getPrice(string pName)
	{
		EntityStateType stateType = GetStateByName(pName);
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

	/// <summary>
	/// A mine never takes jobs.
	/// </summary>
	public override bool setJob(string pName)
	{
		return false;
	}


	#endregion

	#region Boost
	public override int boostPrice()
	{
		if(currentTimer < 1) return 0;
		
		float rTime = currentTimer-Clocks.time;
		// The last stretch of the timer is free. Above it the price follows the same formula as
		// the garden bed's.
		if(rTime < Game.freeSpeedUpTime) return 0;
		
		if(Traning.IsEnabled(EnableAction.COST_BOOST_PRICE)) return (int)(rTime/1800 + 1);
		return 0;	
	}

	public override void boost()
	{
		int count = PlayerItems.itemCount("ruby");
		int price = boostPrice();
		var prod = currentProduct();
		
		if(count >= price)
		{
			PlayerItems.RemoveItem("ruby", price, gameObject, "boost");
			// Setting the deadline to now lets Update end the timer on a later tick, not right
			// away.
			currentTimer = Clocks.time;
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

		currentState = GetStateByName(stateName);

		// The timer is set before Drop, and Drop calls NextState. So a state with drop items is
		// passed through at once, and the nested ChangeState runs before the OnStateUpdate call
		// below.
		if(currentState.timer > 0)
		{
			currentTimer = Clocks.time + currentState.timer;
		}
		else
		{
			currentTimer = -1;
		}
		currentView = null;
		currentSituation = null;

		// Unlike the garden bed, drops are rolled when a state is entered, and there is no check
		// on launched.
		if(currentState != null && currentState.dropItems != null && currentState.dropItems.Length > 0)
		{
			Drop();
		}
		OnStateUpdate(AnimationSituation.NONE);
	}

	public override PlaintState ActionState()
	{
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

	/// <summary>
	/// A mine only drops onto a table, and only when entries are waiting.
	/// </summary>
	public override bool IsReadyForDrop(DropType dropType = DropType.FIELD) 
	{
		return dropType == DropType.TABLE && table.Count > 0;
	}

	/// <summary>
	/// Counts the run of entries at the front that equal table[0]. With del set, it removes the
	/// repeats after the first and leaves table[0] for the caller. For example, [wood, wood, wood,
	/// coin] gives 3, and the table becomes [wood, coin].
	/// </summary>
	int tableDropCount(bool del = false)
	{
		int k = 1;
		int sum = 1;
		
		while(table.Count > k && table[k] == table[0])
		{
			if(del)
			{
				table.RemoveAt(k);
			}
			else
			{
				k++;
			}
			
			sum++;
		}
		return sum;
	}

	public override void harvest()
	{
		if(table.Count > 0)
		{
			dropFromTable();
		}
	}

	/// <summary>
	/// Returns false only when the table is empty. A failed storage check still returns true after
	/// opening the storage window, so the menu is not shown and nothing is removed.
	/// </summary>
	bool dropFromTable()
	{
		if(table.Count < 1) return false;
		int dropCount;

		// Experience and coin skip the storage check.
		if(table[0] != "experience" && table[0] != "coin")
		{
			dropCount = tableDropCount(false);
			if(!EntityStorage.canAccommodate(dropCount))
			{
				UIManager.Instance.OpenWindow<UIExtendStorage>();
				return true;
			}
		}
		dropCount = tableDropCount(true);
		dropItem(table[0], dropCount, "Harvest");

		table.RemoveAt(0);
		Traning.changeState(EnableAction.ENTITY_DROP_TABLE);
		// Experience right after a collected item is collected in the same click. Otherwise the
		// sprites are refreshed.
		if(table.Count > 0 && table[0] == "experience")
		{
			dropFromTable();
		}
		else
		{
			StartCoroutine(updateDropSprite());
		}
		return true;
	}

	private void Drop()
	{
		// Set Droppable Items
		foreach(EntityDropItem ed in currentState.dropItems)
		{
			// The roll is an integer from 0 to 99 against the chance value. Each dropped unit adds
			// its own table entry.
			if(Random.Range(0,100) < ed.chance)
			{
				int count = UnityEngine.Random.Range(ed.minCount, ed.maxCount + 1);

				for(int i = 0; i < count; i++)
				{
					table.Add(ed.itemType);
				}
			}
		}
		Traning.changeState(EnableAction.ENTITY_DROP, gameObject);
		// A mine does not stay in a state with drops. It moves straight to the next state.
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
		// Movement situations keep looping. Other non-default situations return to default in
		// TODEFAULT mode.
		bool moving = currentSituation.situation == AnimationSituation.MOVEBACK || 
		   currentSituation.situation == AnimationSituation.MOVEFORW ||
		   currentSituation.situation == AnimationSituation.MOVELEFT ||
		   currentSituation.situation == AnimationSituation.MOVERIGHT;
		if(!moving && currentState.AutoChangeType == changeViewType.TODEFAULT && currentSituation.situation != AnimationSituation.DEFAULT)
		{
			currentSituation = getSituation(currentState, string.Empty, AnimationSituation.DEFAULT); 
		}
		
		// The first view of the situation is always played again.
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

	#region ChangeViewState
	public override void ChangeViewState(AnimationSituation pSituation)
	{
		if(currentSituation == null || ( currentSituation.situation != pSituation && pSituation != AnimationSituation.DEFAULT ))
		{
			currentSituation = getSituation(currentState, string.Empty, pSituation);
			currentView = null;
		}
		if(currentSituation == null) return;

		// The mine always plays the first view of a situation. It does not pick views by percent.
		currentView = currentSituation.views[0];

			if(currentView.name != string.Empty)
			{
				if(currentView.playSound && SoundControl.instance.enableSounds) SoundControl.instance.PlaySound(soundName);
				if(playAnimation(currentView))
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
	#endregion

	#endregion

	#region Product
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

	#region GUI

	public override void OnClick()
	{
			// Collects from the table when there is anything to collect. The menu opens only when
			// the table is empty.
			if(!dropFromTable()) ShowMenu();
	}

	public override void ShowMenu()
	{
		Control.ShowMineMenu(this);
	}
	#endregion

	
	public override EntityStateType getCraftState(string itemName)
	{
		// Every item name maps to the state named "mine".
		return GetStateByName("mine");
	}
}
