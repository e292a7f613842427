/*
 * Base of every object on the map: the states from the prefab, the current state and its timer
 * (absolute Clocks.time seconds, -1 = none), saving and loading of the shared fields, the menu
 * the seed window lists, drops, animations through the StatePlayer, and the tent (box) events.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Mimenia.SDK.Plugins;
using UnityEngine;

public abstract class EntityBase : MonoBehaviour, iClickable, TentGenerator.ITent
{
	public static Action<string, EntityBase> NewStateEvent;
	public static Action<string, EntityBase> SpeedUpEvent;
	private static int lastID = 0;

	public event Action OnFinalClick;
	public event Action<bool> OnConfirm;
	public Action OnRepaired;

	public EntityTypes WhoAmI;
	public EntityStateType[] states = new EntityStateType[0];
	public string defaultState;
	public string soundName;
	public string myBuilding = string.Empty;
	public bool movable = true;
	public int stackSlotBase;
	public int StackSlotMax;
	public GameObject texturedObject;
	public long currentTimer = -1;

	[NonSerialized] public EntityStateType currentState;
	[NonSerialized] public SituationView currentSituation;
	[NonSerialized] public bool launched;
	[NonSerialized] public JSONObject serialized;
	[NonSerialized] public ShopType shopItem;
	[NonSerialized] public EntityBase myBuildingObject;
	[NonSerialized] public bool docked;
	[NonSerialized] public bool openMenuOnStateChange;
	[NonSerialized] public List<string> jobStack;
	[NonSerialized] public int stackSlotAvail;
	[NonSerialized] public StatePlayer player;
	[NonSerialized] public Transform myTrans;
	[NonSerialized] public MapObject mapObject;
	[NonSerialized] public clickIco clickMe;
	private int id;

	public int ID
	{
		get
		{
			if (id == 0)
				id = ++lastID;
			return id;
		}
	}

	/// <summary>Number of the terrain the entity stands on; 0 when it has no map cell.</summary>
	public int territory_id
	{
		get
		{
			if (mapObject != null)
				foreach (closedTerrain terr in TheMap.instance.terrains)
					if (terr.isPointUsable(mapObject.pos.X, mapObject.pos.Y) != MapCellState.NotMy)
						return terr.terrainNumber;
			return 0;
		}
	}

	protected virtual void Awake()
	{
		myTrans = transform;
		mapObject = GetComponent<MapObject>();
		player = GetComponentInChildren<StatePlayer>();
		if (texturedObject == null && player != null)
			texturedObject = player.gameObject;
		stackSlotAvail = stackSlotBase;
	}

	#region state machine (each kind of entity has its own)
	public abstract void launch(bool forcibly = false);
	public abstract void stop();
	public abstract PlaintState ActionState();
	public abstract bool setJob(string pName);
	public abstract bool IsReadyForDrop(DropType dropType = DropType.FIELD);
	public abstract void harvest();
	public abstract int boostPrice();
	public abstract void boost();
	public abstract void ChangeState(string stateName);
	public abstract void NextState();
	public abstract void ChangeViewState(AnimationSituation pSituation = AnimationSituation.NONE);
	public abstract void Show();
	public abstract void Hide();
	public abstract void ShowMenu();
	public abstract bool revert { get; set; }
	#endregion

	public EntityStateType GetStateByName(string pName)
	{
		foreach (EntityStateType state in states)
			if (state.name == pName)
				return state;
		return null;
	}

	public PercentView GetPercentViewByName(string pName)
	{
		foreach (EntityStateType state in states)
			foreach (SituationView sit in state.situations)
				foreach (PercentView view in sit.views)
					if (view.name == pName)
						return view;
		return null;
	}

	/// <summary>Progress of the current timer, 0..100; 100 when nothing runs.</summary>
	public virtual float percent
	{
		get
		{
			if (currentTimer < 1 || currentState == null || currentState.timer <= 0)
				return 100f;
			return Mathf.Min(100f, Mathf.Max(0f, (1f - (currentTimer - Clocks.time) / (float)currentState.timer) * 100f));
		}
	}

	public virtual string timeToReady()
	{
		long remain = currentTimer - Clocks.time;
		if (currentTimer < 1 || remain < 0)
			return string.Empty;
		return Clocks.secToStr(remain);
	}

	/// <summary>Plays a view on the player; pChange lets the player loop it by the view's own settings.</summary>
	public bool playAnimation(PercentView pView, float pTime = 0f, bool pChange = false)
	{
		if (player == null || pView == null || string.IsNullOrEmpty(pView.name))
			return false;
		if (!pChange)
			return player.playAnimation(pView, pTime);
		player.changeAnimation(pView);
		return true;
	}

	public void dropItem(string pType, int pCount, string pSource)
	{
		if (pCount <= 0)
			return;
		PlayerItems.AddItem(pType, pCount, gameObject, false, false);
		Statistics.TrackEvent(pSource, pType, name, pCount);
	}

	#region save / load
	public virtual JSONObject Serialize()
	{
		if (shopItem != null && shopItem.name == name)
			return null;
		JSONObject res = new JSONObject(JSONObject.Type.OBJECT);
		res.AddField("asset", name);
		res.AddField("ID", ID);
		res.AddField("x", transform.position.x);
		res.AddField("y", transform.position.y);
		res.AddField("z", transform.position.z);
		if (currentState != null)
			res.AddField("state", currentState.name);
		res.AddField("timer", currentTimer.ToString());
		return res;
	}

	/// <summary>A loaded entity belongs to the player's entities (kinds with a parent of their own move there after).</summary>
	public virtual void LoadParameters(JSONObject data)
	{
		serialized = data;
		if (transform.parent == null)
			transform.parent = PlayerEntities.instance.gameObject.transform;
		if (data.HasField("ID"))
		{
			id = (int)data.GetField("ID").n;
			lastID = Mathf.Max(lastID, id);
		}
		if (data.HasField("x"))
			transform.position = new Vector3(data.GetField("x").n, data.GetField("y").n, data.GetField("z").n);
		if (data.HasField("state"))
		{
			currentState = GetStateByName(data.GetField("state").str);
			currentSituation = null;
		}
		if (data.HasField("timer") && !string.IsNullOrEmpty(data.GetField("timer").str))
			currentTimer = long.Parse(data.GetField("timer").str);
	}

	public virtual void AttachToParent()
	{
		if (transform.parent == null)
			transform.parent = PlayerEntities.instance.gameObject.transform;
	}
	#endregion

	#region placing
	/// <summary>The player confirmed the place: the entity takes its cells, is bought and its box (if any) drops.</summary>
	public virtual void Placed()
	{
		if (mapObject != null)
			mapObject.normalize();
		shopItem = null;
		if (currentState != null && (currentState.plaintState == PlaintState.BROKEN || currentState.plaintState == PlaintState.REPAIRED))
			ShowBox();
		if (OnConfirm != null)
			OnConfirm(true);
	}

	/// <summary>The construction box: a hidden tent is built to the building's size in cells, then shown.</summary>
	public void ShowBox()
	{
		foreach (TentGenerator tent in GetComponentsInChildren<TentGenerator>(true))
		{
			if (tent.gameObject.activeSelf)
				continue;
			tent.Size = mapObject.Gaborites;
			tent.gameObject.SetActive(true);
		}
	}

	/// <summary>A child (animal, fruit) moves with its yard or tree.</summary>
	public EntityBase getMoveTarget()
	{
		return myBuildingObject != null ? myBuildingObject.getMoveTarget() : this;
	}

	public bool collided()
	{
		if (WhoAmI == EntityTypes.ANIMAL)
			return !docked;
		return mapObject != null && !mapObject.CanLeaveThere;
	}

	public virtual void WayDone()
	{
		currentSituation = null;
		ChangeViewState(AnimationSituation.NONE);
	}
	#endregion

	#region clicks
	/// <summary>A tap on a repaired building is the final one: its box opens.</summary>
	public virtual void OnClick()
	{
		if (currentState != null && currentState.plaintState == PlaintState.REPAIRED)
		{
			if (OnFinalClick != null)
				OnFinalClick();
			Traning.changeState(EnableAction.ENTIY_SHOW_BOX, gameObject);
		}
	}

	public virtual EntityBase getElementAtPoint(Vector3 pPoint, PlaintState pState)
	{
		return this;
	}

	public void AnimateClick()
	{
		HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1.1f, 1.05f, 1.1f)).Ease(EaseType.EaseOutBack).Loops(2, LoopType.YoyoInverse));
	}

	public bool canMove()
	{
		return movable && Profile.MyFarm;
	}

	/// <summary>On a friend's farm only entities showing a help icon take taps.</summary>
	public bool canClick()
	{
		return Profile.MyFarm || (clickMe != null && clickMe.gameObject.activeSelf);
	}
	#endregion

	#region menu and production
	private static string menuIcon(EntityStateType state)
	{
		if (!string.IsNullOrEmpty(state.iconName))
			return state.iconName;
		string need = state.needIcon();
		return need != string.Empty ? need : null;
	}

	/// <summary>Icon of the tool that harvests the current state.</summary>
	private string harvestIcon()
	{
		EntityStateType next = GetStateByName(currentState.nextState);
		return menuIcon(currentState) ?? (next != null ? menuIcon(next) : null) ?? currentState.nextState;
	}

	public bool checkIcon(string pIcon)
	{
		return currentState != null && pIcon == harvestIcon();
	}

	/// <summary>Ready entities offer their harvest, the others the states they can be set to.</summary>
	public List<menuState> getAvailStates()
	{
		List<menuState> res = new List<menuState>();
		if (currentState == null)
			return res;
		if (WhoAmI != EntityTypes.FACTORY && ActionState() == PlaintState.READY)
		{
			res.Add(new menuState(gameObject, currentState.nextState, harvestIcon(), PlaintState.READY, "1", currentState.PlayerLevel));
			return res;
		}
		foreach (EntityStateType state in states)
			if (state.plaintState == PlaintState.SOW)
				res.Add(new menuState(gameObject, state.name, menuIcon(state), PlaintState.EMPTY, state.dropCount().ToString(), state.PlayerLevel));
		return res;
	}

	/// <summary>Items the states up to pMaxLevel make: the main one of each, or with pAll every goods drop.</summary>
	public string[] getMyProduction(int pMaxLevel, bool pAll = false)
	{
		return production(int.MinValue, pMaxLevel, pAll);
	}

	/// <summary>Items of the states opened at exactly that level.</summary>
	public string[] getNewProduction(int pLevel)
	{
		return production(pLevel, pLevel, false);
	}

	private string[] production(int pMinLevel, int pMaxLevel, bool pAll)
	{
		List<string> res = new List<string>();
		foreach (EntityStateType state in states)
		{
			if (state.PlayerLevel < pMinLevel || state.PlayerLevel > pMaxLevel || state.dropItems == null)
				continue;
			foreach (EntityDropItem drop in state.dropItems)
			{
				if (drop.itemType == "coin" || drop.itemType == "ruby" || drop.itemType == "experience")
					continue;
				res.Add(drop.itemType);
				if (!pAll)
					break;
			}
		}
		return res.ToArray();
	}

	/// <summary>The state whose drops make the item.</summary>
	public virtual EntityStateType getCraftState(string itemName)
	{
		foreach (EntityStateType state in states)
			if (state.dropItems != null)
				foreach (EntityDropItem drop in state.dropItems)
					if (drop.itemType == itemName)
						return state;
		return null;
	}
	#endregion

	/// <summary>Nearest other entity of the same kind that still grows (or is in the same state).</summary>
	public static EntityBase findNearSimilar(EntityBase pEntity, bool pGrowing)
	{
		EntityBase res = null;
		float best = float.MaxValue;
		EntityBase[] similar = PlayerEntities.getEnteties(pEntity.name);
		if (similar == null)
			return null;
		foreach (EntityBase e in similar)
		{
			if (e == pEntity || e.ActionState() != (pGrowing ? PlaintState.GROW : pEntity.ActionState()))
				continue;
			float dist = Vector3.Distance(e.transform.position, pEntity.transform.position);
			if (dist < best)
			{
				best = dist;
				res = e;
			}
		}
		return res;
	}

	/// <summary>Bought entities counted by upper-case name, for the shop conditions.</summary>
	public static Dictionary<string, int> calcStat()
	{
		Dictionary<string, int> res = new Dictionary<string, int>();
		foreach (EntityBase e in PlayerEntities.getEnteties())
		{
			if (e.shopItem != null && e.shopItem.name == e.name)
				continue;
			string key = e.name.ToUpper().Trim();
			res[key] = res.ContainsKey(key) ? res[key] + 1 : 1;
		}
		return res;
	}
}
