using UnityEngine;

/// <summary>
/// Places an entity on TheMap's grid: Gaborites is its size in cells (x, y) and its height (z);
/// pos is the cell it occupies on the map, the transform stands in the middle of its cells.
/// </summary>
public class MapObject : MonoBehaviour
{
	public Vector3 Gaborites = Vector3.one;
	/// <summary>May normalize move the object to the nearest free place when its own is taken.</summary>
	public bool canUse = true;
	[System.NonSerialized]
	public int mapID = -1;
	private Point placed;
	private Point cell;

	/// <summary>The cell the object takes on the map; before it takes one, the cell under it.</summary>
	public Point pos
	{
		get { return placed ?? TheMap.WorldToMap(transform.position - half); }
	}

	private Vector3 half
	{
		get { return new Vector3(Gaborites.x * TheMap.cellW, 0f, Gaborites.y * TheMap.cellH) / 2f; }
	}

	public Vector3 ObjectWorldCenter
	{
		get
		{
			return TheMap.MapToWorld(pos) + half + Vector3.up * Gaborites.z * TheMap.cellH / 2f;
		}
	}

	/// <summary>Can the object stay at the cells it was last snapped to.</summary>
	public bool CanLeaveThere
	{
		get { return TheMap.free(cell ?? pos, this); }
	}

	/// <summary>Does another object hold one of the cells the object was last snapped to (closed land holds none).</summary>
	private bool Taken
	{
		get
		{
			for (int i = 0; i < Gaborites.x; i++)
				for (int j = 0; j < Gaborites.y; j++)
				{
					MapObject other = TheMap.getObjectAtCell(new Point(cell.X + i, cell.Y + j));
					if (other != null && other != this) return true;
				}
			return false;
		}
	}

	/// <summary>Snaps the object to the cells under pPoint, rounded to pStep cells.</summary>
	public void Normalize(Vector3 pPoint, int pStep)
	{
		if (pStep < 1) pStep = 1;
		Point p = TheMap.WorldToMap(pPoint - half);
		cell = new Point(Mathf.RoundToInt((float)p.X / pStep) * pStep, Mathf.RoundToInt((float)p.Y / pStep) * pStep);
		Vector3 world = TheMap.MapToWorld(cell) + half;
		transform.position = new Vector3(world.x, transform.position.y, world.z);
	}

	/// <summary>Aligns the object to the grid, moves it off cells another object holds if it may, and takes its cells.</summary>
	public void normalize()
	{
		if (TheMap.instance == null) return;
		Normalize(transform.position, 1);
		if (canUse && Taken)
			Normalize(TheMap.FindFreePlace(TheMap.MapToWorld(cell), (int)Gaborites.x, (int)Gaborites.y) + half, 1);
		if (placed != null) TheMap.unUse(this);
		placed = cell;
		TheMap.usePlace(this);
	}

	void OnDestroy()
	{
		if (TheMap.instance != null && placed != null) TheMap.Remove(this);
	}
}
