// Stand-in for Unity's Physics: a ray cast against the colliders of active objects in the layers of
// the mask; the nearest hit within the distance wins. A ray starting inside a collider misses it.
namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float nearest = maxDistance;
			Collider.all.RemoveAll(c => c.destroyed);
			foreach (Collider c in Collider.all)
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy)
				{
					continue;
				}
				float distance = c.Hit(ray);
				if (distance >= 0f && distance <= nearest)
				{
					nearest = distance;
					hitInfo.collider = c;
					hitInfo.point = ray.origin + ray.direction * distance;
				}
			}
			return hitInfo.collider != null;
		}
	}
}
