/*
 * Serializable pairing of a chest tier with an integer percentage.
 */
using System;

/// <summary>
/// percent/type pair
/// </summary>
[Serializable]
public class chestPercent
{
    public chestType type;
    public int percent;
}
