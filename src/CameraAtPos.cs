using UnityEngine;

/// <summary>Raised when the camera has reached the object it was sent to.</summary>
public delegate void CameraAtPos(GameObject go, bool needShowMenu, bool pMoving);
