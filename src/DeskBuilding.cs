using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The order desk of the delivery truck: a tap opens the order board (UIDeskOrder); check shows
/// the ready sign while an order on the board can be sent.
/// </summary>
public class DeskBuilding : MonoBehaviour, iClickable
{
	public static DeskBuilding instance;
	public GameObject readySign;

	void Awake()
	{
		instance = this;
	}

	public void check()
	{
		bool ready = false;
		foreach (QuestType q in Quests.quests)
			if (q.isDone && !q.onWay && q.coolDown <= Clocks.time) ready = true;
		readySign.SetActive(ready);
	}

	public void OnClick()
	{
		ShowMenu();
	}

	public void ShowMenu()
	{
		UIManager.Instance.OpenWindow<UIDeskOrder>();
		Traning.changeState(EnableAction.CAR_DESK_OPEN);
	}

	public EntityBase getElementAtPoint(Vector3 pPoint, PlaintState pState)
	{
		return null;
	}

	public void AnimateClick()
	{
		HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1.1f, 1.05f, 1.1f)).Ease(EaseType.EaseOutBack).Loops(2, LoopType.YoyoInverse));
	}

	public bool canMove()
	{
		return false;
	}

	public bool canClick()
	{
		return true;
	}
}
