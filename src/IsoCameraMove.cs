using UnityEngine;

/// <summary>
/// Moves the map camera: MoveBy drags the ground with the finger, SetTarget glides the camera until
/// the target is in the middle of the screen and then raises cameraAtPosition, follow keeps an
/// object in the middle.
/// </summary>
public class IsoCameraMove : MonoBehaviour
{
	public static IsoCameraMove instance;
	public static event CameraAtPos cameraAtPosition;
	public float speed = 10f;

	private GameObject targetObject;
	private GameObject followed;
	private Vector3 destination;
	private Vector3 offset;
	private bool offsetSet;
	private bool going;
	private bool showMenu;
	private bool moving;

	void Awake()
	{
		instance = this;
	}

	public static void SetTarget(Vector3 pPosition)
	{
		Go(null, pPosition, false, false);
	}

	public static void SetTarget(GameObject go, bool needShowMenu = false, bool pMoving = false)
	{
		if (go) Go(go, go.transform.position, needShowMenu, pMoving);
	}

	public static void follow(GameObject go)
	{
		if (instance) instance.followed = go;
	}

	private static void Go(GameObject go, Vector3 pPosition, bool needShowMenu, bool pMoving)
	{
		if (!instance) return;
		instance.targetObject = go;
		instance.destination = instance.Over(pPosition);
		instance.showMenu = needShowMenu;
		instance.moving = pMoving;
		instance.going = true;
	}

	/// <summary>dx, dy: how far the finger moved on the screen, from its new point to the old one.</summary>
	public void MoveBy(float dx, float dy)
	{
		Vector3 from, to;
		if (!Ground(Input.mousePosition + new Vector3(dx, dy, 0f), out from) || !Ground(Input.mousePosition, out to)) return;
		going = false;
		transform.position += new Vector3(from.x - to.x, 0f, from.z - to.z);
	}

	/// <summary>Where the camera stands when pPosition is in the middle of the screen.</summary>
	private Vector3 Over(Vector3 pPosition)
	{
		if (!offsetSet)
		{
			Vector3 focus;
			offsetSet = Ground(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), out focus);
			offset = offsetSet ? transform.position - focus : Vector3.zero;
		}
		return new Vector3(pPosition.x + offset.x, transform.position.y, pPosition.z + offset.z);
	}

	private static bool Ground(Vector3 pScreen, out Vector3 pPoint)
	{
		RaycastHit hit = new RaycastHit();
		bool ok = Control.instance != null && Physics.Raycast(Camera.main.ScreenPointToRay(pScreen), out hit, 100, Control.instance.groundMask);
		pPoint = ok ? hit.point : Vector3.zero;
		return ok;
	}

	void LateUpdate()
	{
		if (followed) destination = Over(followed.transform.position);
		else if (!going) return;
		transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
		if (!going || transform.position != destination) return;
		going = false;
		if (cameraAtPosition != null) cameraAtPosition(targetObject, showMenu, moving);
	}
}
