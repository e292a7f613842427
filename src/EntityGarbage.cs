/*
 * Runs a garbage entity with a chain of states and no timer. harvest charges the next state's
 * required items, rolls the current drops, advances the state and starts destruction after 3
 * seconds. Destruction also starts when an animation finishes while the entity is in a HARVEST
 * state. destroyer shows a destroy effect for 0.75 seconds, then removes both the entity and the
 * effect.
 */
using System.Collections;
using UnityEngine;

public class EntityGarbage : EntityBase
{
	public EntityGarbage()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		// The type is reported as TREE.
		WhoAmI = EntityTypes.TREE;
		if (player != null)
		{
			player.AnimationComplete += OnAnimationComplete;
		}
	}

	private void Start()
	{
		if (Profile.loaded)
		{
			launch(false);
		}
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

	private void OnAnimationComplete()
	{
		if (currentState != null && currentState.plaintState == PlaintState.HARVEST)
		{
			// Unsubscribes first, so a later animation completion cannot start destroyer a second
			// time.
			player.AnimationComplete -= OnAnimationComplete;
			StartCoroutine(destroyer());
		}
	}

	private IEnumerator destroyer()
	{
		GameObject destroyEffect = Effects.Spawn("destroy", base.transform.position, 0f);
		yield return new WaitForSeconds(0.75f);
		// Cancels any other pending destroyer or delayedDestroyer on this behaviour before the
		// entity is destroyed.
		StopAllCoroutines();
		Entities.DestroyEntity(base.gameObject);
		UnityEngine.Object.Destroy(destroyEffect);
	}

	private IEnumerator delayedDestroyer()
	{
		yield return new WaitForSeconds(3f);
		StartCoroutine(destroyer());
	}

	public override JSONObject Serialize()
	{
		return base.Serialize();
	}

	public override void LoadParameters(JSONObject data)
	{
		base.LoadParameters(data);
		AttachToParent();
	}

	public override void launch(bool forcibly = false)
	{
		// forcibly is ignored; only the first call sets the default state and plays its first
		// view.
		if (!launched)
		{
			launched = true;
			currentState = GetStateByName(defaultState);
			if (currentState != null)
			{
				playAnimation(currentState.situations[0].views[0], 0f, false);
			}
			else
			{
				Debug.LogError("not found state [" + defaultState + "] in " + base.gameObject.name);
			}
			AttachToParent();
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
		return PlaintState.GROW;
	}

	public override bool setJob(string pName)
	{
		return false;
	}

	public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
	{
		// Only field drops count, and there is no timer to wait for; a full storage opens the
		// extend-storage window.
		if (dropType == DropType.FIELD && currentState.dropItems.Length > 0)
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

	public override void harvest()
	{
		EntityStateType stateByName = GetStateByName(currentState.nextState);
		if (stateByName != null)
		{
			// If the player is short of items, UINeedResources opens with harvest as its callback
			// so the player can retry.
			if (PlayerItems.Enough(stateByName.requiredItems))
			{
				foreach (ItemPrice itemPrice in stateByName.requiredItems)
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
				// Whatever state comes next, the entity is destroyed after 3 seconds.
				StartCoroutine(delayedDestroyer());
			}
			else
			{
				UINeedResources window = UIManager.Instance.GetWindow<UINeedResources>();
				string label = UINeedResources.TextTag(this);
				window.MainInit(stateByName.requiredItems, harvest, null, true, "NAWINDOW", label, "NAWBUTTON");
			}
		}
	}

	public override void boost()
	{
	}

	public override int boostPrice()
	{
		return 0;
	}

	public override void ChangeState(string stateName)
	{
		currentState = GetStateByName(stateName);
		// Always plays the first view of the first situation, and sounds ignore the enableSounds
		// setting.
		player.playAnimation(currentState.situations[0].views[0], 0f);
		if (currentState.situations[0].views[0].playSound)
		{
			SoundControl.instance.PlaySound(soundName);
		}
		currentTimer = 0L;
	}

	public override void NextState()
	{
		ChangeState(currentState.nextState);
	}

	public override bool revert
	{
		get;
		set;
	}

	public override void stop()
	{
	}

	public override void AttachToParent()
	{
		if (myTrans.parent == null)
		{
			myTrans.parent = PlayerEntities.instance.gameObject.transform;
		}
	}

	public override void ChangeViewState(AnimationSituation pSituation)
	{
	}

	public override void OnClick()
	{
		ShowMenu();
	}

	public override void ShowMenu()
	{
		Control.ShowSimpleMenu(this);
	}
}
