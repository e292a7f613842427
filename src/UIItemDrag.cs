/*
 * Lets a UI item be dragged. On drag start, its image is reparented beside the item, brought to
 * the front and announced through a static callback. While dragging, the image follows the pointer
 * in canvas space. On drag end, Clear puts the image back under the item at zero offset, and the
 * end callback fires.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIItemDrag : UIItems, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Image image;
    public Transform myTransform;
    public bool isDragging = false;

    public delegate void ReciepeDragOverAct(UIItemDrag item);
    public delegate void ReciepeDragEndAct();

    public static ReciepeDragOverAct onRecipeDragStart;
    public static ReciepeDragEndAct  onRecipeDragEnd;

    protected RectTransform myCanvasTransform;
    protected Camera worldCamera;
    protected Vector2 pos;

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
        image.transform.SetParent(myTransform.parent);
        image.transform.SetAsLastSibling();
        if (onRecipeDragStart != null) onRecipeDragStart(this);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        image.transform.SetAsLastSibling();
        // Uses Input.mousePosition rather than eventData, converting it to canvas-local
        // coordinates with the canvas camera and then back to a world position for the image.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvasTransform, Input.mousePosition, worldCamera, out pos);
        image.transform.position = myCanvasTransform.TransformPoint(pos);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        Clear();
        if (onRecipeDragEnd != null) onRecipeDragEnd();
    }

    public virtual void Clear()
    {
        isDragging = false; 
        image.transform.SetParent(myTransform);
        image.transform.localPosition = Vector3.zero;
        image.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Caches the canvas rect and camera that OnDrag needs; a subclass that overrides Awake has to
    /// call this base version.
    /// </summary>
    public virtual void Awake()
    {
        Canvas theCanvas = UIManager.Instance.canvas;
        myCanvasTransform = theCanvas.transform as RectTransform;
        worldCamera = theCanvas.worldCamera;
        myTransform = this.transform;
    }
}
