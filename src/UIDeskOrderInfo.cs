/*
 * Shows the selected order: its title, the coin reward first and then the other rewards, and
 * either the required goods or a "truck on its way" text. The delete and send buttons pass the
 * held quest to UIDeskOrder.instance and do nothing while that quest is on its way.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDeskOrderInfo : MonoBehaviour
{
    public QuestType myQuest;

    [SerializeField]
    UIItemsList rewards;
    [SerializeField]
    UIItemsList needs;

    [SerializeField]
    Text _name;
	[SerializeField]
	Text _text;
	[SerializeField]
	UnityEngine.UI.Button delete;
	[SerializeField]
	UnityEngine.UI.Button send;

    public bool Active
    {
        set
        {
            gameObject.SetActive(value);
        }
    }

    void Awake()
    {
        // Listeners are wired once and read myQuest at click time, so they always act on the quest
        // last passed to Init.
        delete.onClick.AddListener(() =>
        {
            if (!myQuest.onWay)
            {
                UIDeskOrder.instance.Delete(myQuest);
            }
        });
        send.onClick.AddListener(() =>
        {
            if (!myQuest.onWay)
            {
                UIDeskOrder.instance.Send(myQuest);
            }
        });
    }

    public void Init(QuestType myQuest)
    {
        this.myQuest = myQuest;
        if (myQuest == null)
        {
            gameObject.SetActive(false);
            return;
        }
        
        _name.text = myQuest.localeBuilding();

        rewards.Clear(0);

        int i = 0;

        QuestItem coin = null;
		// A copy is taken so that removing the coin entry leaves the quest's own reward list
		// unchanged.
		var myRewards = new List<QuestItem>(myQuest.rewardItems);

        foreach (QuestItem myItem in myRewards)
        {
            if (myItem.itemName == "coin") coin = myItem;
        }

        // The coin always takes slot 0. A coin reward must exist, since coin is read without a
        // null check.
        myRewards.Remove(coin);

        ((UIItemIC)rewards.getElement(0)).Init(Sprites.GetSpriteByName(coin.itemName), coin.count);
        i++;

        foreach (QuestItem myItem in myRewards)
        {
            ((UIItemIC)rewards.getElement(i)).Init(Sprites.GetSpriteByName(myItem.itemName), myItem.count);
            i++;
        }
		
		needs.Clear(0);

        // While the truck is on its way, the needs list stays empty and the text is shown in its
        // place.
        if(myQuest.onWay)
        {
            _text.text = Language.GetValue("CAR_IN_WAY");
            _text.enabled = true;
        }
        else
        {
            _text.enabled = false;
            int index = 0;
            foreach (QuestItem myItem in myQuest.requiredItems)
            {
                ((UIQuestItem)needs.getElement(index++)).Init(myItem);
            }
        }
    }
}
