/*
 * Checks the player profile through the booted world: the first quest's fleet across a restart,
 * level-ups, fleet limits, special-resource events, user name and avatar, the cheater check, the
 * testing module's load button and the server profile hash. Restart, also used by the social and
 * start tests, acts as a fresh process on the same device by nulling RegistryGame's static Node
 * fields and booting again from the same persistent data path. P is read anew on each access, so
 * after a restart it names the new profile.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Vellatix;
using Xunit;

public class StartProfileTests
{
	static Profile P => Profile.instance;
	static ShipInfo Ship(string name) => Assets.GetItem<ShipInfo>(name);

	/// <summary>The same device started again: its saved data read afresh.</summary>
	internal static void Restart(RuntimePlatform platform = RuntimePlatform.WindowsEditor)
	{
		// The path is read before booting, so the new boot loads the same folder.
		string path = Application.persistentDataPath;
		// Each static non-public Node field is nulled, so no data read before the restart stays in
		// RegistryGame.
		foreach (FieldInfo f in typeof(RegistryGame).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (f.FieldType == typeof(Node)) f.SetValue(null, null);
		GameHost.Boot(platform, path);
	}

	[Fact]
	public void FirstQuestGivesFleetThatSurvivesRestartUntilNewGame()
	{
		World.Boot();
		Storyline.instance.StartPlayQuest(DefaultAssets.startQuest); // the start frame's play button
		Assert.Equal(new[] { "Brig" }, P.ships.Select(s => s.name));
		Assert.Equal((20, 10, 10), (P.travelRes, P.battleRes, P.maxBattleRes));
		Ship second = P.AddShip(Ship("Brig"));
		second.GetComponent<ShipSkills>().shipLevel = 4;
		Assert.True(P.SetActiveShip(second));
		P.GetComponent<ProfileCargo>().Add(Assets.GetItem<GoodInfo>("Rum"), 7);
		P.money += 150;
		P.Save();

		Restart();
		// 250 is the 150 added to the 100 that NewGame is later shown to give.
		Assert.Equal(250, P.money);
		Assert.Equal(2, P.ships.Count());
		Assert.Equal(4, P.GetActiveShip().GetComponent<ShipSkills>().shipLevel);
		Assert.Equal(7, P.GetComponent<ProfileCargo>().GetCount(Assets.GetItem<GoodInfo>("Rum")));
		Assert.Same(DefaultAssets.startQuest, Storyline.instance.activeQuest);

		P.NewGame();
		Assert.Empty(P.ships);
		Assert.Equal(100, P.money);
	}

	[Fact]
	public void LevelUpGrantsSkillPointsOnceAndShowsSplash()
	{
		World.Boot();
		int levelUps = 0;
		Messenger.AddListener(Profile.EventType.LevelUp, () => levelUps++);
		P.experiense = 260; // level 1 -> 3 at once
		// Going from level 1 to 3 raises one LevelUp event that grants 2 skill points.
		Assert.Equal((3, 1, 2), (P.level, levelUps, P.skillPoints));
		P.experiense = 300;
		// Reaching 300 gains no level, so neither count moves.
		Assert.Equal((1, 2), (levelUps, P.skillPoints));
		World.RunUntil(() => GameObject.Find("Splash/Text")?.GetComponent<UILabel>().text == "Level up! You got 2 skill points");
	}

	[Fact]
	public void FleetLimitsFollowReadyShipsWithinMaxShips()
	{
		World.Boot();
		// With no ship the maxima fall to 1 travel and 0 battle.
		Assert.Equal((1, 0), (P.maxTravelRes, P.maxBattleRes)); // no ship
		Ship brig = P.AddShip(Ship("Brig"));
		Ship frigate = P.AddShip(Ship("Frigate")); // an hour to build
		// The unbuilt frigate adds nothing, so these are the one brig's numbers.
		Assert.Equal((20, 1, 10), (P.maxTravelRes, P.travelResPerStep, P.maxBattleRes));
		Assert.Equal(20, P.GetComponent<ProfileCargo>().capacity);
		Assert.False(P.SetActiveShip(frigate));
		Assert.Same(brig, P.GetActiveShip());
		P.AddShip(Ship("Brig"));
		// Brig, frigate and brig make three, so a fourth is refused with null.
		Assert.Null(P.AddShip(Ship("Brig")));
		Assert.Equal(20, P.maxBattleRes);
		Assert.True(P.RemoveShip(brig));
		// Removing a ship that is already gone returns false.
		Assert.False(P.RemoveShip(brig));
		Assert.Equal(10, P.maxBattleRes);

		P.Save(); // a save holding more ships than the fleet takes
		// Three brig rows are written straight into the save, giving five ships, and loading keeps
		// 3.
		for (int i = 0; i < 3; i++) RegistryGame.LoadProfileData()["profile"]["ship"].Add("Brig")["asset"].text = "Brig";
		RegistryGame.SaveProfileData();
		Restart();
		Assert.Equal(3, P.ships.Count());
	}

	[Fact]
	public void SpecialResourceReportsSpendAndEarnButNotEqualValue()
	{
		World.Boot();
		var events = new List<string>();
		Messenger.AddListener<int>(Profile.EventType.SpecResourcesSpend, n => events.Add("spend " + n));
		Messenger.AddListener<int>(Profile.EventType.SpecResourcesEarn, n => events.Add("earn " + n));
		P.specRes -= 3;
		P.specRes += 5;
		// Assigning the same value raises no event.
		P.specRes = P.specRes;
		Assert.Equal(new[] { "spend 3", "earn 5" }, events);
		// The starting 10 becomes 10 − 3 + 5 = 12.
		Assert.Equal(12, P.specRes);
	}

	[Fact]
	public void ShortUserNameIsReplacedAndAvatarIsKept()
	{
		World.Boot();
		int changes = 0;
		Messenger.AddListener(Profile.EventType.UserNameChanged, () => changes++);
		P.userName = "Al";
		string generated = P.userName;
		Assert.Matches("^(Brave|Salty|Red) (Jack|Anne|Morgan)$", generated);
		// "Al" is too short and is replaced by a generated name, raising one change event.
		Assert.Equal((generated, 1), (P.userName, changes));
		ProfileAvatarInfo avatar = P.userAvatar;
		Assert.NotNull(avatar);
		// The first read picks an avatar, and later reads return that same one.
		Assert.Same(avatar, P.userAvatar);
		P.userAvatar = Assets.GetItem<ProfileAvatarInfo>("Pirate");
		Restart();
		Assert.Equal(("Pirate", generated), (P.userAvatar.name, P.userName));
	}

	[Fact]
	public void CheaterIsThreeMaxedBrigsWithoutPurchases()
	{
		World.Boot();
		var results = new List<bool>();
		CheaterDetector.cheaterDetected = results.Add;
		AbstractAnalyticsService.isCheater = false;
		var action = ScriptableObject.CreateInstance<ActionSetProfileShips>();
		action.ships = new[] { Ship("Brig"), Ship("Brig"), Ship("Brig"), Ship("Brig") };
		action.Inoke();
		// Four brigs are set, but the fleet takes 3.
		Assert.Equal(3, P.ships.Count());
		PlayerLoop.Pause(false);
		foreach (Ship s in P.ships) s.GetComponent<ShipSkills>().shipLevel = 5;
		PlayerLoop.Pause(false);
		PlayerLoop.Pause(false);
		// The unpause before maxing reports false, the one after reports true, and the third
		// reports false again.
		Assert.Equal(new[] { false, true, false }, results);
		Assert.True(AbstractAnalyticsService.isCheater);
		AbstractAnalyticsService.isCheater = false;
		// The static delegate is reset so later tests do not add to this list.
		CheaterDetector.cheaterDetected = b => { };
	}

	[Fact]
	public void TestingModuleLoadsSaveAndContinues()
	{
		World.Boot();
		PlayerLoop.RunFrame();
		Assert.Contains("Load Captain", GUI.frameButtons);
		GUI.SimulateClick("Load Captain");
		PlayerLoop.RunFrame();
		Assert.Equal((500, 3), (P.money, P.level));
		Assert.Equal(new[] { "Brig", "Frigate" }, P.ships.Select(s => s.GetAsset<ShipInfo>().name));
		Assert.Equal((30, 25, 5), (P.maxTravelRes, P.maxBattleRes, P.GetComponent<ProfileCargo>().GetCount(Assets.GetItem<GoodInfo>("Rum"))));
		World.RunUntil(() => UI.instance.currentFrameInfo?.name == "QuestStartSimple");
	}

	[Fact]
	public void ServerProfileHashRoundTrip()
	{
		World.Boot();
		var sent = new ServerProfile
		{
			identities = new[] { "dev", "fb", null, "g" }, userName = "Anne", level = 3, victories = 7, countryCode = "PT", appVersion = 2,
			ships = new[] { new ServerProfileShip { shipInfo = Ship("Brig"), skillsLevel = 4 }, new ServerProfileShip { shipInfo = Ship("Frigate"), skillsLevel = 0 } },
			money = 500, specialResource = 12, experience = 300,
		};
		var hash = new Hash();
		sent.Encode(hash);
		// Decoding from the string form shows the round trip survives text.
		var got = new ServerProfile(Hash.FromString(hash.ToString()));
		Assert.Equal(("Anne", 3, 7, "PT", 2, 500, 12, 300), (got.userName, got.level, got.victories, got.countryCode, got.appVersion, got.money, got.specialResource, got.experience));
		// The null identity keeps its slot.
		Assert.Equal(sent.identities, got.identities);
		// Ships become name|level pairs joined by ";".
		Assert.Equal("Brig|4;Frigate|0", ServerProfile.ShipsToString(got.ships));
	}
}
