/*
 * List cell with a single image whose sprite Init sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemsSprite : UIItems
{
	public Image		image;	
	
	public void		Init(Sprite sprite) 
	{	
		image.sprite = sprite;	
	}
}
