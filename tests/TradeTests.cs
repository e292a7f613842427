using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Orders, trade and visitors on a farm past the tutorial: the starting farm at level 7, with
// the city (festival trader, wharf, casino, home, mailbox, citizen) and the order desk beside it.
public class TradeTests
{
	const string Goods = "egg,wheat,corn,carrot,cabbage,beet,potato,pumpkin,milk,honey,batton,honey_cake,apple";

	// The order board: the kindergarten asks for carrots and four more goods (none in stock), the school for eggs.
	const string Board = "[{\"name\":\"kindergarten\",\"building\":\"kindergarten\",\"onway\":false,\"required\":[{\"name\":\"carrot\",\"count\":3},"
		+ "{\"name\":\"cabbage\",\"count\":1},{\"name\":\"beet\",\"count\":1},{\"name\":\"potato\",\"count\":1},{\"name\":\"pumpkin\",\"count\":1}],\"reward\":[{\"name\":\"experience\",\"count\":8},{\"name\":\"coin\",\"count\":30}]},"
		+ "{\"name\":\"school\",\"building\":\"school\",\"onway\":false,\"required\":[{\"name\":\"egg\",\"count\":2}],\"reward\":[{\"name\":\"experience\",\"count\":9},{\"name\":\"coin\",\"count\":40}]}]";

	// Starts a farm whose player is at level 7 with the coins and rubies given, that many of each good
	// (six eggs if none), the order board given, a trader last seen two days ago, and the farm's
	// entities with the one given added.
	static void Town(int coins, int rubies, int goods, string board = "[]", string entity = null)
	{
		string save = Farm.NewSave();
		string items = "{\"type\":\"coin\",\"count\":" + coins + "},{\"type\":\"ruby\",\"count\":" + rubies + "}";
		items += goods > 0 ? string.Concat(Goods.Split(',').Select(x => ",{\"type\":\"" + x + "\",\"count\":" + goods + "}")) : ",{\"type\":\"egg\",\"count\":6}";
		string player = Farm.MakeFarm(save, "local-player", ("profile", "{\"experience\":700,\"level\":7,\"BONUSDAY\":\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\"}"),
			("items", "[" + items + "]"), ("quests", board), ("festival", "{\"last\":\"" + DateTime.Now.AddDays(-2).ToBinary() + "\"}"));
		if (entity != null)
			Farm.AddEntity(player, entity);
		Farm.Start(save);
	}

	static QuestType Quest(string building)
	{
		return Quests.quests.Find(q => q.building == building);
	}

	[Fact]
	public void DeliveryOrdersSendDeleteAndSpeedUp()
	{
		Town(100, 10, 0, Board);
		Vector2 cell = UIManager.Instance.GetWindow<UINeedResources>().Grid.cellSize;
		// the desk opens the board; the school's order, which the stock covers, is selected
		string screen = Farm.Do("tap Desk", "wait 1", "screen");
		Assert.Contains("window UIDeskOrder", screen);
		Assert.Contains("_name: Kindergarten", screen);
		Assert.Contains("count: 6/2", screen);
		// a tap on the needed eggs hints where they come from
		Assert.Contains("count: 2 in 10:00", Farm.Do("tap InfoNeed(Clone)", "wait 1", "screen"));
		Farm.Do("tap hintShadow");
		Farm.Do("tap send", "wait 1");
		Assert.Equal(CarStateEnum.GO_FOR_MONEY, GUID.instance.Car.carState);
		Assert.Equal(4, PlayerItems.itemCount("egg"));
		Farm.Do("wait 61");
		Assert.Equal(140, PlayerItems.itemCount("coin"));
		Assert.Equal(709, Player.instance.experience);
		// one order in twenty also brings a bonus item
		Assert.Contains(Enumerable.Range(0, 200).Select(i => Quests.getBonusItem(EntityTypes.CAR)), item => item != string.Empty);
		// a weighted pick reaches the last item too: of two of weight one, each comes up
		List<ItemWeight> two = new List<ItemWeight> { new ItemWeight { itemName = "stone", weight = 1 }, new ItemWeight { itemName = "metal", weight = 1 } };
		Assert.Contains(Enumerable.Range(0, 20).Select(i => Quests.itemWeightRandom(two).itemName), item => item == "metal");
		// the board is refilled: one order per building open at level 7
		Assert.Equal(new[] { "cityhall", "festival", "kindergarten", "school" }, Quests.quests.Select(q => q.building).OrderBy(b => b));

		// no carrots: sending the kindergarten's order offers to buy them and sends nothing
		Farm.Do("tap Desk", "wait 1", "tap sticker0/button", "tap send", "wait 1");
		Assert.True(UIManager.Instance.GetWindow<UINeedResources>().IsOpened);
		Assert.False(Quest("kindergarten").onWay);
		UIManager.Instance.CloseAllWindows(true);

		// deleting it brings a new kindergarten order after the cooldown, which rubies cut short
		Farm.Do("tap Desk", "wait 1", "tap sticker0/button", "tap delete", "wait 1");
		QuestType next = Quest("kindergarten");
		Assert.True(next.coolDown > Clocks.time);
		// saved and loaded again, the cooldown ends at the same second
		long coolDown = next.coolDown;
		Farm.Do("pause");
		Profile.instance.goHome();
		Farm.Do("wait 2");
		UIManager.Instance.CloseAllWindows(true);
		Farm.Do("tap Desk", "wait 1");
		next = Quest("kindergarten");
		Assert.Equal(coolDown, next.coolDown);
		Assert.Equal(3, Quests.quests.IndexOf(next));
		screen = Farm.Do("tap sticker3/button", "wait 1", "screen");
		Assert.Contains("price: 1", screen);
		Farm.Do("tap speedUpButton", "wait 1");
		Assert.Equal(9, PlayerItems.itemCount("ruby"));
		Assert.True(next.coolDown < Clocks.time);
		// its three missing goods are offered in cells of the usual size, no longer shrunk for five
		Farm.Do("tap send", "wait 1");
		Assert.Equal(cell, UIManager.Instance.GetWindow<UINeedResources>().Grid.cellSize);
	}

