using System;
using System.IO;
using Mimenia.SDK.Achievements;
using UnityEngine;
using Xunit;

// Story quests, the tutorial, the daily bonus, achievements and chests.
public class StoryTests
{
	static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");

	// A player past the tutorial (level 4, as Player.Unserialize reads it) on the starting farm,
	// with 100 coins, 10 rubies and 5 wheat.
	static void StartPlayer(string profile)
	{
		string save = Farm.NewSave();
		Farm.MakeFarm(save, "local-player", ("profile", profile), ("items", "[{\"type\":\"coin\",\"count\":100},{\"type\":\"ruby\",\"count\":10},{\"type\":\"wheat\",\"count\":5}]"));
		Farm.Start(save);
	}

	// Gains of an item from a bed, as a harvest gives them (counted by quests and achievements).
	static void Harvest(string item, int count)
	{
		PlayerItems.AddItem(item, count, PlayerEntities.getEnteties("garden_bed")[0].gameObject);
	}

	[Fact]
	public void StoryQuestOfferedProgressedSkippedAndCompleted()
	{
		StartPlayer("{\"experience\":140,\"level\":4,\"BONUSDAY\":\"" + Today + "\"}");
		Farm.Do("wait 3");
		Assert.Equal("first_harvest", StoryList.pendingQuest.name);
		Farm.Do("tap QuestsNotification", "wait 5");
		StoryQuest quest = Assert.Single(StoryList.actives);
		// the next start lists it too
		Farm.Do("quit");
		Assert.Contains("titleText: James's request", Farm.Restart("wait 3\ntap QuestFace(Clone)\nwait 1\nscreen\nquit\n"));
		string screen = Farm.Do("tap QuestFace(Clone)", "wait 1", "screen");
		Assert.Contains("window UIQuests", screen);
		Assert.Contains("titleText: James's request", screen);
		Assert.Contains("textDescription: Collect: 4", screen);
		Assert.Contains("textCount: 0/4", screen);
		Assert.Contains("QuestSkipPrice: 3", screen);
		Assert.Contains("butText: Close", screen);

		// the hint names the producer; "show me" closes the quest and points at a bed
		screen = Farm.Do("tap infoButton", "wait 1", "screen");
		Assert.Contains("window UIQuestHint", screen);
		Assert.Contains("TitleText: Wheat", screen);
		Assert.Contains("InfoText: Made in: Garden bed", screen);
		Farm.Do("tap ShowButton");
		Assert.False(UIManager.Instance.GetWindow<UIQuests>().IsOpened);

		// progress from gains: 2 of 4, the skip costs ceil(3 * 2/4) = 2 rubies
		Harvest("wheat", 2);
		screen = Farm.Do("tap QuestFace(Clone)", "wait 1", "screen");
		Assert.Contains("textCount: 2/4", screen);
		Assert.Contains("QuestSkipPrice: 2", screen);
		screen = Farm.Do("tap QuestSkip", "wait 1", "screen");
		Assert.Contains("rubyText: 8", screen);
		Assert.Contains("butText: Complete", screen);
		Assert.DoesNotContain("QuestSkipPrice", screen);

		Farm.Do("tap TakeButton");
		screen = Farm.Do("screen");
		Assert.Contains("coinText: 150", screen);
		Assert.Contains("expLabel: 10 / 120", screen);
		Assert.Equal(-1, quest.isComplete);
		Assert.Empty(StoryList.actives);

		// its child is offered next, and the finished quest is saved
		Farm.Do("wait 3");
		Assert.Equal("clean_farm", StoryList.pendingQuest.name);
		Assert.Equal("{\"0\":-1}", StoryList.serialize(true));
	}

