// Stand-in for Unity's Canvas: the root of a UI, with the camera that shows it (none for a canvas
// drawn over the screen).
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}
}
