using UnityEngine;

/// <summary>
/// Dims the screen around one place: an entity's cells on the map, or a rect of the tutorial.
/// The frame object is set over the place and shown; HideHighlight hides it.
/// </summary>
public class HighlightController : MonoBehaviour
{
	public static HighlightController Instance;
	public Transform frame;

	void Awake()
	{
		Instance = this;
	}

	public void ShowHighlight(EntityBase pEntity)
	{
		Vector3 size = pEntity.mapObject != null ? pEntity.mapObject.Gaborites : Vector3.one;
		frame.position = pEntity.transform.position;
		frame.localScale = new Vector3(size.x * TheMap.cellW, 1f, size.y * TheMap.cellH);
		frame.gameObject.SetActive(true);
	}

	public void ShowHighlight(Rect pRect)
	{
		frame.localPosition = pRect.center;
		frame.localScale = new Vector3(pRect.width, pRect.height, 1f);
		frame.gameObject.SetActive(true);
	}

	public void HideHighlight()
	{
		frame.gameObject.SetActive(false);
	}
}