	[Fact]
	public void TutorialLeadsANewPlayerStepByStep()
	{
		Farm.Start();
		string screen = Farm.Do("screen");
		Assert.Contains("window UITraning", screen);
		Assert.Contains("UItext: Hello, dear!", screen);
		// the farm is set for the lesson: ripe beds
		Assert.Equal("wheat", PlayerEntities.getEnteties("garden_bed")[0].currentState.name);

		screen = Farm.Do("tap TraningNext", "screen");
		Assert.Contains("UItext: The wheat is ripe. Tap a garden bed.", screen);
		Assert.Equal((int)TranStateNums.HARVEST_1, Player.instance.tutstep);
		// the arrow bobs over the ripe bed the camera went to
		Farm.Do("wait 0.2");
		Vector3 arrow = Commands.Find("TArrow", Console.Out).transform.localPosition;
		Assert.Contains(PlayerEntities.getEnteties("garden_bed"), bed => TArrow.WorldToScreenCoord(bed.transform.position).x == arrow.x);

		// outside the step: the OK button is gone, other buildings and windows are refused
		Assert.Contains("error: TraningNext is not active", Farm.Do("tap TraningNext"));
		Farm.Do("tap storage");
		Assert.False(UIManager.Instance.GetWindow<UIStorage>().IsOpened);
		Assert.False(Traning.IsEnabled(EnableAction.UI_OPEN));
		Assert.False(Traning.IsEnabled(EnableAction.SHOP_OPEN));
		Assert.Contains("UItext: The wheat is ripe. Tap a garden bed.", Farm.Do("screen"));

		screen = Farm.Do("tap garden_bed", "screen");
		Assert.Contains("UItext: Drag the sickle over the ripe beds to harvest them.", screen);
		Assert.Equal((int)TranStateNums.HARVEST_2, Player.instance.tutstep);

		// harvest, sow, bake
		Assert.Contains("UItext: Drag the seeds onto the empty beds.", Farm.Do("drag \"SeedItem(Clone)\" garden_bed", "wait 1", "screen"));
		Assert.Contains("UItext: The bakery is baking bread. Tap the bakery.", Farm.Do("drag \"SeedItem(Clone)\" garden_bed", "wait 1", "screen"));
		Assert.Contains("UItext: Baking takes time. Tap the button to speed it up.", Farm.Do("tap bakery", "wait 1", "screen"));
		Assert.Contains("UItext: Drag the recipe into the queue to bake more bread.", Farm.Do("tap ProductionSpeedUp", "wait 1", "screen"));
		Assert.Contains("levelName: Level 2!", Farm.Do("drag \"SeedItem(Clone)\" bakery", "wait 1", "screen"));

		// a visitor takes the bread; the smile's clip ends with its event, and the tutorial goes on
		Assert.Contains("UItext: Look, a visitor! Let's see what they need.", Farm.Do("tap closeButton", "wait 3", "screen"));
		Assert.Contains("UItext: Tap the visitor to see the request.", Farm.Do("wait 30", "screen"));
		Assert.Contains("UItext: The visitor would like some bread. Give it.", Farm.Do("tap teacher", "wait 1", "screen"));
		Assert.Contains("UItext: Thank you! Your bread is delicious!", Farm.Do("drag mobNeed teacher", "wait 1", "screen"));
		Assert.Contains("UItext: The chickens have laid eggs. Tap the coop.", Farm.Do("wait 2", "screen"));

		// eggs, a chicken bought (the shop's opening clip ends on the animals page), feed
		Farm.Do("tap coop", "wait 1");
		Assert.Contains("UItext: Let's buy one more chicken. Open the shop.", Farm.Do("drag \"SeedItem(Clone)\" chicken", "wait 1", "screen"));
		Assert.Contains("UItext: Drag the chicken into the coop.", Farm.Do("tap shopButton", "wait 1", "screen"));
		Assert.Contains("UItext: The chickens are hungry. Tap the coop.", Farm.Do("drag ShopItem(Clone) coop", "wait 1", "screen"));
		Farm.Do("tap coop", "wait 1");
		Assert.Contains("levelName: Level 3!", Farm.Do("drag \"SeedItem(Clone)\" chicken", "wait 1", "screen"));

		// an order sent with the truck, then a food processor built and opened
		Assert.Contains("UItext: Tap the order board to see the orders.", Farm.Do("tap closeButton", "wait 3", "screen"));
		Assert.Contains("UItext: You have everything. Tap the button to send the truck.", Farm.Do("tap Desk", "wait 1", "screen"));
		Assert.Contains("UItext: Let's build a food processor. Open the shop.", Farm.Do("tap send", "wait 1", "screen"));
		Assert.Contains("UItext: Drag the food processor to the marked place.", Farm.Do("tap shopButton", "wait 1", "screen"));
		Farm.Do("drag ShopItem(Clone) 1,4.5", "wait 1", "tap NeedBuy", "wait 1");
		Assert.Contains("UItext: Your farm is ready to grow. Have fun!", Farm.Do("tap food_processor", "wait 1", "screen"));
		Assert.Contains("levelName: Level 4!", Farm.Do("tap TraningNext", "wait 1", "screen"));
		Farm.Do("tap closeButton", "wait 3", "quit");
		Assert.False(Traning.Active);

		// the next start neither replays it nor gives its experience again
		screen = Farm.Restart("wait 2\nscreen\nquit\n");
		Assert.DoesNotContain("UITraning", screen);
		Assert.Contains("expLabel: 0 / 120", screen);
	}

