/*
 * Shows an item icon on an entity and bounces it in a loop. Awake records the starting local
 * position and scale, and init sets the sprite, restores those values and starts the pulse
 * coroutine.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Item for interaction with objects
/// </summary>
public class DropSprite : MonoBehaviour
{
	public EntityBase myEntity;

	private Vector3 _initScale;
	private Vector3 _initPosition;

	private void Awake()
	{
		_initScale = transform.localScale;
		_initPosition = transform.localPosition;
	}

	/// <summary>
	/// Spawn visual item with icon and FX
	/// </summary>
	public void init(string pName)
	{
		SpriteRenderer swRend = GetComponent<SpriteRenderer>();
		if (swRend) swRend.sprite = Sprites.GetSpriteByName(pName);
		transform.localPosition = _initPosition;
		transform.localScale = _initScale;
		StartCoroutine("AnimPulse");
	}

	private void OnDisable()
	{
		StopCoroutine("AnimPulse");
	}

	private IEnumerator AnimPulse()
	{
		Vector3[] pos = new[]
		{
			Vector3.zero, Vector3.up * 0.1f, Vector3.up * 0.2f, Vector3.up * 0.3f, Vector3.up * 0.2f, Vector3.up * 0.1f, Vector3.zero
		};
		Vector3[] scl = new[]
		{
			Vector3.one,
			new Vector3(1.05f, 0.95f, 1f),
			new Vector3(0.95f, 1.05f, 1f),
			new Vector3(0.99f, 1.01f, 1f),
			Vector3.one,
			new Vector3(0.99f, 1.01f, 1f),
			new Vector3(0.95f, 1.05f, 1f),
			new Vector3(0.93f, 1.1f, 1f),
			new Vector3(1.08f, 0.92f, 1f),
			Vector3.one,
		};
		while (true)
		{
			float progress = 0;
			while (progress < 1.5f)
			{
				if (transform == null)
				{
					break;
				}
				// The sine term grows the base scale to 1.2 at progress 0.5 and back to 1 at 1.0;
				// the position and squash keyframes are then applied on top.
				transform.localScale = _initScale * (1.0f + 0.2f * Mathf.Abs(Mathf.Sin(Mathf.PI * progress)));
				transform.localPosition = _initPosition + Extensions.Lerp(pos, progress);
				transform.localScale = Vector3.Scale(Extensions.Lerp(scl, progress), transform.localScale);
				progress += Time.deltaTime;
				yield return null;
			}
			// After each 1.5 second bounce, it waits a random 1.5 to 3 seconds before the next
			// one.
			yield return new WaitForSeconds(Random.Range(1.5f, 3));
		}
	}
}
