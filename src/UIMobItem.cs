/*
 * Draggable quest item that opens a hint for its parent entity when clicked without dragging;
 * starting a drag hides that hint.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class UIMobItem : UIItemDrag, IPointerClickHandler {

    public EntityBase ParentEntity { get; set; }
	
	bool Hint;
	
	public override void OnBeginDrag(PointerEventData eventData) {
		if (Hint) { UIManager.Instance.GetWindow<UIHint>().HideHint(); }
		base.OnBeginDrag(eventData);
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        Control.GUIClick = true;

        if ((!isDragging)&&(ParentEntity != null))
        {
            if (UIManager.Instance.GetWindow<UIHint>().Init(ParentEntity, ParentEntity.currentState.name, this))
            {
                // Set only when the hint window accepted Init; OnBeginDrag then hides the hint.
                Hint = true;
            }
        }
    }

    /// <summary>
    /// Resets the slot for reuse; UIMobs.Init calls this and then sets ParentEntity again right
    /// after.
    /// </summary>
    public override void Clear()
    {
        isDragging = false;
        image.transform.SetParent(myTransform);
        image.transform.localPosition = Vector3.zero;
        image.transform.SetAsLastSibling();

        ParentEntity = null;
    }
}
