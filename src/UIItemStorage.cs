/*
 * Storage cell showing how many of an item remain after subtracting those already listed in the
 * festival window. A tap while a box is selected opens the goods-loading dialog for that box.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIItemStorage : UIItems, IPointerDownHandler, IPointerUpHandler {
    [SerializeField] private Image image;
    [SerializeField] private Text count;
    private string _myItem;
    private Vector2 clickPoint = Vector2.zero;

    public void Init(string item) {
        _myItem = item;
        image.sprite = Sprites.GetSpriteByName(item);
        var availableCount = PlayerItems.itemCount(item) - UIFestival.Instance.ItemInListCount(item);
        count.text = availableCount.ToString();
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (UIStorage._boxIndex > -1) {
            clickPoint = eventData.position;
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        // Counts as a tap only if the pointer moved less than 7 pixels since pointer down, so a
        // drag is ignored. The free stock is checked again at release.
        if (UIStorage._boxIndex > -1 &&
            Vector2.Distance(clickPoint, eventData.position) < 7f &&
            PlayerItems.itemCount(_myItem) - UIFestival.Instance.ItemInListCount(_myItem) > 0) {
            UILoadGoods.Show(_myItem, UIStorage._boxIndex);
        }
    }
}
