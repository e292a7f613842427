using System;
using System.IO;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.Networking;
using UnityEngine;
using Xunit;

// Friends, bank, settings, ads, banners, the quit prompt, messages and the visual helpers,
// from the start. Most need a player past the tutorial: a returning level 5 player whose profile is
// on the server stand-in before the start.
public class SocialTests
{
	static string Server { get { return Path.Combine(Farm.Save, "server"); } }

	static void Write(string file, string text)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
	}

	static void Returning(string bannerList = null)
	{
		string save = Farm.NewSave();
		Farm.MakeFarm(save, "local-player", ("profile", "{\"experience\":300,\"level\":5,\"BONUSDAY\":\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\"}"),
			("Friends", "{\"stage\":1,\"list\":[]}"), ("items", "[{\"type\":\"coin\",\"count\":100},{\"type\":\"ruby\",\"count\":10}]"));
		if (bannerList != null)
		{
			Write(Path.Combine(save, "server", "banners.txt"), bannerList);
		}
		Farm.Start(save);
	}

	// The Escape key pressed as a player presses it, held for a few frames.
	static void Escape()
	{
		EngineHost.SetKey(KeyCode.Escape, true);
		EngineHost.RunFrame();
		EngineHost.RunFrame();
		EngineHost.SetKey(KeyCode.Escape, false);
		EngineHost.Run(0.5f);
	}

	// a 4 x 4 PNG picture
	static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAAEUlEQVR4nGNgGAWjYBQMFQAAA4QAAXzfkZkAAAAASUVORK5CYII=");

	[Fact]
	public void FriendsListVisitAndGoHome()
	{
		Returning();
		// Anna's farm: a storage, a garden bed and a bakery; her picture is on the server too. The friends
		// list names her (with the picture's address on this start's server) and Bob, still level 1.
		Farm.MakeFarm(Farm.Save, "anna", ("profile", "{\"experience\":200,\"level\":6}"));
		string storage = "{\"asset\":\"storage\",\"ID\":1,\"x\":0.75,\"y\":0,\"z\":0.75,\"state\":\"idle\",\"timer\":\"-1\"}";
		Write(Path.Combine(Server, "anna", "user_entities.txt"), "[" + storage + ",{\"asset\":\"garden_bed\",\"ID\":2,\"x\":1.75,\"y\":0,\"z\":0.75,\"state\":\"idle\",\"timer\":\"-1\"},"
			+ "{\"asset\":\"bakery\",\"ID\":3,\"x\":1,\"y\":0,\"z\":3.5,\"state\":\"idle\",\"timer\":\"-1\"}]");
		Write(Path.Combine(Server, "anna", "user_store.txt"), storage);
		Write(Path.Combine(Server, "anna", "user_sections.txt"), "[{\"sectionNumber\":0,\"entities\":[]}]");
		// her farm as the game saves it: a start of hers
		Environment.SetEnvironmentVariable("FARM_USER_ID", "anna");
		try
		{
			Farm.Restart("wait 2\nquit\n");
		}
		finally
		{
			Environment.SetEnvironmentVariable("FARM_USER_ID", null);
		}
		File.WriteAllBytes(Path.Combine(Server, "anna", "face.png"), Png);
		Write(Path.Combine(Server, "local-player", "user_Friends.txt"), "{\"stage\":1,\"list\":[{\"id\":\"anna\",\"name\":\"Anna Smith\",\"level\":6,\"picture\":\"" + ServerConfig.uServer + "files/anna/face.png\"},{\"id\":\"bob\",\"name\":\"Bob\",\"level\":1}]}");
		// the own farm loaded again, with its friends list
		Profile.instance.goHome();
		Farm.Do("wait 2");

		string screen = Farm.Do("tap friendsButton", "wait 1", "screen");
		Assert.Contains("window UIFriends", screen);
		Assert.Contains("nm: Anna", screen);
		Assert.DoesNotContain("Bob", screen);
		Assert.Equal(4, Commands.Find("FriendItem(Clone)/face", Console.Out).GetComponent<UnityEngine.UI.RawImage>().texture.width);
		// invite: the signed-in player gets the sign-in stand-in's app request
		Assert.Contains("FB: app request Invite friends", Farm.Logged(() => Farm.Do("tap addButton")));

		// her store as an older start saved it, with its capacity, and own goods past the storage's next step
		Write(Path.Combine(Server, "anna", "user_store.txt"), storage.Replace("}", ",\"capacity\":75}"));
		PlayerItems.AddItem("egg", 120);
		Farm.Do("tap \"FriendItem(Clone)/visitButton\"", "wait 2");
		Assert.False(Profile.MyFarm);
		Assert.Equal("anna", Profile.curFriend.FBid);
		Assert.Single(PlayerEntities.getEnteties("garden_bed"));
		// on a friend's farm nothing moves, and only buildings showing a help icon take taps
		Assert.False(PlayerEntities.getEnteties("garden_bed")[0].canMove());
		Assert.False(PlayerEntities.getEnteties("garden_bed")[0].canClick());
		// her bakery shows the help icon: a tap helps it once (the first tap on her farm goes, as the
		// visit button's tap is still marked as a GUI click while the farm loads)
		Farm.Do("tap bakery", "tap bakery", "wait 1");
		Assert.Equal(new[] { 3 }, Profile.curFriend.clicked);
		Assert.False(PlayerEntities.getEnteties("bakery")[0].canClick());
		Assert.Equal("home", UIMain.Instance.shopButtonImage.sprite.name);

		Farm.Do("tap shopButton", "wait 2");
		Assert.True(Profile.MyFarm);
		Assert.Null(Profile.curFriend);
		Assert.Equal(3, PlayerEntities.getEnteties("garden_bed").Length);
		Assert.Equal("shop", UIMain.Instance.shopButtonImage.sprite.name);

		// a friend with no farm on the server: the player is told and stays home
		NetworkProfile.Load(new Friend("ghost"));
		Assert.Contains("window UIMessage", Farm.Do("wait 2", "screen"));
		Assert.True(Profile.MyFarm);
		// where keys and taps work again
		Assert.DoesNotContain("window UIMessage", Farm.Do("key Escape", "wait 1", "screen"));
		Assert.Contains("window UISeed", Farm.Do("tap garden_bed", "wait 1", "screen"));

		// the own profile's server can't be reached: the player is told, and a later load goes through
		string server = ServerConfig.uServer;
		ServerConfig.uServer = "http://127.0.0.1:1/";
		Profile.instance.goHome();
		Assert.Contains("window UIMessage", Farm.Do("wait 2", "screen"));
		ServerConfig.uServer = server;
		Profile.instance.goHome();
		Farm.Do("wait 2");
		Assert.False(NetworkProfile.loading);
		Assert.Equal(3, PlayerEntities.getEnteties("garden_bed").Length);
	}

	[Fact]
	public void BankAndSpecialOfferStayUnpaid()
	{
		Returning();
		string screen = Farm.Do("tap rubyButton", "wait 1", "screen");
		Assert.Contains("title: Rubies", screen);
		Assert.Contains("count: 300", screen);
		Assert.Contains("price: $0.99", screen);
		Assert.Contains("title: Coins", Farm.Do("tap coinTab", "wait 1", "screen"));
		screen = Farm.Do("tap \"BankItem(Clone)/button\"", "wait 3", "screen");
		Assert.Contains("coinText: 100", screen);
		Assert.DoesNotContain("window UIMessage", screen);

		screen = Farm.Do("tap specialOfferButton", "screen");
		Assert.Contains("percentText: 150%", screen);
		Assert.Contains("newPriceText: 1.99", screen);
		Assert.Contains("rubyText: 10", Farm.Do("tap buyNowButton", "wait 3", "screen"));
		Assert.Equal("", PlayerPrefs.GetString("buys"));

		// only a paid answer grants the pack and records the purchase; the farm saves it
		Billing.Store.Paid = true;
		try
		{
			Farm.Do("tap rubyButton", "wait 1", "tap \"BankItem(Clone)/button\"", "wait 3");
		}
		finally
		{
			Billing.Store.Paid = false;
		}
		Assert.Contains("rubyText: 310", Farm.Do("screen"));
		Assert.Equal("ruby_big\n", PlayerPrefs.GetString("buys"));
		Farm.Do("quit");
		Assert.Contains("\"ruby\",\"count\":310", File.ReadAllText(Path.Combine(Server, "local-player", "user_items.txt")));
	}

	[Fact]
	public void SettingsSoundMusicLanguageAndSignIn()
	{
		Returning();
		Assert.Contains("infoText: com.mimenia.farmtown v.1.85 (4562) - android", Farm.Do("tap settingButton", "screen"));
		bool sounds = SoundControl.instance.enableSounds, music = SoundControl.enableMusic;
		Farm.Do("tap SoundToggle", "tap MusicToggle");
		Assert.Equal(!sounds, SoundControl.instance.enableSounds);
		Assert.Equal(!music, SoundControl.enableMusic);
		Assert.Contains("LangENOn: EN", Farm.Do("screen"));
		Farm.Do("tap LangRU");
		Assert.Equal(LanguageCode.RU, Language.CurrentLanguage);
		Assert.Contains("freeSpinLabel: Бесплатное вращение", Farm.Do("screen"));
		Assert.Contains("title: Рубины", Farm.Do("tap rubyButton", "screen"));
		Farm.Do("tap closeButton", "tap settingButton", "tap LangEN");
		Assert.Equal(LanguageCode.EN, Language.CurrentLanguage);
		// signing in again reloads the own farm
		Assert.Contains("FB: logged in as local-player", Farm.Logged(() => Farm.Do("tap facebookButton", "wait 2")));
		Assert.Equal("local-player", WrapperBase.myAcc.FBid);
		Assert.False(UIManager.Instance.GetWindow<UISettings>().IsOpened);
		SoundControl.instance.enableSounds = sounds;
		SoundControl.enableMusic = music;
	}

	// Past the tutorial the offer wall opens and closes, and the game asks for the balance again; in the
	// tutorial the button opens nothing.
	[Fact]
	public void TapjoyOfferWallOpensPastTheTutorial()
	{
		Returning();
		Assert.Contains("C#: HandleViewDidClose, viewType: 0", Farm.Logged(() => Farm.Do("tap tapJoyButton", "wait 1")));
		Farm.Start();
		Assert.DoesNotContain("C#: HandleViewDidClose", Farm.Logged(() => Farm.Do("tap tapJoyButton", "wait 1")));
	}

	const string Banners = "Name\t CHECKSUM \tlink\tart\tperc\n"
		+ "spring\tb1\thttp://example.test/spring\t?art=spring.png\t100\n"
		+ "short row\tb2\n"
		+ "nolink\tb3\t\t?art=spring.png\t10\n"
		+ "badname\ta/b\thttp://example.test/x\t?art=spring.png\t10\n";

	[Fact]
	public void BannerRouterLoadsBannersAndQuitWindowShowsThem()
	{
		string log = Farm.Logged(() =>
		{
			Returning(Banners);
			File.WriteAllBytes(Path.Combine(Server, "spring.png"), Png);
			// a second router goes at once and leaves the first one's pending send alone
			new GameObject("BannerRouter").AddComponent<BannerRouter>();
			Farm.Do("wait 12");
		});
		// the first start's event reached the banner server stand-in, and one banner of four was good
		Assert.Equal("1|^", File.ReadAllLines(Path.Combine(Server, "banner-events.txt"))[0]);
		Assert.Contains("error parcing short row|b2|", log);
		Assert.Single(BannerRouter.banners);
		Assert.Equal("b1", BannerRouter.banners[0].check);
		Assert.Equal("spring", BannerRouter.banners[0].GetValue(FileParam.EVENT));
		Assert.True(File.Exists(Path.Combine(Farm.Save, "Loaded", "twist", "b1.png")));
		Assert.Contains("b1", PlayerPrefs.GetString("twist"));

		Escape();
		UIQuitGame quit = UIManager.Instance.GetWindow<UIQuitGame>();
		Assert.True(quit.IsOpened);
		Assert.Equal(4, quit.bannerButton.image.texture.width);
		Assert.Contains("OpenURL http://example.test/spring", Farm.Logged(() => Farm.Do("tap QuitBanner/button", "wait 1")));
		Assert.Contains("5|b1^", File.ReadAllText(Path.Combine(Server, "banner-events.txt")));
		// a banner that comes while the window is open takes its place
		Write(Path.Combine(Server, "banners.txt"), Banners.Replace("spring.png\t100", "spring.png\t0") + "summer\tb4\thttp://example.test/summer\t?art=spring.png\t100\n");
		Farm.Do("tap UIQuitGame/CloseButton");
		Escape();
		Assert.Contains("OpenURL http://example.test/summer", Farm.Logged(() => Farm.Do("wait 12", "tap QuitBanner/button", "wait 1")));
		Farm.Do("tap QuitButton");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void FileLoaderKeepsOnlyListedFilesAndRestoresThem()
	{
		Farm.Start();
		string folder = Path.Combine(Farm.Save, "Loaded", "cache");
		FileLoader loader = new FileLoader("cache", GUID.instance, ServerConfig.uServer);
		LoadedFile notes = loader.getFile("notes", FileType.SETTINGS);
		notes.check = "n1";
		notes.asString = "hello";
		Assert.Same(notes, loader.getFile("notes", FileType.SETTINGS));
		Assert.NotSame(notes, loader.getFile("notes", FileType.PICTURE));
		Assert.Equal("hello", File.ReadAllText(Path.Combine(folder, "n1.txt")));

		// a new loader restores the list; the text comes back from the disk
		FileLoader again = new FileLoader("cache", GUID.instance, ServerConfig.uServer);
		again.Deserialize(loader.Serialize());
		LoadedFile restored = again.getFile("notes", FileType.SETTINGS);
		Assert.Equal("n1", restored.check);
		Assert.True(restored.loaded);
		Assert.Equal("hello", restored.asString);

		// a file not marked actual again is deleted
		again.Actualize(false);
		again.DelNonActual();
		Assert.Empty(again.files);
		Assert.False(File.Exists(Path.Combine(folder, "n1.txt")));

		// a file not here yet is downloaded, and the loader is done only once it is here
		Write(Path.Combine(Server, "local-player", "note.txt"), "downloaded");
		FileLoader web = new FileLoader("web", GUID.instance, ServerConfig.uServer + "files/local-player/");
		LoadedFile note = web.getFile("note", FileType.SETTINGS);
		note.check = "w1";
		bool? done = null;
		web.UpdateFiles(loaded => done = loaded);
		Assert.False(done);
		Farm.Do("wait 3");
		Assert.True(done);
		Assert.Equal("downloaded", note.asString);
	}

	[Fact]
	public void EscapeClosesWindowsThenSavesAndQuits()
	{
		Returning();
		Farm.Do("tap rubyButton");
		Escape();
		Assert.False(UIManager.Instance.GetWindow<UIBank>().IsOpened);
		Assert.False(EngineHost.QuitRequested);
		PlayerItems.AddItem("coin", 5);
		// no banner: the quit window quits at once, the farm saved
		Escape();
		Assert.True(EngineHost.QuitRequested);
		Assert.Contains("105", File.ReadAllText(Path.Combine(Server, "local-player", "user_items.txt")));

		// in the tutorial Escape does nothing
		Farm.Start();
		Escape();
		Assert.False(EngineHost.QuitRequested);
	}

	[Fact]
	public void MessagesYesNoHintsAndSoaringText()
	{
		Returning();
		// after a plot's offer, a message shows no price
		Farm.Do("tap Terrain1", "wait 1", "tap CloseButton", "wait 1");
		GUID.instance.message("Hello", "A message");
		string screen = Farm.Do("screen");
		Assert.Contains("window UIMessage", screen);
		Assert.Contains("nameLabel: Hello", screen);
		Assert.Contains("message: A message", screen);
		Assert.DoesNotContain("price", screen);
		Assert.DoesNotContain("window UIMessage", Farm.Do("tap OkButton", "screen"));

		// yes/no: the rate request once a session; no leaves it asked, yes opens the store page
		Player.needLike = true;
		UIVote.wasLikeReq = false;
		GUID.instance.showRateWindow();
		Assert.Contains("window UIVote", Farm.Do("screen"));
		Farm.Do("tap noButton");
		GUID.instance.showRateWindow();
		Assert.False(UIManager.Instance.GetWindow<UIVote>().IsOpened);
		UIManager.Instance.GetWindow<UIVote>().init("Rate?", Player.instance.DoRate);
		Assert.Contains("OpenURL market://details?id=", Farm.Logged(() => Farm.Do("tap okButton")));
		Assert.False(Player.needLike);

		// the hint of an item: how many the player has, and where it is made
		UIHint hint = UIManager.Instance.GetWindow<UIHint>();
		Assert.True(hint.Init("wheat", 2, hint.ItemsList.GetItem() as UINeedItem));
		screen = Farm.Do("wait 1", "screen");
		Assert.Contains("window UIHint", screen);
		Assert.Contains("count: 0/2", screen);
		Farm.Do("tap hintShadow");
		Assert.False(hint.IsOpened);

		UIQuestHint questHint = UIManager.Instance.GetWindow<UIQuestHint>();
		Assert.True(questHint.Init(new StoryItem { name = "rock", target = "rock", type = StoryQuestType.DESTROY }, null));
		questHint.Open();
		Assert.Contains("window UIQuestHint", Farm.Do("screen"));
		Farm.Do("tap UIQuestHint");
		Assert.False(questHint.IsOpened);

		// a floating line, gone after its delay
		SoaringText.instance.Show(7);
		Assert.Contains("SoaringLabel: ", Farm.Do("screen"));
		Assert.DoesNotContain("SoaringLabel", Farm.Do("wait 4", "screen"));
	}

	[Fact]
	public void ResourceFlyInEffectsAndFirework()
	{
		Farm.Start();
		UIManager.Instance.CloseAllWindows(true);
		string log = Farm.Logged(() =>
		{
			// gains and spending go through the drop container (no art here: no icon, nothing flies)
			PlayerItems.AddItem("coin", 25, EntityStorage.instance.gameObject);
			PlayerItems.RemoveItem("coin", 5, EntityStorage.instance.gameObject, "test");
			Farm.Do("wait 4");
			// with an icon, particles fly to the coin counter, which pulses at the last hit
			string ended = null;
			HUD.OnAnimationEnd += name => ended = name;
			Sprite icon = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
			icon.name = "coin";
			Transform particles = HUD.instance.SetupResourceParticles(icon, Vector3.zero, 25, GUID.instance.DropContainer.CoinIcon);
			Farm.Do("wait 4");
			Assert.Equal("coin", ended);
			Assert.False(particles.gameObject.activeSelf);
			GameObject fx = Effects.Spawn("magic", Vector3.one);
			Assert.True(fx);
			Farm.Do("wait 6");
			Assert.False(fx);
			Firework firework = UIManager.Instance.GetWindow<Firework>();
			firework.Init(0.5f);
			firework.Open(EntityStorage.instance);
			Assert.True(firework.IsOpened);
			Farm.Do("wait 6");
			Assert.False(firework.IsOpened);
		});
		Assert.DoesNotContain("Error", log);
		Assert.Equal(120, PlayerItems.itemCount("coin"));
	}
}
