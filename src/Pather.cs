using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Walks its entity along the points of a FixPather: to a point by the points between, to a
/// random point, or around the point it stands at. Shows the walk by the MOVE* situations of the
/// entity's state and calls WayDone when it arrives.
/// </summary>
public class Pather : MonoBehaviour
{
	public FixPather pather;
	public int homePoint = 0;
	public int tradePoint = 0;
	public float speed = 0.5f;
	public float randomRadius = 0.5f;

	private EntityBase entity;
	private int current = -1;
	private List<Vector3> way = new List<Vector3>();

	void Awake()
	{
		entity = GetComponent<EntityBase>();
	}

	public bool IsTradePoint()
	{
		return current == tradePoint && way.Count == 0;
	}

	public void JumpToPoint(int pPoint, bool pResetView)
	{
		if (pather == null || pPoint < 0 || pPoint >= pather.points.Length) return;
		way.Clear();
		current = pPoint;
		transform.position = pather.World(pPoint);
		if (pResetView) ResetView();
	}

	public void JumpToPoint(string pPoint, bool pResetView)
	{
		if (pather != null) JumpToPoint(pather.IndexOf(pPoint), pResetView);
	}

	/// <summary>Walks to the point through the points between.</summary>
	public void Walk(int pPoint)
	{
		if (pather == null || pPoint < 0 || pPoint >= pather.points.Length) return;
		int from = current >= 0 ? current : pather.Nearest(transform.position);
		way.Clear();
		int step = pPoint >= from ? 1 : -1;
		for (int i = current >= 0 ? from + step : from; i != pPoint + step; i += step)
			way.Add(pather.World(i));
		if (way.Count == 0) way.Add(pather.World(pPoint));
		current = pPoint;
	}

	/// <summary>Walks to a random point of the path, or (pNear) somewhere around the current point.</summary>
	public void WalkRandom(bool pNear = false)
	{
		if (pather == null || pather.points.Length == 0) return;
		if (pNear)
		{
			Vector3 c = current >= 0 ? pather.World(current) : transform.position;
			way.Clear();
			way.Add(c + new Vector3(Random.Range(-randomRadius, randomRadius), 0f, Random.Range(-randomRadius, randomRadius)));
		}
		else
			Walk(Random.Range(0, pather.points.Length));
	}

	/// <summary>Stops walking; pResetView returns the entity to its idle view, !pKeepPoint forgets the point it walked to.</summary>
	public void Stop(bool pResetView = true, bool pKeepPoint = true)
	{
		way.Clear();
		if (!pKeepPoint) current = -1;
		if (pResetView) ResetView();
	}

	void Update()
	{
		if (way.Count == 0) return;
		Vector3 to = new Vector3(way[0].x, transform.position.y, way[0].z);
		ShowMove(entity, to - transform.position);
		transform.position = Vector3.MoveTowards(transform.position, to, speed * Time.deltaTime);
		if (transform.position != to) return;
		way.RemoveAt(0);
		if (way.Count == 0 && entity != null) entity.WayDone();
	}

	private void ResetView()
	{
		if (entity == null) return;
		entity.currentSituation = null;
		entity.ChangeViewState(AnimationSituation.NONE);
	}

	/// <summary>Plays the situation of the entity's state for walking in that direction (x right, z away).</summary>
	public static void ShowMove(EntityBase pEntity, Vector3 pDir)
	{
		if (pEntity == null || pEntity.currentState == null || pEntity.currentState.situations == null) return;
		AnimationSituation s = Mathf.Abs(pDir.x) >= Mathf.Abs(pDir.z)
			? (pDir.x >= 0 ? AnimationSituation.MOVERIGHT : AnimationSituation.MOVELEFT)
			: (pDir.z >= 0 ? AnimationSituation.MOVEBACK : AnimationSituation.MOVEFORW);
		if (pEntity.currentSituation != null && pEntity.currentSituation.situation == s) return;
		foreach (SituationView v in pEntity.currentState.situations)
		{
			if (v.situation != s) continue;
			pEntity.currentSituation = v;
			if (v.views != null && v.views.Length > 0) pEntity.playAnimation(v.views[0]);
			return;
		}
	}
}
