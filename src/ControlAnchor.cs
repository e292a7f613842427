/*
 * Hides or restores the direct children of the anchor object, all but a given one, by switching
 * both their collider and their active state, and records the result in isElementsVisible.
 */
using UnityEngine;

public class ControlAnchor : MonoBehaviour {

	public static ControlAnchor instance = null;

	public static bool isElementsVisible = false;

	void Awake()
	{
		instance = this;
		isElementsVisible = true;
	}

	public static void EnableButThis(GameObject me, bool enable)
	{
		isElementsVisible = enable;
		if (instance != null)
		{
			Transform[] children = instance.gameObject.GetComponentsInChildren<Transform>(true);
			foreach (Transform trans in children)
			{
				// Only direct children are affected; deeper descendants and the excluded object
				// are left alone.
				if (trans.parent == instance.gameObject.transform && trans.gameObject != me)
				{
					if (enable)
					{
						// Only children with a disabled collider are restored, so children without
						// a collider are never touched.
						if (trans.GetComponent<Collider>() != null && trans.GetComponent<Collider>().enabled == false)
						{
							trans.GetComponent<Collider>().enabled = true;
							trans.gameObject.SetActive(true);
						}
					}
					else 
					{
						if (trans.gameObject.activeSelf && trans.GetComponent<Collider>() != null)
						{
							trans.GetComponent<Collider>().enabled = false;
							trans.gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}

}
