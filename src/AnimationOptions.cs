/*
 * Sets wrap mode and speed on the attached Animation for one clip, optionally starting at a random
 * point within its length, then plays it.
 */
using UnityEngine;

public class AnimationOptions : MonoBehaviour
{
	public AnimationClip anim;
	public WrapMode wrap;
	public bool randomTime;
	public float speed = 1.0f;

	void Start ()
	{
		GetComponent<Animation>().wrapMode = wrap;
		if (randomTime) {
			GetComponent<Animation>()[anim.name].time = Random.Range (0f, GetComponent<Animation>()[anim.name].length);
		}
		GetComponent<Animation>()[anim.name].speed = speed;
		GetComponent<Animation>().Play (anim.name);
	}
}
