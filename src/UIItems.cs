/*
 * Base for list cells, holding the shared good and bad text colours and the cell's list index.
 */
using UnityEngine;

public class UIItems : MonoBehaviour
{
	static public Color GoodColor = new Color(0.505f, 0.741f, 0f,     1f);
	static public Color BadColor  = new Color(0.851f,   0f,      0f,     1f);

	[HideInInspector]
	public int index;
}
