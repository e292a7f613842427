using System.Collections;
using UnityEngine;
using Mimenia.SDK.Plugins;

/// <summary>
/// The scene's shared references (drop container, delivery car, quest list, tutorial window) and
/// the helpers that open the common windows.
/// </summary>
public class GUID : MonoBehaviour
{
	public static GUID instance;

	public DropContainer DropContainer;
	public EntityCar Car;
	public UIQuestsList facedQList;
	public UITraning traningWindow;

	void Awake()
	{
		instance = this;
	}

	public void message(string pTitle, string pText, string pButton = "", string pLink = "")
	{
		UIManager.Instance.GetWindow<UIMessage>().MSG(pTitle, pText, pButton, pLink);
	}

	public void ShowBank(string pPage, bool pTrack, string pFrom)
	{
		if (pTrack)
		{
			Statistics.TrackEvent("Monetization", "OpenBank", pFrom, 0);
		}
		UIBank.from = pFrom;
		UIManager.Instance.GetWindow<UIBank>().Init(pPage);
	}

	/// <summary>
	/// Not enough of pItem (pCount short): opens the bank on its page.
	/// </summary>
	public void notEnough(string pItem, int pCount, string pFrom)
	{
		Statistics.TrackEvent("Monetization", "NotEnough", pFrom, pCount);
		ShowBank(pItem, false, pFrom);
	}

	/// <summary>
	/// As notEnough, once the window that asked has closed at the end of the frame.
	/// </summary>
	public void NotEnoughDelay(string pItem, int pCount, string pFrom)
	{
		StartCoroutine(notEnoughLater(pItem, pCount, pFrom));
	}

	private IEnumerator notEnoughLater(string pItem, int pCount, string pFrom)
	{
		yield return new WaitForEndOfFrame();
		notEnough(pItem, pCount, pFrom);
	}

	/// <summary>
	/// Sends the truck with an order's goods; the truck brings the reward back.
	/// </summary>
	public void DoSendCar(QuestType pQuest)
	{
		foreach (QuestItem item in pQuest.requiredItems)
		{
			PlayerItems.RemoveItem(item.itemName, item.count, null, "Order");
		}
		pQuest.onWay = true;
		Car.setQuest(pQuest, CarStateEnum.GO_FOR_MONEY);
		Traning.changeState(EnableAction.CAR_SEND);
	}

	public void ShowInviteFriends()
	{
		Facebook.Unity.FB.AppRequest(Language.GetValue("INVITE_FRIENDS"), title: Language.GetValue("FRIEND_INVITION_TITLE"));
	}

	public void hideLevelUp()
	{
		Traning.changeState(EnableAction.LEVELUP_HIDE);
	}

	/// <summary>
	/// Opens the daily bonus on the own farm once a day (the day DailyBonus records).
	/// </summary>
	public void showDailyBonusWindow()
	{
		if (Profile.MyFarm && !Traning.Active && Player.lastBonusDay != System.DateTime.Now.ToString("yyyy-MM-dd"))
		{
			UIManager.Instance.OpenWindow<DailyBonus>();
		}
	}

	/// <summary>
	/// Asks once a session a player who has not rated yet to rate the game, once the farm is loaded.
	/// </summary>
	public void showRateWindow()
	{
		if (Profile.loaded && Player.needLike && !UIVote.wasLikeReq && !Traning.Active)
		{
			UIVote.wasLikeReq = true;
			UIManager.Instance.GetWindow<UIVote>().init(Language.GetValue("RATE_GAME"), Player.instance.DoRate);
		}
	}

	public void showRepairWindow(EntityBase pEntity, string pName)
	{
		UIManager.Instance.GetWindow<UIMine>().Init(pEntity, pName);
	}

	public void showTerrainWindow(closedTerrain pTerrain)
	{
		UIManager.Instance.GetWindow<UIMessage>().Init(pTerrain);
	}

	public void showMobQuest(EntityBase pEntity)
	{
		UIManager.Instance.GetWindow<UIMobs>().Init(pEntity);
	}
}
