using System.IO;
using UnityEngine;
using Xunit;

// The start: boot, save and reload, tap routing, camera, scene export.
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
		Farm.Do("wait 3600", "quit");
		long left = Clocks.time;
		string screen = Farm.Restart("screen\nquit\n");
		Assert.Contains("coinText: 125", screen);
		Assert.Contains("rubyText: 7", screen);
		// the game's clock goes on from where the last run left it
		Farm.Start(Farm.Save);
		Assert.True(Clocks.time > left);
	}

	[Fact]
	public void PauseSavesTheFarm()
	{
		Farm.Start();
		PlayerItems.AddItem("coin", 25);
		Farm.Do("pause");
		Farm.Start(Farm.Save);
		Assert.Contains("coinText: 125", Farm.Do("screen"));
	}

	const string PastTutorial = "{\"experience\":300,\"level\":5}";

	[Fact]
	public void ATapOnTheMapReachesTheObjectUnderIt()
	{
		Farm.Start(profile: PastTutorial);
		Farm.Do("tap GetButton");
		Assert.False(UIManager.Instance.AnyWindowsOpened());
		Assert.Contains("window UIStorage", Farm.Do("tap storage", "screen"));
		Farm.Do("tap WindowBackground");
		Assert.False(UIManager.Instance.AnyWindowsOpened());
		// a HUD button that opens nothing (the offer wall finds no offers) does not take the next map tap
		Assert.Contains("window UIStorage", Farm.Do("tap TapJoyOffers", "tap storage", "screen"));
		// the map gives each building at its cells, the scene's home too after the profile's load
		GameObject home = Commands.Find("home", System.Console.Out);
		Assert.Same(home, TheMap.GetObjectAtPoint(home.GetComponent<MapObject>().ObjectWorldCenter));
	}

	[Fact]
	public void ADragOnTheMapPansTheCamera()
	{
		Farm.Start(profile: PastTutorial);
		Farm.Do("tap GetButton");
		Vector3 before = Camera.main.transform.position;
		Farm.Do("drag storage Terrain4", "wait 1");
		Assert.NotEqual(before, Camera.main.transform.position);
	}

	[Fact]
	public void TheSceneExportListsEveryEntityUnderTheEntitiesRoot()
	{
		Farm.Start();
		string exported = Scene.instance.SerializeSceneEntities();
		int count = PlayerEntities.getEnteties().Length;
		Assert.Contains(new JSONObject(exported).list, e => e.GetField("asset").str == "storage");
		// a farm made from the export loads the same entities
		string save = Farm.NewSave();
		Farm.MakeFarm(save, "local-player", ("entities", exported));
		Farm.Start(save);
		Assert.Equal(count, PlayerEntities.getEnteties().Length);
	}
}
