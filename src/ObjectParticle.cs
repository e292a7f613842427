using UnityEngine;

public class ObjectParticle : MonoBehaviour
{
	public float Life;
	public Vector3 AngleSpeed;
	public Vector3 Speed;
	public Vector3 Gravity;

	SpriteRenderer Spr;
	Transform Trans;

	float Time;

	void Awake()
	{
		Spr = GetComponent<SpriteRenderer>();
		Trans = transform;

		hideFlags = HideFlags.HideInHierarchy;
	}

	void Update()
	{
		Trans.localPosition += Speed * UnityEngine.Time.deltaTime;
		Trans.Rotate(AngleSpeed * UnityEngine.Time.deltaTime);
		Speed += Gravity * UnityEngine.Time.deltaTime;
		Spr.color = new Color(1, 1, 1, 4 - 4 * Time / Life);

		if(Time > Life)
			Destroy(gameObject);
		Time += UnityEngine.Time.deltaTime;
	}
}
