/*
 * Drives a visiting mob's item-request quest. When the mob reaches its trade point, WayDone calls
 * execQuest(true), which fills every EMPTY state with one random requested item from canAsk and a
 * fixed coin and experience reward. A later execQuest(false), which the need-resources window can
 * retry, checks seeds and stock, takes the items, and pays the reward plus any bonus item. It then
 * raises QuestDoneEvent and reports the mob to FarmMobs. A click opens the quest view only while
 * ActionState reports EMPTY.
 */
using System.Collections.Generic;
using Mimenia.SDK.Achievements;
using UnityEngine;

public class EntityMOB : EntityMOBBase {

    public static event QuestDoneHandler QuestDoneEvent;

    /// <summary>
    /// canAsk is rebuilt only when empty, and each pick is removed from it, so states filled in one
    /// pass ask for different items; if nothing can be asked, the mob is deactivated.
    /// </summary>
    private void GenerateNextQuest()
    {
        if (canAsk == null || canAsk.Count < 1) calcCanAsk();
        if (canAsk != null && canAsk.Count > 0) {
            foreach (EntityStateType state in states) {
                if (state.plaintState != PlaintState.EMPTY || canAsk.Count <= 0) continue;
                int pick = UnityEngine.Random.Range(0, canAsk.Count);
                state.requiredItems = new ItemPrice[1];
                // Asks for 1 to 3 of the picked item, because the int overload of Random.Range
                // excludes its upper bound.
                state.requiredItems[0] = new ItemPrice(canAsk[pick], UnityEngine.Random.Range(1, 4));
                canAsk.Remove(canAsk[pick]);

                state.dropItems = new EntityDropItem[2];
                state.dropItems[0] = new EntityDropItem("coin");
                state.dropItems[0].chance = 100;
                // Coin reward is 80–89% of the items' table price, plus one. For example, roll 85,
                // count 2 and price 10 give 85*2*10/100+1 = 18, with integer division truncating
                // before the +1.
                state.dropItems[0].minCount = UnityEngine.Random.Range(80, 90) * state.requiredItems[0].count * QuestTable.ItemPrice(state.requiredItems[0].typeName) / 100 + 1;
                state.dropItems[0].maxCount = state.dropItems[0].minCount;
                state.dropItems[1] = new EntityDropItem("experience");
                state.dropItems[1].chance = 100;
                // Experience grows by one every five player levels; for example, level 12 gives 3
                // + 2 = 5. minCount equals maxCount, so both rewards are fixed.
                state.dropItems[1].minCount = 3 + Player.instance.level / 5;
                state.dropItems[1].maxCount = state.dropItems[1].minCount;
            }
        }else gameObject.SetActive(false);
    }
    public override bool execQuest(bool firstStart) {

        if (!firstStart)
        {
            // Only a state that is still EMPTY, with its quest open, can be completed; anything
            // else returns false without side effects.
            if (currentState == null || currentState.plaintState != PlaintState.EMPTY) return false;
            // A non-null result stops completion and hands the missing list to the UILastSeed
            // window.
            List<string> missingItems = PlayerEntities.checkSeeds(currentState.requiredItems);
            if(missingItems != null) {
                UIManager.Instance.GetWindow<UILastSeed>().init(missingItems, this);
                return false;
            }
            foreach (ItemPrice itemPrice in currentState.requiredItems) {
                if (PlayerItems.itemCount(itemPrice.typeName) < itemPrice.count) {
                    var window = UIManager.Instance.GetWindow<UINeedResources>();
                    var text = UINeedResources.TextTag(this);
                    // The retry callback re-runs this same completion path with firstStart false.
                    window.MainInit(currentState.requiredItems, () => { execQuest(firstStart); }, null, true, "NAWINDOW", text, "NAWBUTTON");
                    return false;
                }
            }
            // Items are removed only after every count has passed, so a shortfall never takes part
            // of the payment.
            foreach (ItemPrice itemPrice in currentState.requiredItems) {
                PlayerItems.RemoveItem(itemPrice.typeName, itemPrice.count, gameObject, "sendMob");
            }
            if (path) {
                path.Stop();
            }
            int coins = 0;
            int experience = 0;
            // Rewards are summed from maxCount, which GenerateNextQuest set equal to minCount.
            foreach (EntityDropItem dropItem in currentState.dropItems) {
                if (dropItem.itemType == "coin")
                    coins += dropItem.maxCount;
                else if (dropItem.itemType == "experience")
                    experience += dropItem.maxCount;
            }
            PlayerItems.AddItem("coin", coins, gameObject, false);
            PlayerItems.AddItem("experience", experience, gameObject, false);
            SmileVisible();

            string item = Quests.getBonusItem(EntityTypes.MOB);
            if(!string.IsNullOrEmpty(item))
                PlayerItems.AddItem(item, 1, gameObject, false);
            
            QuestDoneEvent(gameObject); //achieve Story progress

            // Reports completion with true; WayDone and CancelQuest report to FarmMobs without
            // that flag.
            FarmMobs.MobStateChanged(this, true);
        }
        else
        {
            GenerateNextQuest();
        }
        return true;
    }

    public override void WayDone()
    {
        // On the way back, arrival only reports the state change.
        if (currentState.AutoChangeType == changeViewType.MOVINGBACK) {
            FarmMobs.MobStateChanged(this);
            return;
        }
        // A RANDOM state just restarts its default animation and shows the icons, without starting
        // a quest.
        if (currentState.AutoChangeType == changeViewType.RANDOM) {
            currentSituation = null;
            ChangeViewState(AnimationSituation.NONE);
            switchIconsOn(3);
            return;
        }
        if (SoundControl.instance.enableSounds) {
            // Play 
            SoundControl.instance.PlaySound(soundName);
        }
        // Arriving at the trade point generates the quest, advances the tutorial and then starts
        // random wandering.
        execQuest(true);
        Traning.changeState(EnableAction.MOB_COME);
        FarmMobs.MobStateChanged(this);
        switchIconsOn(3);
        path.WalkRandom(true);
    }

    public override void OnClick()
    {
        // During the tutorial a click also counts as arrival, then continues to the checks below.
        if (Traning.Active)
        {
            WayDone();
        }

        // A tutorial cut-scene for this mob takes priority and opens the current tutorial quest.
        if (Traning.CatSceneActive(this))
        {
            UIManager.Instance.GetWindow<UIQuests>().Init(Traning.CurrentQuest);
            return;
        }

        if (ActionState() == PlaintState.EMPTY)
        {
            ShowMenu();
        }
    }

    public override void ShowMenu()
    {
        GUID.instance.showMobQuest(this);
        IsoCameraMove.SetTarget(transform.position);
    }
    public override void CancelQuest() {
        FarmMobs.MobStateChanged(this);
    }
}
