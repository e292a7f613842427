/*
 * Shows a small hint box near the mouse describing an item or an entity state: the needed items,
 * which entity produces the result, and how much it yields in what time. The two Init overloads
 * open the window only when training allows UI_OPEN, start a LoadItem coroutine that fills the box
 * in steps 0.1 seconds apart, and move the hintShadow button under the calling control. Clicking
 * that shadow, or calling HideHint, moves it back under this window and closes it; closing also
 * runs the static onClose callback and stops pending loads.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class UIHint : WindowBase
{
    public Text label;
    public Text count;
    public UIItemsList ItemsList;
    public RectTransform hintTransform;
    public RectTransform hintBG;
    private Canvas _myCanvas;
    public Button hintShadow;
    public Text ProduceText;
    /// <summary>
    /// Set by the entity overload of Init and read by LoadItem(EntityStateType) to choose between
    /// the feed branch and the plain drop list.
    /// </summary>
    private EntityBase parentEntity;
    public static Action onClose;
    #region BaseActions
    public override void OnOpen()
    {
        hintShadow.onClick.AddListener(OnPointerDown);
        SetPosition();
        base.OnOpen();
    }
    public override void OnClose()
    {
        onClose.Execute();
        hintShadow.onClick.RemoveAllListeners();
        StopAllCoroutines();
        base.OnClose();
    }
    #endregion
    public void SetPosition()
    {
        Vector2 pos;

        // The mouse screen point is converted to canvas-local coordinates and then to world space
        // so it can be assigned to hintTransform.position.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_myCanvas.transform as RectTransform,Input.mousePosition, _myCanvas.worldCamera, out pos);
        pos = _myCanvas.transform.TransformPoint(pos);

        float width = this.hintBG.rect.width;
        // A pivot x outside 0..1 offsets the box from the cursor: near the left edge -0.25 puts it
        // to the right, elsewhere 1.25 puts it to the left; with a 300-wide background, a mouse at
        // x 200 is under 340 and gets the right-hand side.
        if (Input.mousePosition.x < (width + 40f))
        {
            this.hintTransform.pivot = new Vector2(-0.25f, 0.5f);
        }
        else
        {
            this.hintTransform.pivot = new Vector2(1.25f, 0.5f);
        }
        this.hintTransform.position = pos;
    }

    /// <summary>
    /// Для построек, животных и мобов.
    /// </summary>
    /// <param name="item">Название предмета.</param>
    /// <param name="needCount">Необходимое количество.</param>
    protected IEnumerator LoadItem(string item, int needCount)
    {
        yield return new WaitForSeconds(0.1f);
        ItemsList.Clear (0);
        var product = ItemsList.getElement(0) as UINeedItem;
        product.Init(item, PlayerItems.itemCount(item), needCount);
        yield return new WaitForSeconds(0.1f);
        ProduceText.gameObject.SetActive(false);
        label.text = Language.GetValue(item);
        var produceEntity = Entities.getWaysToMake(item).First();
        ProduceText.gameObject.SetActive(true);
        ProduceText.text = Language.GetValue("produce") + ": " + Language.GetValue(produceEntity.name);
        string time = null;
        EntityStateType state = null;

        // Animals take drops from their ready state but the time from the state named after the
        // entity; other producers use the state named after the item itself.
        if (produceEntity.WhoAmI == EntityTypes.ANIMAL)
        {
            state = produceEntity.GetStateByName("ready");
            time = Clocks.secToStr(produceEntity.GetStateByName(produceEntity.name).timer);
        }
        else
        {
            state = produceEntity.GetStateByName(item);
            time = Clocks.secToStr(state.timer);
        }

        // Experience drops are skipped, and each remaining drop overwrites label and count, so the
        // last one in the list is what shows.
        foreach (var it in state.dropItems)
        {
            if (it.itemType != "experience")
            { 
                label.text = Language.GetValue(it.itemType);
                count.text = Language.GetValue("MAKE_FOR", it.maxCount.ToString(), time);
            }
        }

        yield return new WaitForSeconds(0.1f);
    }
    /// <summary>
    /// Вызывается для получения информации о состоянии.
    /// </summary>
    /// <param name="state">State.</param>
    protected IEnumerator LoadItem(EntityStateType state)
    {
        yield return new WaitForSeconds(0.1f);
        ItemsList.Clear (0);
        var recipe = state.requiredItems;
        int i = 0;
        foreach(var ingredient in recipe)
        {
            var product = ItemsList.getElement(i) as UINeedItem;
            product.Init(ingredient);
            i++;
        }
        yield return new WaitForSeconds(0.1f);
        label.text = "No Drop?";
        ProduceText.gameObject.SetActive(false);

        // Если это пищевод то заходим в этот кусок.
        if (parentEntity.WhoAmI == EntityTypes.MOB || parentEntity.WhoAmI == EntityTypes.ANIMAL)
        {
            // For mobs and animals the first required item is treated as their feed, and the hint
            // describes how that feed is produced instead of this state's own output.
            var whoNeed = state.requiredItems[0].typeName;
            label.text = Language.GetValue(whoNeed);
            var produceEntity = Entities.getWaysToMake(whoNeed).First();

            ProduceText.gameObject.SetActive(true);
            ProduceText.text = Language.GetValue("produce") + ": " + Language.GetValue(produceEntity.name);

            string time = string.Empty;
            
            if (produceEntity.WhoAmI == EntityTypes.ANIMAL)
            {
                state = produceEntity.GetStateByName("ready");
                time = Clocks.secToStr(produceEntity.GetStateByName(produceEntity.name).timer);
            }
            else
            {
                state = produceEntity.GetStateByName(whoNeed);
                time = Clocks.secToStr(state.timer);
            }
            foreach (var it in state.dropItems)
            {
                if (it.itemType != "experience") {
                    label.text = Language.GetValue (it.itemType);
                    count.text = Language.GetValue ("MAKE_FOR", it.maxCount.ToString (), time);
                }
            }
        }
        else
        {
            // Other entities show the drops of the given state itself, timed with that state's own
            // timer.
            foreach (var it in state.dropItems)
            {
                if (it.itemType != "experience") {
                    label.text = Language.GetValue (it.itemType);
                    count.text = Language.GetValue ("MAKE_FOR", it.maxCount.ToString (), Clocks.secToStr (state.timer));
                }
            }
        }

        yield return new WaitForSeconds(0.1f);
    }
    /// <summary>
    /// Показывает информацию в боксе. 
    /// </summary>
    /// <param name="item">Название предмета.</param>
    /// <param name="count">Необходимое количество.</param>
    public bool Init(string item, int count, UINeedItem parentControl)
    {
        if (Traning.IsEnabled(EnableAction.UI_OPEN))
        {
            hintTransform.localScale = Vector3.zero;
            Open();
            StartCoroutine(LoadItem(item, count));
            hintShadow.transform.SetParent(parentControl.transform);
            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// Показывает информацию в боксе.
    /// </summary>
    /// <param name="pEs">Отображаемая сущность.</param>
    /// <param name="pState">Состояние сущности.</param>
    public bool Init(EntityBase pEs, string pState, UIItemDrag item)
    {
        if (Traning.IsEnabled(EnableAction.UI_OPEN))
        {
            if(pEs)
            {
                EntityStateType state = pEs.GetStateByName(pState);
                parentEntity = pEs;
                // A missing state, or one without required items, shows no hint and returns false,
                // though parentEntity has already been replaced.
                if (state == null || state.requiredItems == null || state.requiredItems.Length < 1)
                    return false;
                hintTransform.localScale = Vector3.zero;
                Open();
                StartCoroutine(LoadItem(state));
                hintShadow.transform.SetParent(item.transform);
                return true;
            }
            return false;
        }
        else
            return false;
    }
    /// <summary>
    /// Скрываем контрол.
    /// </summary>
    public void HideHint()
    {
        hintShadow.transform.SetParent(transform);
        Close(false);
    }

    public void OnPointerDown()
    {
        Control.GUIClick = true;
        HideHint();
    }

    protected override void Awake ()
    {
        // The canvas is cached before base.Awake so SetPosition can use its transform and camera.
        _myCanvas = UIManager.Instance.canvas;
        base.Awake ();
    }
}
