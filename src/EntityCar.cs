using UnityEngine;

/// <summary>
/// The delivery truck (GUID.Car): takes an order away, and after tripTime seconds it is delivered
/// (Quests.doneQuest gives its rewards) and the truck is parked again.
/// </summary>
public class EntityCar : MonoBehaviour
{
	public CarStateEnum carState = CarStateEnum.IDLE;
	public bool MoreQuests;
	public float tripTime = 60f;

	private static QuestType doneQuest;
	private QuestType quest;
	private float timer;

	/// <summary>An order that was on its way when the farm was saved; the truck finishes it when it wakes.</summary>
	public static void SetDoneQuest(QuestType pQuest)
	{
		doneQuest = pQuest;
	}

	public void initAwakeQuest()
	{
		if (carState != CarStateEnum.IDLE) return;
		QuestType q = doneQuest ?? Quests.quests.Find(x => x.onWay);
		doneQuest = null;
		if (q != null) setQuest(q, CarStateEnum.GO_FOR_MONEY);
	}

	public void setQuest(QuestType pQuest, CarStateEnum pState)
	{
		quest = pQuest;
		quest.onWay = true;
		carState = pState;
		timer = 0f;
	}

	void Update()
	{
		if (carState == CarStateEnum.IDLE) return;
		timer += Time.deltaTime;
		if (timer < tripTime) return;
		QuestType q = quest;
		quest = null;
		carState = CarStateEnum.IDLE;
		MoreQuests = false;
		Quests.doneQuest(q, gameObject);
		if (DeskBuilding.instance) DeskBuilding.instance.check();
	}
}
