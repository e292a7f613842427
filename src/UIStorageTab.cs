/*
 * Storage category tab: a click switches UIStorage to its category, and Reset highlights it when
 * that category is current. A tab without an animator skips the highlight.
 */
using UnityEngine.EventSystems;

public class UIStorageTab : UIBankTab, IPointerClickHandler
{
    public ItemCategory pageName;

    public void OnPointerClick(PointerEventData eventData)
    {
        Control.GUIClick = true;
        UIStorage.instance.changePage(this.pageName);
    }

    public void Reset(ItemCategory currentPage)
    {
        if (this.myAnimator == null)
            return;
        this.Reset(this.pageName == currentPage);
    }
}
