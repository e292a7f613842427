/*
 * Shop page tab that switches UIShop to its pageName when clicked, unless training forbids
 * SHOP_PAGE_SWITCH for that page. Reset highlights the tab when its page is the current one.
 */
using UnityEngine.EventSystems;

public class UIShopTab : UIBankTab, IPointerClickHandler, IEventSystemHandler
{
    public string pageName;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Traning.IsEnabled(EnableAction.SHOP_PAGE_SWITCH, this.pageName))
            return;
        Control.GUIClick = true;
        UIShop.instance.changePage(this.pageName);
    }

    public void Reset(string currentPage)
    {
        // A tab without an animator is left unchanged.
        if (!this.myAnimator)
            return;
        this.Reset(this.pageName == currentPage);
    }
}
