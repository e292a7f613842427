/*
 * Shows an item's have/need count, in green with a done mark when enough is held, otherwise in
 * red.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINeedItem : UIItems
{
    public Image icon;
    public Text count;
    public Image done;

    public void Init(QuestItem pItem)
    {
        Init(pItem.itemName, pItem.haveCount, pItem.count);
    }

    /// <summary>
    /// Takes the held count from the player's items, not from the price entry.
    /// </summary>
    public void Init(ItemPrice item) {
        Init(item.typeName, PlayerItems.itemCount(item.typeName), item.count);
    }

    public void Init(string typeName, int haveCount, int needCount) {
        icon.sprite = Sprites.GetSpriteByName(typeName);
        // Equal counts are enough; for example, 5/5 is green.
        if (haveCount >= needCount)
        {
            count.color = GoodColor;
            done.enabled = true;
        }
        else
        {
            count.color = BadColor;
            done.enabled = false;
        }

        count.text = haveCount + "/" + needCount;
    }
}
