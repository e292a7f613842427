/*
 * Runs a fruit that hangs on a parent EntityTree and grows through timed states. It finds its tree
 * by numeric PARENT_ID, or by matching a string PARENT_ID against the trees' serialized IDs, and
 * destroys itself when neither is available. Update checks every half second; at timeout, TimerEnd
 * either advances the fruit or, if the state has drops, only refreshes the view until harvest.
 * ChangeState drops the old state's items while launched, then sets the new timer, and a HARVEST
 * state removes the fruit from its tree and destroys it. Views are chosen by getSituation, and
 * OnAnimationComplete picks them again after each animation.
 */
using System;
using System.Linq;
using UnityEngine;

public class EntityFruit : EntityBase
{
	/// <summary>
	/// Numeric ID of the owning tree; 0 means not known. ParentID fills it lazily from
	/// myBuildingObject.
	/// </summary>
	private int parentID;
	private PercentView currentView;
	private float myDeltaTime;
	private float nextPercent;

	public EntityFruit()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		WhoAmI = EntityTypes.FRUIT;
	}

	private void Start()
	{
		if (player != null)
		{
			// OnAnimationComplete relies on this subscription.
			player.AnimationComplete += OnAnimationComplete;
		}
		else
		{
			Debug.LogError(name + " doesnt have player!");
		}
		if (Profile.loaded)
		{
			launch(false);
		}
	}

	public override void launch(bool forcibly = false)
	{
		if (launched && !forcibly)
		{
			return;
		}
		launched = true;
		if (currentState == null || currentState.name == string.Empty)
		{
			currentState = GetStateByName(defaultState);
			currentSituation = null;
		}
		if (currentState != null && currentSituation == null)
		{
			currentSituation = getSituation(currentState, string.Empty, AnimationSituation.DEFAULT, null);
		}
		// A timer below 1 means none is running, so TimerEnd runs at once and may move the fruit
		// straight into its next state.
		if (currentTimer < 1L)
		{
			TimerEnd();
		}
		AttachToParent();
		OnStateUpdate(AnimationSituation.NONE);
	}

	public override void stop()
	{
		launched = false;
		currentState = null;
		currentSituation = null;
	}

	public override void AttachToParent()
	{
		if (ParentID() > 0 && myBuildingObject == null)
		{
			// Looks for the entity whose ID equals parentID. Only an EntityTree is attached, but
			// any match by ID ends the search.
			EntityBase[] enteties = PlayerEntities.getEnteties(myBuilding, string.Empty, -1, 0f, 0f, false, false, EntityTypes.NONE);
			if (enteties != null && enteties.Length > 0)
			{
				foreach (EntityBase entityBase in enteties)
				{
					if (entityBase.ID != parentID)
					{
						continue;
					}
					EntityTree entityTree = entityBase as EntityTree;
					if (entityTree != null)
					{
						myBuildingObject = entityTree;
						myTrans.parent = myBuildingObject.transform;
						entityTree.added(this);
					}
					return;
				}
			}
		}
		else if (ParentID() < 1 && myBuildingObject == null && serialized != null && serialized.HasField("PARENT_ID") && serialized.GetField("PARENT_ID", null).type == JSONObject.Type.STRING)
		{
			// A PARENT_ID stored as a string is matched against the "ID" string in each tree's
			// serialized data, and the tree's numeric ID is then cached.
			EntityBase[] entities = PlayerEntities.GetEntities<EntityTree>();
			if (entities != null && entities.Length > 0)
			{
				foreach (EntityBase entityBase in entities)
				{
					if (entityBase.serialized != null && entityBase.serialized.HasField("ID") && entityBase.serialized.GetField("ID", null).str == serialized.GetField("PARENT_ID", null).str)
					{
						parentID = entityBase.ID;
						myBuildingObject = entityBase;
						myTrans.parent = myBuildingObject.transform;
						EntityTree entityTree = entityBase as EntityTree;
						if (entityTree != null)
						{
							entityTree.added(this);
						}
						break;
					}
				}
			}
		}
		else if (ParentID() < 1)
		{
			// Reached when no positive parent ID is known and the string lookup does not apply, so
			// the fruit cannot stay without a tree.
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// Returns the cached parentID, or else takes it from the attached building if that ID is
	/// positive; otherwise returns 0.
	/// </summary>
	public int ParentID()
	{
		if (parentID > 0)
		{
			return parentID;
		}
		if (myBuildingObject)
		{
			EntityBase building = myBuildingObject.GetComponent<EntityBase>();
			if (building != null && building.ID > 0)
			{
				parentID = building.ID;
				return building.ID;
			}
		}
		return 0;
	}

	public override void LoadParameters(JSONObject data)
	{
		stop();
		base.LoadParameters(data);
		if (data.HasField("PARENT_ID"))
		{
			parentID = (int)data.GetField("PARENT_ID", null).n;
		}
		else
		{
			parentID = 0;
		}
		// The fruit is parented before its state is restored, so a fruit without a parent can be
		// destroyed before any state work starts.
		AttachToParent();
		if (data.HasField("state"))
		{
			currentState = GetStateByName(data.GetField("state", null).str);
			currentSituation = null;
		}
		// A "timer" field that is present but empty leaves currentTimer as base loading set it.
		if (data.HasField("timer") && data.GetField("timer", null).str != string.Empty)
		{
			currentTimer = long.Parse(data.GetField("timer", null).str);
		}
		OnStateUpdate(AnimationSituation.NONE);
	}

	public override JSONObject Serialize()
	{
		// Nothing about the fruit is written by this class.
		return null;
	}

	private void Update()
	{
		if (!launched)
		{
			return;
		}
		myDeltaTime += Time.deltaTime;
		if (myDeltaTime < 0.5f)
		{
			return;
		}
		myDeltaTime = 0f;
		if (currentTimer > 0L)
		{
			if (currentTimer < Clocks.time)
			{
				// Unlike the bush, there is no clamp on remaining time; timeout goes straight to
				// TimerEnd.
				TimerEnd();
			}
			else if (percent >= nextPercent)
			{
				ChangeViewState(AnimationSituation.DEFAULT);
			}
		}
	}

	public override bool revert
	{
		get
		{
			// Reads and writes pass through to the animation player; with no player it reads false
			// and writes are ignored.
			return player != null && player.revert;
		}
		set
		{
			if (player != null)
			{
				player.revert = value;
			}
		}
	}

	public void TimerEnd()
	{
		Traning.changeState(EnableAction.ENTITY_TIMER_END, base.gameObject);
		currentTimer = -1L;
		nextPercent = -1f;
		// A state with drops is kept and only redrawn, so its ready view shows until harvest.
		if (currentState == null || currentState.dropItems == null || currentState.dropItems.Length < 1)
		{
			if (currentState != null && currentState.nextState != null && currentState.nextState != string.Empty)
			{
				EntityStateType stateByName = GetStateByName(currentState.nextState);
				if (stateByName.requiredItems == null || stateByName.requiredItems.Length < 1)
				{
					NextState();
				}
			}
		}
		else
		{
			OnStateUpdate(AnimationSituation.NONE);
		}
	}

	/// <summary>
	/// Shows the fruit, picks the view and reports the change to Control. A one-time
	/// openMenuOnStateChange, set by boost, then opens the menu if the new state has drops, or
	/// re-enables Control, which boost disabled.
	/// </summary>
	public void OnStateUpdate(AnimationSituation pSituation)
	{
		if (currentState == null)
		{
			return;
		}
		Show();
		ChangeViewState(pSituation);
		if (base.gameObject && Control.instance)
		{
			Control.instance.updateState(base.gameObject);
		}
		if (openMenuOnStateChange)
		{
			openMenuOnStateChange = false;
			if (currentState.dropItems.Length > 0)
			{
				Control.instance.ChangeCurrentTarget(base.gameObject);
				ShowMenu();
			}
			else
			{
				Control.Enable();
			}
		}
	}

	/// <summary>
	/// Returns the requiredItems of the named state if any item is short. Otherwise it removes all
	/// of them and returns null, so null means either paid or nothing to pay.
	/// </summary>
	private ItemPrice[] getPrice(string pName)
	{
		EntityStateType stateByName = GetStateByName(pName);
		if (stateByName.requiredItems.Length > 0)
		{
			foreach (ItemPrice itemPrice in stateByName.requiredItems)
			{
				if (PlayerItems.itemCount(itemPrice.typeName) < itemPrice.count)
				{
					return stateByName.requiredItems;
				}
			}
			foreach (ItemPrice itemPrice in stateByName.requiredItems)
			{
				PlayerItems.RemoveItem(itemPrice.typeName, itemPrice.count, base.gameObject, "seed");
			}
		}
		return null;
	}

	public override bool setJob(string pName)
	{
		return false;
	}

	public override int boostPrice()
	{
		if (currentTimer < 1L)
		{
			return 0;
		}
		float remain = currentTimer - Clocks.time;
		// The boost costs nothing unless the COST_BOOST_PRICE training action is enabled; the
		// formula matches the bush's, one plus remaining time divided by 1800.
		if (Traning.IsEnabled(EnableAction.COST_BOOST_PRICE, string.Empty))
		{
			return (int)((remain / 1800f) + 1f);
		}
		return 0;
	}

	public override void boost()
	{
		int rubies = PlayerItems.itemCount("ruby");
		int price = boostPrice();
		// The product is read before any timer ends, so SpeedUpEvent gets what the fruit was
		// growing.
		string product = currentProduct();
		if (rubies >= price)
		{
			PlayerItems.RemoveItem("ruby", price, base.gameObject, "boost");
			// Ends the timer of every fruit on the same tree, going over a copy so that changes to
			// items during TimerEnd don't affect the loop.
			foreach (EntityFruit entityFruit in (myBuildingObject as EntityTree).items.ToArray())
			{
				entityFruit.TimerEnd();
			}
			EntityBase similar = EntityBase.findNearSimilar(myBuildingObject, true);
			if (similar != null)
			{
				if (similar is EntityTree)
				{
					// When the similar entity is a tree, focus moves to its first fruit rather
					// than to the tree.
					base.StartCoroutine(Control.instance.delayChangeTarget(Extensions.First<EntityFruit>((similar as EntityTree).items, null).gameObject));
				}
				else
				{
					base.StartCoroutine(Control.instance.delayChangeTarget(similar.gameObject));
				}
			}
			else
			{
				openMenuOnStateChange = true;
				Control.Disable();
			}
			// Sets the end to now, so the next Update once the clock moves sees the timer as
			// passed.
			currentTimer = Clocks.time;
			if (SpeedUpEvent != null)
			{
				SpeedUpEvent(product, this);
			}
		}
		else
		{
			GUID.instance.NotEnoughDelay("ruby", price - rubies, "Speed-up");
		}
		Traning.changeState(EnableAction.ENTITY_BOOST, null);
	}

	/// <summary>
	/// Jumps to the first state whose timer is over 5 and uses the given end time. View and
	/// situation are cleared after OnStateUpdate, so the next ChangeViewState picks them again.
	/// </summary>
	public void DoContinue(long pTimer)
	{
		foreach (EntityStateType entityStateType in states)
		{
			if (entityStateType.timer > 5)
			{
				currentState = entityStateType;
				OnStateUpdate(AnimationSituation.NONE);
				currentTimer = pTimer;
				currentView = null;
				currentSituation = null;
				break;
			}
		}
	}

	public override void ChangeState(string stateName)
	{
		if (states.Length != 0)
		{
			if (launched)
			{
				// Items of the state being left drop only while launched, so state changes made
				// while loading drop nothing.
				Drop();
			}
			currentState = GetStateByName(stateName);
			if (currentState.plaintState == PlaintState.HARVEST)
			{
				destroyMe();
				return;
			}
			OnStateUpdate(AnimationSituation.NONE);
			if (currentState.timer > 0)
			{
				// A state with no timer gets -1, which launch and ActionState treat as finished.
				currentTimer = Clocks.time + currentState.timer;
			}
			else
			{
				currentTimer = -1L;
			}
			currentView = null;
			currentSituation = null;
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
			// A SOW state reads GROW while its timer runs and READY once TimerEnd has set it to
			// -1.
			if (currentTimer > 1L)
			{
				return PlaintState.GROW;
			}
			return PlaintState.READY;
		}
		return PlaintState.GROW;
	}

	public override void NextState()
	{
		if (currentState != null && currentState.nextState != string.Empty)
		{
			// A state whose nextState is itself, or whose nextState is empty, stays where it is.
			if (currentState.nextState == currentState.name)
			{
				return;
			}
			ChangeState(currentState.nextState);
		}
	}

	/// <summary>
	/// Returns the first situation matching a non-empty name or a kind other than NONE, otherwise
	/// the last DEFAULT situation. If there is none, RANDOM and SERIESLY rules apply; any other
	/// change type returns null.
	/// </summary>
	public static SituationView getSituation(EntityStateType state, string pName, AnimationSituation pSit = AnimationSituation.NONE, SituationView cs = null)
	{
		SituationView defaultSituation = null;
		if (state == null)
		{
			return null;
		}
		foreach (SituationView sit in state.situations)
		{
			if ((sit.name == pName && pName != string.Empty) || (sit.situation == pSit && pSit != AnimationSituation.NONE))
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
			if (state.AutoChangeType == changeViewType.RANDOM)
			{
				// Range(0,99) gives 0..98. With chances 30 and 50, rolls 0..29 pick the first,
				// 30..79 the second, and 80..98 fall through to the first chanced situation.
				int roll = UnityEngine.Random.Range(0, 99);
				int chanceSum = 0;
				SituationView firstChanced = null;
				for (int j = 0; j < state.situations.Length; j++)
				{
					SituationView sit = state.situations[j];
					if (sit.AutoUseChance <= 0)
					{
						continue;
					}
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
				if (cs != null)
				{
					// SERIESLY returns the situation after cs, and wraps to the first when cs is
					// the last one or is not found.
					for (int k = 0; k < state.situations.Length - 1; k++)
					{
						if (state.situations[k] == cs)
						{
							return state.situations[k + 1];
						}
					}
				}
				return state.situations[0];
			}
		}
		return defaultSituation;
	}

	public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
	{
		if (dropType == DropType.TABLE)
		{
			return false;
		}
		if (currentTimer > 0L)
		{
			return false;
		}
		// Besides the storage check, getPrice must come back null, so this check removes the next
		// state's required items when the player has them.
		if (currentTimer < 1L && currentState.dropItems.Length > 0)
		{
			if (EntityStorage.instance.canAccommodate(currentState.dropItems))
			{
				if (getPrice(currentState.nextState) == null)
				{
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
		myBuildingObject.AnimateClick();
		// NextState leads to ChangeState, which drops the current state's items through Drop.
		NextState();
		Traning.changeState(EnableAction.ENTITY_HARVEST, null);
	}

	private void Drop()
	{
		// Rolls each drop like the bush does: the chance is out of 100 and maxCount is inclusive.
		if (currentState != null && currentState.dropItems != null && currentState.dropItems.Length > 0)
		{
			Traning.changeState(EnableAction.ENTITY_DROP, base.gameObject);
			foreach (EntityDropItem entityDropItem in currentState.dropItems)
			{
				if (UnityEngine.Random.Range(0, 100) < entityDropItem.chance)
				{
					int count = UnityEngine.Random.Range(entityDropItem.minCount, entityDropItem.maxCount + 1);
					dropItem(entityDropItem.itemType, count, "Harvest");
				}
			}
		}
	}

	private void destroyMe()
	{
		if (myBuildingObject != null)
		{
			EntityTree entityTree = myBuildingObject.gameObject.GetComponent<EntityTree>();
			if (entityTree != null)
			{
				// The tree is told before the fruit's object is destroyed.
				entityTree.harvestFruit(this);
			}
			else
			{
				Debug.LogError("EntityTree not found!");
			}
		}
		Entities.DestroyEntity(base.gameObject);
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

	private void OnAnimationComplete()
	{
		if (currentState == null || currentSituation == null)
		{
			return;
		}
		// Under TODEFAULT, a finished non-default situation goes back to DEFAULT; otherwise
		// nothing happens once a view has been chosen.
		if (currentState.AutoChangeType == changeViewType.TODEFAULT && currentSituation.situation != AnimationSituation.DEFAULT)
		{
			currentSituation = getSituation(currentState, string.Empty, AnimationSituation.DEFAULT, null);
		}
		else if (currentView != null)
		{
			return;
		}
		currentView = currentSituation.views[0];
		if (currentView.name != string.Empty)
		{
			if (playAnimation(currentView, 0f, false))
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

	public override void ChangeViewState(AnimationSituation pSituation)
	{
		// As in the bush, a DEFAULT request keeps the current situation; other requests pick one
		// through getSituation and clear the view.
		if (currentSituation == null || (currentSituation.situation != pSituation && pSituation != AnimationSituation.DEFAULT))
		{
			currentSituation = getSituation(currentState, string.Empty, pSituation, null);
			currentView = null;
		}
		if (currentSituation != null)
		{
			// Percent and static views use the threshold walk, where the last view whose percent
			// has been reached is shown and nextPercent is the following threshold or 100.
			if (currentSituation.animation == AnimationType.PERCENT || currentSituation.animation == AnimationType.STATIC)
			{
				if (percent >= nextPercent || currentTimer < 1L)
				{
					int viewCount = currentSituation.views.Length;
					for (int i = 0; i < viewCount; i++)
					{
						if (percent < currentSituation.views[i].percent && currentView != null)
						{
							break;
						}
						currentView = currentSituation.views[i];
						if (i < viewCount - 1)
						{
							nextPercent = currentSituation.views[i + 1].percent;
						}
						else
						{
							nextPercent = 100f;
						}
					}
					if (currentView.name != string.Empty)
					{
						if (currentView.playSound && SoundControl.instance.enableSounds)
						{
							SoundControl.instance.PlaySound(soundName);
						}
						if (playAnimation(currentView, 0f, false))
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
			else if ((currentSituation.animation == AnimationType.FRAME || currentSituation.animation == AnimationType.SITUATION) && currentView == null)
			{
				currentView = currentSituation.views[0];
				if (currentView.name != string.Empty)
				{
					if (currentView.playSound && SoundControl.instance.enableSounds)
					{
						SoundControl.instance.PlaySound(soundName);
					}
					if (playAnimation(currentView, 0f, false))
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

	public string currentProduct()
	{
		// Returns the first drop type other than coin or ruby, or an empty string.
		if (currentState == null || currentState.dropItems == null)
		{
			return string.Empty;
		}
		foreach (EntityDropItem entityDropItem in currentState.dropItems)
		{
			if (entityDropItem.itemType != "coin" && entityDropItem.itemType != "ruby")
			{
				return entityDropItem.itemType;
			}
		}
		return string.Empty;
	}

	public override void OnClick()
	{
	}

	public override void ShowMenu()
	{
		Control.ShowSimpleMenu(this);
	}
}
