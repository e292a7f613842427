/*
 * A simpler icon that shows and hides by toggling its whole GameObject, with no timeout; the name
 * overload does nothing when no renderer is assigned, and the divisor is ignored.
 */
using UnityEngine;

/// <summary>
/// Icon on the city
/// </summary>
public class CityBage : BageBase
{
    public SpriteRenderer icon;

    public override void switchIconsOn(string pName)
    {
        if (icon == null)
        {
            return;
        }

        icon.sprite = Sprites.GetSpriteByName(pName);
        switchIconsOn(0);
    }

    public override void switchIconsOn(int div = 0)
    {
        gameObject.SetActive(true);
    }

    public override void switchIconsOff()
    {
        gameObject.SetActive(false);
    }
}
