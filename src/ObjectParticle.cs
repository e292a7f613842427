/*
 * Moves, spins and accelerates a sprite under Gravity each frame, fades it, and destroys its
 * object after Life seconds.
 */
using UnityEngine;

public class ObjectParticle : MonoBehaviour
{
	public float Life;
	public Vector3 AngleSpeed;
	public Vector3 Speed;
	public Vector3 Gravity;

	SpriteRenderer Spr;
	Transform Trans;

	float age;

	void Awake()
	{
		Spr = GetComponent<SpriteRenderer>();
		Trans = transform;

		hideFlags = HideFlags.HideInHierarchy;
	}

	void Update()
	{
		Trans.localPosition += Speed * Time.deltaTime;
		Trans.Rotate(AngleSpeed * Time.deltaTime);
		Speed += Gravity * Time.deltaTime;
		// Alpha stays at or above 1 until age is 0.75 Life, then falls to 0 at Life.
		Spr.color = new Color(1, 1, 1, 4 - 4 * age / Life);

		if(age > Life)
			Destroy(gameObject);
		age += Time.deltaTime;
	}
}
