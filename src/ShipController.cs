using UnityEngine;

/// <summary>The wharf's ship: hidden while away, shown while it arrives, stays and leaves; tells the wharf when it has docked.</summary>
public class ShipController : MonoBehaviour
{
	public enum ShipState { AWAY, ARRIVING, STOP, DEPARTURE }

	public static ShipController Instance;
	public GameObject ship;
	private ShipState state = ShipState.AWAY;

	void Awake()
	{
		Instance = this;
	}

	public ShipState GetShipState()
	{
		return state;
	}

	/// <summary>pFirstInit: on docking the tourists start their visit anew.</summary>
	public void SetShipState(ShipState pState, bool pFirstInit = true)
	{
		if (state == pState) return;
		state = pState;
		ship.SetActive(pState != ShipState.AWAY);
		if (pState == ShipState.STOP && EntityWharf.instance != null)
			EntityWharf.instance.OnShipStop(pFirstInit);
	}
}
