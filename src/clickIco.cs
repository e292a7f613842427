using UnityEngine;

/// <summary>
/// The icon over a building: free speed-up on the own farm, help on a friend's farm. go helps the
/// friend's building: the icon goes, the visit's click is spent.
/// </summary>
public class clickIco : MonoBehaviour
{
	public void go(EntityFactory pFactory)
	{
		if (!gameObject.activeSelf) return;
		gameObject.SetActive(false);
		Effects.Spawn("magic", transform.position, 0f);
		pFactory.AnimateClick();
		Profile.curFriend.clicked.Add(pFactory.ID);
		Profile.curFriend.clickLost();
	}
}
