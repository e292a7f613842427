using UnityEngine;

/// <summary>
/// Marks a string field that holds story quest names.
/// </summary>
public class QuestAttribute : PropertyAttribute
{
}
