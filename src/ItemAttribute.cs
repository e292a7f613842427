using UnityEngine;

/// <summary>
/// Marks a string field that holds an item name.
/// </summary>
public class ItemAttribute : PropertyAttribute
{
}