	[Fact]
	public void FestivalTraderSellsCollectsBuysAndRerolls()
	{
		Town(1000, 10, 0);
		Assert.Equal(4, FestivalManager.Current.BuyingItems.Count);
		Assert.Contains("window UIFestival", Farm.Do("tap festival", "wait 1", "screen"));
		// an empty slot opens the storage; the eggs are loaded three at a time at most
		Assert.Contains("window UIStorage", Farm.Do("tap slot0", "wait 1", "screen"));
		Assert.Contains("itemForLoadText: 1/3", Farm.Do("tap ItemStorage(Clone)", "wait 1", "screen"));
		string screen = Farm.Do("tap upButton", "tap upButton", "tap upButton", "tap UILoadGoods/sendOrder", "wait 1", "screen");
		Assert.Contains("slot0Count: x3", screen);
		// 3 eggs at 8 coins, 10% off; the trader is away round(24 / 1.7) * 30 s
		Assert.Contains("slot0Price: 22", screen);
		Assert.Contains("timeExport: 7:00", screen);
		Farm.Do("tap UIFestival/sendOrder", "wait 1");
		Assert.Equal(3, PlayerItems.itemCount("egg"));
		Assert.Equal("work", EntityFestival.Instance.currentState.name);
		Assert.Equal(PlaintState.GROW, EntityFestival.Instance.ActionState());
		Farm.Do("wait 421", "tap festival", "wait 1");
		Assert.Equal("idle", EntityFestival.Instance.currentState.name);
		Assert.Equal(1022, PlayerItems.itemCount("coin"));
		Assert.False(FestivalManager.Current.IsPendingReward);

		// buy the first offer, then reroll the offers for 5 rubies
		UIManager.Instance.CloseAllWindows(true);
		FestivalManager.ItemFlagged offer = FestivalManager.Current.BuyingItems[0];
		int price = FestivalManager.Current.GetBuyPrice(offer.name, offer.Count);
		int had = PlayerItems.itemCount(offer.name);
		// with too few coins the bank opens instead
		PlayerItems.RemoveItem("coin", 1022, null, "test");
		Farm.Do("tap festival", "wait 1", "tap offer0", "wait 1");
		Assert.True(UIManager.Instance.GetWindow<UIBank>().IsOpened);
		Assert.False(offer.IsBought);
		PlayerItems.AddItem("coin", 1022);
		UIManager.Instance.CloseAllWindows(true);
		Farm.Do("tap festival", "wait 1", "tap offer0", "wait 1");
		Assert.True(offer.IsBought);
		// a tool is bought at three times the table price (20 coins)
		Assert.Equal(60, FestivalManager.Current.GetBuyPrice("icon_axe", 1));
		Assert.Equal(1022 - price, PlayerItems.itemCount("coin"));
		Assert.Equal(had + offer.Count, PlayerItems.itemCount(offer.name));
		Farm.Do("tap reRollItems", "wait 1");
		Assert.Equal(5, PlayerItems.itemCount("ruby"));
		Assert.DoesNotContain(offer, FestivalManager.Current.BuyingItems);

		// an egg in each of two slots: a loaded slot opens with its own egg, and the other slot's is not free
		foreach (string slot in new[] { "slot0", "slot1" })
			Farm.Do("tap " + slot, "wait 1", "tap ItemStorage(Clone)", "wait 1", "tap UILoadGoods/sendOrder", "wait 1");
		Assert.Contains("itemForLoadText: 1/2", Farm.Do("tap slot0", "wait 1", "screen"));

		// a reward the storage can't hold stays with the trader, to be taken later
		FestivalManager.Current.AddReward(new[] { new EntityDropItem("wheat", 500) });
		UIManager.Instance.CloseAllWindows(true);
		Farm.Do("tap festival", "wait 1");
		Assert.Equal(0, PlayerItems.itemCount("wheat"));
		Assert.True(FestivalManager.Current.IsPendingReward);

		// level 6 brings the first stock, kept until the next restock hour when today's have all passed
		FestivalManager.Current.RestockHours = new[] { 0 };
		FestivalManager.Current.nextRestock = 0;
		Player.instance.level = 5;
		Player.instance.experience = 419;
		PlayerItems.AddItem("experience", 1);
		FestivalManager.ItemFlagged[] stock = FestivalManager.Current.BuyingItems.ToArray();
		Assert.Equal("wheat", stock[0].name);
		Farm.Do("wait 16");
		Assert.Equal(stock, FestivalManager.Current.BuyingItems);
	}

