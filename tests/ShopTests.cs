using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Level-up, the shop, moving, land and sections, on farms made from the starting profile
// with a player past the tutorial (level 4, experience 250 of the 260 that level 5 needs).
public class ShopTests
{
	// The starting farm with these coins and experience; the bakery's tray may hold products (and
	// then the first bed grows wheat for another 100 s), and the entity given.
	static void MakeFarm(int coins, int experience = 250, string tray = null, string entity = null)
	{
		string save = Farm.NewSave();
		string folder = Farm.MakeFarm(save, "local-player",
			("profile", "{\"experience\":" + experience + ",\"level\":4,\"BONUSDAY\":\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\"}"),
			("items", "[{\"type\":\"coin\",\"count\":" + coins + "},{\"type\":\"ruby\",\"count\":10}]"));
		if (tray != null)
		{
			string entities = Path.Combine(folder, "user_entities.txt");
			File.WriteAllText(entities, File.ReadAllText(entities).Replace("\"slotAvail\":2", "\"slotAvail\":2,\"table\":\"" + tray + "\"")
				.Replace("\"ID\":2,\"x\":1.75,\"y\":0,\"z\":0.75,\"state\":\"idle\"", "\"ID\":2,\"x\":1.75,\"y\":0,\"z\":0.75,\"state\":\"wheat\",\"timer\":\"-100\""));
		}
		if (entity != null)
			Farm.AddEntity(folder, entity);
		Farm.Start(save);
		UIManager.Instance.CloseAllWindows(true);
	}

	static string Saved(string key)
	{
		return File.ReadAllText(Path.Combine(Farm.Save, "server", "local-player", "user_" + key + ".txt"));
	}

	static ShopType Row(string name, string page, string condition, string price = "10")
	{
		ShopType row = new ShopType();
		row.name = name;
		row.page = page;
		row.price = price;
		row.init(condition);
		return row;
	}

	[Fact]
	public void ShopTableRules()
	{
		MakeFarm(100);
		ShopTable.types = new[]
		{
			Row("bed", "FARM", "count:0-2", "coin:150;ruby:2"),
			Row("bed", "FARM", "count:0-4;level:3-"),
			Row("pen", "FARM", "count:0-0;level:2-"),
			Row("hen", "FARM", "count:0-5;pen:1-"),
			Row("boat", "SEA", "count:0-0"),
		};
		Player.instance.level = 2;
		Dictionary<string, ShopType> page = ShopTable.getTypes(new Dictionary<string, int> { { "BED", 3 } }, "FARM");
		Assert.Equal(new[] { "BED", "PEN", "HEN" }, page.Keys.ToArray());
		// three beds: the first row is full, so the one that opens at level 3 shows
		Assert.Equal(disType.NEEDLEVEL, page["BED"].disabled.type);
		Assert.Equal(3, page["BED"].disabled.count);
		Assert.Null(page["PEN"].disabled);
		Assert.Equal(disType.NEEDENTITY, page["HEN"].disabled.type);
		Assert.Equal("PEN", page["HEN"].disabled.name);
		Player.instance.level = 3;
		page = ShopTable.getTypes(new Dictionary<string, int> { { "BED", 3 }, { "PEN", 1 } }, "FARM");
		Assert.Null(page["BED"].disabled);
		Assert.Equal("3 / 5", page["BED"].countVal);
		Assert.Equal(disType.MAXCOUNT, page["PEN"].disabled.type);
		Assert.Null(page["HEN"].disabled);
		Assert.Equal(150, ShopTable.types[0].priceVal);
		// a level unlocks two more beds; the pen is new at level 2
		Assert.Equal(new Dictionary<string, int> { { "bed", 2 } }, ShopTable.nowAvail(3));
		Assert.Equal(new Dictionary<string, int> { { "pen", 0 } }, ShopTable.nowAvail(2));
		Assert.Equal(3, ShopTable.getMaxLines("BED"));
		Player.instance.level = 2;
		Assert.Equal(0, ShopTable.getMaxLines("bed"));
		Assert.True(ShopTable.isNewBuilding("pen"));
		int left, right;
		ShopType.parseRange("3-", out left, out right);
		Assert.Equal(new[] { 3, ShopType.maxInt }, new[] { left, right });
		ShopType.parseRange("-4", out left, out right);
		Assert.Equal(new[] { 0, 4 }, new[] { left, right });
		ShopTable.Load();
	}

