/*
 * Window for raising storage capacity. Refresh writes the capacity labels, then a coroutine adds
 * one buy button per required material, one per frame. Each button gets Refresh as its callback,
 * so the list redraws after a purchase. The extend button tries EntityStorage.upGrade and opens
 * the storage window on success. On failure it opens the missing-resources window with the same
 * materials and upGrade as its retry action. Listeners are added in OnOpen and removed in OnClose,
 * and map control is disabled while the window is open.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIExtendStorage : WindowBase
{
    public UIItemsList itemsGrid;
    public StoreProgressBar storeProgress;
    public Button CloseButton;
    public Button ExtendButton;
    public Text upToLabel;
    public Text capacityLabel;
    public static UIExtendStorage instance;

    protected override void Awake()
    {
        UIExtendStorage.instance = this;
        base.Awake();
    }

    private IEnumerator loadItem()
    {
        EntityStorage store = EntityStorage.instance;
        // Shows the capacity the storage would reach after the upgrade.
        this.upToLabel.text = Language.GetValue("STOREUPTO", store.nextCapacity.ToString());
        this.capacityLabel.text = Language.GetValue("STORE", PlayerItems.TotalCount.ToString() + " / " + EntityStorage.capacity.ToString());
        // The labels are written before the first yield; the material buttons then follow, one per
        // frame.
        yield return null;
        int i = 0;
        foreach (ItemPrice needMaterial in store.needMaterials)
        {
            ((UIItemsBuyButton) this.itemsGrid.getElement(i++, true)).Init(needMaterial.typeName, needMaterial.count, this.Refresh);
            yield return null;
        }
    }

    public void Refresh()
    {
        // Stops a fill still in progress so two coroutines never write into the same grid slots.
        this.StopAllCoroutines();
        this.StartCoroutine(this.loadItem());
        this.storeProgress.calcProgress();
    }

    public override void OnOpen()
    {
        this.Refresh();
        Control.Disable();
        this.CloseButton.onClick.AddListener(() => this.Close(false));
        this.ExtendButton.onClick.AddListener(() =>
        {
            if (EntityStorage.instance.upGrade())
            {
                UIManager.Instance.OpenWindow<UIStorage>();
            }
            else
            {
                UIManager.Instance.GetWindow<UINeedResources>().MainInit(EntityStorage.instance.needMaterials, () => EntityStorage.instance.upGrade(), null, true, "NAWINDOW", "RUBY_BUILD", "NAWBUTTON");
            }
        });
    }

    public override void OnClose()
    {
        this.CloseButton.onClick.RemoveAllListeners();
        this.ExtendButton.onClick.RemoveAllListeners();
        Control.Enable();
    }
}