	[Fact]
	public void FestivalRestockCountdownEndsAtALocalRestockHour()
	{
		// on a clock three hours ahead of UTC
		string zone = Environment.GetEnvironmentVariable("TZ");
		Environment.SetEnvironmentVariable("TZ", "Europe/Moscow");
		TimeZoneInfo.ClearCachedData();
		try
		{
			Town(100, 10, 0);
			string shown = Farm.Do("tap festival", "wait 1", "screen").Split("timeImport: ")[1].Split('\n')[0];
			DateTime restock = DateTime.Now.AddSeconds(shown.Split(':').Aggregate(0, (s, part) => s * 60 + int.Parse(part)) + 30);
			Assert.Equal(0, restock.Minute);
			Assert.Contains(restock.Hour, FestivalManager.Current.RestockHours);
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", zone);
			TimeZoneInfo.ClearCachedData();
		}
	}

	[Fact]
	public void FarmVisitorsAskGetPaidAndLeave()
	{
		Town(100, 10, 20);
		Farm.Do("wait 30");
		EntityMOB fermer = (EntityMOB)Mobs.getMob("fermer");
		EntityMOB teacher = (EntityMOB)Mobs.getMob("teacher");
		Assert.Equal(PlaintState.EMPTY, fermer.ActionState());
		Assert.Equal(PlaintState.EMPTY, teacher.ActionState());
		ItemPrice wish = fermer.currentState.requiredItems[0];
		int pay = fermer.currentState.dropItems[0].maxCount;
		Assert.Contains("dialogName: James", Farm.Do("tap fermer", "wait 1", "screen"));
		Farm.Do("drag mobNeed fermer", "wait 1");
		Assert.Equal(20 - wish.count, PlayerItems.itemCount(wish.typeName));
		Assert.Equal(100 + pay, PlayerItems.itemCount("coin"));
		// one served visitor in twenty also leaves a bonus item
		Assert.Contains(Enumerable.Range(0, 200).Select(i => Quests.getBonusItem(EntityTypes.MOB)), item => item != string.Empty);
		Farm.Do("wait 4");
		Assert.Equal("back", fermer.currentState.name);
		// the teacher is sent away with nothing
		Assert.Contains("window UIMobs", Farm.Do("tap teacher", "wait 1", "screen"));
		Farm.Do("tap NoButton", "wait 1");
		Assert.Equal("back", teacher.currentState.name);
		Assert.Equal(100 + pay, PlayerItems.itemCount("coin"));
	}

