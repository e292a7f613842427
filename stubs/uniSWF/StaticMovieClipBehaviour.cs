// Stand-in for uniSWF's StaticMovieClipBehaviour: a swf clip held on one frame; Awake shows the
// frame set in gotoAndStopFrame. Nothing is drawn.
using UnityEngine;

public class StaticMovieClipBehaviour : MonoBehaviour
{
	public int gotoAndStopFrame = 1;
	public int currentFrame;

	public void Awake()
	{
		currentFrame = gotoAndStopFrame;
	}
}