	[Fact]
	public void LevelMaths()
	{
		MakeFarm(100);
		Assert.Equal(1, PlayerExperience.GetLevel(0));
		Assert.Equal(1, PlayerExperience.GetLevel(19));
		Assert.Equal(2, PlayerExperience.GetLevel(20));
		Assert.Equal(5, PlayerExperience.GetLevel(260));
		Assert.Equal(9, PlayerExperience.GetLevel(100000));
		Assert.Equal(4, PlayerExperience.GetLevel(250));
		Assert.Equal(new[] { 140, 260 }, new[] { PlayerExperience.minExp, PlayerExperience.maxExp });
		Assert.Equal("110 / 120", PlayerExperience.getLabel(250));
		Assert.Equal(50f, PlayerExperience.GetProgress(200));
		Assert.Equal(10, PlayerExperience.tillLevelUp);
		Assert.Equal("coin 100, ruby 2", string.Join(", ", PlayerExperience.getBonus(5).Select(b => b.typeName + " " + b.count)));
		// experience stops at the last level's threshold
		Player.AddExperience(100000);
		Assert.Equal(1800, Player.instance.experience);
		Assert.Equal(9, Player.instance.level);
		UIManager.Instance.CloseAllWindows(true);
	}

	[Fact]
	public void LevelUpFromCollectingProducts()
	{
		MakeFarm(1000, 258, "batton;experience;experience");
		Section port = Sections.instance.GetComponentsInChildren<Section>().First(s => s.name == "Port");
		Assert.Contains("SoaringLabel: Requires level 5", Farm.Do("tap Port", "screen"));
		Assert.DoesNotContain(Quests.quests, q => q.building == "cityhall");
		// the tray's batton comes with 2 experience: level 5, its bonus and the new things
		string screen = Farm.Do("tap bakery", "wait 1", "screen");
		Assert.Equal(5, Player.instance.level);
		Assert.Contains("window UILevelUp\n  levelName: Level 5!\n  coinBonus: +100\n  rubyBonus: +3\n  text: +1", screen.Replace("\r", ""));
		Assert.Contains("levelLabel: 5", screen);
		Assert.Equal(1100, PlayerItems.itemCount("coin"));
		UILevelUpItem[] items = UIManager.Instance.GetWindow<UILevelUp>().GetComponentsInChildren<UILevelUpItem>();
		Assert.Equal(new[] { "coop +1", "potato new" }, items.Select(i => i.image.sprite.name + (i.NewImage.enabled ? " new" : " " + i.text.text)).ToArray());
		// the section of level 5 opened; closing the window finishes the growing crops, the map takes taps again
		Assert.True(port.collide == null);
		// the order board gets an order for the city hall, which opens at level 5
		Assert.Contains(Quests.quests, q => q.building == "cityhall");
		Assert.DoesNotContain("UILevelUp", Farm.Do("tap closeButton", "wait 1", "screen"));
		Assert.True(Control.enableControl);
		Farm.Do("wait 2");
		Assert.Equal(PlaintState.READY, PlayerEntities.getEnteties("garden_bed", "wheat")[0].ActionState());
	}

	[Fact]
	public void ShopBuyPlaceCancel()
	{
		MakeFarm(15);
		string screen = Farm.Do("tap shopButton", "wait 1", "screen");
		Assert.Contains("window UIShop\n  priceLabel: 10\n  countLabel: 3 / 10\n  nameLabel: Garden bed", screen.Replace("\r", ""));
		screen = Farm.Do("tap AnimalTab", "wait 1", "screen");
		Assert.Contains("nameLabel: Cow\n  discriptionLabel: Requires: Cowshed", screen.Replace("\r", ""));
		Assert.Contains("nameLabel: Chicken coop\n  discriptionLabel: Requires level 5", screen.Replace("\r", ""));
		// a page switched to while the last one still loads shows only its own items
		UIShop.instance.changePage("ANIMAL");
		screen = Farm.Do("tap DecorTab", "wait 1", "screen");
		Assert.Single(screen.Split("nameLabel:").Skip(1));
		// drag a bed out of the shop onto free ground: placed and paid
		Farm.Do("tap FarmTab", "wait 1", "drag ShopItem(Clone) Ground", "wait 1");
		Assert.Equal(4, PlayerEntities.getEnteties("garden_bed").Length);
		Assert.Equal(5, PlayerItems.itemCount("coin"));
		Assert.Contains("countLabel: 4 / 10", Farm.Do("tap shopButton", "wait 1", "screen"));
		// dropped on closed land: it waits with a cancel button, which takes it back
		Farm.Do("drag ShopItem(Clone) Desk", "wait 1");
		Assert.Equal(5, PlayerEntities.getEnteties("garden_bed").Length);
		Farm.Do("tap CancelButton", "wait 1");
		Assert.Equal(4, PlayerEntities.getEnteties("garden_bed").Length);
		// not enough coins for the next one: the missing-resources window, closing it takes the bed back
		Farm.Do("tap shopButton", "wait 1", "drag ShopItem(Clone) Wall0S", "wait 1");
		Assert.True(UIManager.Instance.GetWindow<UINeedResources>().IsOpened);
		Assert.Equal(5, PlayerItems.itemCount("coin"));
		Farm.Do("tap NeedClose", "wait 1");
		Assert.Equal(4, PlayerEntities.getEnteties("garden_bed").Length);
		Farm.Do("quit");
		Assert.Equal(4, Saved("entities").Split("garden_bed").Length - 1);
	}

