using UnityEngine;

/// <summary>A flower hidden on the map; spriteName names its flowerSetting.</summary>
public class hiddenGameObject : MonoBehaviour
{
	public string spriteName;
}
