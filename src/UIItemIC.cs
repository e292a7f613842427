/*
 * Base list cell with an icon and a text; Init sets the sprite and either formats an int count or
 * shows a string as given.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemIC : UIItems
{
	public Image		image;	
	public Text			text;

    public virtual void Init(Sprite sprite, int count) {	
		image.sprite = sprite;	
		text.text = count.ToString();
	}

    public virtual void Init(Sprite sprite, string count) {	
		image.sprite = sprite;	
		text.text = count;
	}
}
