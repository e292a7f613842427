/*
 * Shows an icon on a background above an entity and hides it after a timeout, or as soon as the
 * entity leaves its "wait" state. The int overload takes the icon name from the entity's current
 * state and the string overload uses the given name; both reset the countdown that Update drains.
 * switchIconsOff also stops the countdown, but it leaves the icon up while Traning.CatSceneActive
 * holds for this entity.
 */
using UnityEngine;


/// <summary>
/// Object's icon
/// </summary>
public class Bage : BageBase
{
    public SpriteRenderer needIcon;
	public GameObject needBack;
    public GameObject bageSmile;
    /// <summary>
    /// Base countdown; Update drains it at twice real time, so a divisor of 1 shows the icon for 5
    /// seconds.
    /// </summary>
    private static float maxVisibleTimer = 10;

	private float iconVisibleTimer;
	private EntityBase myEntity;
	private Vector3 iconPos;

	void Awake()
	{
		myEntity = GetComponent<EntityBase>();
		iconPos = needIcon.transform.localPosition;
	}

    /// <summary>
    /// Show smile
    /// </summary>
    public void ShowSmile()
    {
        switchIconsOff();
        bageSmile.SetActive(false);
        // Turning the smile off and on again restarts it even if it was already active.
        bageSmile.SetActive(true);
    }
	
	void Update()
	{
		if (iconVisibleTimer > 0 && myEntity != null)
		{
			if (myEntity.currentState != null && myEntity.currentState.name != "wait")
			{
				switchIconsOff();
			}
			iconVisibleTimer -= Time.deltaTime * 2;
			if (iconVisibleTimer <= 0)
			{
				switchIconsOff();
			}
		}
	}

	/// <summary>
	/// Show icon
	/// </summary>
	public override void switchIconsOn(string icoName)
	{
		int div = 2;
		if (needBack != null && needIcon != null)
		{
			// With div 2 the timer is 5, which lasts 2.5 seconds.
			iconVisibleTimer = maxVisibleTimer / div;

			if (icoName == string.Empty)
			{
				switchIconsOff();
			}
			else
			{
				// Alpha is forced to 255 so the background is fully opaque each time it is shown.
				Color32 col = needBack.transform.GetComponent<Renderer>().material.color;
				col.a = 255;
				needBack.transform.GetComponent<Renderer>().material.color = col;
				needIcon.sprite = Sprites.GetSpriteByName(icoName);
			    needIcon.transform.localPosition = iconPos;

                if(!needBack.gameObject.activeSelf)
					needBack.gameObject.SetActive(true);
				if (!needIcon.gameObject.activeSelf)
					needIcon.gameObject.SetActive(true);
			}
        }
	}

    /// <summary>
    /// Show state icon
    /// </summary>
    public override void switchIconsOn(int div = 1)
	{
		if (needBack != null && needIcon != null)
		{
			// A div of 0 gives an infinite timer through float division, so only a state change or
			// switchIconsOff hides the icon.
			iconVisibleTimer = maxVisibleTimer / div;

			// найти нужную иконку
			string icoName = string.Empty;
			if (myEntity != null && myEntity.currentState != null)
			{
				icoName = myEntity.currentState.needIcon();
			}
			if (icoName == string.Empty)
			{
				switchIconsOff();
			}
			else
			{
				Color32 col = needBack.transform.GetComponent<Renderer>().material.color;
				col.a = 255;
				needBack.transform.GetComponent<Renderer>().material.color = col;
				needIcon.sprite = Sprites.GetSpriteByName(icoName);
				needIcon.transform.localPosition = iconPos;

				if (!needBack.gameObject.activeSelf)
					needBack.gameObject.SetActive(true);
				if (!needIcon.gameObject.activeSelf)
					needIcon.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Hide notification
	/// </summary>
	public override void switchIconsOff()
	{
	    if (Traning.CatSceneActive(myEntity))
	    {
	        return;
	    }

		// -1 stops the countdown in Update until the next switchIconsOn.
		iconVisibleTimer = -1;
		if (needBack != null && needBack.gameObject.activeSelf)
			needBack.gameObject.SetActive(false);
		if (needIcon != null && needIcon.gameObject.activeSelf)
			needIcon.gameObject.SetActive(false);
	}
}

/// <summary>
/// De facto: base for all objects's labels
/// </summary>
public abstract class BageBase : MonoBehaviour
{
    /// <summary>
    /// show icon
    /// </summary>
    public abstract void switchIconsOn(int div = 1);
    /// <summary>
    /// show icon using icon's name
    /// </summary>
    public abstract void switchIconsOn(string pName);
    /// <summary>
    /// hide icon
    /// </summary>
    public abstract void switchIconsOff();
}
