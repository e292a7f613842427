/*
 * Schedules the farm's visiting mobs, keeping at most two walking to or waiting at the trade
 * point. Each MobItem pairs a configured name with a lazily created mob and its MobState. regener
 * activates mobs and sends them out, and MobStateChanged moves one mob through Forward, Wait, Back
 * and Home and then reschedules. Serialize writes the states by name, and the cat-scene helpers
 * pause a mob for a scripted moment and resume its walk afterward. Every static member goes
 * through the instance set in Awake.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MobItem
{
    /// <summary>
    /// Matched against mob object names, which Mobs.getMob sets to this same string.
    /// </summary>
    public string name;
    public int minLevel = 0;
    public EntityMOBBase mob;
    public MobState state;
}

public class FarmMobs : MonoBehaviour
{
    public MobItem[] mobs;

    /// <summary>
    /// Assigned in Awake; every static method needs it set.
    /// </summary>
    static FarmMobs instance;
    /// <summary>
    /// Path point where the teacher is placed before walking to the trade point.
    /// </summary>
    string TraningPoint = "brige2";
    void Awake()
    {
        instance = this;
    }

    public static void ReGenerate(bool force = false)
    {
        instance.StartCoroutine(regener(force));
    }

    /// <summary>
    /// Counts mobs in the two states that occupy a visitor slot; Back and Home mobs leave their
    /// slot free.
    /// </summary>
    static int GetActiveMobsCount()
    {
        int cnt = 0;
        foreach (MobItem item in instance.mobs)
        {
            if (item.mob != null)
            {
                if (item.state == MobState.Forward || item.state == MobState.Wait)
                {
                    cnt++;
                }
            }
        }
        return cnt;
    }

    static IEnumerator regener(bool force = false)
    {
        // Waiting a frame first means callers in the current frame still see the old state.
        yield return null;

        // On someone else's farm, or during training unless forced, no visitors are sent.
        if (Profile.MyFarm && (!Traning.Active || force))
        {
            foreach (MobItem item in instance.mobs)
            {
                if (item.mob != null)
                {
                    if (item.state == MobState.Forward || item.state == MobState.Wait)
                    {
                        // Mobs already out may have been hidden by an earlier pass, so they are
                        // shown again.
                        if (!item.mob.gameObject.activeSelf)
                        {
                            item.mob.gameObject.SetActive(true);
                        }
                    }
                }
            }
            foreach (MobItem item in instance.mobs)
            {
                // The limit is checked per item, so with one mob already out only the next Idle or
                // Home item is sent. The one-second wait after each item spaces the arrivals.
                if (GetActiveMobsCount() < 2)
                {
                    if (item.state == MobState.Idle || item.state == MobState.Home)
                    {
                        if (item.mob == null)
                        {
                            item.mob = (EntityMOB)Mobs.getMob(item.name);
                        }
                        yield return null;
                        if (item.mob != null)
                        {
                            item.mob.gameObject.SetActive(true);
                            item.state = MobState.Forward;
                            item.mob.path.pather = Sections.instance.mobWays;
                            item.mob.path.Walk(item.mob.path.tradePoint);
                            item.mob.ChangeState("start");
                        }
                    }
                }
                yield return new WaitForSeconds(1f);
            }
        }
        else
        {
            // Mobs are hidden only outside training, so a training session keeps its mobs visible.
            if (!Traning.Active)
            {
                foreach (MobItem item in instance.mobs)
                {
                    if (item.mob != null) item.mob.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Advances every item whose name matches pMob: Forward becomes Wait, Wait becomes Back and
    /// heads home, and Back becomes Home and wanders; Idle and Home are left alone. joy forces Wait
    /// first so the switch takes the Back branch with the joy scene. The method ends with
    /// ReGenerate, so a slot freed by going Back is refilled.
    /// </summary>
    public static void MobStateChanged(EntityMOBBase pMob, bool joy = false)
    {
        foreach (MobItem item in instance.mobs)
        {
            if (item.name == pMob.name)
            {
                if (joy && item.state != MobState.Wait)
                {
                    item.state = MobState.Wait;
                }
                switch (item.state)
                {
                    case MobState.Forward:
                        item.state = MobState.Wait;
                        item.mob.ChangeState("wait");
                        break;
                    case MobState.Back:
                        item.state = MobState.Home;
                        SetMobForWalk(item.mob);
                        break;
                    case MobState.Wait:
                        item.state = MobState.Back;
                        if (joy)
                        {
                            instance.StartCoroutine(instance.HappyMobScene(item.mob));
                        }
                        else
                        {
                            item.mob.ChangeState("back");
                            item.mob.path.Walk(item.mob.path.homePoint);
                        }
                        break;
                }
            }
        }
        ReGenerate();
    }

    public static void SetMobForWalk(EntityMOBBase mob)
    {
        mob.gameObject.SetActive(true);
        mob.ChangeState("home");
        mob.path.WalkRandom(true);
    }

    /// <summary>
    /// The joy animation plays for three seconds only when the mob has a view named joy; either way
    /// the mob then walks home.
    /// </summary>
    IEnumerator HappyMobScene(EntityMOBBase mob)
    {
        PercentView sView = mob.GetPercentViewByName("joy");
        if (sView != null)
        {
            mob.ChangeState("joy");
            yield return new WaitForSeconds(3);
        }
        mob.ChangeState("back");
        mob.path.Walk(mob.path.homePoint);
    }

    /// <summary>
    /// Creates and sends the teacher only the first time; later calls return the existing mob in
    /// whatever state it is. Returns null when no item is named teacher.
    /// </summary>
    public static EntityMOBBase GetMobForTraning()
    {
        foreach (MobItem item in instance.mobs)
        {
            if (item.name == "teacher")
            {
                if (item.mob == null)
                {
                    item.mob = (EntityMOB)Mobs.getMob(item.name);
                    item.mob.gameObject.SetActive(true);
                    item.state = MobState.Forward;
                    item.mob.path.pather = Sections.instance.mobWays;
                    item.mob.path.JumpToPoint(instance.TraningPoint, false);
                    item.mob.path.Walk(item.mob.path.tradePoint);
                    item.mob.ChangeState("start");
                }
                return item.mob;
            }
        }
        return null;
    }

    /// <summary>
    /// The visitors' states by name, as numbers (the profile's "mobs" text).
    /// </summary>
    public static string Serialize()
    {
        JSONObject result = new JSONObject(JSONObject.Type.OBJECT);
        foreach (MobItem item in instance.mobs)
        {
            // The byte cast stores the state enum's underlying number, one field per item in array
            // order.
            result.AddField(item.name, (byte)item.state);
        }
        return result.print();
    }

    /// <summary>
    /// Plain storage: the setter keeps the text as given and nothing here parses it.
    /// </summary>
    static string _serialized = string.Empty;
    public static string Serialized
    {
        get
        {
            return _serialized;
        }
        set
        {
            _serialized = value;
        }
    }

    #region Cat scene
    /// <summary>
    /// Timed sequence of hail, request icon and bubble, 2.5 seconds in all, after which control
    /// returns to training. The quest needs at least one request.
    /// </summary>
    IEnumerator CatScene(StoryQuest currentQuest, EntityMOBBase mob)
    {
        mob.playAnimation(mob.GetPercentViewByName("hail"), 0f, false);
        yield return new WaitForSeconds(0.5f);
        mob.ShowQuestitem(currentQuest.request[0].getIcon());
        yield return new WaitForSeconds(0.5f);
        GUID.instance.facedQList.playBubble(currentQuest);
        yield return new WaitForSeconds(1.5f);
        Traning.EndCatScene();
    }

    public static void PlayCatScene(StoryQuest currentQuest, EntityMOBBase mob)
    {
        instance.StartCoroutine(instance.CatScene(currentQuest, mob));
    }

    /// <summary>
    /// A mob created here starts at its home point, stopped; an existing one is only stopped. An
    /// unknown name falls back to the item named fermer.
    /// </summary>
    public static EntityMOBBase GetMobForCatScene(string mobName)
    {
        foreach (MobItem item in instance.mobs)
        {
            if (item.name.Equals(mobName))
            {
                if (item.mob == null)
                {
                    item.mob = (EntityMOB)Mobs.getMob(item.name);
                    item.mob.gameObject.SetActive(true);
                    item.mob.path.pather = Sections.instance.mobWays;
                    item.mob.path.JumpToPoint(item.mob.path.homePoint, false);
                    item.mob.ChangeState("home");
                    item.mob.path.Stop(false, false);
                }
                else
                {
                    item.mob.path.Stop(false, false);
                }
                return item.mob;
            }
        }
        return GetMobForCatScene("fermer");
    }

    public static void MobForEndCatScene(EntityMOBBase currentMob)
    {
        if (currentMob == null) return;
        foreach (MobItem item in instance.mobs)
        {
            if (item != null && item.mob != null && item.mob.Equals(currentMob))
            {
                // The mob resumes facing the first view of its current situation, or moveLeft when
                // there is none.
                string dir = item.mob.currentSituation != null && item.mob.currentSituation.views.Length > 0 ? item.mob.currentSituation.views[0].name : "moveLeft";
                item.mob.playAnimation(item.mob.GetPercentViewByName(dir), 0f, false);
                item.mob.switchIconsOff();
                // The destination follows the stored state: Forward returns to the trade point,
                // Back heads home, and anything else wanders.
                if (item.state == MobState.Forward)
                {
                    item.mob.path.Walk(currentMob.path.tradePoint);
                }
                else if (item.state == MobState.Back)
                {
                    item.mob.path.Walk(currentMob.path.homePoint);
                }
                else
                {
                    item.mob.path.WalkRandom(true);
                }
            }
        }
    }
    #endregion
}
