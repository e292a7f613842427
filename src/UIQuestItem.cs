/*
 * Quest requirement cell that, on click, enlarges its icon and opens the hint window for the item
 * and needed count. When the hint closes, the icon shrinks back.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIQuestItem : UINeedItem, IPointerClickHandler {
    private string itemName;
    private int needCount;

    public void OnPointerClick(PointerEventData eventData) {
        Control.GUIClick = true;
        IconScale = true;
        UIManager.Instance.GetWindow<UIHint>().Init(itemName, needCount, this);

        UIManager.Instance.GetWindow<UIHint>().OnThisClosed += () => {
            IconScale = false;
        };
    }

    public new void Init(QuestItem pItem) {
        itemName = pItem.itemName;
        needCount = pItem.count;
        base.Init(pItem);
    }

    /// <summary>
    /// The getter treats any scale other than exactly 1 as enlarged. The setter plays a 0.15 s
    /// TweenScale from 1 to 1.2, or from 1.3 back to 1.
    /// </summary>
    private bool IconScale {
        get { return icon.transform.localScale != Vector3.one; }
        set {
            TweenScale scaleAnim = icon.GetComponent<TweenScale>();
            scaleAnim.from = value ? Vector3.one : Vector3.one * 1.3f;
            scaleAnim.to = value ? Vector3.one * 1.2f : Vector3.one;
            scaleAnim.duration = 0.15f;
            scaleAnim.ResetToBeginning();
            scaleAnim.PlayForward();
        }
    }
}
