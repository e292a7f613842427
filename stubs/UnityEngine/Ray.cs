// Stand-in for Unity's Ray and RaycastHit: a half-line, and what Physics.Raycast hit on it.
namespace UnityEngine
{
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = Vector3.Normalize(direction);
		}

		public Vector3 origin { get; private set; }
		public Vector3 direction { get; private set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
	}
}
