/*
 * Draggable menu entry built from a menuState. Init sorts the caller into an item kind, then greys
 * and labels the entry when the player's level is below the state's minimum. The available setter
 * updates the count and level texts for each kind. Drags are ignored below the required level.
 * Drag start enlarges the icon and either plays the sow animation or hides the count, and drag end
 * shrinks it back. Clicking an entry whose item is not a tree opens the hint window, and the icon
 * stays enlarged until the hint closes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISeedItem : UIItemDrag, IPointerClickHandler
{
    private ItemTypes myTypes = ItemTypes.None;
    public string SowName = "wheat";
    public Text CounText, LevelText;
    public Image  CountBG;
    [SerializeField]
    protected Animation SowItemAnim;
    public Image BG;
    public PlaintState UseInState;
    public EntityTypes WhoItem;
    [HideInInspector]
    public GameObject MyItem;
    menuState _state;
    private bool Hint;

    private bool isAvailable = true;
    /// <summary>
    /// false applies the grayscale material. The Plant kind has no case, so for it only the
    /// material changes.
    /// </summary>
    public bool available
    {
        get { return isAvailable; }
        set { image.material = value ? null : Materials.Get(MaterialType.Grayscale);
              isAvailable = value;
        
              switch (myTypes)
              {
                case ItemTypes.Basket:
                   Basket(value);
                   break;
                case ItemTypes.Animal:
                   Animals(value);
                   break;
                case ItemTypes.Buisnes:
                   Buisnes(value);
                   break;
                case ItemTypes.Farm:
                   Farm(value);
                   break;
              }

        }
    }

    /// <summary>
    /// Checked in this order: a factory gives Buisnes; a tree or a cut flower bush gives Animal; a
    /// READY state gives Basket; otherwise a garden bed gives Farm and anything else gives Plant.
    /// _state must already be set.
    /// </summary>
    private void SetMyTypes(EntityTypes whoCall)
    {
        WhoItem = whoCall;
        if (whoCall == EntityTypes.FACTORY)
        {
            myTypes = ItemTypes.Buisnes;
            return;
        }
        if (whoCall == EntityTypes.TREE || (whoCall == EntityTypes.FlowerBush && _state.name == "cut"))
        {
            myTypes = ItemTypes.Animal;
            return;
        }
        if (_state.state == PlaintState.READY)
        {
            myTypes = ItemTypes.Basket;
            return;
        }
        myTypes = whoCall == EntityTypes.GARDENBED ? ItemTypes.Farm : ItemTypes.Plant;
    }

    public void Basket(bool available)
    {
        CounText.enabled = false;
        CountBG.enabled = false;
        LevelText.enabled = false;
    }

    /// <summary>
    /// The level label shows only when unavailable, and the count shows unless it is "1".
    /// </summary>
    public void Buisnes(bool available)
    {
        LevelText.enabled = !available;
        CountBG.enabled = false;
        if (_state.count != "1")
        {
            CounText.enabled = true;
            CounText.text = _state.count;
        }
        else
        {
            CounText.enabled = false;
        }
    }

    public void Animals(bool available)
    {
        CountBG.enabled =   true;
        LevelText.enabled = false;
        CounText.enabled = true;
        CounText.text = PlayerItems.itemCount(_state.icon).ToString();
    }

    /// <summary>
    /// Shows the held count of SowName when available, and the level label otherwise.
    /// </summary>
    public void Farm(bool available)
    {
        CountBG.enabled =   available;
        CounText.enabled =  available;
        LevelText.enabled = !available;
        if (available)
        {
            CounText.text = PlayerItems.itemCount(SowName).ToString();
        }
    }

    /// <summary>
    /// Any open hint is hidden and an enlarged icon reset before the level check, so even a locked
    /// entry closes the hint when dragged.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        if(Hint) UIManager.Instance.GetWindow<UIHint>().HideHint();
        if (IconScale) IconScale = false;
        if (_state.minLevel > Player.instance.level) return;
        IconScale = true;
        if (myTypes == ItemTypes.Farm)
        {
            SowItemAnim.CrossFade("Play", 0);
        }
        else
        {
            CountBG.enabled = false;
            CounText.enabled = false;
        }

        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        // Same level check as OnBeginDrag, so a locked entry never starts or ends the base drag.
        if (_state.minLevel > Player.instance.level) return;
        IconScale = false;
        base.OnEndDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (_state.minLevel > Player.instance.level) return;
        if (myTypes == ItemTypes.Farm)
        {
            // The Farm count is read again on every drag event.
            CounText.text = PlayerItems.itemCount(SowName).ToString();
        }

        base.OnDrag(eventData);
    }

    public override void Clear()
    {
        // The scale is reset at once, without a tween, before the base returns the image under the
        // item.
        image.transform.localScale = Vector3.one;

        if (gameObject.activeInHierarchy) SowItemAnim.CrossFade("Stop", 0);

        base.Clear();
    }

    /// <summary>
    /// _state is assigned before SetMyTypes reads it, and myTypes is set before the available
    /// setter runs its per-kind update.
    /// </summary>
    public void Init(menuState state, EntityTypes whoCall)
    {
        SowName = state.name;
        MyItem = state.obj;
        UseInState = state.state;
        _state = state;
        SetMyTypes(whoCall);
        ActiveBG(true);
        image.sprite = Sprites.GetSpriteByName(state.icon ?? state.name);
        if (Player.instance.level < state.minLevel)
        {
            LevelText.text = Language.GetValue("LEV", state.minLevel.ToString());
            available = false;
        }
        else
        {
            available = true;
        }
    }

    public void ActiveBG(bool b)
    {
        BG.enabled = b;
    }
    /// <summary>
    /// Same 0.15 s scale tween as the quest cell: 1 to 1.2 when set, 1.3 back to 1 when cleared.
    /// The getter treats any scale other than 1 as enlarged.
    /// </summary>
    private bool IconScale
    {
        get { return image.transform.localScale != Vector3.one; }
        set
        {
            TweenScale scaleAnim = image.GetComponent<TweenScale>();
            scaleAnim.from = value ? Vector3.one : Vector3.one * 1.3f;
            scaleAnim.to = value ? Vector3.one * 1.2f : Vector3.one;
            scaleAnim.duration = 0.15f;
            scaleAnim.ResetToBeginning();
            scaleAnim.PlayForward();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Entries without an item, or whose entity is a tree, open no hint.
        if (MyItem != null && MyItem.GetComponent<EntityBase>().WhoAmI != EntityTypes.TREE)
        {
            Control.GUIClick = true;
            IconScale = true;
            
            // OnHintClose unsubscribes itself, so each click adds one handler that runs once. Hint
            // is set only when Init reports that the hint opened.
            UIHint.onClose += OnHintClose;
            if (UIManager.Instance.GetWindow<UIHint>().Init(MyItem.GetComponent<EntityBase>(), SowName, this))
            { 
                Hint = true;
            }
        }
    }

    private void OnHintClose()
    {
        IconScale = false;
        Hint = false;
        UIHint.onClose -= OnHintClose;
    }
}
