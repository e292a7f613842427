// Stand-in for Unity's RectTransformUtility: maps between screen points and a UI rectangle through the
// camera's screen mapping. With no camera the canvas lies over the screen, one unit a pixel.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		// The point of the rectangle's plane under the screen point; false when the view runs along the
		// plane.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
			Vector3 normal = rect.TransformDirection(Vector3.forward);
			float along = Dot(ray.direction, normal);
			if (System.Math.Abs(along) < 1E-06f)
			{
				return false;
			}
			float distance = Dot(rect.position - ray.origin, normal) / along;
			worldPoint = ray.origin + ray.direction * distance;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
			{
				return false;
			}
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}
