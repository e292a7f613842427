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
        this.upToLabel.text = Language.GetValue("STOREUPTO", store.nextCapacity.ToString());
        this.capacityLabel.text = Language.GetValue("STORE", PlayerItems.TotalCount.ToString() + " / " + EntityStorage.capacity.ToString());
        yield return null;
        int i = 0;
        foreach (ItemPrice needMaterial in store.needMaterials)
        {
            UIItemsList uiItemsList = this.itemsGrid;
            int index = i;
            i = index + 1;
            ((UIItemsBuyButton) uiItemsList.getElement(index, true)).Init(needMaterial.typeName, needMaterial.count, new System.Action(this.Refresh));
            yield return null;
        }
    }

    public void Refresh()
    {
        this.StopAllCoroutines();
        this.StartCoroutine(this.loadItem());
        this.storeProgress.calcProgress();
    }

    public override void OnOpen()
    {
        this.Refresh();
        Control.Disable();
        this.CloseButton.onClick.AddListener((UnityEngine.Events.UnityAction) (() => this.Close(false)));
        this.ExtendButton.onClick.AddListener((UnityEngine.Events.UnityAction) (() =>
        {
            if (EntityStorage.instance.upGrade())
            {
                UIManager.Instance.OpenWindow<UIStorage>();
            }
            else
            {
                UIManager.Instance.GetWindow<UINeedResources>().MainInit((System.Collections.Generic.IList<ItemPrice>) EntityStorage.instance.needMaterials, (System.Action) (() => EntityStorage.instance.upGrade()), (System.Action) null, true, "NAWINDOW", "RUBY_BUILD", "NAWBUTTON");
            }
        }));
    }

    public override void OnClose()
    {
        this.CloseButton.onClick.RemoveAllListeners();
        this.ExtendButton.onClick.RemoveAllListeners();
        Control.Enable();
    }
}
