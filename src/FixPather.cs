using UnityEngine;

/// <summary>A fixed way: its points, in order, in the space of this object (fruit spots of a tree, walks of a yard, roads of the visitors).</summary>
public class FixPather : MonoBehaviour
{
	public FixPathPoint[] points = new FixPathPoint[0];

	public Vector3 World(int pIndex)
	{
		return transform.TransformPoint(points[pIndex].point);
	}

	public int IndexOf(string pName)
	{
		for (int i = 0; i < points.Length; i++)
			if (points[i].name == pName) return i;
		return -1;
	}

	public int Nearest(Vector3 pWorld)
	{
		int best = 0;
		for (int i = 1; i < points.Length; i++)
			if (Vector3.Distance(World(i), pWorld) < Vector3.Distance(World(best), pWorld)) best = i;
		return best;
	}
}
