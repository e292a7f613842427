// Stand-in for uniSWF's AnimInfo: the frames of one named sprite-sheet animation.
public class AnimInfo
{
	public int[] frameIDs = new int[0];
}
