// Stand-in for Unity's Collider: a box of one unit around its object, scaled and turned with it. On
// an object tagged "ground" it is the ground: the endless plane at the object's height.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal static readonly List<Collider> all = new List<Collider>();

		public Collider()
		{
			all.Add(this);
		}

		public bool enabled { get; set; } = true;

		// The distance along the ray at which it enters this collider, or -1.
		internal float Hit(Ray ray)
		{
			if (gameObject.tag == "ground")
			{
				if (ray.direction.y == 0f)
				{
					return -1f;
				}
				return (transform.position.y - ray.origin.y) / ray.direction.y;
			}
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 step = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = axis == 0 ? origin.x : (axis == 1 ? origin.y : origin.z);
				float d = axis == 0 ? step.x : (axis == 1 ? step.y : step.z);
				if (System.Math.Abs(d) < 1E-09f)
				{
					if (o < -0.5f || o > 0.5f)
					{
						return -1f;
					}
					continue;
				}
				float t1 = (-0.5f - o) / d;
				float t2 = (0.5f - o) / d;
				enter = System.Math.Max(enter, System.Math.Min(t1, t2));
				exit = System.Math.Min(exit, System.Math.Max(t1, t2));
			}
			return enter <= exit ? enter : -1f;
		}
	}
}
