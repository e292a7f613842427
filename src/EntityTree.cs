/*
 * Runs a tree or paddock that grows EntityFruit children at free points of its Pather and becomes
 * a dead plant once it can bear no more. launch builds the fruit places and starts Adder, which
 * spawns one fruit every 0.1 s until addFruit refuses. addFruit refuses when the state's drop
 * quota, StackSlotMax or the free places run out. harvestFruit frees a fruit's place and counts it
 * toward currentState.droppedCount. Serialize stores the state and each fruit's timer, and
 * LoadParameters spawns fruits again from those timers. harvest pays the next state's required
 * items, rolls the drops and advances; a HARVEST state starts destroyer, which destroys the
 * entity.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Дерево, паддок
/// </summary>
public class EntityTree : EntityBase
{
	public string itemName;
	[HideInInspector]public List<EntityFruit> items = new List<EntityFruit>();
	FruitPlace[] places;
	public FixPather Pather;
	public float ActivateDistance = 0.25f;
	public GameObject leafs;
	public LayerMask collisionMask;
	
	public override void Show()
	{
		if(texturedObject != null && !texturedObject.activeSelf)
			texturedObject.SetActive(true);
	}
	
	public override void Hide()
	{
		if(texturedObject != null && texturedObject.activeSelf)
			texturedObject.SetActive(false);
	}
	
	protected override void Awake()
	{
		base.Awake();
		WhoAmI = EntityTypes.PADDOCK;
	}
	
	/// <summary>
	/// Waits for the first situation's PlayTime, shows the destroy effect, then removes the entity
	/// one second later.
	/// </summary>
	IEnumerator destroyer()
	{
		yield return new WaitForSeconds(currentState.situations[0].PlayTime);
		Effects.Spawn("destroy", transform.position, 0);
		yield return new WaitForSeconds(1);
		Entities.DestroyEntity(gameObject);
	}
	
	public override void harvest()
	{
		EntityStateType nextState = GetStateByName(currentState.nextState);
		if(nextState != null)
		{
			// The cost belongs to the state being entered next, not to the current one.
			if(PlayerItems.Enough(nextState.requiredItems))
			{
				foreach(ItemPrice request in nextState.requiredItems)
					PlayerItems.RemoveItem(request.typeName, request.count, gameObject, "harvest");
				foreach(EntityDropItem drop in currentState.dropItems)
				{
					// Chance is a percentage out of 100. The count range includes maxCount because
					// the integer Random.Range leaves out its upper bound.
					if(Random.Range(0, 100) < drop.chance)
					{
						int count = Random.Range(drop.minCount, drop.maxCount + 1);
						dropItem(drop.itemType, count, "Harvest");
					}
				}
				
				Traning.changeState(EnableAction.ENTITY_HARVEST, null);
				NextState();
			}
			else
			{
				var windowNeedRes = UIManager.Instance.GetWindow<UINeedResources>();

				string requestText = UINeedResources.TextTag(this);
				// harvest is passed as the callback, so the harvest can be tried again from the
				// window.
				windowNeedRes.MainInit(nextState.requiredItems, harvest, null, true,
	                                   "NAWINDOW", requestText, "NAWBUTTON");           
        	}
		}
	}
	
	
	public override void AttachToParent()
	{
		if(myTrans.parent == null)
			myTrans.parent = PlayerEntities.instance.gameObject.transform;
	}

	public override void ChangeViewState(AnimationSituation pSituation){}
	
	public override bool revert{get;set;}
	
	public override void Placed()
	{
		launch();
		base.Placed();
	}

	public override void stop()
	{
		launched = false;
		currentState = null;
		currentSituation = null;
	}
	/// <summary>Вызывается при создании</summary>
	public override void launch(bool forcibly = false)
	{
		// Rebuilds the places array from the Pather points on every launch.
		InitPlaces();
		if(currentState == null)
			currentState = GetStateByName(defaultState);
		if(currentState.name == "dead")
			makeMeDead();
		else
			StartCoroutine(Adder());
	}

	IEnumerator Adder()
	{
		while(addFruit() != null)
			yield return new WaitForSeconds(0.1f);
	}
	
	public bool sow(string plaintName)
	{
		ChangeState(plaintName);
		return true;
	}
	
	#region DROP
	public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
	{
		return dropType == DropType.FIELD && currentState.plaintState == PlaintState.READY;
	}
	#endregion
	
	public override PlaintState ActionState()
	{
		if(currentState.plaintState == PlaintState.READY)
			return PlaintState.READY;
		if(currentState.plaintState == PlaintState.GROW)
			return PlaintState.GROW;
		return PlaintState.NONE;
	}
	
	public override bool setJob(string pName)
	{
		bool sown = false;
		if(currentState != null && currentState.plaintState == PlaintState.EMPTY)
			sown = sow(pName);
		return sown;
	}
	
	/// <summary>
	/// Finds a place by comparing its point with the object's local position and marks it free
	/// again; when several places match, the last one is used.
	/// </summary>
	private void removeFromPlaces(GameObject obj)
	{
		FruitPlace result = null;
		foreach(FruitPlace p in places)
		{
			if(p.Point != null)
				if(p.Point.point == obj.transform.localPosition)
					result = p;
		}
		if(result != null)
			result.IsEnabled = true;
	}
	
	bool haveFreePlace()
	{
		foreach(FruitPlace p in places)
		{
			if(p.IsEnabled)
				return true;
		}
		return false;
	}

	private void findPlaceForMe(EntityFruit entity)
	{
		removeFromPlaces(entity.gameObject);
		//вдруг несколько возвратов
		FruitPlace placed = null;
		
		if(places != null)
		{
			// Walks every place once in a ring, starting at a random index. For example, with 4
			// places and start 2 it visits 2, 3, 0, 1 and stops when index comes back to 2. index
			// starts at -1 so that the loop condition does not stop it before the first step.
			for(int start = Random.Range(0, places.Length - 1), index = -1; start != index; index = (index + 1) % places.Length)
			{
				if(index == -1)
					index = start;
				placed = places[index];
				if(placed.IsEnabled)
				{
					placed.IsEnabled = false;
					entity.transform.localPosition = placed.Point.point;
					entity.texturedObject.SetActive(true);
					// Fruits in the back half of the places array, index*2 >= Length, are drawn
					// mirrored.
					entity.revert = index * 2 >= places.Length;
					break;
				}
			}
		}
	}
	
	public override int boostPrice()
	{
		return 0;
	}
	
	public override void boost()
	{
		return;
	}
	
	#region STATES
	public override void NextState()
	{
		if(currentState == null)
			return;
			
		if(currentState.nextState != string.Empty)
		{
			if(currentState.nextState == currentState.name)
				return;
			ChangeState(currentState.nextState);
		}
	}
	
	public override void ChangeState(string stateName)
	{
		if(states.Length == 0)
			return;
		currentState = GetStateByName(stateName);
		currentTimer = 0;
		currentSituation = null;
		// A HARVEST state starts destroyer, so the tree removes itself after its animation.
		if(currentState != null && currentState.plaintState == PlaintState.HARVEST)
			StartCoroutine(destroyer());
		if(currentState.situations != null && currentState.situations.Length > 0 && currentState.situations[0].views != null && currentState.situations[0].views.Length > 0)
		{
			player.playAnimation(currentState.situations[0].views[0], 0);
			if(currentState.situations[0].views[0].playSound)
			{
				if(SoundControl.instance.enableSounds)
					SoundControl.instance.PlaySound(soundName);
			}
		}
	}
	#endregion

	#region PLAN
	private void firstInit(EntityFruit entity, long pTimer = 0)
	{
		if(entity)
		{
			entity.myBuildingObject = this;
			entity.movable = false;
			entity.launch();
			entity.transform.parent = gameObject.transform;
			// A non-zero pTimer is a saved fruit timer that the fruit resumes.
			if(pTimer != 0)
				entity.DoContinue(pTimer);
		}
		findPlaceForMe(entity);
	}
	
	private void makeMeDead()
	{
		if(leafs != null)
			leafs.gameObject.SetActive(false);
		// Changing WhoAmI marks this entity as a dead plant while it shows the "dead" state.
		WhoAmI = EntityTypes.DEADPLANT;
		ChangeState("dead");
	}
	
	public void harvestFruit(EntityFruit fruit)
	{
		items.Remove(fruit);
		removeFromPlaces(fruit.gameObject);
		currentState.droppedCount++;
		// Tries to grow a replacement fruit first; the tree dies only when none can be added and
		// no fruit is left.
		if(addFruit() == null && items.Count < 1)
			makeMeDead();
	}
	
	private EntityFruit addFruit()
	{
		// Remaining quota is countCanDrop minus droppedCount. For example, 5 - 3 = 2 with 2 fruits
		// already on the tree gives 2 <= 2, so nothing is spawned.
		if((currentState.countCanDrop - currentState.droppedCount) <= items.Count || items.Count >= StackSlotMax || !haveFreePlace())
			return null;
		return spawnFruit();
	}
	
	private EntityFruit spawnFruit(long pTimer = 0)
	{
		GameObject fruitObject =  Instantiate(Entities.GetEntityPrefab(itemName).gameObject);
		// Removes Unity's "(Clone)" suffix so the object keeps the prefab's name.
		fruitObject.name = fruitObject.name.Replace("(Clone)", string.Empty);
		EntityFruit entity = fruitObject.GetComponent<EntityFruit>();
		items.Add(entity);
		firstInit(entity, pTimer);
		return entity;
	}
	
	public void added(EntityFruit fruit)
	{
		if(!items.Contains(fruit))
			items.Add (fruit);
		firstInit(fruit);
	}
	#endregion
	
	#region WRITE
	public override JSONObject Serialize()
	{
		string state = string.Empty;
		if(currentState != null)
			state = currentState.name;
		//не будем хранить этот вид энтити
		if(state == "cut")
			return null;
		//или тот, брбор для магазина
		if(shopItem != null && shopItem.name == name)
			return null;
		
		JSONObject ret = base.Serialize();
		if(state != string.Empty)
		{
			ret.AddField("state", state);
			ret.AddField("stateVals", currentState.serialize());
		}
		
		JSONObject fruitsInfo = null;
		int cnt = 0;
		foreach(EntityFruit _fruit in items)
		{
			if(fruitsInfo == null)
				fruitsInfo = new JSONObject();
			// Each fruit is saved under "f0", "f1" and so on, with its timer as a string;
			// LoadParameters reads these keys without relying on their order.
			fruitsInfo.AddField("f" + (cnt++), _fruit.currentTimer.ToString());
		}
		
		if(fruitsInfo != null)
			ret.AddField("fruits", fruitsInfo);
		return ret;
	}
	#endregion
	#region READ
	private void InitPlaces()
	{
		places = new FruitPlace[Pather.points.Length];
		for(int i = 0; i < Pather.points.Length; i++)
		    places[i] = new FruitPlace(Pather.points[i]);
	}
	
	public override void LoadParameters(JSONObject data)
	{
		string savedState = string.Empty;
		if(data.HasField("state"))
			savedState = data.GetField("state").str;
		stop();
		base.LoadParameters(data);
		AttachToParent();
		if(savedState != string.Empty)
		{
			currentState = GetStateByName(savedState);
			currentSituation = null;
			if(data.HasField("stateVals") && currentState != null)
				currentState.unserialize(data.GetField("stateVals"));
		}
		// Places must exist before spawnFruit, because placing a fruit looks up a free place.
		if(places == null)
			InitPlaces();
		if(data.HasField("fruits"))
		{
			foreach(var key in data.GetField("fruits").keys)
			{
				long time = 0;
				long.TryParse(data["fruits"][key].str, out time);
				// A timer that is missing or fails to parse stays 0, and no fruit is spawned for
				// it.
				if(time != 0)
				{
					spawnFruit(time);
				}
			}
		}
	}
	#endregion
	#region input
	public override void OnClick()
	{
		//перемещаем камеру в положение
		IsoCameraMove.SetTarget(mapObject.ObjectWorldCenter);
		// A tree with fruits opens the menu of a fruit; a bare tree opens its own menu.
		if(items.Count > 0)
		{
			EntityFruit entity = getNearest();
			if(entity == null)
				return;
			Control.instance.ChangeCurrentTarget(entity.gameObject);
			entity.ShowMenu();
		}
		else
			ShowMenu();
	}
	
	/// <summary>Возвращает ближайший плод или тот который дольше ждёт</summary>
	EntityFruit getNearest()
	{
		//брать уже зрелые первее
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		EntityFruit current = null;
		float dist = float.MaxValue;
		long time = long.MaxValue;
			
		if(Physics.Raycast(ray, out hit, 100, Control.instance.groundMask))
		{
			foreach(EntityFruit fruit in items)
			{
				long leftTime = fruit.currentTimer - Clocks.time;
				float currDist = Vector3.Magnitude(hit.point - fruit.transform.position);
				
				// The first fruit is always taken. After that, fruits with less time left replace
				// it while the chosen one is still unripe; once a ripe fruit is chosen, only a
				// ripe fruit closer to the cursor replaces it. If the ground ray misses, the
				// result is null.
				if(current == null || ((time > 0 && leftTime < time) || (leftTime <= 0 && currDist < dist)))
				{
					dist = currDist;
					time = leftTime;
					current = fruit;
				}
			}
		}
		return current;
	}
	
	public override void ShowMenu()
	{
		Control.ShowSimpleMenu(this);
	}
	
	public override EntityBase getElementAtPoint(Vector3 pPoint, PlaintState pState)
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 100, Control.instance.groundMask))
		{
			if(items == null)
				return null;

			foreach(EntityFruit fruit in items)
			{
				if(fruit != null && fruit.ActionState() == pState)
				{
					float dist = Vector3.Magnitude(hit.point - fruit.transform.position);
					// Only a fruit in the requested state and within ActivateDistance of the
					// cursor's ground point is returned.
					if(dist < ActivateDistance)
						return fruit;
				}
			}
		}
		// While any fruit exists the tree itself is never returned, so clicks go to the fruits.
		if(items.Count >= 1)
			return null;
		return this;
	}
	
	#endregion
}
