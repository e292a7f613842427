using UnityEngine;
using System.Collections.Generic;

public class EntityStorage : EntityBase
{
	public ItemPrice[] needMaterials;
	
	//конструктор по-умолчанию
	public static EntityStorage instance;
	public EntityStorage() {}
	
	private static readonly string STORAGE_CAPACITY_NAME = "storage-cap";
	
	/// <summary>Стартовая вместимость</summary>
	private static int baseCapacity = 75;
	
	/// <summary>Шаги прокачки</summary>
	private static int stepCapacity = 25;
	
	/// <summary>Следующий порог прокачки</summary>
	public int nextCapacity
	{
		get { return capacity + stepCapacity; }
	}
	
	/// <summary>Текущий уровень улучшений</summary>
	public static int CurrentLevel
	{
		get{ return (capacity - baseCapacity) / stepCapacity;}
	}
	
	/// <summary>
	/// Вместимость склада
	/// </summary>
	public static int capacity
	{
		get	
		{
			int currentCap = PlayerItems.itemCount(STORAGE_CAPACITY_NAME);
			if (currentCap < baseCapacity)
				return baseCapacity;
			else
				return currentCap;	
		}
		set
		{
			if(Profile.MyFarm && value > capacity)
			{
				PlayerItems.SetItemCount(STORAGE_CAPACITY_NAME, value);
			}
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		WhoAmI = EntityTypes.STORAGE;
		instance = this;
		mapObject.canUse = false;
	}
	
	public static string Serialized = string.Empty;
	
	public override void Show()
	{
		if(texturedObject != null && !texturedObject.activeSelf)
			texturedObject.SetActive(true);
	}
	
	public override void Hide()
	{
		if(texturedObject != null && texturedObject.activeSelf)
			texturedObject.SetActive(false);
	}
	
	void Start()
	{
		launch();
	}
	
	/// <summary>Рассчитаем количество необходимых материалов для улучшения склада</summary>
	public void calcMaterials()
	{
		int[] basicNeed = new int[] { 2, 2, 1 };
		
		for(int i = 0; i < needMaterials.Length; i++)
		{
			if(i < basicNeed.Length)
				needMaterials[i].count = basicNeed[i] + CurrentLevel * 2;
			else
				needMaterials[i].count = 1 + CurrentLevel * 2;
		}
	}
	
	/// <summary>Проверяет есть ли требуемые ресурсы для улучшения и обновляет их количество</summary>
	public bool upGrade()
	{
		//проверка необходимого
		foreach(ItemPrice material in needMaterials)
			if (material!=null)
				if(PlayerItems.itemCount(material.typeName) < material.count)
				return false;
		
		// повысим вместимость склада
		capacity += stepCapacity;

		foreach(ItemPrice material in needMaterials)
			if (material!=null)
				PlayerItems.RemoveItem(material.typeName, material.count, gameObject, "storeUp");
		
		calcMaterials();
		return true;
	}

	/// <summary>Проверяет может ли склад вместить полученные товары</summary>
	public bool canAccommodate(EntityDropItem[] items)
	{
		int count = 0;
		foreach(EntityDropItem it in items)
		{
			//опыт и деньги, а так же обезьяны в счет не идут 
			if(it.itemType != "experience" && it.itemType != "coin")
				count += it.maxCount;
		}
		return canAccommodate(count);
	}
	
	public bool canAccommodate(IList<ItemPrice> items)
	{
		var count = 0;
		foreach (var it in items)
		{
			//опыт и деньги, а так же обезьяны в счет не идут 
			if(it.typeName != "experience" && it.typeName != "coin")
				count += it.count;
		}
		return canAccommodate(count);
	}
	
	public bool canAccommodate(string item, int count)
	{
		//опыт и деньги, а так же обезьяны в счет не идут 
		if(item != "experience" && item != "coin")
			if(!canAccommodate(count))
				return false;
		return true;
	}
	
	/// <summary>Проверят может ли склад вместить определённое количество товаров</summary>
	public static bool canAccommodate(int count)
	{
		return capacity >= PlayerItems.TotalCount + count;
	}
	
	/// <summary>
	/// Сериализация, 
	/// т.к. метод переопределён сериализацией в нём не было необходимости
	/// </summary>
	public override JSONObject Serialize()
	{
		return base.Serialize();
	}
	
	public override void LoadParameters(JSONObject data)
	{
		base.LoadParameters(data);
		
		//вычленим данные
		if(data.HasField("capacity"))
		{
			capacity = (int)data.GetField("capacity").n;
			if(Profile.MyFarm && PlayerItems.TotalCount > nextCapacity)
				while(PlayerItems.TotalCount > capacity)
					capacity += stepCapacity;
		}
		AttachToParent();
		//попробуем нормализировать если вдруг склад стоит в неразрешённом месте
		mapObject.normalize();
	}

	/// <summary>Вызывается при создании</summary>
	public override void launch(bool forcibly = false)
	{
		if(Serialized != string.Empty)
		{
			LoadParameters(new JSONObject(Serialized));
		}
		else
		{
			//попробуем нормализировать если вдруг храм стоит в неразрешённом месте
			mapObject.normalize();
		}
		currentState = GetStateByName(defaultState);
		calcMaterials();
		AttachToParent();
	}
	
	public override PlaintState ActionState()
	{
		return PlaintState.NONE;
	}
	
	public override bool setJob(string pName)
	{
		return false;
	}
	public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
	{
		return false;
	}
	public override void harvest()
	{
		return;
	}
	public override void boost()
	{
		return;
	}
	public override int boostPrice()
	{
		return 0;
	}
	
	public override void ChangeState(string stateName)
	{
	}
	
	public override void NextState()
	{
	}
	
	public override bool revert{get;set;}
	
	public override void stop(){}
	public override void AttachToParent()
	{
		if(myTrans.parent == null)
			myTrans.parent = PlayerEntities.instance.gameObject.transform;
	}
	
	public override void ChangeViewState(AnimationSituation pSituation)
	{
	}

	#region input
	public override void OnClick()
	{
		ShowMenu();
	}

	public override void ShowMenu()
	{
		IsoCameraMove.SetTarget(transform.position);
		UIManager.Instance.OpenWindow<UIStorage>();
	}
	#endregion
}
