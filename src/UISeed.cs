/*
 * Builds the drag-out menu of states an entity offers and pages it six to a page. Open gathers
 * states into AvailStates, either from every animal in the entity's yard or from the entity
 * itself. SetList sorts them by minLevel and cuts them into recipePages, and ShowCurrentPage fills
 * the grid one item per frame. Drag start and end arrive through static UIItemDrag events that
 * OnOpen subscribes and OnClose unsubscribes, so the two must stay paired. currentPageNumber
 * returns to 0 only on close or wraparound.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class menuStateComparer : IComparer<menuState>
{
    /// <summary>
    /// Orders by minLevel ascending with null entries first; equal levels compare as 0, so
    /// List.Sort may leave entries of one level in any order.
    /// </summary>
    public int Compare(menuState x, menuState y)
    {
        if (x == null)
        {
            if (y == null) return 0;
            return -1;
        }
        if (y == null) return 1;

        if (x.minLevel == y.minLevel) return 0;

        if (x.minLevel < y.minLevel) return -1;

        return 1;
    }

}

public class menuState
 {
     public GameObject obj;
     public string name;
     public string icon;
     public string count;
     public PlaintState state;
     public int minLevel;

     public menuState(GameObject pObj, string pName, string pIcon, PlaintState pState, string pCount, int pMinLevel)
     {
         obj = pObj;
         name = pName;
         icon = pIcon;
         state = pState;
         count = pCount;
         minLevel = pMinLevel;
     }

 }

public class UISeed : WindowBase
{
    public UIItemsList ItemsList;
    public UIItemsList pagesIndicators;
    public GameObject HidedGameObject;
    public GameObject bigBG;
    public GameObject smallBG;
    public Button NextPageButton;
    public UIProduction UIProduction;

    private Vector2 startPosition;

    private EntityBase _entity;

    private int itemOnPagesCount = 6;
    private List<List<menuState>> recipePages = new List<List<menuState>>();
    private List<menuState> AvailStates = new List<menuState>();
    public GameObject arrow;
    private int currentPageNumber;

    private static menuStateComparer MSC = new menuStateComparer();

    protected void SetAxis(bool vertical)
    {
        arrow.SetActive(!Traning.Active);
        bigBG.SetActive(vertical);
        smallBG.SetActive(!vertical);
        (ItemsList).GetComponent<GridLayoutGroup>().startAxis = !vertical 
            ? GridLayoutGroup.Axis.Horizontal 
            : GridLayoutGroup.Axis.Vertical;
    }

    private void SetIndicatorsActive(bool act = true)
    {
        pagesIndicators.gameObject.SetActive(act);
        if (!act) return;
        for (int i = 0; i < recipePages.Count; i++)
        {
            ((SpriteToggle) pagesIndicators.getElement(i)).active = (i == currentPageNumber);
        }
    }

    /// <summary>
    /// Sorts AvailStates, which Open passes in as recipes, then splits it into pages of
    /// itemOnPagesCount. ind counts entries on the page being built; once it reaches 6, the next
    /// entry copies that page into recipePages and starts a new page. Example: 14 unlocked states
    /// give pages of 6, 6 and 2.
    /// </summary>
    private void SetList(List<menuState> recipes)
    {
        AvailStates.Sort(MSC);
        recipePages.Clear();
        int ind = 0;
        List<menuState> newList = new List<menuState>();
        foreach (menuState ms in recipes)
        {
            if (ind < itemOnPagesCount)
            {
                ind++;
                newList.Add(ms);
            }
            else
            {
                recipePages.Add(new List<menuState>(newList));
                newList.Clear();
                newList.Add(ms);
                ind = 1;

            }
            // The loop stops right after adding the first state above the player's level, so one
            // locked entry is shown as the last item. Example: player level 5 and minLevels 1, 3,
            // 7, 9 give one page holding 1, 3 and 7.
            if (ms.minLevel > Player.instance.level)
            {
                break;
            }
        }
        // Flushes the final partial page, so recipePages holds no empty page and Open can read
        // recipePages[0][0] once Count is above 0.
        if (newList.Count > 0)
        {
            recipePages.Add(new List<menuState>(newList));
            newList.Clear();
        }

        // Page indicators show only when there is more than one page.
        SetIndicatorsActive(recipePages.Count > 1);
    }

    private void LoadList(EntityBase es)
    {
        AvailStates.Clear();
        EntityYard yard;
        yard = null;
        // An entity tied to a building whose move target is an EntityYard shows the combined
        // states of the animals in it; the as cast gives null for other targets, which falls back
        // to the entity's own states.
        if (es.myBuilding != "")
        {
            EntityBase myYard = es.getMoveTarget();
            if (myYard != null)
            {
                yard = (myYard as EntityYard);
            }
        }
        if (yard != null)
        {
            foreach (EntityAnimal animal in yard.items)
            {
                if (animal != null)
                {
                    List<menuState> animalStates = animal.getAvailStates();
                    addItems(es.gameObject, animalStates);

                }
            }
        }
        else
        {
            List<menuState> states = es.getAvailStates();
            addItems(es.gameObject, states);
        }
    }

    /// <summary>
    /// Merges newStates into AvailStates, treating entries with equal name and icon as one. The
    /// first copy is kept, but its obj is replaced when the new copy belongs to baseObject, so the
    /// merged entry points at the entity that opened the menu.
    /// </summary>
    private void addItems(GameObject baseObject, List<menuState> newStates)
    {
        foreach (menuState ms_new in newStates)
        {
            bool exist = false;
            foreach (menuState ms_exist in AvailStates)
            {
                if ((ms_exist.name == ms_new.name) && (ms_exist.icon == ms_new.icon))
                {
                    exist = true;
                    if (baseObject == ms_new.obj)
                    {
                        ms_exist.obj = ms_new.obj;
                    }
                    break;
                }
            }
            if (!exist) AvailStates.Add(ms_new);
        }
    }


    /// <summary>
    /// Advances with wraparound: with 3 pages, moving on from page 2 makes 3, which is not below
    /// the count, so it returns to 0. Any fill still running is stopped before the page is redrawn.
    /// </summary>
    private void NextPage()
    {
        currentPageNumber++;
        if (recipePages.Count > currentPageNumber)
        {
            StopAllCoroutines();
            StartCoroutine(ShowCurrentPage());
        }
        else
        {
            currentPageNumber = 0;
            StopAllCoroutines();
            StartCoroutine(ShowCurrentPage());
        }

        SetIndicatorsActive();
    }

    /// <summary>
    /// Показать текущую страницу 
    /// </summary>
    private IEnumerator ShowCurrentPage()
    {
        // Clears the grid and picks the layout for the page size, then waits a frame before
        // setting up the items one per frame in page order.
        ItemsList.Clear();
        if (recipePages.Count > 0)
        {
            SetAxis(recipePages[currentPageNumber].Count > 2);
        }

        yield return null;

        int i = 0;
        if (recipePages.Count > 0)
        {
            foreach (var state in recipePages[currentPageNumber])
            {
                ((UISeedItem)ItemsList.getElement(i)).Init(state, _entity.WhoAmI);
                i++;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Acts only while training allows FACTORY_ADD. For a factory the drop counts only if the
    /// pointer moved more than 5 pixels from where the drag began; the menu is then left and either
    /// closed or the production window opened. For other entities the menu is left, then closed or
    /// the current page redrawn to bring back items hidden at drag start.
    /// </summary>
    private void OnRecipeDragEnd()
    {
        if (Traning.IsEnabled(EnableAction.FACTORY_ADD))
        {
            if (_entity.WhoAmI == EntityTypes.FACTORY)
            {
                float distance = Vector3.Distance(startPosition, Input.mousePosition);
                if (distance > 5)
                {
                    Control.instance.leaveMenu();

                    _entity.AnimateClick();
                    if (Traning.Active && Traning.IsEnabled(EnableAction.UI_CLOSE))
                    {
                        Close(false);
                    }
                    else
                    {
                        UIProduction.Open(_entity);
                    }
                }
            }
            else
            {
                Control.instance.leaveMenu();

                if (Traning.IsEnabled(EnableAction.UI_CLOSE))
                {
                    Close(false);
                }
                else
                {
                    StopAllCoroutines();

                    StartCoroutine(ShowCurrentPage());
                }
            }
        }
    }

    protected virtual void HidePanelAndItems()
    {
        bigBG.SetActive(false);
        smallBG.SetActive(false);
        arrow.SetActive(false);

        SetIndicatorsActive(false);

        // Items being dragged stay active with only their background hidden, while every other
        // item is deactivated.
        UISeedItem[] listItems = GetComponentsInChildren<UISeedItem>();
        foreach (UISeedItem listItem in listItems)
        {

            if (!listItem.isDragging)
                listItem.gameObject.SetActive(false);
            else
            {
                listItem.ActiveBG(false);
            }
        }
    }

    private void OnRecipeDragStart(UIItemDrag pItem)
    {
        // Saved for the 5 pixel check in OnRecipeDragEnd.
        startPosition = Input.mousePosition;
        Control.instance.activeItem = (UISeedItem) pItem;

        // Factory menus stay visible while dragging and skip the per-frame drag polling.
        if (_entity.WhoAmI == EntityTypes.FACTORY) return;

        HidePanelAndItems();

        StartCoroutine(Drag());
    }

    /// <summary>
    /// Runs once per frame while the left mouse button is held, forwarding to Control.instance.Drag
    /// when training allows FACTORY_ADD.
    /// </summary>
    private IEnumerator Drag()
    {
        while (Input.GetMouseButton(0))
        {
            if (Traning.IsEnabled(EnableAction.FACTORY_ADD))
            {
                Control.instance.Drag();
            }
            yield return null;
        }
    }

    public override bool Open (EntityBase es)
    {
        if (es == null)
            return false;

        _entity = es;

        LoadList(es);
        SetList(AvailStates);

        // After sorting, recipePages[0][0] has the lowest minLevel, so if even it is above the
        // player's level every tree state is locked; the required level is shown as soaring text
        // and the window stays closed.
        if (_entity.WhoAmI == EntityTypes.TREE && 
            (recipePages.Count > 0) &&
            (recipePages[0][0].minLevel > Player.instance.level))
        {
            SoaringText.instance.Show(recipePages[0][0].minLevel);
            return false;
        }
        return base.Open(es);
    }

    public override void OnOpen()
    {
        // Paired with RemoveAllListeners in OnClose; each open adds one listener.
        NextPageButton.onClick.AddListener(NextPage);

        Control.Disable();

        UIItemDrag.onRecipeDragStart += OnRecipeDragStart;
        UIItemDrag.onRecipeDragEnd += OnRecipeDragEnd;

        Traning.changeState(EnableAction.ENTITY_SEED_SHOW);

        // Passing true includes inactive items, so items deactivated by an earlier drag are reset
        // too.
        UISeedItem[] ListItems = GetComponentsInChildren<UISeedItem>(true);
        foreach (UISeedItem listItem in ListItems)
        {
            listItem.Clear();
        }

        StopAllCoroutines();
        StartCoroutine(ShowCurrentPage());

        // Factories show the production window beside the menu; for other entities it is closed.
        if (_entity.WhoAmI == EntityTypes.FACTORY)
        {
            UIProduction.Open(_entity);            
        }
        else
        {
            UIProduction.OnClose();
        }

        base.OnOpen();
    }

    public override void OnClose()
    {
        NextPageButton.onClick.RemoveAllListeners();
        ItemsList.Clear();
        HidedGameObject.SetActive(true);
        // The next open starts from the first page.
        currentPageNumber = 0;
        Control.instance.activeItem = null;

        Control.Enable();

        UIItemDrag.onRecipeDragStart -= OnRecipeDragStart;
        UIItemDrag.onRecipeDragEnd -= OnRecipeDragEnd;

        if (_entity.WhoAmI == EntityTypes.FACTORY)
        {
            UIProduction.OnClose();
        }
        base.OnClose();
    }

    protected override void Awake()
    {
        Settings = WindowSettings.TransparentBack;
        base.Awake();
    }
}
