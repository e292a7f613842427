/*
 * Runs a placeable flower bush through a chain of named states. Each state has a timer, drop items
 * and views keyed to a growth percent. Update checks about twice a second, and when the clock
 * passes currentTimer, TimerEnd moves on by itself only if the state drops nothing and the next
 * state needs no items; otherwise the bush waits for harvest. harvest rolls each drop and either
 * repeats the state until countCanDrop is reached or moves on, while a "dead" state goes through
 * Dead, which charges the next state's required items first. ChangeViewState picks the view whose
 * percent threshold has been passed and stores the next threshold in nextPercent, so Update
 * redraws only when that threshold is crossed.
 */
using UnityEngine;

public class EntityFlowerBush : EntityBase
{
	/// <summary>
	/// The view now shown; set to null when the situation is reset so ChangeViewState picks a view
	/// again.
	/// </summary>
	private PercentView currentView;
	/// <summary>
	/// Adds up frame time so that Update does its work about every 0.5 seconds instead of every
	/// frame.
	/// </summary>
	private float myDeltaTime;
	/// <summary>
	/// Growth percent at which the next view takes over, or 100 for the last view; TimerEnd sets it
	/// to -1 so that any percent passes the next check.
	/// </summary>
	private float nextPercent;

	public EntityFlowerBush()
	{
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

	protected override void Awake()
	{
		base.Awake();
		WhoAmI = EntityTypes.FlowerBush;
		// With no state, launch goes through NextState, which falls back to defaultState.
		currentState = null;
	}

	private void Start()
	{
		// Before the profile is loaded nothing is launched here; Placed and later launch calls
		// start the bush instead.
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
		// A state with an empty name counts as no state at all.
		if (currentState == null || string.IsNullOrEmpty(currentState.name))
		{
			NextState();
		}
		if (currentState != null)
		{
			// The view logic always starts from the first situation of the state.
			currentSituation = currentState.situations[0];
		}
		ChangeViewState(AnimationSituation.DEFAULT);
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
		// Only a positive timer is running; 0 means none has been set and -1 means TimerEnd has
		// already run.
		if (currentTimer > 0L)
		{
			if (currentTimer < Clocks.time)
			{
				if (nextPercent <= 100f)
				{
					ChangeViewState(AnimationSituation.DEFAULT);
					TimerEnd();
				}
			}
			else
			{
				// If the stored end time lies more than one full state timer ahead, for example a
				// value restored from "fruits" in LoadParameters, it is pulled back: timer 600 and
				// 900 left gives currentTimer = now + 600.
				float remain = currentTimer - Clocks.time;
				if (remain > currentState.timer)
				{
					currentTimer = Clocks.time + currentState.timer;
					remain = currentState.timer;
				}
				if (percent >= nextPercent)
				{
					ChangeViewState(AnimationSituation.DEFAULT);
				}
			}
		}
	}

	/// <summary>
	/// Clears the timer and advances only when the current state drops nothing and the next state
	/// has no requiredItems; otherwise the state stays until harvest or Dead moves it on.
	/// </summary>
	public void TimerEnd()
	{
		Traning.changeState(EnableAction.ENTITY_TIMER_END, base.gameObject);
		currentTimer = -1L;
		nextPercent = -1f;
		if (currentState.dropItems == null || currentState.dropItems.Length < 1)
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
	}

	/// <summary>
	/// Started by ChangeState on entering a HARVEST state; it lets the first situation play, shows
	/// the destroy effect for one second, then removes the entity.
	/// </summary>
	private System.Collections.IEnumerator destroyer()
	{
		yield return new WaitForSeconds(currentState.situations[0].PlayTime);
		Effects.Spawn("destroy", base.transform.position, 0f);
		yield return new WaitForSeconds(1f);
		Entities.DestroyEntity(base.gameObject);
	}

	public override void harvest()
	{
		if (currentState.name == "dead")
		{
			Dead();
			return;
		}
		// Each drop item is rolled on its own: Range(0,100) gives 0..99, so a chance of 30 hits 30
		// of the 100 values. The +1 makes maxCount inclusive. droppedCount counts the successful
		// rolls that NextState compares with countCanDrop.
		foreach (EntityDropItem entityDropItem in currentState.dropItems)
		{
			if (UnityEngine.Random.Range(0, 100) < entityDropItem.chance)
			{
				int count = UnityEngine.Random.Range(entityDropItem.minCount, entityDropItem.maxCount + 1);
				dropItem(entityDropItem.itemType, count, "Harvest");
				currentState.droppedCount++;
			}
		}
		NextState();
	}

	/// <summary>
	/// The cost is the next state's requiredItems. If the player lacks them, a UINeedResources
	/// window opens with Dead as its callback so the player can retry.
	/// </summary>
	public void Dead()
	{
		EntityStateType nextState = GetStateByName(currentState.nextState);
		
		if (PlayerItems.Enough(nextState.requiredItems))
		{
			foreach (ItemPrice itemPrice in nextState.requiredItems)
			{
				PlayerItems.RemoveItem(itemPrice.typeName, itemPrice.count, base.gameObject, "harvest");
			}
			foreach (EntityDropItem entityDropItem in currentState.dropItems)
			{
				if (UnityEngine.Random.Range(0, 100) < entityDropItem.chance)
				{
					int count = UnityEngine.Random.Range(entityDropItem.minCount, entityDropItem.maxCount + 1);
					dropItem(entityDropItem.itemType, count, "Harvest");
				}
			}
			Traning.changeState(EnableAction.ENTITY_HARVEST, null);
			NextState();
		}
		else
		{
			UINeedResources window = UIManager.Instance.GetWindow<UINeedResources>();
			string label = UINeedResources.TextTag(this);
			window.MainInit(nextState.requiredItems, Dead, null, true, "NAWINDOW", label, "NAWBUTTON");
		}
	}

	public override void AttachToParent()
	{
		// Bushes without a parent are placed under the PlayerEntities root.
		if (myTrans.parent == null)
		{
			myTrans.parent = PlayerEntities.instance.gameObject.transform;
		}
	}

	public override bool revert
	{
		get;
		set;
	}

	public override void Placed()
	{
		launch(false);
		base.Placed();
	}

	/// <summary>
	/// Also called at the start of LoadParameters, so a reload begins with no state.
	/// </summary>
	public override void stop()
	{
		launched = false;
		currentState = null;
		currentSituation = null;
	}

	/// <summary>
	/// A drop is possible only when no timer is running, the state has drop items and the storage
	/// can hold them; a full storage opens the extend-storage window instead.
	/// </summary>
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
		if (currentTimer < 1L && currentState.dropItems.Length > 0)
		{
			if (EntityStorage.instance.canAccommodate(currentState.dropItems))
			{
				return true;
			}
			UIManager.Instance.OpenWindow<UIExtendStorage>();
			return false;
		}
		return false;
	}

