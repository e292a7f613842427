/*
 * Fills a hint window for a story quest step: a title, an info line chosen by quest type, and a
 * show button. Init works only when training allows UI_OPEN and reports whether it did; a click on
 * the window closes it, and closing runs the static onClose callback and stops its coroutines.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIQuestHint : WindowBase, IPointerClickHandler
{
    public RectTransform hintTransform;
    public RectTransform hintBG;
    public Button ShowButton;
    public Text InfoText;
    public Text TitleText;
    public Animation OpenAnimation;
    public static Action onClose;

    public override void OnClose()
    {
        onClose.Execute();
        StopAllCoroutines();
        base.OnClose();
    }

    public bool Init(StoryItem request,Action closeWindow)
    {
        if (Traning.IsEnabled(EnableAction.UI_OPEN))
        {
            // The title uses the target whenever the name is not "[any]", and the name only when
            // it is "[any]".
            TitleText.text = Language.Get((request.name != "[any]") ? request.target : request.name);
            // Quest types other than the five listed leave InfoText with whatever text it had
            // before.
            switch (request.type)
            {
                    case StoryQuestType.ENTITY:
                    {
                        InfoText.text = Language.Get(request.name + "_info");
                        break;
                    }

                    case StoryQuestType.GETITEM:
                    {
                    var entity = Entities.getWaysToMake(request.name).First();
                    if (entity != null)
                    {
                        InfoText.text = string.Format("{0}: {1}", Language.Get("produce"), Language.Get(entity.name));
                    }
                    else
                    {
                        // When no producing entity is found, an item listed in the flower settings
                        // gets the shared flower text and anything else its own name plus "_info".
                        bool isFlower = false;
                        foreach (var item in FlowersProcessor.instance.flowerSettings)
                        {
                            if (item.itemName == request.name)
                            {
                                isFlower = true;
                                InfoText.text = Language.Get("flower_info");
                            }
                        }
                        if (!isFlower) 
                        InfoText.text = Language.Get(request.name + "_info");
                    }
                        break;
                    }

                    case StoryQuestType.STATE:
                    {
                        // A wildcard "[any]" state has no item to look up, so the target's info
                        // text is used.
                        if(request.name != "[any]")
                        {
                            var entity = Entities.getWaysToMake(request.name).First();
                            if (entity != null)
                                InfoText.text = string.Format("{0}: {1}", Language.Get("produce"), Language.Get(entity.name));
                            else
                                InfoText.text = Language.Get(request.name + "_info");
                        }
                        else
                        {
                            InfoText.text = Language.Get(request.target + "_info");
                        }
                        break;
                    }

                    case StoryQuestType.SPEEDUP:
                    {
                        InfoText.text = Language.Get(request.target + "_info");
                        break;
                    }

                    case StoryQuestType.DESTROY:
                    {
                        InfoText.text = string.Empty;
                        break;
                    }
            }
            // Listeners are cleared first because the same window is reused; the close callback is
            // added before request.ShowInfo, so on click it runs first.
            ShowButton.onClick.RemoveAllListeners();
            ShowButton.onClick.AddListener(() =>
                {
                    closeWindow.Execute();
                }
            );
            ShowButton.onClick.AddListener(request.ShowInfo);
            return true;
        }
        return false;
    }
    #region IPointerClickHandler

    public void OnPointerClick(PointerEventData eventData)
    {
        Control.GUIClick = true;
        Close(false);
    }
    #endregion
}
