/*
 * Checks view components bound to the profile and settings: the Port HUD labels, sliders and
 * icons, a level view without a resource, refill price and toggles, font by language, list items,
 * level of detail by screen size and the actor icon by level. BootToPort plays the start quest and
 * loads Port, then runs one more frame so the views have read the profile. Tests change
 * Profile.instance, settings, language and resolution. Language and resolution are put back in
 * finally blocks, and World.Boot gives the next test fresh saved data.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartViewsTests
{
	static string Label(string path) => GameObject.Find(path)?.GetComponent<UILabel>().text;
	static bool Shown(string path) => GameObject.Find(path) != null;

	static void BootToPort()
	{
		World.Boot();
		World.RunUntil(() => UI.instance.currentFrameInfo?.name == "QuestStart");
		Storyline.instance.StartPlayQuest(DefaultAssets.startQuest); // the fleet: one brig
		ScenesGame.instance.LoadPort(null, null);
		World.RunUntil(() => !Scenes.instance.sceneLoading && Scenes.instance.currentScene.name == "Port");
		PlayerLoop.RunFrame();
	}

	[Fact]
	public void PortHudFollowsTheProfile()
	{
		BootToPort();
		// Order: money, spec resource, travel, battle, level, experience; "0/100" is level 1's
		// progress.
		Assert.Equal(("100", "10", "20/20", "10/10", "1", "0/100"),
			(Label("Hud/Money/Value"), Label("Hud/SpecRes/Value"), Label("Hud/Travel/Value"), Label("Hud/Battle/Value"), Label("Hud/Level/Value"), Label("Hud/Level/Exp")));
		Profile p = Profile.instance;
		p.money -= 40;
		p.battleRes = 4;
		p.experiense = 130;
		p.specRes = 0;
		// The views get 60 frames to pick up the profile changes.
		PlayerLoop.RunFrames(60);
		// Experience 130 passes level 1's 100, giving level 2 with a bar of 130/250; battle shows
		// 4 of its maximum 10.
		Assert.Equal(("60", "4/10", "2", "130/250"), (Label("Hud/Money/Value"), Label("Hud/Battle/Value"), Label("Hud/Level/Value"), Label("Hud/Level/Exp")));
		// A zero spec resource hides its value instead of showing 0.
		Assert.False(Shown("Hud/SpecRes/Value")); // hidden at zero
		// The slider is the ratio 4/10 = 0.4, compared to 3 decimal places.
		Assert.Equal(0.4f, GameObject.Find("Hud/Battle/Value").GetComponent<UISlider>().sliderValue, 3);
		Assert.Equal("default", GameObject.Find("Hud/Money/Icon").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void LevelViewWaitsForItsResource()
	{
		World.Boot();
		GameObject go = new GameObject("Level");
		// No resource is assigned, and disabling then re-enabling it after a profile change must
		// not throw.
		go.AddComponent<UILevelGameResourceView>(); // a view whose resource is set later
		PlayerLoop.RunFrame();
		Profile.instance.experiense = 130;
		var errors = new System.Collections.Generic.List<string>();
		// Only Exception logs count here, unlike the Error filter used for messages.
		System.Action<string, string, LogType> onError = (m, st, t) => { if (t == LogType.Exception) errors.Add(m); };
		Debug.onLog += onError;
		try
		{
			go.SetActive(false);
			go.SetActive(true);
		}
		finally { Debug.onLog -= onError; }
		Assert.Empty(errors);
	}

	[Fact]
	public void RefillShowsItsPriceAndTogglesFollowSettings()
	{
		BootToPort();
		Assert.Equal("20", Label("Hud/Refill/Price"));

		bool music = Music.Enabled;
		// Each toggle is sent ChangeEnable twice, so the setting ends as it started.
		GameObject.Find("Hud/Music").SendMessage("ChangeEnable");
		Assert.Equal((!music, !music, music), (Music.Enabled, Shown("Hud/Music/On"), Shown("Hud/Music/Off")));
		GameObject.Find("Hud/Music").SendMessage("ChangeEnable");
		bool tilt = InputSettings.accelEnabled;
		GameObject.Find("Hud/Tilt").SendMessage("ChangeEnable");
		// Only the On child is checked for Tilt.
		Assert.Equal((!tilt, !tilt), (InputSettings.accelEnabled, Shown("Hud/Tilt/On")));
		GameObject.Find("Hud/Tilt").SendMessage("ChangeEnable");
	}

	[Fact]
	public void FontFollowsLanguage()
	{
		BootToPort();
		UIFont font = GameObject.Find("Hud/Fonts").GetComponent<UIFont>();
		LanguageInfo english = LanguageInfo.GetCurrentLanguage();
		Assert.Equal("Europe", font.replacement.name);
		try
		{
			// Korean gets its own font, while Chinese maps to the one named China.
			LanguageInfo.SetCurrentLanguage(Assets.GetItem<LanguageInfo>("Korean"));
			Assert.Equal("Korean", font.replacement.name);
			LanguageInfo.SetCurrentLanguage(Assets.GetItem<LanguageInfo>("Chinese"));
			Assert.Equal("China", font.replacement.name);
		}
		finally { LanguageInfo.SetCurrentLanguage(english); }
		Assert.Equal("Europe", font.replacement.name);
	}

	[Fact]
	public void ListItemsShowPrizesShipsAndServerEvents()
	{
		BootToPort();
		var prizes = new[] { new QuestInfo.PrizeInfo { asset = Assets.GetItem<GoodInfo>("Rum"), count = 3 } };
		GameObject.Find("Hud/Prizes").GetComponent<UIListBase>().UpdateListImmediate(prizes);
		// A good as a prize shows the Other part and hides the Ability part.
		Assert.Equal(("Rum", "3", false, true), (Label("Hud/Prizes/PrizeItem/Header"), Label("Hud/Prizes/PrizeItem/Count"), Shown("Hud/Prizes/PrizeItem/Ability"), Shown("Hud/Prizes/PrizeItem/Other")));

		GameObject.Find("Hud/Ships").GetComponent<UIListBase>().UpdateListImmediate(Assets.GetItems<ShipInfo>().ToArray());
		// The headers are sorted because FindObjectsOfType gives no fixed order.
		Assert.Equal(new[] { "Brig", "Frigate" }, Object.FindObjectsOfType<UISmallShipItem>().Select(i => i.transform.Find("Header").GetComponent<UILabel>().text).OrderBy(t => t));

		var gift = new ServerEventGift("friend", ServerEvent.ResourceType.Money, 5);
		UIGame.instance.ShowProfileServetEvents(new ServerEvent[] { gift });
		// The list is filled at once so its first item can be read in the same frame.
		GameObject.Find("ServerEvents/List").GetComponent<UIListBase>().UpdateListImmediate(new[] { gift });
		Assert.Equal(gift.senderName, Label("ServerEvents/List/EventItem/Title"));
		Assert.NotNull(GameObject.Find("ServerEvents/List/EventItem/Icon").GetComponent<UITexture>().mainTexture);
	}

	[Fact]
	public void LodAndActorIconFollowScreenAndLevel()
	{
		World.Boot();
		Assert.Equal("SD", UILodInfo.GetCurrentLod().name);
		Screen.SetResolution(1920, 1080, true);
		// At 1920x1080 the HD level is chosen; finally restores 1280x720 windowed for later tests.
		try { Assert.Equal("HD", UILodInfo.GetCurrentLod().name); }
		finally { Screen.SetResolution(1280, 720, false); }

		ActorInfo captain = Assets.GetItem<ActorInfo>("Captain");
		Assert.Equal("Captain1", captain.GetActorIcon().name);
		// The icon changes with level: level 1 gives Captain1, and level 4 gives Captain3.
		Profile.instance.experiense = 600; // level 4
		Assert.Equal("Captain3", captain.GetActorIcon().name);
	}
}
