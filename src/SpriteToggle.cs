/*
 * Shows an on or off state either by swapping the sprite on one Image or by enabling one of two
 * Images.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteToggle: UIItems
{
    [SerializeField] Sprite activeSprite;
    [SerializeField] Sprite passiveSprite;

    [SerializeField] Image image;
    [SerializeField] Image passiveImage;

    /// <summary>
    /// Starts true, but the sprite only changes once active is assigned.
    /// </summary>
    bool isChecked = true;

    public bool active
    {
        get { return isChecked; }
        set
        {
            isChecked = value;
            image.sprite = value ? activeSprite : passiveSprite;
        }
    }

    public void SwitchImage(bool active)
    {
        // Exactly one of the two Images is enabled at a time.
        image.enabled = active;
        passiveImage.enabled = !active;
    }
}
