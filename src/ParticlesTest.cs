/*
 * Holds inspector fields for a sprite, an indicator and an amount; nothing else.
 */
using UnityEngine;

public class ParticlesTest : MonoBehaviour
{
    public Sprite icon;
    public StoreIcon indicator;
    public int amount = 15;
}
