/*
 * A ScrollRect that also sets Control.GUIClick whenever a pointer goes down on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIScrollRect : ScrollRect, IPointerDownHandler {

    public void OnPointerDown(PointerEventData eventData)
    {
        Control.GUIClick = true;
    }
}
