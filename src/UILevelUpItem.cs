/*
 * One reward slot; a count of 0 marks a new item and shows the new badge instead of the +count
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelUpItem : UIItemIC
{
    public Image NewImage;

    public void Init(string pName, int pCount)
    {
        text.text = "+" + pCount;
        NewImage.enabled = (pCount == 0);
        text.enabled = (pCount != 0);
        image.sprite = Sprites.GetSpriteByName(pName);
    }
}
