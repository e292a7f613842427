using UnityEngine;

/// <summary>
/// Marks a string field that holds a sprite name.
/// </summary>
public class SpriteAttribute : PropertyAttribute
{
}
