/*
 * Tourist visitor that asks for one randomly chosen item and pays coins when the player hands it
 * over. GenerateNewTask fills each Wish state with a request and a reward. Later, execQuest checks
 * the player's stock, takes the items, pays out and hands the tourist to the wharf. Arrivals and
 * cancels are reported to EntityWharf, which decides the tourist's next step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EntityTourist : EntityMOBBase
{
    /// <summary>
    /// Static, so one subscription hears completions from every tourist; execQuest invokes it with
    /// the paying tourist's game object.
    /// </summary>
    static Mimenia.SDK.Achievements.QuestDoneHandler questDoneHandler;
    public static event Mimenia.SDK.Achievements.QuestDoneHandler QuestDoneEvent
    {
        add
        {
            questDoneHandler += value;
        }
        remove
        {
            questDoneHandler -= value;
        }
    }
    /// <summary>
    /// With firstStart true, nothing is checked or paid and true is returned. Otherwise the steps
    /// run in order: refuse unless the state is Wish, open the last-seed window if the request
    /// would use up a plantable item, open the shortage window, then take the items and pay. Every
    /// false return leaves the stock untouched.
    /// </summary>
    public override bool execQuest(bool firstStart)
    {
        if (!firstStart)
        {
            if (currentState == null || currentState.plaintState != StatePlain.Wish) return false;
            var missingItems = PlayerEntities.checkSeeds(currentState.requiredItems);
            if (missingItems != null)
            {
                UIManager.Instance.GetWindow<UILastSeed>().init(missingItems, this, string.Empty);
                return false;
            }

            foreach (var q in currentState.requiredItems)
            {
                if (PlayerItems.itemCount(q.typeName) < q.count)
                {
                    // The callback retries with the same arguments once the player has dealt with
                    // the shortage.
                    UIManager.Instance.GetWindow<UINeedResources>().MainInit(currentState.requiredItems, () => { execQuest(firstStart); }, null, true, "NAWINDOW", UINeedResources.TextTag(this), "NAWBUTTON");
                    return false;
                }
            }

            foreach (var q in currentState.requiredItems)
            {
                PlayerItems.RemoveItem(q.typeName, q.count, gameObject, "sendMob");
            }

            int coins = 0;

            // Only coin drops are paid here, at maxCount; GenerateNewTask makes minCount equal to
            // it, so the amount is fixed.
            foreach (EntityDropItem q in currentState.dropItems)
            {
                if (q.itemType == "coin")
                {
                    coins += q.maxCount;
                }
            }
            PlayerItems.AddItem("coin", coins, gameObject, false, false);
            SmileVisible();
            questDoneHandler(gameObject);

            EntityWharf.instance.MakeTask(this);
        }
        return true;
    }

    public void GenerateNewTask()
    {
        calcCanAsk();
        if (canAsk.Count > 0)
        {
            foreach (EntityStateType t in states)
            {
                if (t.plaintState == StatePlain.Wish)
                {
                    // Removing the pick below keeps a second Wish state from asking for the same
                    // item. The count is 4 to 6 because the integer upper bound is exclusive.
                    int pick = UnityEngine.Random.Range(0, canAsk.Count);
                    t.requiredItems = new ItemPrice[1];
                    t.requiredItems[0] = new ItemPrice(canAsk[pick], UnityEngine.Random.Range(4, 7));

                    canAsk.Remove(canAsk[pick]);

                    t.dropItems = new EntityDropItem[2];
                    t.dropItems[0] = new EntityDropItem("coin");
                    t.dropItems[0].chance = 100;
                    // The reward is 80 to 89 percent of the items' value, plus one. Multiplying
                    // before dividing keeps integer division from truncating the percentage: 85 ×
                    // 5 items × price 10 / 100 + 1 = 43 coins.
                    t.dropItems[0].minCount = UnityEngine.Random.Range(80, 90) * t.requiredItems[0].count * QuestTable.ItemPrice(t.requiredItems[0].typeName, false) / 100 + 1;
                    t.dropItems[0].maxCount = t.dropItems[0].minCount;
                    t.dropItems[1] = new EntityDropItem("experience");
                    t.dropItems[1].chance = 70;
                    t.dropItems[1].minCount = 1;
                    t.dropItems[1].maxCount = 2;
                }
            }
        }
    }

    public override void WayDone()
    {
        if (currentState.AutoChangeType == changeViewType.MOVINGBACK)
        {
            EntityWharf.MobStateChanged(this);
        }
        else if (currentState.AutoChangeType == changeViewType.RANDOM)
        {
            currentSituation = null;
            ChangeViewState(AnimationSituation.NONE);
            switchIconsOn(3);
        }
        else
        {
            execQuest(true);
            EntityWharf.MobStateChanged(this);
            switchIconsOn(3);
            path.WalkRandom(true);
        }
    }
    public override void OnClick()
    {
        if (ActionState() == ChooseActionState.IDLE)
        {
            ShowMenu();
        }
    }

    public override void ShowMenu()
    {
        GUID.instance.showMobQuest(this);
        IsoCameraMove.SetTarget(transform.position);
    }

    public override void CancelQuest()
    {
        EntityWharf.MobStateChanged(this);
    }
}
