/*
 * Checks that adding wheat raises its count, and that a removal asking for more than is held fails
 * without changing the count.
 */
using Xunit;

// Rules the game's own classes carry, through their first-commit callers.
public class RulesTests
{
	[Fact]
	public void ItemsAreAddedAndSpentOnlyWhenThereAreEnough()
	{
		Farm.Start();
		PlayerItems.AddItem("wheat", 3);
		// The starting farm must hold 5 wheat, since adding 3 gives 8.
		Assert.Equal(8, PlayerItems.itemCount("wheat"));
		Assert.False(PlayerItems.RemoveItem("wheat", 9, null, "test"));
		Assert.Equal(8, PlayerItems.itemCount("wheat"));
		Assert.True(PlayerItems.RemoveItem("wheat", 8, null, "test"));
		Assert.Equal(0, PlayerItems.itemCount("wheat"));
		Assert.Contains("coinText: 100", Farm.Do("screen"));
	}

}
