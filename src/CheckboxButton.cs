/*
 * A tap toggles the check image's visibility, and that visibility is the Active state itself, so
 * there is no separate field.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CheckBoxButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Image checkImage;

    public bool Active
    {
        set { checkImage.enabled = value; }
        get { return checkImage.enabled; }
    }

    public void OnPointerClick(PointerEventData data)
    {
        Active = !Active;
    }
}
