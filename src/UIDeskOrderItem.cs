/*
 * One sticker in the order desk list. Init stores the quest and marks the sticker active only when
 * the quest isn't on its way and its cooldown has passed. It also fills the reward row with the
 * coin first. Pressing the sticker selects it through UIDeskOrder.instance.ChoiceItem, which calls
 * SetAnimation to switch backgrounds and animation.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDeskOrderItem : UIItems
{
    public QuestType myQuest;
    public int time;

    [SerializeField]
    GameObject activeFold;
    [SerializeField]
    GameObject inactiveFold;
    [SerializeField]
    GameObject bgDef;
    [SerializeField]
    GameObject[] bgCurrent;

    [SerializeField]
    Text _name;

    [SerializeField]
    UIItemsList rewards;

    [SerializeField]
    Image checkMark;
    [SerializeField]
    Button button;

    /// <summary>
    /// Set by Init. Inactive stickers ignore SetAnimation, so they never show a highlight.
    /// </summary>
    bool isRewardActive;



    void Awake()
    {
        button.onClick.AddListener(OnPress);
    }

    public void Init(QuestType myQuest, int pTime = -1)
    {
        this.myQuest = myQuest;
        if (myQuest == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // For example, a quest not on its way with coolDown 0 is active; one still cooling down or
        // out on delivery is not.
        isRewardActive = !myQuest.onWay && myQuest.coolDown < Clocks.time;

        activeFold.SetActive(isRewardActive);
        inactiveFold.SetActive(!isRewardActive);
        _name.text = myQuest.localeBuilding();

        time = pTime;

        rewards.Clear(0);
        int i = 0;

        QuestItem coin = null;
        // Copied so that removing the coin leaves the quest's reward list intact. A coin reward is
        // required, because slot 0 reads it without a null check.
        List<QuestItem> myRewards = new List<QuestItem>(myQuest.rewardItems);

        foreach (QuestItem myItem in myRewards)
        {
            if (myItem.itemName == "coin") coin = myItem;
        }

        myRewards.Remove(coin);

        ((UIItemIC)rewards.getElement(0)).Init(Sprites.GetSpriteByName(coin.itemName), coin.count);
        i++;

        foreach (QuestItem myItem in myRewards)
        {
            ((UIItemIC)rewards.getElement(i++)).Init(Sprites.GetSpriteByName(myItem.itemName), myItem.count);
        }

        // The check mark appears only for a done quest whose sticker is active.
        checkMark.enabled = myQuest.isDone && isRewardActive;
    }

    public void OnPress()
    {
        // Switching the selection is blocked while training disallows it.
        if (!Traning.IsEnabled(EnableAction.CAR_DESK_SWITCH)) return;
        UIDeskOrder.instance.ChoiceItem(this);
    }

    public void SetAnimation(bool active) 
    {
        if (!isRewardActive) return;

        var animation = GetComponentInChildren<Animation>();
        bgDef.SetActive(!active);
        foreach (var bg in bgCurrent)
        {
            bg.SetActive(active);
        }

        // The backgrounds are switched even when there is no Animation among the children.
        if(animation == null) return; 
       

        if (active) 
        {
            // Moving the selected sticker to the last sibling draws it above its neighbours, since
            // Unity UI draws later siblings on top.
            transform.SetAsLastSibling();
            animation.Play("Play"); 
        }
        else animation.Play("Stop");

    }
}
