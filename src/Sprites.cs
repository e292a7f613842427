/*
 * Holds a serialized array of sprites and finds them by name, including through static accessors
 * that use the most recently constructed instance.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class Sprites : MonoBehaviour
{
	public Sprites()
	{
		_instance = this;
	}

	public UnityEngine.Sprite[] spritesArray;
    static Sprites _instance;


	public static List<string> allSprites
	{
		get
		{
			var finalList = new List<string>();
			// Names come out in array order, and duplicates are kept.
			foreach (var sprite in _instance.spritesArray)
				if (sprite != null)
					finalList.Add(sprite.name);
			return finalList;
		}
	}

	public UnityEngine.Sprite GetSprite(string name)
	{
		UnityEngine.Sprite resultSprite = null;

		// The loop does not stop at the first match, so the last sprite with that name wins.
		foreach (var sprite in spritesArray)
		{
			if (sprite != null && name == sprite.name)
				resultSprite = sprite;
		}

		if (resultSprite == null)
		{
			// Returns null after the warning, so callers must handle a missing sprite.
			Debug.LogWarning("Sprite '" + name + "' not found");
		}

		return resultSprite;
	}

	public static UnityEngine.Sprite GetSpriteByName(string name)
	{
		return _instance.GetSprite (name);
	}

}
