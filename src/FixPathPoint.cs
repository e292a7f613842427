using UnityEngine;

/// <summary>One named point of a FixPather, local to the object that holds the path.</summary>
[System.Serializable]
public class FixPathPoint
{
	public string name;
	public Vector3 point;
}
