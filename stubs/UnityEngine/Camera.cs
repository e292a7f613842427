// Stand-in for Unity's Camera: an orthographic view along the camera's forward axis. The screen
// (Screen.width x Screen.height pixels) shows 2 * orthographicSize world units from bottom to top,
// centred on the camera. Camera.main is the enabled camera on an active object tagged "MainCamera".
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal static readonly List<Camera> all = new List<Camera>();
		public float orthographicSize = 5f;

		public Camera()
		{
			all.Add(this);
		}

		public static Camera main
		{
			get
			{
				all.RemoveAll(c => c.destroyed);
				return all.Find(c => c.isEnabled && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy);
			}
		}

		float UnitsPerPixel
		{
			get { return orthographicSize * 2f / Screen.height; }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x - Screen.width / 2f) * UnitsPerPixel, (position.y - Screen.height / 2f) * UnitsPerPixel, position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.TransformDirection(Vector3.forward));
		}
	}
}
