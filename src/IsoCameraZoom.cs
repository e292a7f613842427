using UnityEngine;

/// <summary>
/// Zoom of the map camera (its orthographic size): Zoom goes all in (the game asks for no zoom out)
/// and remembers the size it had, OldZoom returns to it, ZoomWithBackToDefault zooms in and after backTime seconds
/// returns to the size the camera started with.
/// </summary>
public class IsoCameraZoom : MonoBehaviour
{
	public static IsoCameraZoom instance;
	public float minSize = 2f;
	public float backTime = 3f;

	private Camera cam;
	private float defaultSize;
	private float oldSize;

	void Awake()
	{
		instance = this;
		cam = GetComponent<Camera>();
		defaultSize = oldSize = cam.orthographicSize;
	}

	public void Zoom(bool pOut)
	{
		CancelInvoke("OldZoom");
		oldSize = cam.orthographicSize;
		cam.orthographicSize = minSize;
	}

	public void OldZoom()
	{
		cam.orthographicSize = oldSize;
	}

	public void ZoomWithBackToDefault()
	{
		Zoom(false);
		oldSize = defaultSize;
		Invoke("OldZoom", backTime);
	}
}
