using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The farming jobs on the starting farm (src/Resources/StartProfile: storage, three garden beds,
// bakery, coop with two chickens, broken mine, apple tree with ripe fruits, rock, stump) of a player
// past the tutorial, mostly through typed commands.
public class FarmingTests
{
	static T First<T>(string name) where T : EntityBase
	{
		return (T)PlayerEntities.getEnteties(name)[0];
	}

	// the items the game gives a new level-1 player
	const string StarterPack = "[{\"type\":\"coin\",\"count\":100},{\"type\":\"ruby\",\"count\":10},{\"type\":\"corn\",\"count\":4},"
		+ "{\"type\":\"wheat\",\"count\":5},{\"type\":\"feed_chicken\",\"count\":6},{\"type\":\"egg\",\"count\":6},{\"type\":\"batton\",\"count\":5},"
		+ "{\"type\":\"honey\",\"count\":5},{\"type\":\"icon_axe\",\"count\":1},{\"type\":\"icon_shovel\",\"count\":2},{\"type\":\"icon_saw\",\"count\":2},"
		+ "{\"type\":\"icon_pick\",\"count\":2}]";

	// the starting farm (with the entity given added) and the starter pack, on a level-5 player past the tutorial; the daily bonus
	// window comes first: its button takes the bonus
	// (clickers: false keeps clicker collectibles, which come every minute, from catching the taps)
	static void NewFarm(string items = StarterPack, string entity = null, bool clickers = false)
	{
		string save = Farm.NewSave();
		string folder = Farm.MakeFarm(save, "local-player", ("profile", "{\"experience\":300,\"level\":5}"), ("items", items));
		if (entity != null)
			Farm.AddEntity(folder, entity);
		Farm.Start(save);
		Farm.Do("tap GetButton");
		UIManager.Instance.CloseAllWindows(true);
		if (!clickers)
			ClickerQuest.instance.maxClickers = 0;
	}

	[Fact]
	public void StorageLimitAndUpgrade()
	{
		NewFarm();
		// the starter pack holds 31 stored items (tools, coins and rubies take no room)
		Assert.Equal(75, EntityStorage.capacity);
		Assert.Equal(31, PlayerItems.TotalCount);
		Assert.True(EntityStorage.canAccommodate(44));
		Assert.False(EntityStorage.canAccommodate(45));
		Assert.True(EntityStorage.instance.canAccommodate("coin", 1000));
		// no materials: nothing changes
		Assert.False(EntityStorage.instance.upGrade());
		Assert.Equal(75, EntityStorage.capacity);
		PlayerItems.AddItem("plank", 2);
		PlayerItems.AddItem("metal", 2);
		PlayerItems.AddItem("stone", 1);
		Assert.True(EntityStorage.instance.upGrade());
		Assert.Equal(100, EntityStorage.capacity);
		Assert.Equal(0, PlayerItems.itemCount("plank"));
		// the next step costs two more of each
		Assert.Equal(new[] { 4, 4, 3 }, EntityStorage.instance.needMaterials.Select(m => m.count).ToArray());
		// with 3 of the 4 metal, its tile sells the missing one for 20 rubies, and the upgrade takes all four
		PlayerItems.AddItem("plank", 4);
		PlayerItems.AddItem("metal", 3);
		PlayerItems.AddItem("stone", 3);
		PlayerItems.AddItem("ruby", 20);
		Farm.Do("tap storage", "wait 1", "tap UIStorage/ExtendButton", "wait 1", "tap ExtendItemBuy", "wait 1");
		Assert.Equal(10, PlayerItems.itemCount("ruby"));
		Assert.Equal(4, PlayerItems.itemCount("metal"));
		Farm.Do("tap ExtendUp", "wait 1");
		Assert.Equal(0, PlayerItems.itemCount("metal"));
	}

	[Fact]
	public void SpeedUpPrice()
	{
		NewFarm();
		EntityGardenBed bed = First<EntityGardenBed>("garden_bed");
		bed.setJob("corn");
		// 300 s left: 1 ruby per started 30 minutes
		Assert.Equal(1, bed.boostPrice());
		bed.currentTimer = Clocks.time + 3600;
		Assert.Equal(3, bed.boostPrice());
		bed.boost();
		Assert.Equal(7, PlayerItems.itemCount("ruby"));
		Farm.Do("wait 1");
		Assert.Equal(PlaintState.READY, bed.ActionState());
		// a factory job below Game.freeSpeedUpTime is free
		EntityFactory bakery = First<EntityFactory>("bakery");
		bakery.setJob("batton");
		bakery.currentTimer = Clocks.time + Game.freeSpeedUpTime - 10;
		Assert.Equal(0, bakery.boostPrice());
	}

	// A tap on the coop shows the feed; dragged onto a chicken it pays one feed; when the chicken is
	// done, the basket dragged onto it collects the eggs: 1 or 2, here the most.
	[Fact]
	public void ChickenFeedCollect()
	{
		NewFarm();
		EntityAnimal chicken = First<EntityAnimal>("chicken");
		Assert.Equal("coop", chicken.transform.parent.name);
		Farm.Do("tap coop", "wait 1", "drag \"SeedItem(Clone)\" chicken", "wait 1");
		Assert.Equal("chicken", chicken.currentState.name);
		Assert.Equal(5, PlayerItems.itemCount("feed_chicken"));
		Farm.Do("wait 605");
		Assert.True(chicken.IsReadyForDrop(DropType.FIELD));
		Farm.Do("tap coop", "wait 1", "drag \"SeedItem(Clone)\" chicken", "wait 1");
		Assert.Equal(8, PlayerItems.itemCount("egg"));
		Assert.Equal("hungry", chicken.currentState.name);
	}

	// The coop holds 3: a third chicken from the shop moves in, a fourth asks for a place, bought
	// with rubies, and moves in; the place is saved. Dropped on the cowshed beside the coop, a chicken
	// does not move in.
	[Fact]
	public void FullYardRoomBoughtWithRubies()
	{
		NewFarm(entity: "{\"asset\":\"cowshed\",\"ID\":14,\"x\":3.5,\"y\":0,\"z\":3.5,\"timer\":\"-1\"}");
		EntityYard coop = First<EntityYard>("coop");
		Farm.Do("tap shopButton", "tap AnimalTab", "drag ShopItem(Clone)#2 cowshed", "wait 1");
		Assert.Equal(2, coop.items.Count);
		Farm.Do("tap CancelButton", "wait 1");
		Farm.Do("tap shopButton", "tap AnimalTab", "drag ShopItem(Clone)#2 coop", "wait 1");
		Assert.Equal(3, coop.items.Count);
		string offer = Farm.Do("tap shopButton", "tap AnimalTab", "drag ShopItem(Clone)#2 coop", "wait 1", "screen");
		Assert.Contains("NeedPrice: 10", offer);
		Farm.Do("tap NeedBuy", "wait 1");
		Assert.Equal(4, coop.items.Count);
		Assert.Equal(0, PlayerItems.itemCount("ruby"));
		Assert.Equal(110, PlayerItems.itemCount("coin"));
		// the bought place is kept: in the next run a fifth chicken asks for the fifth place
		Farm.Do("quit");
		Assert.Contains("NeedPrice: 20", Farm.Restart("tap shopButton\ntap AnimalTab\ndrag ShopItem(Clone)#2 coop\nwait 1\nscreen\n"));
	}

	[Fact]
	public void GarbageClearedWithTool()
	{
		NewFarm();
		// a tap on the rock shows the pick; dragged onto the rock it clears it: 1 to 3 stones, here the most
		Farm.Do("tap rock", "wait 1", "drag \"SeedItem(Clone)\" rock", "wait 1");
		Assert.Equal(1, PlayerItems.itemCount("icon_pick"));
		Assert.Equal(3, PlayerItems.itemCount("stone"));
		Farm.Do("wait 5");
		Assert.Null(PlayerEntities.getEnteties("rock"));
	}

	// The broken mine: its repair window asks 50 coins and a plank (bought for a ruby); the repair
	// shows its progress; then mining costs 20 coins and a pick, shows its progress, and taps collect the ore.
	[Fact]
	public void MineRepairStartCollect()
	{
		NewFarm();
		EntityMine mine = First<EntityMine>("mine");
		string shown = Farm.Do("tap mine", "wait 1", "screen");
		Assert.Contains("MineCoins: 50", shown);
		Assert.Contains("MineItemCount: 0/1", shown);
		Assert.Contains("MineItemCount: 1/1", Farm.Do("tap MineItemBuy", "wait 1", "screen"));
		Farm.Do("tap MineOk", "wait 1");
		Assert.Equal("repair", mine.currentState.name);
		Assert.Equal(100, PlayerItems.itemCount("coin"));
		Assert.Equal(9, PlayerItems.itemCount("ruby"));
		Assert.Contains("ProgressName: Repair", Farm.Do("tap mine", "wait 1", "screen"));
		Farm.Do("key Escape", "wait 600");
		Assert.Equal("idle", mine.currentState.name);
		Assert.Contains("MineTime: 30:00", Farm.Do("tap mine", "wait 1", "screen"));
		Assert.Contains("ProgressName: Mine", Farm.Do("tap MineOk", "wait 1", "tap mine", "wait 1", "screen"));
		Farm.Do("key Escape", "wait 1800");
		Assert.Equal(1, PlayerItems.itemCount("icon_pick"));
		Assert.True(mine.IsReadyForDrop(DropType.TABLE));
		Assert.Equal(mine.table[0], mine.dropSprites[0].GetComponent<SpriteRenderer>().sprite.name);
		Farm.Do("tap mine", "wait 1");
		Assert.InRange(PlayerItems.itemCount("stone"), 1, 2);
	}

	[Fact]
	public void FruitTreeHarvestDiesCleared()
	{
		NewFarm();
		Assert.All(PlayerEntities.getEnteties("apple_fruit"), f => Assert.Equal(PlaintState.READY, f.ActionState()));
		// a tap on a fruit shows the basket; dragged onto the fruit it picks it: 1 or 2 apples, here the most
		Farm.Do("tap apple_fruit", "wait 1", "drag \"SeedItem(Clone)\" apple_fruit", "wait 1");
		Assert.Equal(2, PlayerItems.itemCount("apple"));
		// the tree can drop 6 fruits: a new one grows in the picked one's place
		Farm.Do("wait 2");
		EntityBase[] fruits = PlayerEntities.getEnteties("apple_fruit");
		Assert.Equal(3, fruits.Length);
		Assert.Equal(1, fruits.Count(f => f.ActionState() == PlaintState.GROW));
		// the other two, then the three grown again (9 apples in all): the sixth spends the tree, which dies; the axe clears it
		string pick = "tap apple_fruit\nwait 1\ndrag \"SeedItem(Clone)\" apple_fruit\nwait 1\n";
		Farm.Do((pick + pick + "wait 901\n" + pick + pick + pick + "wait 3").Split('\n'));
		Assert.Equal(9, PlayerItems.itemCount("apple"));
		Assert.Equal("dead", First<EntityTree>("tree_apple").currentState.name);
		Farm.Do("tap tree_apple", "wait 1", "drag \"SeedItem(Clone)\" tree_apple", "wait 5");
		Assert.Null(PlayerEntities.getEnteties("tree_apple"));
		Assert.Equal(0, PlayerItems.itemCount("icon_axe"));
	}

	// The seed menu through typed commands: a tap on an empty bed shows the seeds, the first (wheat)
	// dragged onto the bed plants it; a tap on the growing bed shows its progress, whose speed-up costs a
	// ruby; the basket dragged onto the ripe bed harvests it.
	[Fact]
	public void SeedMenuPlantSpeedUpHarvest()
	{
		NewFarm();
		EntityGardenBed bed = First<EntityGardenBed>("garden_bed");
		Assert.Contains("SeedItemCount: 5", Farm.Do("tap garden_bed", "wait 1", "screen"));
		Farm.Do("drag \"SeedItem(Clone)\" garden_bed", "wait 1");
		Assert.Equal("wheat", bed.currentState.name);
		Assert.Equal(4, PlayerItems.itemCount("wheat"));
		string progress = Farm.Do("tap garden_bed", "wait 1", "screen");
		Assert.Contains("ProgressName: Wheat", progress);
		Assert.Contains("ProgressCost: 1", progress);
		Farm.Do("tap ProgressSpeedUp", "wait 2");
		Assert.Equal(9, PlayerItems.itemCount("ruby"));
		Farm.Do("tap garden_bed", "wait 1", "drag \"SeedItem(Clone)\" garden_bed", "wait 1");
		Assert.Equal("idle", bed.currentState.name);
		Assert.Equal(6, PlayerItems.itemCount("wheat"));
		// with two beds growing, the speed-up of one shows the other's progress
		Farm.Do("tap garden_bed", "wait 1", "drag \"SeedItem(Clone)\" garden_bed", "wait 1", "tap garden_bed#2", "wait 1", "drag \"SeedItem(Clone)\" garden_bed#2", "wait 1");
		Assert.Contains("window UIProgress", Farm.Do("tap garden_bed", "wait 1", "tap ProgressSpeedUp", "wait 2", "screen"));
	}

	// The bakery's menu: an extra slot bought for rubies, a recipe dragged onto the bakery, its free
	// speed-up, and a tap on the bakery collects the tray. A drag straight away from the screen's
	// corner queues a recipe too, and leaves another recipe's hint open.
	[Fact]
	public void FactoryMenuSlotBoostTray()
	{
		NewFarm();
		EntityFactory bakery = First<EntityFactory>("bakery");
		Assert.Contains("ProductionSlotPrice: 10", Farm.Do("tap bakery", "wait 1", "screen"));
		// a recipe's hint opens over the menu, and its shade closes it
		string hint = Farm.Do("tap \"SeedItem(Clone)\"", "wait 1", "screen");
		Assert.Contains("window UISeed", hint);
		Assert.Contains("label: Bread", hint);
		Assert.DoesNotContain("window UIHint", Farm.Do("tap hintShadow", "wait 1", "screen"));
		Assert.Contains("ProductionSlotPrice: 20", Farm.Do("tap ProductionSlotBuy", "wait 1", "screen"));
		Assert.Equal(3, bakery.stackSlotAvail);
		Assert.Equal(0, PlayerItems.itemCount("ruby"));
		string shown = Farm.Do("drag \"SeedItem(Clone)\" bakery", "wait 1", "screen");
		Assert.Contains("ProductionBoostPrice: Free", shown);
		Assert.Equal("batton", bakery.currentState.name);
		Assert.Equal(3, PlayerItems.itemCount("wheat"));
		Farm.Do("tap ProductionSpeedUp", "wait 2", "key Escape", "wait 1");
		Assert.Equal("idle", bakery.currentState.name);
		Assert.Equal("batton", bakery.dropSprites[0].GetComponent<SpriteRenderer>().sprite.name);
		Farm.Do("tap bakery", "wait 1");
		Assert.Equal(6, PlayerItems.itemCount("batton"));
		Farm.Do("tap bakery", "wait 1", "tap \"SeedItem(Clone)#2\"", "wait 1");
		Vector2 from = RectTransformUtility.WorldToScreenPoint(UIManager.Instance.canvas.worldCamera, Commands.Find("SeedItem(Clone)", System.Console.Out).transform.position);
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(from.x * 2, from.y * 2, 0));
		Vector3 to = ray.origin - ray.direction * (ray.origin.y / ray.direction.y);
		Farm.Do(System.FormattableString.Invariant($"drag \"SeedItem(Clone)\" {to.x},{to.z}"), "wait 1");
		Assert.Equal(1, PlayerItems.itemCount("wheat"));
		Assert.True(UIManager.Instance.GetWindow<UIHint>().IsOpened);
		// with no rubies no slot is bought, and no ruby spending is reported
		string log = Farm.Logged(() => Farm.Do("tap bakery", "wait 1", "tap ProductionSlotBuy", "wait 1"));
		Assert.Equal(3, bakery.stackSlotAvail);
		Assert.DoesNotContain("SpentRuby", log);
	}

	// A third batton job with 1 wheat left: the missing wheat is offered for a ruby and bought.
	[Fact]
	public void BuyMissingResourcesWithRubies()
	{
		NewFarm();
		Farm.Do("tap bakery", "wait 1", "drag \"SeedItem(Clone)\" bakery", "wait 1", "drag \"SeedItem(Clone)\" bakery", "wait 1");
		string shown = Farm.Do("drag \"SeedItem(Clone)\" bakery", "wait 1", "screen");
		Assert.Contains("NeedComment: Not enough ingredients. Buy them for rubies?", shown);
		Assert.Contains("NeedPrice: 1", shown);
		Assert.Contains("NeedItemCount: 1", shown);
		Farm.Do("tap NeedBuy", "wait 1");
		Assert.Equal(9, PlayerItems.itemCount("ruby"));
		Assert.Equal(2, PlayerItems.itemCount("wheat"));
	}

	// A full storage: clearing the rock opens the extend window; the missing materials are bought
	// for rubies one by one and the storage grows to 100.
	[Fact]
	public void FullStorageExtendedWithRubies()
	{
		NewFarm(StarterPack.Replace("\"egg\",\"count\":6", "\"egg\",\"count\":50").Replace("\"ruby\",\"count\":10", "\"ruby\",\"count\":60"));
		string shown = Farm.Do("tap rock", "wait 1", "drag \"SeedItem(Clone)\" rock", "wait 1", "screen");
		Assert.Contains("ExtendCapacity: Storage: 75 / 75", shown);
		Assert.Contains("ExtendItemPrice: 40", shown);
		Assert.NotNull(PlayerEntities.getEnteties("rock"));
		shown = Farm.Do("tap ExtendItemBuy", "wait 1", "tap ExtendItemBuy", "wait 1", "tap ExtendItemBuy", "wait 1", "screen");
		Assert.Equal(3, shown.Split("ExtendItemCount: ").Length - 1);
		Assert.DoesNotContain("ExtendItemPrice", shown);
		Assert.Equal(9, PlayerItems.itemCount("ruby"));
		Assert.Contains("storeLabel: Storage: 75 / 100", Farm.Do("tap ExtendUp", "wait 1", "screen"));
		Assert.Equal(100, EntityStorage.capacity);
	}

	// The last 2 wheat into the bakery: a warning first, with an icon for each seed (after one for the
	// last corn and carrot into a food processor); "no" keeps them, "ok" uses them.
	[Fact]
	public void LastSeedWarning()
	{
		NewFarm(StarterPack.Replace("\"wheat\",\"count\":5", "\"wheat\",\"count\":2").Replace("\"corn\",\"count\":4", "\"corn\",\"count\":2},{\"type\":\"carrot\",\"count\":1"),
			"{\"asset\":\"food_processor\",\"ID\":14,\"x\":1,\"y\":0,\"z\":4.5,\"state\":\"idle\",\"timer\":\"-1\",\"slotAvail\":2}");
		UILastSeed warning = UIManager.Instance.GetWindow<UILastSeed>();
		Farm.Do("tap food_processor", "wait 1", "drag \"SeedItem(Clone)#2\" food_processor", "wait 1");
		Assert.Equal(2, warning.seeds.entries.Count(e => e.gameObject.activeSelf));
		EntityFactory bakery = First<EntityFactory>("bakery");
		Farm.Do("tap LastSeedNo", "wait 1", "tap bakery", "wait 1", "drag \"SeedItem(Clone)\" bakery", "wait 1");
		Assert.True(warning.IsOpened);
		Assert.Equal(1, warning.seeds.entries.Count(e => e.gameObject.activeSelf));
		Farm.Do("tap LastSeedNo", "wait 1");
		Assert.False(UIManager.Instance.GetWindow<UILastSeed>().IsOpened);
		Assert.Equal(2, PlayerItems.itemCount("wheat"));
		Farm.Do("tap bakery", "wait 1", "drag \"SeedItem(Clone)\" bakery", "wait 1", "tap LastSeedOk", "wait 1");
		Assert.Equal(0, PlayerItems.itemCount("wheat"));
		Assert.Equal("batton", bakery.currentState.name);
	}

	// The storage window by category: products first, the seed and tool tabs.
	[Fact]
	public void StorageWindowTabs()
	{
		NewFarm();
		Assert.Contains("storeLabel: Storage: 31 / 75", Farm.Do("tap storage", "wait 1", "screen"));
		Assert.Equal("count: 4;count: 5", Counts(Farm.Do("tap TabSEED", "wait 1", "screen")));
		Assert.Equal("count: 1;count: 2;count: 2;count: 2", Counts(Farm.Do("tap TabTOOL", "wait 1", "screen")));
	}

	static string Counts(string screen)
	{
		return string.Join(";", screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("count: ")));
	}

	// A flower bush on the farm, loaded with the profile: a tap shows the basket, dragged onto the bush
	// it picks roses; the bush blooms again until its drop count is spent, then dies; with no shovel to
	// clear it, the missing-resources window buys one for rubies and the bush is cleared.
	[Fact]
	public void FlowerBushYieldsDiesCleared()
	{
		NewFarm("[{\"type\":\"coin\",\"count\":100},{\"type\":\"ruby\",\"count\":10}]",
			"{\"asset\":\"flower_bush\",\"ID\":14,\"x\":3.75,\"y\":0,\"z\":0.75,\"state\":\"flower\",\"timer\":\"-1\"}");
		Assert.Contains("window UISeed", Farm.Do("tap flower_bush", "wait 1", "screen"));
		Farm.Do("drag \"SeedItem(Clone)\" flower_bush", "wait 1");
		Assert.Equal(1, PlayerItems.itemCount("rose"));
		Assert.Contains("ProgressName: Blooming", Farm.Do("tap flower_bush", "wait 1", "screen"));
		Farm.Do("key Escape", "wait 601", "tap flower_bush", "wait 1", "drag \"SeedItem(Clone)\" flower_bush", "wait 1");
		Assert.Equal(2, PlayerItems.itemCount("rose"));
		Assert.Equal("dead", PlayerEntities.getEnteties("flower_bush")[0].currentState.name);
		string shown = Farm.Do("tap flower_bush", "wait 1", "drag \"SeedItem(Clone)\" flower_bush", "wait 1", "screen");
		Assert.Contains("window UINeedResources", shown);
		Farm.Do("tap NeedBuy", "wait 3");
		Assert.Null(PlayerEntities.getEnteties("flower_bush"));
		Assert.Equal(0, PlayerItems.itemCount("icon_shovel"));
		Assert.True(PlayerItems.itemCount("ruby") < 10);
	}

	// A food processor bought in the shop and placed on free ground arrives as a construction box: a tap
	// shows the building's progress; when built, a tap opens the box and the next one its menu.
	[Fact]
	public void ConstructionBoxBuildsAndOpens()
	{
		NewFarm("[{\"type\":\"coin\",\"count\":300}]");
		Farm.Do("tap shopButton", "wait 1", "tap CraftTab", "wait 1", "drag ShopItem(Clone) 1,4.5", "wait 1");
		// 300 and the daily bonus's 50, less its price of 200
		Assert.Equal(150, PlayerItems.itemCount("coin"));
		EntityFactory processor = First<EntityFactory>("food_processor");
		Assert.Equal("build", processor.currentState.name);
		Assert.NotNull(processor.GetComponentInChildren<TentGenerator>());
		string shown = Farm.Do("tap food_processor", "wait 1", "screen");
		Assert.Contains("ProgressName: Construction", shown);
		Assert.Contains("ProgressCost: Free", shown);
		Farm.Do("key Escape", "wait 61");
		Assert.Equal("repaired", processor.currentState.name);
		Farm.Do("tap food_processor", "wait 7");
		Assert.Equal("idle", processor.currentState.name);
		Assert.Empty(processor.GetComponentsInChildren<TentGenerator>(true));
		Assert.Contains("ProductionLabel: Food processor", Farm.Do("tap food_processor", "wait 1", "screen"));
	}

	// A clicker collectible comes to the farm within a minute; a tap gives its drops and counts it.
	[Fact]
	public void ClickerCollectible()
	{
		NewFarm(clickers: true);
		Farm.Do("wait 61");
		Assert.NotNull(Commands.Find("butterfly", TextWriter.Null));
		Farm.Do("tap butterfly", "wait 1");
		Assert.InRange(PlayerItems.itemCount("coin"), 151, 153);
		Assert.InRange(Player.instance.experience, 301, 302);
		Assert.Equal(1, ClickerQuest.instance.clickers[0].currentCount);
		Assert.Null(Commands.Find("butterfly", TextWriter.Null));
	}
}
