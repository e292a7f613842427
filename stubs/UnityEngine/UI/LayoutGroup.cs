// Stand-in for Unity UI's LayoutGroup and GridLayoutGroup: the grid keeps its cell size and the axis
// it fills first; nothing is laid out, as nothing is drawn.
namespace UnityEngine.UI
{
	public abstract class LayoutGroup : MonoBehaviour
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Axis startAxis { get; set; }
	}
}
