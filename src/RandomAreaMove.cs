using UnityEngine;

/// <summary>Walks its entity to random points around myPoint; sends OnCome when the walk is over.</summary>
public class RandomAreaMove : MonoBehaviour
{
	public Vector3 myPoint;
	public float radius = 0.5f;
	public float speed = 0.5f;

	private int steps;
	private Vector3 target;
	private EntityBase entity;

	void Awake()
	{
		entity = GetComponent<EntityBase>();
		myPoint = transform.position;
	}

	/// <summary>Walks pSteps legs; fewer than one means a random number of legs (1-3).</summary>
	public void Walk(int pSteps)
	{
		steps = pSteps > 0 ? pSteps : Random.Range(1, 4);
		NextLeg();
	}

	private void NextLeg()
	{
		target = myPoint + new Vector3(Random.Range(-radius, radius), 0f, Random.Range(-radius, radius));
		target.y = transform.position.y;
	}

	void Update()
	{
		if (steps <= 0) return;
		Pather.ShowMove(entity, target - transform.position);
		transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
		if (transform.position != target) return;
		if (--steps > 0)
			NextLeg();
		else
			gameObject.SendMessage("OnCome", SendMessageOptions.DontRequireReceiver);
	}
}
