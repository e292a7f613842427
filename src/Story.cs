/*
 * Holds the story quest definitions and the singleton list that offers, tracks and saves them. A
 * coroutine checks every two seconds, stages one eligible quest as pendingQuest and shows the
 * parrot, and activatePending then moves that quest into the shared actives list. Handlers
 * attached to static events raise item progress, but only for active quests. serialize and
 * unSerialize store completion, seen flags and progress as JSON keyed by each quest's position in
 * the dictionary. No quest is offered until unSerialize has run, since it sets init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class StoryQuest
{
	public string name;
	/// <summary>
	/// 0 means unfinished, checkDone latches 1, and negative values remove the quest from
	/// checkActive and unblock its children.
	/// </summary>
	public int isComplete;
	[Sprite]
	public string questgiver;
	public StoryQuestType myType;
	public StoryQuestPriority priority;
	public StoryItem[] request;
	public ItemPrice[] reward;
	public int level;
	[Quest]
	public string[] parents;

	[HideInInspector]
	public bool seen;
	[HideInInspector]
	public bool progress;

	/// <summary>
	/// Done outranks unseen, and the call can latch isComplete through checkDone.
	/// </summary>
	public int getState ()
	{
		if (checkDone ()) {
			return 3;
		} else if (!this.seen) {
			return 2;
		} else if (this.progress) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Completion is latched: once every item reports done, isComplete stays 1 even if the items
	/// later fall back. An empty request array counts as done.
	/// </summary>
	public bool checkDone ()
	{
		if (!Profile.MyFarm)
			return false;

		if (isComplete != 0)
			return true;
		foreach (StoryItem qItem in this.request) {
			if (!qItem.checkDone ()) {
				return false;
			}
		}
		isComplete = 1;
		return true;
	}

	/// <summary>
	/// A quest with isComplete 1 still passes, since only negative values exclude it. Each listed
	/// parent blocks until its isComplete is negative, and parent names missing from Quests are
	/// ignored.
	/// </summary>
	public bool checkActive ()
	{
		if (isComplete < 0)
			return false;
		if (Player.instance.level < level)
			return false;
		for (int i = 0; i < this.parents.Length; i++) {
			if (StoryList.instance.Quests.ContainsKey (this.parents [i]) && StoryList.instance.Quests [this.parents [i]].isComplete >= 0
			    ) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Without a farm each item adds -1, so two items give -2.
	/// </summary>
	public int totalProgress ()
	{
		int result = 0;
		foreach (StoryItem qItem in this.request) {
			result += qItem.checkProgress ();
		}
		return result;
	}
}

public class StoryList : MonoBehaviour
{
	/// <summary>
	/// Wildcard item name: the handlers then accept any item or state on the matching target.
	/// </summary>
	public const string anyTag = "[any]";
	/// <summary>
	/// Hard cap on active quests; default-priority offers already stop at two.
	/// </summary>
	public const int maxCount = 3;
	public List<QuestTextKey> defaultKeys;
	public List<QuestTextKey> specialKeys;
	public List<QuestTextKey> anyKeys;
	public List<StoryQuest> ActualList;
	public Dictionary<string, StoryQuest> Quests;
	public string errorKey = "quest_default";
    /// <summary>
    /// Cached JSON that serialize returns until rebuild is set or a refresh is forced.
    /// </summary>
    public static string serializedData = string.Empty;
	public static bool rebuild = true;
	/// <summary>
	/// Static and shared; only quests listed here receive progress from the handlers.
	/// </summary>
	public static List<StoryQuest> actives = new List<StoryQuest>();
	public static bool init = false;
	public static StoryQuest pendingQuest = null;

	public static StoryList instance {
		get;
		private set;
	}

	void Awake ()
	{
		instance = this;

		this.Quests = new Dictionary<string, StoryQuest> ();

		// A duplicate name makes Add throw; the error is logged and the first quest with that name
		// is kept.
		for (int i = 0; i < this.ActualList.Count; i++)
			try {
				this.Quests.Add (this.ActualList [i].name, this.ActualList [i]);
			} catch {
				Debug.LogError ("Quest err " + this.ActualList [i].ToString ());
			}

		// Removing before adding means each handler is attached at most once for this instance.
		EntityBase.SpeedUpEvent -= speedUp;
		EntityBase.SpeedUpEvent += speedUp;
		EntityBase.NewStateEvent -= jobAssigned;
		EntityBase.NewStateEvent += jobAssigned;
        PlayerItems.ItemUpdatedExtendedEvent -= itemChanged;
        PlayerItems.ItemUpdatedExtendedEvent += itemChanged;
        Entities.ItemDeletedEvent -= entityDestroyed;
        Entities.ItemDeletedEvent += entityDestroyed;
	}

	private IEnumerator Start ()
	{
		while (true) {		
			yield return new WaitForSeconds (2f);

			// Offers pause until saved data is loaded, and also while Traning.Active is set, the
			// cap is reached, an offer is waiting or a window is open.
			if (!init || !Profile.MyFarm || Traning.Active || actives.Count >= maxCount || pendingQuest != null || Control.instance.anyWindowOpened ())
				continue;

			// Quests are compared by the icon of their first request item, so a quest whose icon
			// matches an active one is not offered; every quest needs at least one request item.
			List<string> activeIcons = new List<string> ();

		    foreach (StoryQuest quest in actives)
			{
		        activeIcons.Add (quest.request [0].getIcon ());
		    }

		    bool skip = false;
			// Major quests are tried first. Offering one sets skip, so no default quest is offered
			// in the same pass, and the loop waits five more seconds before the next check.
			foreach (StoryQuest quest in ActualList.FindAll (delegate(StoryQuest q) {return q.priority == StoryQuestPriority.Major && q.level <= Player.instance.level;}))
		    {
		        if (!quest.checkActive () || activeIcons.Contains (quest.request [0].getIcon ()))
		            continue;

		        //add quest - it's major, but show soft parrot
		        pendingQuest = quest;
		        UIQuestsNotification.Instance.ShowParrot ();
		        yield return new WaitForSeconds (5f);
		        skip = true;
		        break;
            }

            // Default quests are offered only below two active quests; with two active, only a
            // major quest can be offered.
            if (skip || actives.Count >= 2 || !Profile.MyFarm)
				continue;

		    foreach (StoryQuest quest in ActualList.FindAll (delegate(StoryQuest q) {return q.priority == StoryQuestPriority.DEFAULT && q.level <= Player.instance.level;}))
		    {
		        if (!quest.checkActive () || activeIcons.Contains (quest.request [0].getIcon ()))
		            continue;

		        //add quest		            
		        pendingQuest = quest;
		        UIQuestsNotification.Instance.ShowParrot ();
		        yield return new WaitForSeconds (5f);
		        break;
            }
        }
	}

	public void activatePending ()
	{
		if (pendingQuest == null)
			return;

		if (!actives.Contains (pendingQuest))
			actives.Add (pendingQuest);

		// Marks the cached save data stale so the next serialize includes the new active quest.
		rebuild = true;

		Traning.PlayCatScene (pendingQuest);

		pendingQuest = null;
	}

	/// <summary>
	/// Lookup falls through in order: wildcard keys listing the target, wildcard keys with an empty
	/// usage list, special keys listing the name or target, default keys by type, then errorKey.
	/// The first key in list order wins, and count is the only format argument.
	/// </summary>
	public string getQuestText (StoryItem qItem)
	{
		List<QuestTextKey> keys;

		if (qItem.name == anyTag) {
			keys = this.anyKeys.FindAll (delegate(QuestTextKey k) {
				return k.type == qItem.type && k.usageList.Contains (qItem.target);
			});

			if (keys.Count > 0) {
				QuestTextKey key = keys [0];
				return (Language.Get (key.name, new string[]{ qItem.count.ToString () }));
			}

			keys = this.anyKeys.FindAll (delegate(QuestTextKey k) {
				return k.type == qItem.type && k.usageList.Count == 0;
			});

			if (keys.Count > 0) {
				QuestTextKey key = keys [0];
				return (Language.Get (key.name, new string[]{ qItem.count.ToString () }));
			}
		}

		keys = this.specialKeys.FindAll (delegate(QuestTextKey k) {
			return k.type == qItem.type && (k.usageList.Contains (qItem.name) || k.usageList.Contains (qItem.target));
		});

		if (keys.Count > 0) {
			QuestTextKey key = keys [0];
			return (Language.Get (key.name, new string[]{ qItem.count.ToString () }));
		}

		keys = this.defaultKeys.FindAll (delegate(QuestTextKey k) {
			return k.type == qItem.type;
		});

		if (keys.Count > 0) {
			return (Language.Get (keys [0].name, new string[]{ qItem.count.ToString () }));
		}

		return (Language.Get (errorKey, new string[]{ qItem.count.ToString () }));
	}

    /***
	 * Custom Serializer/Deserializer begin here
	 **/
    public static string serialize (bool now)
	{
		// The cached string is reused unless it is empty, rebuild is set or now forces a refresh.
		if (StoryList.serializedData == null || StoryList.serializedData == string.Empty || StoryList.rebuild || now) {
			StoryList.rebuild = false;

			int i = 0;
			JSONObject result = new JSONObject (JSONObject.Type.OBJECT);

		    // Keys use the quest's position i. "i" holds a nonzero isComplete, "ia" holds 0 if
		    // seen and 1 if not, and "ipg" holds positive progress of request g. For example,
		    // active, seen quest 2 with progress 4 on item 1 gives {"2a":0,"2p1":4}.
		    foreach (StoryQuest storyQuest in StoryList.instance.Quests.Values)
		    {
		        if (storyQuest.isComplete != 0)
		            result.AddField (i.ToString (), storyQuest.isComplete);
		        if (actives.Contains (storyQuest))
		        {
		            result.AddField (i.ToString () + "a", (storyQuest.seen ? 0 : 1));
		            for (int g = 0; g < storyQuest.request.Length; g++)
		            {
		                if (storyQuest.request [g].progress > 0)
		                    result.AddField (i.ToString () + "p" + g.ToString (), storyQuest.request [g].progress);
		            }
		        }
		        i++;
		    }
            
            StoryList.serializedData = result.print();
		}

		return StoryList.serializedData;		
	}

	public static void unSerialize ()
	{
        // With no saved data the current state is kept, but init is still set so offers can start.
        if (StoryList.serializedData != string.Empty)
		{
            // Active quests, the pending offer and per-item progress are rebuilt. isComplete is
            // overwritten only where a key exists, so quests absent from the data keep their
            // current value.
            StoryList.actives.Clear ();
			int i = 0;
            JSONObject data = new JSONObject (StoryList.serializedData);
			StoryList.pendingQuest = null;

		    // Positions must line up with serialize, so loading needs the same quests enumerating
		    // in the same order.
		    foreach (StoryQuest storyQuest in StoryList.instance.Quests.Values)
		    {
		        if (data.HasField(i.ToString()))
		            storyQuest.isComplete = (int) data.GetField(i.ToString()).n;
		        if (data.HasField(i.ToString() + "a"))
		        {
		            StoryList.actives.Add(storyQuest);
		            storyQuest.seen = data.GetField(i.ToString() + "a").n == 0;
                    for (int g = 0; g < storyQuest.request.Length; g++)
		            {
		                if (data.HasField(i.ToString() + "p" + g.ToString()))
		                    storyQuest.request[g].progress = (int) data.GetField(i.ToString() + "p" + g.ToString()).n;
		                else
                            storyQuest.request [g].progress = 0;
		            }
                }
                i++;    
            }        
        }
		StoryList.init = true;
	}

	/// <summary>
	/// Each speed-up adds one to SPEEDUP items that target that entity's name and name the item
	/// used or the wildcard.
	/// </summary>
	private void speedUp (string pItemName, EntityBase pEntity)
	{
		foreach (StoryQuest storyQuest in StoryList.actives) {
			foreach (StoryItem storyItem in storyQuest.request) {

				if (storyItem.type == StoryQuestType.SPEEDUP && storyItem.target == pEntity.name) {
					if (storyItem.name == pItemName || storyItem.name == StoryList.anyTag) {
						storyItem.progress++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each new state adds one to STATE items that target that entity and name the state or the
	/// wildcard.
	/// </summary>
	private void jobAssigned (string pStateName, EntityBase pEntity)
	{
		foreach (StoryQuest storyQuest in StoryList.actives) {
			foreach (StoryItem storyItem in storyQuest.request) {
				if (storyItem.type == StoryQuestType.STATE && storyItem.target == pEntity.name) {
					if (storyItem.name == pStateName || storyItem.name == StoryList.anyTag) {
						storyItem.progress++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only gains count, and the full amount is added, so gaining 5 of an item adds 5. A wildcard
	/// GETITEM item matches the source GameObject by name instead.
	/// </summary>
	private void itemChanged (string itemName, int count, GameObject _gameObject)
	{
		if (count > 0) {
			foreach (StoryQuest storyQuest in StoryList.actives) {
				foreach (StoryItem storyItem in storyQuest.request) {
					if (storyItem.type == StoryQuestType.GETITEM) {
						if (storyItem.name == itemName || (storyItem.name == StoryList.anyTag && storyItem.target == _gameObject.name)) {
							storyItem.progress += count;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The deleted name is lowered before the prefix test, so "Rock_3" counts toward an item named
	/// "rock" but not one named "Rock".
	/// </summary>
	private void entityDestroyed (string itemName)
	{
		foreach (StoryQuest storyQuest in StoryList.actives) {
			foreach (StoryItem storyItem in storyQuest.request) {
				if (storyItem.type == StoryQuestType.DESTROY) {
					if (itemName.ToLower ().StartsWith (storyItem.name)) {
						storyItem.progress ++;
					}
				}
			}
		}
	}
}
