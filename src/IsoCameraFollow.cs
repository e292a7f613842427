/*
 * Places this object above and diagonally behind its target after each frame's updates; with no
 * target it stays put.
 */
using UnityEngine;

public class IsoCameraFollow : MonoBehaviour {
		
	public Transform target;	
	public float height = 5.0f;
	public float distance = 0.0f;

	public static IsoCameraFollow instance;

	public void Awake() {
		instance = this;
        if (target)
		    SetTarget(target);
	}

	public static void SetTarget(Transform newTarget) {
	}
	// Update is called once per frame
	void LateUpdate () {				
		if (!target)
			return;
		// For a target at (10, 2, 10), height 5 and distance 3, the camera goes to (7, 9, 7).
		transform.position = target.position + new Vector3(-1f*distance, target.position.y + height, -1f*distance);
	}
}
