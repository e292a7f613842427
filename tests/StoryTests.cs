using System;
using System.IO;
using Mimenia.SDK.Achievements;
using UnityEngine;
using Xunit;

// Issue 8: story quests, the tutorial, the daily bonus, achievements and chests.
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
