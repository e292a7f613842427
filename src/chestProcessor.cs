using UnityEngine;

/// <summary>
/// chest processing
/// </summary>
public class Chestprocessor : MonoBehaviour
{
}
