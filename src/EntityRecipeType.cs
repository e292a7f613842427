/*
 * Serializable recipe: output item, ingredient prices, craft time and required level.
 */
using System;

/// <summary>
/// Recipe types
/// </summary>
[System.Serializable]
public class EntityRecipeType
{
	public ItemPrice item;
	public ItemPrice[] price;
	public float time;
    public int requiredLevel;
}
