/*
 * A quest window that lists a story quest's requests and rewards. Init opens it only when the
 * tutorial allows, marks the quest as seen and shades the other quest list items. LoadData then
 * fills the lists and checks whether the quest is done. Both buttons simply close the window. If
 * the check found the quest done, OnClose grants the rewards through completeQuest and removes the
 * quest from the active list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIQuests : WindowBase, IPointerClickHandler
{
    public UIItemsList Requests;
    public UIItemsList Rewards;
    public Image face;
    public Text titleText;
    public Text questText;
    public Text rewText;
    public Text butText;
    public Button CloseButton;
    public Button TakeButton;
    public StoryQuest quest;
    /// <summary>
    /// Set by LoadData when the quest is done; OnClose reads it to decide whether to complete the
    /// quest.
    /// </summary>
    public bool completer = false;

    public override void OnOpen()
    {
        Control.Disable();
        CloseButton.onClick.AddListener(delegate { Close(); });
        TakeButton.onClick.AddListener(delegate { Close(); });
        base.OnOpen();
    }

    public override void OnClose()
    {
        if (completer)
        {
            // Reset before completing so the rewards are granted only once per opening.
            completer = false;
            completeQuest();
        }
        Control.Enable();
        CloseButton.onClick.RemoveAllListeners();
        TakeButton.onClick.RemoveAllListeners();
        Rewards.Clear(0);
        Requests.Clear(0);
        // The hint window is tied to this one and is closed along with it.
        UIManager.Instance.GetWindow<UIQuestHint>().Close();
        base.OnClose();
    }

    public void faceInit(string charName)
    {
        face.sprite = Sprites.GetSpriteByName(charName);
    }

    IEnumerator LoadData()
    {
        yield return null;

        // Each request row can re-run Init for this quest to refresh, or open a hint for that
        // request.
        for (int i = 0; i < quest.request.Length; i++)
        {
            ((UIItemITC)Requests.getElement(i, true)).Init(quest.request[i], delegate { Init(quest); }, OpenQuestHint);
            yield return null;
        }

        for (int i = 0; i < quest.reward.Length; i++)
        {
            ((UIItemIC)Rewards.getElement(i, true)).Init(Sprites.GetSpriteByName(quest.reward[i].typeName), quest.reward[i].count);
        }

        yield return null;
        // Decides both the button label and whether closing completes the quest.
        completer = quest.checkDone();
        if (completer)
        {
            butText.text = Language.GetValue("COMPLETE");
        }
        else
        {
            butText.text = Language.GetValue("LVL_CLOSE");
        }
        yield return null;
        rewText.text = Language.GetValue("QREWARD");
        questText.text = Language.GetValue("SQ_" + quest.name.ToUpper());
        titleText.text = Language.Get("questname_base", Language.Get("questname_" + quest.questgiver));
        yield return null;
    }

    void OpenQuestHint(StoryItem request)
    {
        UIManager.Instance.GetWindow<UIQuestHint>().Init(request, delegate { Close(); });
        UIManager.Instance.GetWindow<UIQuestHint>().Open();
    }

    public void Init(StoryQuest quest)
    {
        // Init does nothing unless the tutorial allows opening UI.
        if (!Traning.IsEnabled(EnableAction.UI_OPEN, string.Empty))
            return;
        Open();
        this.quest = quest;
        // Shades every quest list item except the one for this quest.
        UIQuestsList.Instance.Reset(quest);
        quest.seen = true;
        quest.progress = false;
        faceInit(quest.questgiver);
        StartCoroutine(LoadData());
    }

    public void completeQuest()
    {
        if (quest == null || quest.reward == null)
        {
            return;
        }
        for (int j = 0; j < quest.reward.Length; j++)
        {
            if (quest.reward[j] != null)
            {
                PlayerItems.AddItem(quest.reward[j].typeName, quest.reward[j].count, gameObject, false, true);
            }
        }
        // Marks the quest finished and removes it from the active list. Refreshing the face list
        // then drops its list item.
        quest.isComplete = -1;
        StoryList.actives.Remove(quest);

        GUID.instance.facedQList.init();

    }

    /// <summary>
    /// Any click on the window dismisses an open hint.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        UIManager.Instance.GetWindow<UIQuestHint>().Close();
    }
}
