/*
 * Shows one quest requirement row. Init(StoryItem) reads the progress, then shows either an open
 * row with a skip price and skip button, or a completed row with a check mark. In both cases it
 * wires the info button to open the quest hint.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIItemITC : UIItems {
    public Image image;
    public Image check;
    public Text textDescription;
    public Text textCount;
    public Text PriceText;
    public Button skip;
    [SerializeField] private Button infoButton;

    public void Init(StoryItem request, Action refreshWindow, Action<StoryItem> openQuestHint) {
        // Old listeners are removed so that repeated Init calls on the same row don't stack click
        // handlers.
        skip.onClick.RemoveAllListeners();
        infoButton.onClick.RemoveAllListeners();

        int haveCount = request.checkProgress();
        var totalCount = haveCount + "/" + request.count;

        // The row is open only when progress is between 0 and count - 1. For example, 3/5 is open,
        // while 5/5 or any negative progress falls to the completed view.
        if (haveCount >= 0 && haveCount < request.count) {
            Init(
                Sprites.GetSpriteByName(request.getIcon()),
                StoryList.instance.getQuestText(request),
                totalCount
            );
            PriceText.text = request.completePrice().ToString();

            // Skip tries a forced completion. On failure it opens the bank for rubies, and on
            // success it runs the refresh callback.
            skip.onClick.AddListener(() => {
                if (!request.forceComplete()) {//не нашли предмет или не смогли  бесплатно закрыть
                    GUID.instance.ShowBank("ruby", true, "Skip quest");
                } else {//все ОК
                    refreshWindow.Execute();
                }
            });

        } else {//completed
            InitDone(
                Sprites.GetSpriteByName(request.getIcon()),
                StoryList.instance.getQuestText(request),
                totalCount
            );
        }

        infoButton.onClick.AddListener(() => {
            openQuestHint(request);
        });
    }

    public void Init(Sprite sprite, string description, string count) {
        image.sprite = sprite;
        textDescription.text = description;
        textCount.enabled = true;
        textCount.text = count;
        check.enabled = false;
        skip.gameObject.SetActive(true);
    }

    public void InitDone(Sprite sprite, string description, string count) {
        textCount.enabled = true;
        textCount.text = count;
        image.sprite = sprite;
        textDescription.text = description;
        check.enabled = true;
        skip.gameObject.SetActive(false);
    }
}
