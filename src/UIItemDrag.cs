using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIItemDrag : UIItems, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Image image;
    public Transform myTransform;
    public bool isDrug = false;

    public delegate void ReciepeDragOverAct(UIItemDrag item);
    public delegate void ReciepeDragEndAct();

    public static ReciepeDragOverAct onReciepeDragStart;
    public static ReciepeDragEndAct  onReciepeDragEnd;

    protected RectTransform myCanvasTransform;
    protected Camera worldCamera;
    protected Vector2 pos;

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        isDrug = true;
        image.transform.SetParent(myTransform.parent);
        image.transform.SetAsLastSibling();
        if (onReciepeDragStart != null) onReciepeDragStart(this);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        image.transform.SetAsLastSibling();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvasTransform, Input.mousePosition, worldCamera, out pos);
        image.transform.position = myCanvasTransform.TransformPoint(pos);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        Clear();
        if (onReciepeDragEnd != null) onReciepeDragEnd();
    }

    public virtual void Clear()
    {
        isDrug = false; 
        image.transform.SetParent(myTransform);
        image.transform.localPosition = Vector3.zero;
        image.transform.SetAsLastSibling();
    }

    public virtual void Awake()
    {
        Canvas theCanvas = UIManager.Instance.canvas;
        myCanvasTransform = theCanvas.transform as RectTransform;
        worldCamera = theCanvas.worldCamera;
        myTransform = this.transform;
    }
}