	[Fact]
	public void MoveConfirmAndCancel()
	{
		MakeFarm(100);
		EntityBase bed = PlayerEntities.getEnteties("garden_bed")[0];
		Vector3 home = bed.transform.position;
		Farm.Do("hold garden_bed");
		Assert.True(ControlMoveTarget.enable);
		Farm.Do("drag garden_bed Wall0S", "wait 1");
		Assert.False(ControlMoveTarget.enable);
		Assert.Equal("8,0", bed.mapObject.pos.X + "," + bed.mapObject.pos.Y);
		Assert.Equal(new Vector3(2.25f, 0f, 0.25f), bed.transform.position);
		Assert.Same(bed.mapObject, TheMap.getObjectAtCell(new Point(9, 1)));
		Assert.Null(TheMap.getObjectAtCell(TheMap.WorldToMap(home)));
		// onto the rock: cancelled, it goes back where it stood
		Vector3 moved = bed.transform.position;
		Farm.Do("hold garden_bed", "drag garden_bed rock", "wait 1");
		Assert.Equal(moved, bed.transform.position);
		Farm.Do("quit");
		Assert.Contains("\"asset\":\"garden_bed\",\"ID\":" + bed.ID + ",\"x\":2.25,\"y\":0,\"z\":0.25", Saved("entities"));
	}

	[Fact]
	public void BuyLand()
	{
		// an old tree on the plot for 500 coins
		MakeFarm(600, entity: "{\"asset\":\"tree_old\",\"ID\":14,\"x\":6.25,\"y\":0,\"z\":1.25,\"state\":\"idle\",\"timer\":\"-1\"}");
		Assert.Equal(new[] { "Wall0W", "Wall0S", "Wall1W", "Wall3S" }, TheMap.instance.fence.GetComponentsInChildren<Wall>().Select(w => w.name).ToArray());
		// the plot for 1000 coins: not enough, the missing-resources window instead
		Farm.Do("tap Terrain2", "wait 1", "tap OkButton", "wait 1");
		Assert.True(UIManager.Instance.GetWindow<UINeedResources>().IsOpened);
		Assert.False(TheMap.instance.enTerrs[2]);
		Farm.Do("tap NeedClose", "wait 1");
		// a tap on the tree there offers the plot
		string screen = Farm.Do("tap tree_old", "wait 1", "screen");
		Assert.Contains("window UIMessage\n  nameLabel: Expand your farm\n  message: Buy this plot of land to grow your farm?\n  price: 500", screen.Replace("\r", ""));
		Farm.Do("tap OkButton", "wait 1");
		Assert.Equal(100, PlayerItems.itemCount("coin"));
		Assert.True(TheMap.instance.enTerrs[1]);
		// a bought plot no longer offers itself for sale
		Farm.Do("tap Terrain1", "wait 1");
		Assert.False(UIManager.Instance.GetWindow<UIMessage>().IsOpened);
		// the fence goes round both plots, the sale sign moves to the next plot
		Assert.Equal(new[] { "Wall0W", "Wall0S", "Wall1S", "Wall2W", "Wall3S", "Wall4S" }, TheMap.instance.fence.GetComponentsInChildren<Wall>().Select(w => w.name).ToArray());
		Assert.Equal("SaleTab2", TheMap.actualTab.name);
		Farm.Do("quit");
		Assert.Contains("{\"terrainNumber\":1,\"terrainEnabled\":true}", Saved("terrains"));
	}
}
