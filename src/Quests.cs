/*
 * Runs a quest board with one delivery order per unlocked building, and rolls random special
 * drops. fillQuests decides which buildings need an order and calls makeNewQuest. That method
 * picks a difficulty tier, refreshes the per-item complexity and weight cache, chooses items,
 * sizes each count against a level-based goal and splits the reward between experience and coins.
 * The board, the weight cache and the serialized text are static and shared, but several static
 * methods read settings through instance, so Awake must have run first. Item changes re-check
 * completion, and doneQuest pays out, removes the order and refills the board.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.GameData;
using UnityEngine;

using Mimenia.SDK.Achievements;

public class Quests : MonoBehaviour
{
	/// <summary>
	/// Probability gate for car drops: getBonusItem goes on to a weighted pick only when
	/// Random.value is at or below this, so 0.05 lets about one call in twenty through.
	/// </summary>
	[UnityEngine.SerializeField]
	[Header("Special drop from car")]
	private float specchanseCar = 0.05f;	
	/// <summary>
	/// Weighted pool for car drops; entries whose minLevel is above the player's level are filtered
	/// out before the pick.
	/// </summary>
	[UnityEngine.SerializeField]
	private List<ItemWeight> specrewardCar = new List<ItemWeight>();
	
	[SerializeField]
	[Header("Special drop from mob")]
	private float specchanseMob = 0.05f;
	[UnityEngine.SerializeField]
	private List<ItemWeight> specrewardMob = new List<ItemWeight>();
	
	/// <summary>
	/// The multyCraft values set how much each production line beyond the first adds: effective
	/// parallel lines = 1 + (lines - 1) * m, used by both count/complexity conversions.
	/// </summary>
	[SerializeField]
	[Header("Generator settings")]
	private float multyCraftPlant = 0.1f;
	[SerializeField]
	private float multyCraftPet = 0.35f;
	[SerializeField]
	private float multyCraftFactory = 0.9f;
	
	/// <summary>
	/// New-recipe and new-building bonuses are added to the weight factor in UpdateQuestWeights,
	/// scaled by 1.5 for Challenge quests; the building bonus wins when both apply.
	/// </summary>
	[SerializeField]
	private float newRecepieBonus = 0.2f;
	[SerializeField]
	private float newBuildingBonus = 0.4f;
	/// <summary>
	/// Fraction of the timers of an entity's other unlocked states that is added to an item's own
	/// craft time.
	/// </summary>
	[SerializeField]
	private float buildingSharePenalty = 0.15f;
	
	/// <summary>
	/// Caps plant counts in Normal and Challenge quests at this share of the building's line count,
	/// e.g. 10 lines gives at most 7.
	/// </summary>
	[SerializeField]
	private float maxSeedOverload = 0.7f;

	/// <summary>
	/// Seconds added to Clocks.time for quests created by fillQuests(true).
	/// </summary>
	[Tooltip("Время регенерации квеста после удаления (сек)")]
	[Header("Board settings")]
	public int CoolDown = 600;
	
	public static Quests instance;
	
	public static List<QuestType> quests = new List<QuestType>();
	
	public static string serializedQuests;

	public static event QuestDoneHandler QuestDoneEvent;	
	
	/// <summary>
	/// Per-item cache of complexity and weight, built on first use and keyed by item name; later
	/// lookups by candidate item name assume every quest item is present, since a missing key
	/// throws.
	/// </summary>
	private static Dictionary<string, ItemQuestWeight> weightState = new Dictionary<string, ItemQuestWeight>();
	
	/// <summary>
	/// Level the cached complexities were computed for; -1 forces a recomputation.
	/// </summary>
	private static int lastComplexityLevel = -1;
	
	void Awake()
	{
		instance = this;
		// Every change to player items re-runs completion checks on all quests.
		PlayerItems.ItemsUpdatedEvent += this.checkQuestsDone;
	}
	
	// listener of PlayerItems.ItemsUpdatedEvent
	public void checkQuestsDone() {
		if(Quests.quests.Count > 0) {
			foreach(QuestType curr in Quests.quests) {
				curr.checkDone();
			}
			if (DeskBuilding.instance) {
				DeskBuilding.instance.check();
			}
		}
	}
	
	public static void prepareQuests() {
		// Generates a board only when it is empty and the training step allows quest checks.
		if (Quests.quests.Count < 1 && Traning.IsEnabled(EnableAction.QUEST_CHECK)) {
			fillQuests();
		}
	}

	/// <summary>
	/// Picks an entry with probability proportional to its weight. With weights 3 and 1 the sum is
	/// 4 and the integer roll is 0..3; rolls 0-2 go below zero on the first entry, roll 3 on the
	/// second. Returns null for an empty list or when all weights are zero, because the roll then
	/// never drops below zero.
	/// </summary>
	public static ItemWeight itemWeightRandom(List<ItemWeight> weightList) {
		int weightSum = 0;

		foreach (ItemWeight item in weightList) {
			weightSum += item.weight;
		}
		int random = UnityEngine.Random.Range(0, weightSum);
		foreach(ItemWeight item in weightList) {
			random -= item.weight;
			if (random < 0) { 
				return item;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Draws up to count distinct candidates without replacement: each draw removes that weight, so
	/// later draws share only the remaining total.
	/// </summary>
	public static List<ItemQuestType> randomQuestItems(List<ItemQuestType> candidates, int count) {
		List<ItemQuestType> chosen = new List<ItemQuestType>();
		List<ItemWeight> weights = new List<ItemWeight>();
		
		foreach(ItemQuestType curr in candidates) {
			weights.Add(weightState[curr.itemName]);
		}
		
		while (weights.Count > 0 && chosen.Count < count) {
			ItemWeight weight = itemWeightRandom(weights);
			chosen.Add(candidates.Find(delegate (ItemQuestType c) { return (c.itemName == weight.itemName); }));
			weights.Remove(weight);
		}
		return chosen;
	}
	
	/// <summary>
	/// Two-stage drop: the chance gate first, then a weighted pick among entries unlocked at the
	/// player's level. Returns an empty string when no instance exists, the type is neither MOB nor
	/// CAR, the pool is empty, the gate fails or nothing is unlocked yet.
	/// </summary>
	public static string getBonusItem(EntityTypes type) 
	{
        if (Quests.instance == null) {
            return string.Empty;
        }
		if (type == EntityTypes.MOB) {
			if (instance.specrewardMob.Count == 0 || UnityEngine.Random.value > instance.specchanseMob) {
				return string.Empty;
			}
			
			ItemWeight item = itemWeightRandom(instance.specrewardMob.FindAll(i => i.minLevel <= Player.instance.level));

			return item == null ? string.Empty : item.itemName;
		}
		if (type == EntityTypes.CAR) {
			if (instance.specrewardCar.Count == 0 || UnityEngine.Random.value > instance.specchanseCar) {
				return string.Empty;
			}
			ItemWeight item = itemWeightRandom(instance.specrewardCar.FindAll(i => i.minLevel <= Player.instance.level));
			return item == null ? string.Empty : item.itemName;
		}
		return string.Empty;
	}

	/// <summary>
	/// Buildings unlock at levels 1, 4, 5, 6, 12 and 20. First each unlocked building without an
	/// order gets one. The second loop draws random buildings, removing each from avail. It stops
	/// once avail has shrunk to the quest count or the board holds more than 7 orders. A building
	/// drawn here may already have an order.
	/// </summary>
	public static void fillQuests(bool withCoolDown = false) {
		List<string> avail = new List<string>();
		avail.Add("kindergarten");
		if (Player.instance.level >= 4) avail.Add("school");
		if (Player.instance.level >= 5) avail.Add("cityhall");
		if (Player.instance.level >= 6) avail.Add("festival");
		if (Player.instance.level >= 12) avail.Add("church");
		if (Player.instance.level >= 20) avail.Add("university");

		if (quests.Count >= avail.Count) {
			return;
		}
		Dictionary<string, bool> avails = new Dictionary<string, bool>();
		for(int ax = 0; ax < avail.Count; ax++) {
			avails[avail[ax]] = true;
		}
		foreach(QuestType curr in quests) {
			if (curr != null) {
				// Setting through the indexer also adds, as false, a building that is not in
				// avail, which raises avails.Count.
				avails[curr.building] = false;
			}
		}
		foreach(KeyValuePair<string, bool> kvp in avails) {
			if (kvp.Value && quests.Count < avails.Count) {
				QuestType nqt = makeNewQuest(kvp.Key);
				if (nqt != null) {
					nqt.coolDown = withCoolDown ? Clocks.time + instance.CoolDown : 0;
					quests.Add(nqt);
				}
			}
		}

		while (avail.Count > quests.Count) {
			if (quests.Count > 7) break;
			int idx = UnityEngine.Random.Range(0, avail.Count);
			string bld = avail[idx];
			avail.RemoveAt(idx);
			QuestType qt = makeNewQuest(bld);
			if (qt != null) {
				qt.coolDown = withCoolDown ? Clocks.time + instance.CoolDown : 0;
				quests.Add(qt);
			}
		}

		// Newly made quests are checked against current stock, and the cached JSON is rebuilt.
		instance.checkQuestsDone();
		Quests.Serialize(true);
	}

	public static QuestType GetQuestType(string questName)
	{
		foreach(QuestType quest in quests)
		{
			if (quest.name == questName) 
			{
				return quest;
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps this building's quest items that appear in Entities.canMake(999); unknown buildings
	/// yield an empty list.
	/// </summary>
	private static List<ItemQuestType> BuildingAvailQuests(string pName) {
		List<ItemQuestType> buildingItems = null;
		List<ItemQuestType> ret = new List<ItemQuestType>();
		string avl = String.Join(",", Entities.canMake(999));

		if (QuestTable.buildings.ContainsKey(pName)) {
			buildingItems = QuestTable.buildings[pName];
		} else {
			return ret;
		}
		if (buildingItems != null) {
			foreach(ItemQuestType qt in buildingItems) {
				if (0 <= System.Array.IndexOf(Entities.canMake(999), qt.itemName)) {
					ret.Add(qt);
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// The tier comes from the running questGenNum counter. For example, with 2 premade, 3 tutorial
	/// and 2 easy quests, numbers 0-1 are Premade, 2-4 Tutorial and 5-6 Easy. Later quests roll
	/// Challenge against challengeChance and are otherwise Normal. Returns null when the building
	/// has nothing to ask for.
	/// </summary>
	public static QuestType makeNewQuest(string pBld) {
		List<ItemQuestType> available = BuildingAvailQuests(pBld);
		if (available.Count < 1) {
			return null; // клиент нечего просит
		}
		QuestComplexity complexity;
		ExperienceType exc = PlayerExperience.instance.types[Player.instance.level];
		if (Player.instance.questGenNum < exc.premadeQuests.Length) {
			complexity = QuestComplexity.Premade;
		} else if (Player.instance.questGenNum < exc.premadeQuests.Length + exc.tutorialQuests) {
			complexity = QuestComplexity.Tutorial;
		} else if (Player.instance.questGenNum < exc.premadeQuests.Length + exc.tutorialQuests + exc.easyQuests) {
			complexity = QuestComplexity.Easy;
		} else {
			if (UnityEngine.Random.value < exc.challengeChance) {
				complexity = QuestComplexity.Challenge;
			} else {
				complexity = QuestComplexity.Normal;
			}
		}
		Player.instance.questGenNum++;
		if (complexity == QuestComplexity.Premade) {
			// The counter was already incremented, so questGenNum-1 indexes the premade entry for
			// this quest.
			return exc.premadeQuests[Player.instance.questGenNum-1];
		}
		// Must run before any weightState lookup below, since it builds and weights the cache.
		UpdateQuestWeights(complexity);
		
		// Integer Random.Range excludes max: Tutorial 1 item, Easy 1-2, Normal 1-3 (1-4 at level
		// 20+), Challenge 2-4 (3-6 at level 20+).
		int qcnt;
		if (complexity == QuestComplexity.Tutorial) {
			qcnt = 1;
		} else if (complexity == QuestComplexity.Easy) {
			qcnt = UnityEngine.Random.Range(1, 3);
		} else {
			int max, min;
			max = 4;
			min = 1;
			if(Player.instance.level >= 20) {
				if (complexity == QuestComplexity.Challenge) {
					max = 7;
					min = 3;
				} else {
					max = 5;
				}
			} else {
				if (complexity == QuestComplexity.Challenge) {
					max = 5;
					min = 2;
				}
			}
			qcnt = UnityEngine.Random.Range(min, max);
		}
		// Total complexity target. At level 9 with qcnt 2: sqrt(2.5*9)=4.74, times 4 times 25 is
		// about 474, plus 25 gives about 499. At level 5 or below the formula gives at most 25, so
		// the floor of 50 applies.
		float goal = Mathf.Max(25f + Mathf.Sqrt((1.5f + 0.5f*qcnt) * Player.instance.level) * (Player.instance.level - 5) * 25f, 50f);
		
		List<ItemQuestType> picked = new List<ItemQuestType>();
		if (complexity == QuestComplexity.Tutorial) {
			tryFill(available, picked, goal, qcnt, complexity);
		}
		// A tutorial that found too few stocked items falls back to the easy filter.
		if (complexity == QuestComplexity.Easy || (complexity == QuestComplexity.Tutorial && picked.Count < qcnt)) {
			tryFill(available, picked, goal, qcnt, QuestComplexity.Easy);
		}
		if (complexity == QuestComplexity.Challenge) {
			tryFill(available, picked, goal, qcnt, complexity);
		}
		// Random top-up. Picked items stay in available, so an item can be drawn twice; the
		// contains check below keeps one entry per item.
		while (available.Count > 0 && picked.Count < qcnt) {
			int idx = UnityEngine.Random.Range(0, available.Count);
			picked.Add(available[idx]);
			available.RemoveAt(idx);
		}
		
		QuestType nq = new QuestType(pBld, pBld);
		int exp = 0, coin = 0;
		
		float totalComplexity = 0.0f;

		foreach(ItemQuestType curr in picked) {
			totalComplexity += weightState[curr.itemName].craftComplexity;
		}
		foreach(ItemQuestType curr in picked) {
			ItemQuestWeight qw = weightState[curr.itemName];
			int own = PlayerItems.itemCount(curr.itemName);
			// Each item's target is goal times jitter times the square root of its complexity
			// share. For shares 0.25 and 0.75 the roots are 0.5 and 0.87, so the combined target
			// exceeds goal.
			float avg = goal * UnityEngine.Random.Range(0.85f, 1.05f) * Mathf.Sqrt(qw.craftComplexity / totalComplexity);
			int count = ItemComplexityCount(qw, avg);
			if (complexity == QuestComplexity.Tutorial) {
				// Tutorial asks at most what is already owned, keeping 4 of a plant back; Easy
				// allows the stock plus level/3. Both are raised to at least 1.
				count = Mathf.Max(1, Mathf.Min(count, qw.craftType == CraftComplexetyType.Plant ? own - 4 : own));
			} else if (complexity == QuestComplexity.Easy) {
				count = Mathf.Max(1, Mathf.Min(count, own + Player.instance.level / 3));
			} else {
				if (qw.craftType == CraftComplexetyType.Plant) {
					count = Mathf.Min(count, (int)(Quests.instance.maxSeedOverload * qw.craftEntityCount));
				} else {
					count = Mathf.Min(count, Player.instance.level / 3);
				}
			}
			if (count == 0) {
				count++;
			}
			exp += count * curr.expReward;
			coin += count * curr.coinReward;
			
			bool contains = false;
			foreach(QuestItem qi in nq.requiredItems) {
				if (qi.itemName == curr.itemName) {
					contains = true;
				}
			}
			if (!contains) {
				nq.requiredItems.Add(new QuestItem(curr.itemName, count));
			}
		}
		// Experience gets dif times its base and coins get 2.5-dif times theirs. With dif 0.75
		// that is 0.75x experience and 1.75x coins.
		float dif = UnityEngine.Random.Range(0.75f, 1.75f);
		nq.addReward("experience", Mathf.RoundToInt(dif * exp));
		nq.addReward("coin", Mathf.RoundToInt((2.5f - dif) * coin));
		return nq;
	}
	
	/// <summary>
	/// Builds the cache once and recomputes complexities when the level changes. It then sets
	/// weights per tier. Tutorial and Easy favour cheap items (1000*factor/complexity), Challenge
	/// favours costly ones (complexity*factor), and Normal flattens them (5 + complexity*factor/5).
	/// At complexity 50 and factor 1 that gives 21, 51 and 15.
	/// </summary>
	private static void UpdateQuestWeights(QuestComplexity questType) 
	{
		bool dirty = false;
		
		if (weightState == null) 
		{
			weightState = new Dictionary<string, ItemQuestWeight>();
		}
		if (weightState.Count == 0) {
			foreach(ItemType item in Items.instance.types) {
				if (item.category == ItemCategory.COIN || item.category == ItemCategory.TOOL) continue;
				ItemQuestWeight qw = new ItemQuestWeight();
				qw.itemName = item.name;
				List<EntityBase> craftable = Entities.getWaysToMake(item.name);
				if (craftable != null && craftable.Count >= 1) {
					// Only the first way of making the item is modelled.
					EntityBase e = craftable[0];
					qw.craftState = e.getCraftState(item.name);
					
					if (e is EntityAnimal) {
						qw.craftType = CraftComplexetyType.Pet;
						qw.craftEntity = (e as EntityAnimal).myBuilding;
					} else if (e is EntityFruit) {
						qw.craftType = CraftComplexetyType.Pet;
						qw.craftEntity = (e as EntityFruit).myBuilding;
					} else {
						if (item.plantable) {
							qw.craftType = CraftComplexetyType.Plant;
						} else {
							qw.craftType = CraftComplexetyType.Factory;
						}
					}
					
					qw.craftEntityOthers = 0;
					// Sums the timers of this entity's states unlocked at the current level,
					// excluding the item's own. This is computed only when the cache is built, so
					// it uses the level at that moment.
					if (qw.craftType == CraftComplexetyType.Factory || qw.craftType == CraftComplexetyType.Plant) {
						qw.craftEntity = e.name;
						foreach(EntityStateType est in e.states) {
							if (est.PlayerLevel <= Player.instance.level) {
								qw.craftEntityOthers += est.timer;
							}
						}
						qw.craftEntityOthers -= qw.craftState.timer;
					}
					qw.minLevel = qw.craftState.PlayerLevel;
				} else {
					qw.craftType = CraftComplexetyType.None;
				}
				qw.isInit = false;
				weightState[qw.itemName] = qw;
			}
			dirty = true;
			lastComplexityLevel = -1;
		}
		if (lastComplexityLevel != Player.instance.level) {
			// On a level change every entry is marked stale so that InitQuestComplexity recomputes
			// it.
			if (!dirty) {
				foreach(ItemQuestWeight curr in weightState.Values) {
					curr.isInit = false;
				}
			}
			foreach(ItemQuestWeight curr in weightState.Values) {
				InitQuestComplexity(curr);
			}
			lastComplexityLevel = Player.instance.level;
		}
		
		if (questType == QuestComplexity.Tutorial || questType == QuestComplexity.Easy) {
			foreach(ItemQuestWeight curr in weightState.Values) {
				float factor = 1f;
				if (ShopTable.isNewBuilding(curr.craftEntity)) {
					factor += Quests.instance.newBuildingBonus;
				} else if (curr.craftType != CraftComplexetyType.None && curr.craftState.PlayerLevel == Player.instance.level) {
					factor += Quests.instance.newRecepieBonus;
				}
				curr.weight = 1 + (int)(1000.0f * factor / curr.craftComplexity);
			}
		} else if (questType == QuestComplexity.Challenge) {
			foreach(ItemQuestWeight curr in weightState.Values) {
				float factor = 1f;
				if (ShopTable.isNewBuilding(curr.craftEntity)) {
					factor += Quests.instance.newBuildingBonus * 1.5f;
				} else if (curr.craftType != CraftComplexetyType.None && curr.craftState.PlayerLevel == Player.instance.level) {
					factor += Quests.instance.newRecepieBonus * 1.5f;
				}
				curr.weight = 1 + (int)(curr.craftComplexity * factor);
			}
		} else {
			foreach(ItemQuestWeight curr in weightState.Values) {
				float factor = 1f;
				if (ShopTable.isNewBuilding(curr.craftEntity)) {
					factor += Quests.instance.newBuildingBonus;
				} else if (curr.craftType != CraftComplexetyType.None && curr.craftState.PlayerLevel == Player.instance.level) {
					factor += Quests.instance.newRecepieBonus;
				}
				curr.weight = 5 + (int)(curr.craftComplexity * factor / 5);
			}
		}
	}

	/// <summary>
	/// Complexity is in minutes. For example, timer 600 plus others 1200 times 0.15 is 780, and
	/// 780/60 gives 13. Fruit is tripled, mining multiplied by 8, and each ingredient's complexity
	/// for its required count is added. Non-craftable items get 175. isInit is set before the
	/// ingredient recursion, so a cycle stops instead of looping.
	/// </summary>
	private static void InitQuestComplexity(ItemQuestWeight item) {
		if (item.isInit) {
			return;
		}
		item.isInit = true;
		if (item.craftType == CraftComplexetyType.None) {
			item.craftComplexity = 175;
			return;
		}
		item.craftComplexity = (int)((item.craftState.timer + item.craftEntityOthers * Quests.instance.buildingSharePenalty)/60);
		
		switch(item.craftState.name) {
		case "fruit":
			item.craftComplexity *= 3;
			break;
		case "mine":
			item.craftComplexity *= 8;
			break;
		}
		item.craftEntityCount = ShopTable.getMaxLines(item.craftEntity);
		foreach(ItemPrice price in item.craftState.requiredItems) {
			if (weightState.ContainsKey(price.typeName) && price.typeName != item.itemName) {
				ItemQuestWeight qw = weightState[price.typeName];
				InitQuestComplexity(qw);
				item.craftComplexity += Quests.ItemCountComplexity(qw, price.count);
			}
		}
	}
	
	/// <summary>
	/// Converts an item count into complexity while allowing for parallel lines. With 5 factory
	/// lines and m 0.9 there are 4.6 effective lines: 10 items cost complexity*2.17, and 3 items
	/// cost complexity*1 because of the floor.
	/// </summary>
	public static float ItemCountComplexity(ItemQuestWeight item, float count) 
	{
		if (item.craftEntityCount < 2) {
			return item.craftComplexity * count;
		}
		float m = 2.0f;
		if (item.craftType == CraftComplexetyType.Factory) {
			m = Quests.instance.multyCraftFactory;
		} else if (item.craftType == CraftComplexetyType.Plant) {
			m = Quests.instance.multyCraftPlant;
		} else if (item.craftType == CraftComplexetyType.Pet) {
			m = Quests.instance.multyCraftPet;
		}
		return item.craftComplexity * Mathf.Max(1.0f, count/(1 + (item.craftEntityCount - 1) * m));
	}
	
	/// <summary>
	/// Reverse direction: count = target / max(1, complexity per effective line), rounded. With
	/// complexity 46 and 4.6 effective lines, a target of 100 gives 10 items.
	/// </summary>
	public static int ItemComplexityCount(ItemQuestWeight item, float complexity) 
	{
		float count = 0.0f;
		if (item.craftEntityCount < 2) {
			count = complexity/item.craftComplexity;
		} else {
			float m = 2.0f;
			if (item.craftType == CraftComplexetyType.Factory) {
				m = Quests.instance.multyCraftFactory;
			} else if (item.craftType == CraftComplexetyType.Plant) {
				m = Quests.instance.multyCraftPlant;
			} else if (item.craftType == CraftComplexetyType.Pet) {
				m = Quests.instance.multyCraftPet;
			}
			count = complexity/Mathf.Max(1.0f, (item.craftComplexity / (1 + (item.craftEntityCount - 1) * m)));
		}
		return Mathf.RoundToInt(count);
	}

	private static void tryFill(List<ItemQuestType> candidates, List<ItemQuestType> itemList, float goal, int qcnt, QuestComplexity checkType) 
	{
		List<ItemQuestType> good = new List<ItemQuestType>();
		// avg is the complexity share per item, which the tier filters below compare against owned
		// stock times complexity.
		float avg = goal/qcnt;
		if (checkType == QuestComplexity.Challenge) {
			avg *= 0.45f;
			foreach(ItemQuestType curr in candidates) {
				ItemQuestWeight qw = weightState[curr.itemName];
				int own = PlayerItems.itemCount(curr.itemName);
				// Challenge keeps items the player holds little of (at most 45% of avg) and that
				// unlocked within the last 5 levels.
				if (own * qw.craftComplexity <= avg && qw.minLevel >= Player.instance.level - 5) {
					good.Add(curr);
				}
			}
		} else if (checkType == QuestComplexity.Easy) {
			foreach(ItemQuestType curr in candidates) {
				ItemQuestWeight qw = weightState[curr.itemName];
				int own = PlayerItems.itemCount(curr.itemName);
				// Easy keeps items whose stock already covers avg, or cheap items whose stock's
				// coin value covers 75% of avg.
				if (own * qw.craftComplexity >= avg ||
				   (own * curr.coinReward >= avg * 0.75f && qw.craftComplexity <= Player.instance.level * 2)) {
					good.Add(curr);
				}
			}
		} else if (checkType == QuestComplexity.Tutorial) {
			foreach(ItemQuestType curr in candidates) {
				ItemQuestWeight qw = weightState[curr.itemName];
				int own = PlayerItems.itemCount(curr.itemName);
				if (own * qw.craftComplexity >= avg) {
					good.Add(curr);
				}
			}
		}
		// Adds up to qcnt weighted picks from the filtered list to any items an earlier pass
		// already chose.
		itemList.AddRange(randomQuestItems(good, qcnt));
		good.RemoveAll(delegate (ItemQuestType i) { return itemList.Contains(i); });

	}
	
	/// <summary>
	/// Refuses orders that are on the way; matching is by reference, and false means refused or not
	/// found.
	/// </summary>
	public static bool delQuest(QuestType pQuest) {
		if (pQuest.onWay) {
			return false;
		}
		for(int i = 0; i < quests.Count; i++) {
			if (pQuest == quests[i]) {
				quests.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Grants every reward item and returns the coin total. It adds a possible car bonus, removes
	/// the order and refills the board (which re-serializes), then raises QuestDoneEvent.
	/// </summary>
	public static int doneQuest(QuestType pQuest, GameObject obj) {
		if (pQuest == null) {
			return 10; // квеста для данного здания нет
		}
		int coins = 0;
		if (pQuest.rewardItems != null) {
			foreach(QuestItem curr in pQuest.rewardItems) {
				if (curr.itemName == "coin") 
				{
					coins += curr.count;
				}
				PlayerItems.AddItem(curr.itemName, curr.count, obj);
			}
		}
		string bonusItem = getBonusItem(EntityTypes.CAR);
		if (!string.IsNullOrEmpty(bonusItem))
		{
			PlayerItems.AddItem(bonusItem, 1, obj, false, false);			
		}
		
		// Must be cleared first, otherwise delQuest refuses the removal.
		pQuest.onWay = false;
		delQuest(pQuest);
		Quests.fillQuests();
		
		QuestDoneEvent(obj);
		
		return coins;
	}
	
	/// <summary>
	/// Replaces the board only when the saved JSON holds entries; otherwise it generates one.
	/// Either way it re-checks completion and initializes the car's active order.
	/// </summary>
	public static void Unserialize() 
	{
		JSONObject json = serializedQuests != string.Empty ? new JSONObject(serializedQuests) : null;
		if (json != null && json.list.Count > 0) 
		{
			quests.Clear();
			foreach(JSONObject qb in json.list) 
			{
				quests.Add(new QuestType(qb));
			}
		}
		else
		{
			Quests.prepareQuests(); // чтоб не показывать пустой щит
		}
		instance.checkQuestsDone();
		GUID.instance.Car.initAwakeQuest();
	}
	
	/// <summary>
	/// Returns the cached JSON, rebuilding it when asked or when the cache is empty; a null list
	/// returns empty without touching the cache.
	/// </summary>
	public static string Serialize(bool rebuild = false) 
	{
		if (rebuild || serializedQuests == string.Empty) 
		{
			JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
			if (quests == null) {
				return string.Empty;
			}
			foreach(QuestType curr in quests) 
			{
				json.Add(curr.serialize());
			}
			serializedQuests = json.print();
		}
		return serializedQuests;
	}
	
	/// <summary>
	/// Returns the first order that is on the way, or null.
	/// </summary>
	public static QuestType getAwakeQuest() {
		foreach(QuestType curr in quests) {
			if (curr.onWay) {
				return curr;
			}
		}
		return null;
	}
}
