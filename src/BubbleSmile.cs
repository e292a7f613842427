/*
 * Reports the MOB_SMILE training action, then deactivates its own game object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BubbleSmile : MonoBehaviour
{
	public void	ImHide()
    {
        Traning.changeState(EnableAction.MOB_SMILE, null);
        gameObject.SetActive(false);
	}
}
