/*
 * A single row in the production slot list, used in one of two modes. With a click action and
 * price it becomes a buy-slot button, hiding its image and empty text. Otherwise it hides the
 * button and shows the given sprite, or the empty text when the sprite is null.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class UIProductionSlot : UIItems
{
    [SerializeField]
    private Text emptyText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Button OpenClotButton;

    public void Init(Action onClick, int price)
    {
        // Replaces any earlier handler so a reused row only triggers the latest purchase.
        OpenClotButton.onClick.RemoveAllListeners();
        OpenClotButton.onClick.AddListener(() => onClick());
        OpenClotButton.gameObject.SetActive(true);
        priceText.text = price.ToString();
        emptyText.enabled = false;
        image.enabled = false;
    }

    public void Init(Sprite currentSprite = null)
    {
        OpenClotButton.gameObject.SetActive(false);
        var isEmpty = currentSprite == null;
        emptyText.enabled = isEmpty;
        image.enabled = !isEmpty;

        if (!isEmpty)
            image.sprite = currentSprite;
    }
}
