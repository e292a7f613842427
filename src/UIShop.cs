/*
 * Shop window that lists ShopTable entries for one page, with tabs, a close button and an optional
 * preselected entity. changePage fetches the page's types, resets the tabs and restarts the
 * loadItems coroutine. loadItems orders items with FillItems and either builds them one per frame
 * or, when OpenForEntity preselected a type, fills them at once and scrolls that type to the top.
 * BuyClose records the chosen type and closes with the static buy flag set, which the Buy property
 * reports only while training allows UI_OPEN. Training checks also gate opening and closing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIShop : WindowBase
{
    public static UIShop instance;
    public UIItemsList ItemsList;
	public UnityEngine.UI.Text TitleText;
	public Button CloseButton;
	public UIShopTab[] Tabs = new UIShopTab[6];
    public ScrollRect Scroll;
    /// <summary>
    /// Set true by SetAnimationOpenEnd and false on close; changePage sends the training
    /// page-switch signal only while it is true.
    /// </summary>
    private bool isOpen = false;
    private ShopType currentType;
  
    public string currentPage;

    /// <summary>
    /// Cleared on every open and set by BuyClose.
    /// </summary>
    public static bool buy = false;
    private ShopType lastEntity;
    private Coroutine loading;

    /// <summary>
    /// Действия после открытия магаза
    /// </summary>
    public void SetAnimationOpenEnd()
    {
        isOpen = true;

        Traning.changeState(EnableAction.SHOP_PAGE_SWITCH, gameObject);
    }

    protected override void Awake()
    {
        instance = this;

        base.Awake();
    }

    public override void OnOpen()
    {
		Control.Disable ();
		CloseButton.onClick.AddListener(() => Close(false));

		changePage(currentPage);

		buy = false;

		base.OnOpen();
    }

    public override void OnClose()
    {
        CloseButton.onClick.RemoveAllListeners();
        
		Control.Enable ();
        isOpen = false;
		
		base.OnClose ();
    }

    protected override bool TryClose()
    {
        return Traning.IsEnabled(EnableAction.UI_CLOSE);
    }

    private void ResetTabs ()
	{
	    foreach (UIShopTab tab in Tabs)
	    {
	        tab.Reset(currentPage);
	    }
	}

    /// <summary>
    /// Orders types for display: an item locked by level is keyed by its required level, one locked
    /// for any reason other than NEEDENTITY gets 100, and the rest get 0. Adding i/1000 keeps the
    /// original order within a group, e.g. the third type (i = 2) needing level 5 gets 5.002. A key
    /// already taken is skipped, which leaves that type out.
    /// </summary>
    public static List<ShopType> FillItems(Dictionary<string, ShopType> types)
    {
        SortedList<float, ShopType> list = new SortedList<float, ShopType>();
        float i = 0;
        foreach (ShopType tp in (types.Values))
        {
            float sortKey = 0;
            sortKey = (tp.disabled != null && tp.disabled.type != disType.NEEDENTITY) ? (tp.disabled.type == disType.NEEDLEVEL ? tp.disabled.count : 100) : 0;
            sortKey += (i / 1000f);
            if (!list.ContainsKey(sortKey))
                list.Add(sortKey, tp);

            i++;
        }

        return (new List<ShopType>(list.Values));
    }

    /// <summary>
    /// Загрузка товаров
    /// </summary>
    /// <param name="types"></param>
    private IEnumerator loadItems(Dictionary<string, ShopType> types)
    {
        // Without a preselected type the list is cleared and rebuilt one item per frame; with one,
        // it is resized to the type count and filled in a single pass so the selection is found
        // right away.
        if (currentType == null)
        {
             ItemsList.Clear();
        }
        else
        {
            ItemsList.RefreshList(types.Count);
        }
        
        yield return null;
        int i = 0;
        List<ShopType> sortedTypes = FillItems(types);
        UIShopItem selectedItem = null;
        UIShopItem item;
        if (currentType == null)
        {
            foreach (ShopType tp in sortedTypes)
            {
                item = (UIShopItem) ItemsList.getElement(i);
                item.Init(tp);
                i++;
                yield return null;
            }
        }
        else
        {
            foreach (ShopType tp in sortedTypes)
            {
                item = (UIShopItem)ItemsList.getElement(i);
                item.Init(tp);
                // Reference match with the preselected type; clearing currentType stops later page
                // loads from selecting it again.
                if (currentType == tp)
                {
                    currentType = null;
                    selectedItem = item;
                }
                i++;
            }
        }

        if (selectedItem != null)
        {
            // The chosen item is moved to the top and the content scrolled to y = 235.
            selectedItem.transform.SetAsFirstSibling();
            Scroll.content.localPosition = new Vector3(Scroll.content.localPosition.x, 235, Scroll.content.localPosition.z);
        }
    }

    public void changePage(string pName = "")
    {
        // An empty name reloads the current page.
        if (pName == "") pName = currentPage;
        currentPage = pName;
        ResetTabs();
        var types = ShopTable.getTypes(EntityBase.calcStat(), pName);
       
        // The previous fill is stopped so two coroutines never write into the same list.
        if (loading != null)
            StopCoroutine(loading);
        loading = StartCoroutine(loadItems(types));
        if (isOpen)
        {
            Traning.changeState(EnableAction.SHOP_PAGE_SWITCH, gameObject);
        }
    }

    /// <summary>
    /// Открытие окна для покупки
    /// </summary>
    /// <param name="pName"></param>
    public void Show(string pName)
    {
        this.currentPage = pName;
        Open();
    }

    /// <summary>
    /// Open shop for entity
    /// </summary>
    /// <param name="entityName"></param>
    public void OpenForEntity(string entityName)
    {
        SetSelectedEntity(entityName);
        Open();
    }


    /// <summary>
    /// Set entity to buy
    /// </summary>
    /// <param name="entityName"></param>
	private void SetSelectedEntity(string entityName)
    {
        // entityName should match a name in ShopTable.types, since currentPage is read from the
        // match.
        currentType = null;
        foreach (ShopType type in ShopTable.types)
        {
            if (type.name == entityName)
            {
                currentType = type;
                break;
            }
        }
        
        currentPage = currentType.page;
    }

    	#region Вспомогательные функции

	/// <summary>
	/// Покупка
	/// </summary>
	public static bool Buy
	{
		get { return (buy && Traning.IsEnabled(EnableAction.UI_OPEN));}
	}

	/// <summary>
	/// Выбор
	/// </summary>
	/// <param name="entity">Entity.</param>
	public void BuyClose(ShopType entity)
	{
		lastEntity = entity;
	    buy = true;
		Close (false);
	}

    #endregion

    #region Overriden Methods

    protected override bool TryOpen()
    {
        return Traning.IsEnabled(EnableAction.SHOP_OPEN);
    }

    public override bool Open(EntityBase _entity)
    {
		// Refuses a null entity, and any open while the type last chosen through BuyClose has a
		// disabled entry.
		if (_entity == null || (lastEntity != null && lastEntity.disabled != null)) return false;

        return base.Open(_entity);
    }

    #endregion
}
