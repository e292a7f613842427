// Stand-in for Unity's RectTransform: a Transform with a rectangle for UI layout. Its rect follows
// the anchors inside the parent's rect plus sizeDelta, around the pivot.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		public Rect rect
		{
			get
			{
				float width = sizeDelta.x;
				float height = sizeDelta.y;
				RectTransform p = parent as RectTransform;
				if (p != null)
				{
					Rect area = p.rect;
					width += area.width * (anchorMax.x - anchorMin.x);
					height += area.height * (anchorMax.y - anchorMin.y);
				}
				return new Rect(-pivot.x * width, -pivot.y * height, width, height);
			}
		}

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			RectTransform r = other as RectTransform;
			if (r != null)
			{
				anchorMin = r.anchorMin;
				anchorMax = r.anchorMax;
				pivot = r.pivot;
				sizeDelta = r.sizeDelta;
			}
		}
	}
}
