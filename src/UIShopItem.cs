using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIShopItem : UIItems, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    private static readonly Vector2 dragDelta = new Vector2(2f, 0.1f);
    private const float popTreshold = 0.25f;
    private bool isAvalible = true;
    public Image icon;
    public Image coin;
    public Text priceLabel;
    public Text countLabel;
    public Text nameLabel;
    public Text discriptionLabel;
    [SerializeField]
    private Transform dragger;
    private ShopType myType;
    private ScrollRect scroller;
    private ScrollRect Scroller
    {
        get
        {
            if (!(bool) scroller)
                scroller = this.GetComponentInParent<ScrollRect>();
            return scroller;
        }
    }
    private bool isBuyed;

    public bool avalible
    {
        get
        {
            return this.isAvalible;
        }
        set
        {
            if (this.isAvalible == value)
                return;
            this.isAvalible = value;
            this.coin.gameObject.SetActive(value);
            this.countLabel.gameObject.SetActive(value);
            this.priceLabel.gameObject.SetActive(value);
            this.icon.material = value ? (Material) null : Materials.Get(MaterialType.Grayscale);
        }
    }

    public static Action onStartDrug;

    public void Init(ShopType entities)
    {
        this.dragger.localPosition = Vector3.zero;
        this.myType = entities;
        this.priceLabel.text = this.myType.priceVal.ToString();
        this.countLabel.text = this.myType.countVal;
        this.nameLabel.text = this.myType.localeName;
        this.discriptionLabel.text = this.myType.localeInfo;
        this.icon.sprite = Sprites.GetSpriteByName(this.myType.name);
        this.avalible = this.myType.disabled == null;
    }

    public void OnDrag(PointerEventData eventData)
    {
        this.Scroller.OnDrag(eventData);
        if (!this.avalible)
            return;
        this.dragger.localPosition = (Vector3) (eventData.position - eventData.pressPosition);
        if (this.isBuyed || !Traning.IsEnabled(EnableAction.SHOP_BUY, this.myType.name) || eventData.position.x / (float) Screen.width <= 0.25f)
        {
            this.dragger.localPosition = new Vector3(Mathf.Pow(Mathf.Abs(this.dragger.localPosition.x), 0.65f) * Mathf.Sign(this.dragger.localPosition.x) * UIShopItem.dragDelta.x, this.dragger.localPosition.y * UIShopItem.dragDelta.y);
        }
        else
        {
            this.OnEndDrag(eventData);
            if (this.myType.disabled == null)
            {
                EntityBase entityBase = PlayerEntities.AddEntity((MonoBehaviour) this, this.myType.name, true);
                if ((bool) entityBase)
                {
                    entityBase.shopItem = myType;
                    MapObject component = entityBase.GetComponent<MapObject>();
                    if ((bool) component)
                        component.canUse = false;
                }
            }
            UIShop.instance.BuyClose(this.myType);
            this.isBuyed = true;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this.isBuyed = false;
        Control.GUIClick = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        this.isBuyed = false;
        this.Scroller.OnBeginDrag(eventData);
        Extensions.Execute(UIShopItem.onStartDrug);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Control.GUIClick = false;
        this.dragger.localPosition = Vector3.zero;
        this.Scroller.OnEndDrag(eventData);
    }
}
