// Stand-in for uniSWF's StaticMovieClipBehaviour: a swf clip held on the frame set in
// gotoAndStopFrame; Awake would show that frame. Nothing is drawn.
using UnityEngine;

public class StaticMovieClipBehaviour : MonoBehaviour
{
	public int gotoAndStopFrame = 1;

	public void Awake()
	{
	}
}