	public override PlaintState ActionState()
	{
		// After TimerEnd the timer is -1, so the bush reads as READY whatever its percent.
		if (currentTimer != -1L && percent < 100f)
		{
			return PlaintState.GROW;
		}
		return PlaintState.READY;
	}

	public override bool setJob(string pName)
	{
		return false;
	}

	/// <summary>
	/// The price is the remaining time divided by 1800, plus one, cut down to a whole number: 4000
	/// remaining gives 2.22 + 1, so the price is 3; anything under 1800 costs 1.
	/// </summary>
	public override int boostPrice()
	{
		if (currentTimer < 1L)
		{
			return 0;
		}
		float remain = currentTimer - Clocks.time;
		return (int)((remain / 1800f) + 1f);
	}

	public override void boost()
	{
		int rubies = PlayerItems.itemCount("ruby");
		int price = boostPrice();
		if (rubies >= price)
		{
			PlayerItems.RemoveItem("ruby", price, base.gameObject, "boost");
			EntityBase similar = EntityBase.findNearSimilar(this, true);
			if (similar != null)
			{
				// Focus moves to a nearby similar entity if there is one; otherwise the menu
				// reopens on the next state change.
				base.StartCoroutine(Control.instance.delayChangeTarget(similar.gameObject));
			}
			else
			{
				openMenuOnStateChange = true;
			}
			// Sets the end to one tick past now, so the next Update after the clock moves calls
			// TimerEnd.
			currentTimer = Clocks.time + 1L;
		}
		else
		{
			GUID.instance.NotEnoughDelay("ruby", price - rubies, "Speed-up");
		}
		// Training is notified whether or not the boost was paid.
		Traning.changeState(EnableAction.ENTITY_BOOST, null);
	}

