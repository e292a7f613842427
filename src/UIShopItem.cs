/*
 * Shop list entry that is bought by dragging it sideways out of its scroll view. Every drag event
 * is forwarded to the parent ScrollRect so the list still scrolls. While the pointer stays in the
 * left quarter of the screen, the entry's dragger follows with a damped offset. Once the pointer
 * moves right of that, the drag ends, an entity is added for an enabled type and UIShop.BuyClose
 * runs. isBought then blocks repeats until the next press or drag start. Unavailable entries only
 * scroll and show greyed, without price or count.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIShopItem : UIItems, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    /// <summary>
    /// Multipliers on the dragger offset: x is applied after a power curve and y directly, so
    /// vertical movement is mostly suppressed.
    /// </summary>
    private static readonly Vector2 dragDelta = new Vector2(2f, 0.1f);
    /// <summary>
    /// Fraction of screen width; a pointer x at or below it keeps the item in the list instead of
    /// buying.
    /// </summary>
    private const float popThreshold = 0.25f;
    private bool isAvailable = true;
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
            // Looks up the enclosing ScrollRect only while none is held, so the search runs once
            // and again only if the held one is destroyed.
            if (!scroller)
                scroller = this.GetComponentInParent<ScrollRect>();
            return scroller;
        }
    }
    private bool isBought;

    public bool available
    {
        get
        {
            return this.isAvailable;
        }
        set
        {
            // Returning early skips re-toggling the labels and swapping the icon material when
            // nothing changed.
            if (this.isAvailable == value)
                return;
            this.isAvailable = value;
            this.coin.gameObject.SetActive(value);
            this.countLabel.gameObject.SetActive(value);
            this.priceLabel.gameObject.SetActive(value);
            // A null material makes the Image use the default UI material; unavailable items use
            // the grayscale one.
            this.icon.material = value ? null : Materials.Get(MaterialType.Grayscale);
        }
    }

    public static Action onStartDrag;

    public void Init(ShopType shopType)
    {
        this.dragger.localPosition = Vector3.zero;
        this.myType = shopType;
        this.priceLabel.text = this.myType.priceVal.ToString();
        this.countLabel.text = this.myType.countVal;
        this.nameLabel.text = this.myType.localeName;
        this.discriptionLabel.text = this.myType.localeInfo;
        this.icon.sprite = Sprites.GetSpriteByName(this.myType.name);
        // Available exactly when the shop type has no disabled value.
        this.available = this.myType.disabled == null;
    }

    public void OnDrag(PointerEventData eventData)
    {
        this.Scroller.OnDrag(eventData);
        if (!this.available)
            return;
        this.dragger.localPosition = eventData.position - eventData.pressPosition;
        // A purchase also needs training to allow SHOP_BUY for this item.
        if (this.isBought || !Traning.IsEnabled(EnableAction.SHOP_BUY, this.myType.name) || eventData.position.x / Screen.width <= popThreshold)
        {
            // Example: a horizontal offset of 100 becomes 100^0.65 ≈ 19.95 times 2 ≈ 39.9, with
            // its sign kept, and a vertical offset of 50 becomes 5.
            this.dragger.localPosition = new Vector3(Mathf.Pow(Mathf.Abs(this.dragger.localPosition.x), 0.65f) * Mathf.Sign(this.dragger.localPosition.x) * UIShopItem.dragDelta.x, this.dragger.localPosition.y * UIShopItem.dragDelta.y);
        }
        else
        {
            // Ends the drag first, which resets the dragger, clears GUIClick and notifies the
            // ScrollRect before the purchase proceeds.
            this.OnEndDrag(eventData);
            if (this.myType.disabled == null)
            {
                // The entity is added only for a type with no disabled value, but BuyClose below
                // runs in both cases.
                EntityBase entityBase = PlayerEntities.AddEntity(this, this.myType.name, true);
                if (entityBase)
                {
                    entityBase.shopItem = myType;
                    MapObject mapObject = entityBase.GetComponent<MapObject>();
                    if (mapObject)
                        mapObject.canUse = false;
                }
            }
            UIShop.instance.BuyClose(this.myType);
            // Blocks more purchases from the same gesture until OnPointerDown or OnBeginDrag
            // clears the flag.
            this.isBought = true;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this.isBought = false;
        // GUIClick is set on press and cleared in OnEndDrag.
        Control.GUIClick = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        this.isBought = false;
        this.Scroller.OnBeginDrag(eventData);
        // onStartDrag is static, so its subscribers hear a drag start from any shop item.
        Extensions.Execute(UIShopItem.onStartDrag);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Control.GUIClick = false;
        this.dragger.localPosition = Vector3.zero;
        this.Scroller.OnEndDrag(eventData);
    }
}
