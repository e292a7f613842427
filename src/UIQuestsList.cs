/*
 * The on-screen list of active story quests, one item per quest in StoryList.actives. On the
 * player's own farm init rebuilds the items. On a friend's farm it shows the lost panel instead.
 * Start hooks window open and close events: the list is cleared while another window is open and
 * rebuilt once no window is open. A coroutine re-checks every item's progress about ten times a
 * second.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class UIQuestsList : MonoBehaviour
{

    public UIItemsList Items;
    public GameObject LostObject;
    public Text lostLabel;
    public static UIQuestsList Instance;
    /// <summary>
    /// The items built by the latest init; CheckStory, Reset, zeroProgress and playBubble work only
    /// on these.
    /// </summary>
    List<UIQuestsListItem> allUiQuestItems = new List<UIQuestsListItem>();

    public void init()
    {

        Items.Clear(StoryList.actives.Count);
        if (Profile.MyFarm)
        {
            allUiQuestItems = new List<UIQuestsListItem>();
            LostObject.SetActive(false);

            for (int i = 0; i < StoryList.actives.Count; i++)
            {
                var item = (UIQuestsListItem)Items.getElement(i, true);
                item.Init(StoryList.actives[i]);
                allUiQuestItems.Add(item);
            }

        }
        else
        {
            LostObject.SetActive(true);
            Items.Clear(0);
            // On a friend's farm the quest list is replaced by the lost panel.
            Profile.curFriend.clickLost();
        }
    }


    /// <summary>
    /// Rebuilds the list first so the quest's item exists, then plays the bubble on each item
    /// showing that quest.
    /// </summary>
    public void playBubble(StoryQuest quest)
    {
        init();
        if (Profile.MyFarm && StoryList.actives.Contains(quest))
        {
            for (int i = 0; i < allUiQuestItems.Count; i++)
            {
                if (allUiQuestItems[i].quest == quest)
                {
                    allUiQuestItems[i].PlayBubble();

                }
            }
        }
    }

    public void lost(int cnt)
    {
        // A count below one disables all entity clickers.
        if (cnt < 1)
        {
            Entities.disableAllClickers();
        }
        lostLabel.text = cnt.ToString();
    }

    public void zeroProgress()
    {
        for (int i = 0; i < allUiQuestItems.Count; i++)
        {
            if (allUiQuestItems[i].quest != null)
            {
                // Setting prognum to -1 makes the next Check take the current total as its
                // baseline without flagging it as progress.
                allUiQuestItems[i].prognum = -1;
                allUiQuestItems[i].quest.progress = false;
            }
        }
    }

    IEnumerator CheckAll()
    {
        while (true)
        {
            // Waits an extra 0.1 s while the list is hidden, then still runs the check.
            if (!Items.gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(0.1f);
            }
            if (Profile.MyFarm)
            {
                CheckStory();
            }


            yield return new WaitForSeconds(0.1f);
        }
    }

    void CheckStory()
    {
        if (!Profile.MyFarm || !Profile.loaded)
            return;
        foreach (var item in allUiQuestItems)
        {
            item.Check();
        }
    }

    void GUIManager_OnWindowClosed(WindowBase obj = null)
    {
        // Rebuilds only when the last open window has closed.
        if (UIManager.Instance.AnyWindowsOpened())
            return;
        init();

    }

    void GUIManager_OnWindowOpened(WindowBase obj = null)
    {
        // Quest and hint windows leave the list visible, since they work with it. Any other window
        // clears it.
        if (obj is UIQuests || obj is UIQuestHint)
            return;
        Items.Clear(0);
    }

    public void Reset(StoryQuest pQuest)
    {
        foreach (var item in allUiQuestItems)
        {
            item.SetShadow(pQuest);
        }
    }

    /// <summary>
    /// Passing null means enabling rebuilds if no window is open, and disabling always clears.
    /// </summary>
    public void SetActive(bool en)
    {
        if (en)
            GUIManager_OnWindowClosed(null);
        else
            GUIManager_OnWindowOpened(null);
    }

    void Start()
    {
        UIManager.OnWindowOpened += GUIManager_OnWindowOpened;
        UIManager.OnWindowClosed += GUIManager_OnWindowClosed;
        StartCoroutine(CheckAll());
    }

    void Awake()
    {
        Instance = this;
    }
}