	public override void NextState()
	{
		if (currentState == null)
		{
			ChangeState(defaultState);
		}
		// A state with countCanDrop > 0 repeats itself with a fresh timer until droppedCount
		// reaches countCanDrop, then moves to nextState.
		if (currentState.countCanDrop > 0)
		{
			if (currentState.droppedCount >= currentState.countCanDrop)
			{
				ChangeState(currentState.nextState);
			}
			else
			{
				ChangeState(currentState.name);
				// ChangeState sets currentTimer to 0, so the repeat timer must be set after it.
				currentTimer = Clocks.time + currentState.timer;
			}
		}
		else
		{
			ChangeState(currentState.nextState);
		}
	}

	public override void ChangeState(string stateName)
	{
		// With no states defined, the state is left unchanged.
		if (states.Length == 0)
		{
			return;
		}
		currentState = GetStateByName(stateName);
		currentTimer = 0L;
		currentSituation = null;
		// Entering a HARVEST state starts destroyer, which removes the bush once the state's first
		// situation has played.
		if (currentState != null && currentState.plaintState == PlaintState.HARVEST)
		{
			base.StartCoroutine(destroyer());
		}
		if (currentState.situations != null && currentState.situations.Length > 0 && currentState.situations[0].views != null && currentState.situations[0].views.Length > 0)
		{
			player.playAnimation(currentState.situations[0].views[0], 0f);
			if (currentState.situations[0].views[0].playSound && SoundControl.instance.enableSounds)
			{
				SoundControl.instance.PlaySound(soundName);
			}
		}
	}

	public override void ChangeViewState(AnimationSituation pSituation)
	{
		// A new situation is taken only when none is set or a different, non-DEFAULT one is asked
		// for; a DEFAULT request keeps the current one.
		if (currentSituation == null || (currentSituation.situation != pSituation && pSituation != AnimationSituation.DEFAULT))
		{
			currentSituation = currentState.situations[0];
			currentView = null;
		}
		if (currentSituation == null)
		{
			return;
		}
		// Percent views redraw when the next threshold is reached or no timer runs; other
		// animations are drawn only once, while no view is chosen.
		if ((currentSituation.animation == AnimationType.PERCENT && (percent >= nextPercent || currentTimer < 1L)) || (currentSituation.animation != AnimationType.PERCENT && currentView == null))
		{
			int viewCount = currentSituation.views.Length;
			// The last view whose threshold has been passed wins. With views at 0, 40 and 80 and
			// percent 50: view 0 is set, then view 1 with nextPercent 80, then 50 < 80 stops the
			// loop.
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
			// An empty view name, or a failed playAnimation, hides the textured object.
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

	public override JSONObject Serialize()
	{
		JSONObject json = base.Serialize();
		if (currentState != null && json != null)
		{
			json.AddField("state", currentState.name);
			// Stores the state name together with its values, which LoadParameters reads back as
			// "stateVals".
			json.AddField("stateVals", currentState.serialize());
		}
		return json;
	}
    public override void LoadParameters(JSONObject data)
    {
        stop();
        // The timer is set to 0 before base loading, so it stays unset unless the "fruits" list
        // holds a value.
        currentTimer = 0L;
        base.LoadParameters(data);
        AttachToParent();
        if (data.HasField("stateVals") && currentState != null)
        {
            currentState.unserialize(data.GetField("stateVals", null));
        }
        if (data.HasField("fruits"))
        {
            foreach (JSONObject j in data.GetField("fruits", null).list)
            {
                // The first entry in "fruits" that parses to a nonzero number becomes the timer;
                // entries that do not parse give 0 and are skipped.
                long res = 0;
                long.TryParse(j.str, out res);
                if (res != 0L)
                {
                    currentTimer = res;
                    break;
                }
            }
        }
    }

    public override void OnClick()
    {
        // Centres the camera on the bush before the menu opens.
        IsoCameraMove.SetTarget(mapObject.ObjectWorldCenter);
        ShowMenu();
    }

    public override void ShowMenu()
    {
        Control.ShowSimpleMenu(this);
    }

    public override EntityBase getElementAtPoint(Vector3 pPoint, PlaintState pState)
    {
        // Any point query returns the bush itself.
        return this;
    }
}
