// Stand-in for Unity UI's ScrollRect: dragging moves the content with the pointer.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		Vector3 contentStart;

		public RectTransform content;

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (content != null)
			{
				contentStart = content.localPosition;
			}
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content != null)
			{
				// This follows the raw screen delta on both axes with no bounds or inertia,
				// whereas Unity's ScrollRect clamps the content and springs it back.
				content.localPosition = contentStart + (Vector3)(eventData.position - eventData.pressPosition);
			}
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
		}
	}
}
