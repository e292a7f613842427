using System.IO;
using UnityEngine;
using Xunit;

// The start (issue 4): boot, save and reload, tap routing, camera, scene export.
public class StartTests
{
	[Fact]
	public void NewPlayerBootsToTheFarmWithTheStarterPack()
	{
		Farm.Start();
		string screen = Farm.Do("screen");
		Assert.True(Profile.loaded);
		Assert.Contains("coinText: 100", screen);
		Assert.Contains("rubyText: 10", screen);
		Assert.Contains("levelLabel: 1", screen);
		Assert.Contains("expLabel: 0 / 20", screen);
	}

	[Fact]
	public void QuitSavesAndTheNextStartRestoresTheFarm()
	{
		Farm.Start();
		PlayerItems.AddItem("coin", 25);
		PlayerItems.RemoveItem("ruby", 3, null, "test");
		Farm.Do("quit");
		string screen = Farm.Restart("screen\nquit\n");
		Assert.Contains("coinText: 125", screen);
		Assert.Contains("rubyText: 7", screen);
	}

	[Fact]
	public void ATapOnTheMapReachesTheObjectUnderIt()
	{
		Farm.Start();
		Farm.Do("tap storage");
		Assert.True(UIManager.Instance.AnyWindowsOpened());
	}
}
