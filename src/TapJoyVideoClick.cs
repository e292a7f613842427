/*
 * When Traning allows UI_OPEN, a press flags a GUI click and opens Tapjoy offers.
 */
using UnityEngine;

public class TapJoyVideoClick : MonoBehaviour
{
	void OnPress (bool isPressed)
	{
		if (isPressed)
			if (Traning.IsEnabled (EnableAction.UI_OPEN))
			{
				Control.GUIClick = true;
				TapjoyMimenia.ShowOffers ();
			}
	}
}
