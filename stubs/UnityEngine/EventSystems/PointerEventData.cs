// Stand-in for Unity's PointerEventData: where the pointer is, where it went down, and the objects
// under it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public List<GameObject> hovered = new List<GameObject>();

		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
	}
}