	[Fact]
	public void WharfShipBringsTouristsAndAGift()
	{
		Town(100, 20, 20);
		Assert.Contains("textLabel: Ship arrives in:", Farm.Do("tap wharf", "wait 1", "screen"));
		// six hours cost 12 rubies: with 10 the ship doesn't come and the bank opens
		PlayerItems.RemoveItem("ruby", 10, null, "test");
		Farm.Do("tap boostButton", "wait 2");
		Assert.True(UIManager.Instance.GetWindow<UIBank>().IsOpened);
		Assert.Equal(ShipController.ShipState.AWAY, ShipController.Instance.GetShipState());
		UIManager.Instance.CloseAllWindows(true);
		PlayerItems.AddItem("ruby", 10);
		Farm.Do("tap wharf", "wait 1", "tap boostButton", "wait 40");
		Assert.Equal(8, PlayerItems.itemCount("ruby"));
		Assert.Equal(ShipController.ShipState.STOP, ShipController.Instance.GetShipState());
		Assert.True(EntityWharf.instance.isTask);
		int coins = 100;
		foreach (MobItem tourist in EntityWharf.instance.mobs)
		{
			Assert.Equal(MobState.Wait, tourist.state);
			coins += tourist.mob.currentState.dropItems[0].maxCount;
			string label = Farm.Do("tap " + tourist.name, "wait 1", "screen");
			Assert.Contains("timeName: Leaves in:", label);
			// the time left counts down while the window is open
			Assert.DoesNotContain("timeLabel: " + label.Split("timeLabel: ")[1].Split('\n')[0], Farm.Do("wait 2", "screen"));
			Farm.Do("drag mobNeed " + tourist.name, "wait 1");
		}
		Assert.Equal(coins, PlayerItems.itemCount("coin"));
		Assert.True(UIManager.Instance.GetWindow<UIWharfGift>().IsOpened);
		Farm.Do("tap takeButton", "wait 1");
		Assert.Equal(1, PlayerItems.itemCount("metal"));
		Assert.Equal(1, PlayerItems.itemCount("icon_saw"));
		// half an hour before the next ship leaves a message says so, and so again for the one after
		Assert.Contains("The ship leaves soon!", Farm.Do("wait 42000", "screen"));
		UIManager.Instance.CloseAllWindows(true);
		Assert.Contains("The ship leaves soon!", Farm.Do("wait 43000", "screen"));
	}

	// Saved while the ship comes in (Escape saves, as quit does) and while the tourists wait: the next run
	// restores a tourist's wish with its pay.
	[Fact]
	public void WharfSavedAsTheShipArrivesAndWithTouristsWaiting()
	{
		Town(100, 20, 20);
		Farm.Do("tap wharf", "wait 1", "tap boostButton", "wait 10", "key Escape", "wait 1");
		Assert.Contains("\"asset\":\"wharf\",\"nextArrive\"", System.IO.File.ReadAllText(System.IO.Path.Combine(Farm.Save, "server", "local-player", "user_sections.txt")));
		Farm.Do("key Escape", "wait 30", "quit");
		string screen = Farm.Restart("wait 30\ntap tourist1\nwait 1\nscreen\ndrag mobNeed tourist1\nwait 1\nscreen\nquit\n");
		int reward = int.Parse(screen.Split("reward: ")[1].Split('\n')[0].Trim());
		Assert.True(reward > 0);
		Assert.Contains("coinText: " + (100 + reward), screen);
	}

	[Fact]
	public void SmallBuildings()
	{
		Town(100, 10, 20, "[]", "{\"asset\":\"fountain\",\"ID\":50,\"x\":4.25,\"y\":0,\"z\":2.25}");
		// the decor shows the view named after it
		Assert.Equal("fountain", PlayerEntities.getEnteties("fountain")[0].currentState.name);
		// home opens the achievements; the citizen shows its wish
		UIManager.Instance.CloseAllWindows(true);
		Farm.Do("tap home", "wait 1");
		Assert.True(UIManager.Instance.GetWindow<UIAchievement>().IsOpened);
		UIManager.Instance.CloseAllWindows(true);
		Farm.Do("tap citizen", "wait 1");
		Assert.True(UIManager.Instance.GetWindow<UIMobs>().IsOpened);
		// the casino's free spin comes back 84400 s after it is used
		Assert.True(EntityCasino.IsFreeGame);
		EntityCasino.IsFreeGame = false;
		Farm.Do("wait 84399");
		Assert.False(EntityCasino.IsFreeGame);
		Farm.Do("wait 2");
		Assert.True(EntityCasino.IsFreeGame);
	}
}
