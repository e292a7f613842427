/*
 * Runs a farm festival trader: it keeps a limited list of goods the player can buy with coins,
 * takes goods the player sells and turns them into pending coin rewards, and restocks the list at
 * set hours of the day. Buy and Sell change the player's inventory through PlayerItems, and Sell
 * starts a timed job on EntityFestival whose length comes from the WaitTime formula. The stock
 * list, pending rewards and the two save timestamps are shared by the restock checks, Serialize
 * and Deserialize. Deserialize, driven by the static serializedData, decides whether to restore
 * saved goods or generate new ones, and a 15-second coroutine keeps checking for restocks while
 * the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FestivalManager : MonoBehaviour
{
    [Tooltip("Количество предметов, привозимых торговцем.")]
    public int SellItems = 4;

    [Tooltip("Максимальное количество предметов, которые можно продать торговцу.")]
    public int MaxBuyItems = 4;

    [Tooltip("Товары, которые будут включены в список при первой генерации")]
    public ItemPrice[] FirstGenerationItems;

    [Tooltip("Уровень, с которого будет доступен торговец")]
    public int Level = 1;

    [SerializeField]
    private float buyKoef = 1.1f;

    [SerializeField]
    private float sellKoef = 0.9f;

    [Tooltip("Формула для нахождения времени прибытия торговца после продажи. p - общая выручка с продажи товаров, l - уровень игрока")]
    public Expression WaitTime = new Expression("round(p / (1 + 0.1 * l)) * 30");

    [Tooltip("Вероятность получения семян")]
    public float seedChance = 0.8f;

    [Tooltip("Вероятность получения инструмента при генерации по времени")]
    public float toolChanceTimed = 0.2f;

    [Tooltip("Вероятность получения инструмента при генерации за рубины")]
    public float toolChanceBoosted = 0.5f;

    [Tooltip("Время обновления товаров")]
    public int[] RestockHours;

    /// <summary>
    /// Hour of the next restock, taken from Clocks.GetClosestHour(RestockHours) and compared
    /// against LastSaveUpdated by IsTimeReachedNow.
    /// </summary>
    [Tooltip("Следующее обновление товаров")]
    public int nextRestock;

    /// <summary>
    /// Saved state in JSON text that Deserialize parses; nothing in this class assigns it, and an
    /// empty or null value leaves the defaults in place.
    /// </summary>
    public static string serializedData;
    /// <summary>
    /// Pending rewards: coin entries added by Sell or drops set by AddReward, removed as the player
    /// claims them and saved under "r".
    /// </summary>
    public readonly List<ItemPrice> Reward = new List<ItemPrice>();

    /// <summary>
    /// Time of the last save, read from the "last" field; the offline restock check measures
    /// elapsed days from this value.
    /// </summary>
    public DateTime LastSave;
    /// <summary>
    /// Time the stock was last refreshed or loaded in this session; IsTimeReachedNow compares the
    /// current time against it.
    /// </summary>
    public DateTime LastSaveUpdated;
    public static Action OnFestivalItemUpdate;

    protected List<ItemFlagged> items;
    private Coroutine routine;
    private bool check;

    private bool isFirst;
    /// <summary>
    /// Until this moment the trader is away; a value in the future is saved under "t".
    /// </summary>
    public DateTime NextAvailable = DateTime.Now;

    /// <summary>
    /// Empty name gives 0, hidden items 0, seeds 5 and every other category 3.
    /// </summary>
    public int GetMaxBuyCount(string myItem)
    {
        if (myItem.Equals(string.Empty))
        {
            return 0;
        }

        var item = Items.GetItemType(myItem);
        switch (item.category)
        {
            case ItemCategory.HIDDEN:
                return 0;
            case ItemCategory.SEED:
                return 5;
            default:
                return 3;
        }
    }

    /// <summary>
    /// Table price times the factor times count, rounded, but never less than count, so each unit
    /// costs at least 1 coin. Example: price 10, count 3, factor 1.1 gives 33; a price of 0 gives
    /// 3.
    /// </summary>
    public int GetBuyPrice(string _item, int count)
    {
        var item = Items.GetItemType(_item);
        float koef = item.category != ItemCategory.TOOL ? buyKoef : 3f;
        return Mathf.Max(1, Mathf.RoundToInt(QuestTable.ItemPrice(_item) * koef * count), count);
    }

    /// <summary>
    /// Same rule with sellKoef. Example: price 10, count 3, factor 0.9 gives 27; an item missing
    /// from the price table yields count coins.
    /// </summary>
    public int GetSellPrice(string _item, int count)
    {
        return Mathf.Max(1, Mathf.RoundToInt(QuestTable.ItemPrice(_item) * sellKoef * count), count);
    }

    public static FestivalManager Current { get; internal set; }

    private void Awake()
    {
        // The most recently awakened instance becomes the static access point.
        Current = this;
    }

    private void Start()
    {
        // Starts the periodic restock check that runs for as long as the component stays enabled.
        StartCoroutine(CheckTimeOnline());
    }

    public List<ItemFlagged> BuyingItems
    {
        get
        {
            // Created on first access with capacity SellItems; AddItem keeps the list from growing
            // past that number.
            return items ?? (items = new List<ItemFlagged>(SellItems));
        }
    }

    public bool IsAvailable
    {
        get { return NextAvailable <= DateTime.Now; }
    }

    /// <summary>
    /// True once any entry before the first null refers to a known, non-hidden item type; entries
    /// after a null are never looked at, and an empty list gives false.
    /// </summary>
    public bool CanDepart(List<ItemPrice> _items)
    {
        foreach (var item in _items)
        {
            if (item == null) break;
            var type = Items.GetItemType(item.typeName);
            if (type != null && type.category != ItemCategory.HIDDEN)
            {
                return true;
            }
        }

        return false;
    }

    public int GetWaitTime(List<ItemPrice> _items)
    {
        return GetWaitTimeForReward(_items);
    }

    private int GetWaitTimeForReward()
    {
        return GetWaitTimeForReward(Reward);
    }

    /// <summary>
    /// Adds up table price times count over the non-null entries and feeds the sum as p and the
    /// player's level as l into WaitTime. The result is truncated to int and raised to at least 1,
    /// so a list of unpriced items still waits 1.
    /// </summary>
    private int GetWaitTimeForReward(List<ItemPrice> _rewards)
    {
        int price = 0;
        foreach (var reward in _rewards)
        {
            if (reward != null)
            {
                price += QuestTable.ItemPrice(reward.typeName) * reward.count;
            }
        }

        var time = (int) WaitTime.Evaluate(new Expression.Arg("p", price), new Expression.Arg("l", Player.instance.level));
        return Mathf.Max(1, time);
    }

    private int GetWaitTimeForReward(ItemPrice reward)
    {
        var price = reward == null ? 0 : QuestTable.ItemPrice(reward.typeName) * reward.count;
        var time = (int) WaitTime.Evaluate(new Expression.Arg("p", price), new Expression.Arg("l", Player.instance.level));
        return Mathf.Max(1, time);
    }

    public bool IsPendingReward { get { return Reward.Count > 0; } }

    private void StartTimer()
    {
        if (NextAvailable > DateTime.Now && routine == null)
        {
            routine = StartCoroutine(Timer());
        }
    }

    /// <summary>
    /// Polls once a second until NextAvailable has passed, then clears routine so StartTimer can
    /// launch another one.
    /// </summary>
    IEnumerator Timer()
    {
        var waiter = new WaitForSeconds(1.0f);
        while (NextAvailable > DateTime.Now)
        {
            yield return waiter;
        }

        routine = null;
    }

    /// <summary>
    /// Empty names, unknown types, hidden items and tools give 0. Plantable items always give 4.
    /// Anything else gets a random count that grows with how far the player's level exceeds the
    /// level at which the item can be crafted.
    /// </summary>
    protected int GetSellCount(string _item)
    {
        if (_item.Equals(string.Empty))
        {
            return 0;
        }

        var item = Items.GetItemType(_item);
        if(item == null)
        {
            return 0;
        }
        switch (item.category)
        {
            case ItemCategory.HIDDEN:
            case ItemCategory.TOOL:
                return 0;
            case ItemCategory.SEED:
            case ItemCategory.PRODUCT:
            default:
                if(item.plantable) return 4;
                var craftState = Entities.getCraftState(_item); 
                // The upper bound is exclusive. Example: 6 levels above the craft level gives 2 +
                // 6/3 = 4, so 1 to 3; at 9 or more levels the cap of 5 gives 1 to 4.
                return UnityEngine.Random.Range(1, Mathf.Min(5, 2 + (Player.instance.level - craftState.PlayerLevel)/3));
        }
    }

    public enum Result
    {
        Success,
        NotInTheList,
        NotEnoughSpace,
        NotEnoughMoney
    }

    /// <summary>
    /// Checked in this order: the item must be in the list and not bought yet, then it must fit in
    /// storage, then the player must hold enough coins.
    /// </summary>
    public Result CanBuy(ItemFlagged _item)
    {
        if (!BuyingItems.Contains(_item) || _item.IsBought)
        {
            return Result.NotInTheList;
        }

        var price = GetBuyPrice(_item.name, _item.Count);
        if (!EntityStorage.instance.canAccommodate(_item.name, _item.Count))
        {
            return Result.NotEnoughSpace;
        }
        if (PlayerItems.itemCount("coin") < price)
        {
            return Result.NotEnoughMoney;
        }

        return Result.Success;
    }

    public bool Buy(ItemFlagged _item, bool _forced = false)
    {
        // The price is taken before the checks, so a forced purchase is charged the same amount
        // without any of them.
        var price = new ItemPrice("coin", GetBuyPrice(_item.name, _item.Count));
        if (!_forced)
        {
            Result result = CanBuy(_item);
            switch (result)
            {
                case Result.NotEnoughMoney:
                    UIBank.instance.Open();
                    return false;
                case Result.NotEnoughSpace:
                    UIExtendStorage.instance.Open();
                    return false;
                case Result.NotInTheList:
                    return false;
            }
        }

        // Goods are added before the coins are taken; marking the entry as bought makes later
        // CanBuy calls return NotInTheList for it.
        PlayerItems.AddItem(_item.name, _item.Count, gameObject, false, false);
        PlayerItems.RemoveItem(price.typeName, price.count, gameObject, "festival");
        _item.IsBought = true;
        return true;
    }

    public bool CanSell(string _item, int count)
    {
        if (PlayerItems.itemCount(_item) < count)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// An empty list cannot be sold; null entries are skipped, and every other entry must be fully
    /// covered by the player's inventory.
    /// </summary>
    public bool CanSell(List<ItemPrice> _item)
    {
        if (_item.Count == 0)
        {
            return false;
        }

        foreach (var price in _item)
        {
            if (price != null && !CanSell(price.typeName, price.count))
            {
                return false;
            }
        }

        return true;
    }

    public bool Sell(List<ItemPrice> _items, bool _forced = false)
    {
        if (!_forced)
        {
            if (!CanSell(_items))
            {
                return false;
            }

            // If the sale would touch seeds the player is about to run out of, a confirmation
            // window is shown instead, and its callback repeats the sale with _forced set.
            var seed = PlayerEntities.checkSeeds(_items);
            if (seed != null)
            {
                UIManager.Instance.GetWindow<UILastSeed>().init(seed, () => Sell(_items, true));
                return false;
            }
        }

        foreach (var price in _items)
        {
            if (price == null) 
                continue;

            var amount = GetSellPrice(price.typeName, price.count);

            PlayerItems.RemoveItem(price.typeName, price.count, gameObject, "festival");
            // Each sold line adds its own coin entry, so three lines give three separate rewards
            // rather than one sum.
            Reward.Add(new ItemPrice("coin", amount));
        }

        var work = EntityFestival.Instance.GetStateByName("work");
        // The job length comes from the table value of the goods sold, not from the coins they
        // earned.
        work.timer = GetWaitTimeForReward(_items);
        EntityFestival.Instance.AddJob(work);
        return true;
    }

    public void AddReward(EntityDropItem[] rewards)
    {
        Reward.Clear();
        foreach (var reward in rewards)
        {
            // Replaces every pending reward, using each drop's maxCount as the amount.
            Reward.Add(new ItemPrice(reward.itemType, reward.maxCount));
        }
    }

    public bool GetRewards()
    {
        // Iterates over a copy because claimed entries are removed from Reward inside the loop;
        // anything that does not fit in storage stays pending.
        foreach (var reward in Reward.ToArray())
        {
            if (EntityStorage.instance.canAccommodate(reward.typeName, reward.count))
            {
                PlayerItems.AddItem(reward.typeName, reward.count, gameObject, false, false);
                Reward.Remove(reward);
            }
        }

        // Returns false while some reward is still unclaimed; the firework and hiding the safe
        // happen only once the list is empty.
        if (Reward.Count > 0)
        {
            return false;
        }

        UIManager.Instance.GetWindow<Firework>().Init(1.5f);
        UIManager.Instance.GetWindow<Firework>().Open(EntityFestival.Instance);
        EntityFestival.Instance.ShowSafe(false);
        return true;
    }

    /// <summary>
    /// Claims one reward if storage can take it; claiming the last one plays the same firework as
    /// GetRewards.
    /// </summary>
    public bool GetReward(ItemPrice _item)
    {
        if (EntityStorage.instance.canAccommodate(_item.typeName, _item.count))
        {
            PlayerItems.AddItem(_item.typeName, _item.count, gameObject, false, false);
            Reward.Remove(_item);
            if(Reward.Count == 0)
            {
                UIManager.Instance.GetWindow<Firework>().Init(1.5f);
                UIManager.Instance.GetWindow<Firework>().Open(EntityFestival.Instance);
                EntityFestival.Instance.ShowSafe(false);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ends the wait immediately and stops the running timer; when the wait is already over it does
    /// nothing.
    /// </summary>
    public void SpeedUp()
    {
        if (NextAvailable < DateTime.Now)
        {
            return;
        }
        NextAvailable = DateTime.Now;

        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }
    }

    /// <summary>
    /// Refills the stock: optional first-generation goods, then a chance for one tool, then up to
    /// three seeds, then random craftable goods until SellItems is reached. Nothing happens below
    /// the unlock level, and OnFestivalItemUpdate fires at the end.
    /// </summary>
    public void GenerateItems(bool timed)
    {
        if (Level > Player.instance.level)
        {
            return;
        }
        // A timed generation only goes ahead at player level 6, where it puts the first-generation
        // goods into the list.
        if (timed && Player.instance.level != 6)
        { //специальный начальный товарец
            return;
        }
        BuyingItems.Clear();


        if (timed)
        {
            // Backdates both save timestamps before adding the fixed first-generation goods.
            SetPrevDay();
            foreach (var item in FirstGenerationItems)
            {
                AddItem(new ItemFlagged(item.typeName, item.count));
            }
        }

        // A timed run uses the lower tool chance and other runs use the boosted one; at most one
        // random tool is added.
        if (UnityEngine.Random.value <= (timed ? toolChanceTimed : toolChanceBoosted))
        {
            var tools = Items.instance.GetByCategory(ItemCategory.TOOL);
            if (tools.Count > 0)
            {
                var item = tools.GetRandom();
                if (item != null)
                {
                    AddItem(new ItemFlagged(item.name, 1));
                }
            }
        }

        // Collects plantable products whose first way to make them is unlocked at the player's
        // level.
        var seeds = new List<ItemType>(8);
        foreach (var product in Items.instance.GetByCategory(ItemCategory.PRODUCT))
        {
            if(product.plantable)
            {
                var ways = Entities.getWaysToMake(product.name);
                if (ways != null && ways.Count >= 1)
                {
                    var entity = ways[0];
                    var craftState = entity.getCraftState(product.name);
                    if (craftState != null && craftState.PlayerLevel <= Player.instance.level)
                    {
                        seeds.Add(product);
                    }
                }
            }
        }

        var seedCount = 3;
        // Offers 4 of a seed the player has none of, with probability seedChance. The first seed
        // that is owned, fails the roll or does not fit ends the seed step, so later seeds get no
        // chance.
        foreach (var seed in seeds)
        {
            if (PlayerItems.itemCount(seed.name) == 0 && UnityEngine.Random.value <= seedChance)
            {
                if (AddItem(new ItemFlagged(seed.name, 4)))
                {
                    if (--seedCount <= 0) break;
                    continue;
                }
            }

            break;
        }

        var itemTypes = Items.instance.AllItemTypes();
        var sellable = new List<ItemPrice>();
        // Candidates need a positive sell count and at least one way to make them; a missing craft
        // state counts as level 0.
        foreach (var itemType in itemTypes)
        {
            var count = GetSellCount(itemType.name);
            var ways = Entities.getWaysToMake(itemType.name);
            if (ways != null && ways.Count >= 1)
            {
                var entity = ways[0];
                var craftState = entity.getCraftState(itemType.name);
                var playerLevel = craftState == null ? 0 : craftState.PlayerLevel;
                if (count > 0 && playerLevel <= Player.instance.level)
                {
                    sellable.Add(new ItemPrice(itemType.name, count));
                }
            }
        }

        // Draws candidates at random without repeats until the list is full or the candidates run
        // out.
        while (BuyingItems.Count < SellItems)
        {
            var item = sellable.GetRandom();
            if (item == null)
            {
                break;
            }

            sellable.Remove(item);

            if (!AddItem(new ItemFlagged(item.typeName, item.count)))
            {
                break;
            }
        }
        Extensions.Execute(OnFestivalItemUpdate);
    }

    /// <summary>
    /// Refuses to add once the list already holds SellItems entries; every addition in
    /// GenerateItems goes through here.
    /// </summary>
    private bool AddItem(ItemFlagged _item)
    {
        if (BuyingItems.Count >= SellItems)
        {
            return false;
        }
        BuyingItems.Add(_item);
        return true;
    }

    #region serialize

    /// <summary>
    /// Returns null off the player's own farm or below the unlock level. It may restock first, then
    /// writes the return time, goods, save time and pending rewards.
    /// </summary>
    public string Serialize()
    {
        if (!Profile.MyFarm)
            return null;

        if (Player.instance.level < Level)
        {
            return null;
        }
        // A restock that is due is applied before saving, so the saved goods are the fresh ones.
        if (IsTimeReachedNow(nextRestock))
        {
            if (Level <= Player.instance.level)
            {
                GenerateItems(timed: false);
            }
            nextRestock = Clocks.GetClosestHour(RestockHours);
        }
        
        LastSaveUpdated = DateTime.Now;

        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        if (NextAvailable > DateTime.Now)
        {
            // Stored as the DateTime binary form written as a string, and only while the trader is
            // still away.
            json.AddField("t", NextAvailable.ToBinary().ToString());
        }

        JSONObject itemsJSON;
        if (items != null && items.Count > 0)
        {
            itemsJSON = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var item in items)
            {
                itemsJSON.Add(item.Serialize());
            }
            json.AddField("g", itemsJSON);
        }

        json.AddField("last", DateTime.Now.ToBinary().ToString());

        JSONObject rewardJSON;
        if (Reward.Count > 0)
        {
            rewardJSON = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var price in Reward)
            {
                rewardJSON.Add(price.serialize());
            }
            json.AddField("r", rewardJSON);
        }
        // If printing the JSON throws, the error is logged and an empty string is returned.
        string result = string.Empty;
        try
        {
            result = json.print();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
        return result;
    }

    /// <summary>
    /// Resets the restock hour and session timestamp before anything else, so they are set even
    /// when loading stops early.
    /// </summary>
    public void Deserialize()
    {
        nextRestock = Clocks.GetClosestHour(RestockHours);
        LastSaveUpdated = DateTime.Now;
        if (!Profile.MyFarm)
            return;

        if (string.IsNullOrEmpty(serializedData))
        {
            return;
        }
        JSONObject json = new JSONObject(serializedData);

        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }

        // Read back from its string form, using the numeric value as the fallback; a missing field
        // means the trader is available now.
        NextAvailable = json == null || !json.HasField("t") ? DateTime.Now : DateTime.FromBinary(json.GetField("t").str.Cast<long>((long) json.GetField("t").n));

        //festival not available at first!!!
        if (Player.instance.level < Level)
        {
            return;
        }

        // The save time is stored as a binary string; when it cannot be parsed, the long.MaxValue
        // sentinel makes LastSave fall back to LastSaveUpdated.
        var lastDate = !json.HasField("last") ? string.Empty : json.GetField("last").str;
        var isFirst = !json.HasField("isFirst") || json.GetField("isFirst");

        if (!string.IsNullOrEmpty(lastDate))
        {
            var binary = lastDate.Cast<long>(long.MaxValue);
            LastSave = binary == long.MaxValue ? LastSaveUpdated : DateTime.FromBinary(binary);
        }
        else
        {
            LastSave = DateTime.Now;
        }
        var reached = false;

        // If any restock hour has passed since the last save, the saved goods are thrown away and
        // a new stock is generated.
        foreach (var clock in RestockHours)
        {
            if (IsTimeReachedOffline(clock))
            {
                reached = true;
                break;
            }
        }

        // Otherwise the saved goods, including their bought flags, replace the current list.
        if (!reached && json != null)
        {
            BuyingItems.Clear();
            if (json.HasField("g"))
            {
                var goods = json.GetField("g");
                if (goods != null)
                {
                    foreach (var good in goods.list)
                    {
                        BuyingItems.Add(new ItemFlagged(good));
                    }
                }
            }
        }
        else
        {
            GenerateItems(timed: false);
        }
        Reward.Clear();
        // Pending rewards are restored whether the stock was loaded or regenerated.
        if (json.HasField("r"))
        {
            var rewards = json.GetField("r");
            if(rewards != null)
            {
                foreach (var reward in rewards.list)
                {
                    Reward.Add(new ItemPrice(reward));
                }
            }
        }
    }

    /// <summary>
    /// Compares both times trimmed to the given hour through Clocks.TrimmedDate, and needs a gap of
    /// a full day or more. Any exception counts as reached, which makes a restock happen.
    /// </summary>
    private bool IsTimeReachedNow(int hour)
    {
        try
        {
            TimeSpan passedTime = Clocks.TrimmedDate(DateTime.Now, hour) - Clocks.TrimmedDate(LastSaveUpdated, hour);
            return passedTime.TotalDays >= 1;
        }
        catch (Exception)
        {
            return true;
        }
    }

    /// <summary>
    /// Anchors at the given hour on the save day, or on the day before if the save came earlier in
    /// the day, and is reached one day after that anchor. Example: saved at 10:00 with hour 12
    /// gives yesterday 12:00, so it is reached at 12:00 on the save day.
    /// </summary>
    private bool IsTimeReachedOffline(int hour)
    {
        try
        {
            TimeSpan passedTime = DateTime.Now - LastSave.Date.AddDays(LastSave.Hour < hour ? -1 : 0).AddHours(hour);
            float passedDays = (float) passedTime.TotalDays;
            return passedDays >= 1;
        }
        catch (Exception)
        {
            return true;
        }
    }

    /// <summary>
    /// Sets both timestamps to the restock hour one day before the date chosen here. Example with
    /// closest hour 9: at 15:00 the date moves to tomorrow, so the result is 9:00 today; at 8:00
    /// the result is 9:00 yesterday.
    /// </summary>
    private void SetPrevDay()
    {
        var time = DateTime.Now;
        var hour = Clocks.GetClosestHour(RestockHours);
        if (hour <= time.Hour) time = time.AddDays(1);
        // Steps back one day by hand, rolling over to the last day of the previous month or year,
        // because the DateTime constructor rejects a day of 0.
        if (time.Day != 1)
        {
            time = new DateTime(time.Year, time.Month, time.Day - 1, hour, 0, 0);
        }
        else if (time.Month != 1)
        {
            time = new DateTime(time.Year, time.Month - 1, DateTime.DaysInMonth(time.Year, time.Month - 1), hour, 0, 0);
        }
        else
        {
            time = new DateTime(time.Year - 1, 12, DateTime.DaysInMonth(time.Year, 12), hour, 0, 0);
        }
        LastSaveUpdated = time;
        LastSave = time;
    }
    #endregion

    #region Online check
    /// <summary>
    /// Runs Check straight away and then every 15 seconds; the loop ends the next time it finds the
    /// component disabled.
    /// </summary>
    IEnumerator CheckTimeOnline()
    {
        var second = new WaitForSeconds(15);
        while (enabled)
        {
            Check();
            yield return second;
        }
        yield return null;
    }

    /// <summary>
    /// When the restock is due, regenerates the goods if the player has reached the unlock level,
    /// then picks the next restock hour and stamps the time.
    /// </summary>
    public void Check()
    {
        if (IsTimeReachedNow(nextRestock))
        {
            if (Level <= Player.instance.level)
            {
                GenerateItems(timed: false);
            }
            nextRestock = Clocks.GetClosestHour(RestockHours);
            LastSaveUpdated = DateTime.Now;
        }
    }
    #endregion

    /// <summary>
    /// A stock entry with a count and a flag that is set once the player buys it; the flag is saved
    /// so a restored list keeps bought items marked.
    /// </summary>
    public class ItemFlagged : ItemType
    {
        public bool IsBought;
        public int Count;


        public ItemFlagged(string pName, int pCount)
        {
            name = pName;
            Count = pCount;
        }

        /// <summary>
        /// Reads the keys that Serialize writes ("b", "n", "c"); a missing key leaves that field at
        /// its default.
        /// </summary>
        public ItemFlagged(JSONObject data)
        {
            if (data.HasField("b"))
            {
                IsBought = data.GetField("b").b;
            }
            if (data.HasField("n"))
            {
                name = data.GetField("n").str;
            }
            if (data.HasField("c"))
            {
                Count = (int) data.GetField("c").n;
            }
        }
        public JSONObject Serialize()
        {
            var json = new JSONObject();
            json.AddField("b", IsBought);
            json.AddField("n", name);
            json.AddField("c", Count);
            return json;
        }
    }
}