	[Fact]
	public void DailyBonusGrantedOnceADay()
	{
		StartPlayer("{\"experience\":140,\"level\":4,\"BONUSDAYNO\":1}");
		string screen = Farm.Do("screen");
		Assert.Contains("window DailyBonus", screen);
		Assert.Contains("bonusCount: 100", screen);
		Assert.Contains("dayText: Day 7", screen);
		// the seven days fit the window: the arrows don't scroll past either end
		Transform days = UIManager.Instance.GetWindow<DailyBonus>().daysList.grid.transform;
		Farm.Do("tap prevButton");
		Assert.Equal(-400f, days.localPosition.x);
		Farm.Do("tap nextButton");
		Assert.Equal(-400f, days.localPosition.x);

		screen = Farm.Do("tap GetButton", "screen");
		Assert.DoesNotContain("window DailyBonus", screen);
		Assert.Contains("coinText: 200", screen);
		Assert.Equal(Today, Player.lastBonusDay);
		Assert.Equal(2, Player.BonusDayNo);

		// the same day: no second window, not on resume nor on the next start
		GUID.instance.showDailyBonusWindow();
		Assert.False(UIManager.Instance.GetWindow<DailyBonus>().IsOpened);
		Farm.Do("quit");
		screen = Farm.Restart("screen\nquit\n");
		Assert.DoesNotContain("window DailyBonus", screen);
		Assert.Contains("coinText: 200", screen);
	}

	[Fact]
	public void AchievementProgressAndClaim()
	{
		StartPlayer("{\"experience\":140,\"level\":4,\"BONUSDAY\":\"" + Today + "\"}");
		string screen = Farm.Do("tap home", "wait 1", "screen");
		Assert.Contains("window UIAchievement", screen);
		Assert.Contains("ProgressLabel: Done: 0/12", screen);
		Assert.Contains("progressText: 0/50", screen);
		// nothing to claim yet: no button, and a claim does nothing
		Assert.Contains("error: GetRewardButton is not active", Farm.Do("tap GetRewardButton"));
		UIManager.Instance.GetWindow<UIAchievement>().GetComponentInChildren<UIAchievementLine>().GetReward();
		Assert.Contains("rubyText: 10", Farm.Do("screen"));

		Harvest("wheat", 30);
		Harvest("wheat", 25);
		Farm.Do("tap CloseButton");
		screen = Farm.Do("tap home", "wait 1", "screen");
		Assert.Contains("NameLabel: Wheat farmer", screen);
		Assert.Contains("LabelExp: 20", screen);
		screen = Farm.Do("tap GetRewardButton", "wait 1", "screen");
		Assert.Contains("rubyText: 11", screen);
		Assert.Contains("expLabel: 20 / 120", screen);
		Assert.Contains("ProgressLabel: Done: 1/12", screen);
		Assert.Contains("progressText: 55/250", screen);
		Assert.Contains("error: GetRewardButton is not active", Farm.Do("tap GetRewardButton"));
	}
}
