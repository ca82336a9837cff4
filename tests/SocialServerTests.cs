/*
 * Tests of the game's server client against the GameServerHost in GameHost.server: login and
 * profile decoding, profile string formats by app version, signed commands, rivals, Facebook
 * profile linking and import, online leaderboards and invites, special offers and map events.
 * Profiles, offers, events and scores are first placed on the host and then read back through the
 * client. Shared host lists are read under S.syncRoot. Dispose resets the GameServer client after
 * each test, and NewId gives every device and account a fresh Guid suffix so each test's profiles
 * stay apart on the shared host.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using ServerStandIn;
using UnityEngine;
using Vellatix;
using Xunit;

public class SocialServerTests : IDisposable
{
	/// <summary>
	/// xUnit calls Dispose after each test, so client state from one test does not reach the next.
	/// </summary>
	public void Dispose() { GameServer.Initialize(); }

	static GameServerHost S { get { return GameHost.server; } }

	/// <summary>
	/// Format N gives 32 hex digits without dashes, appended to the kind after a dash.
	/// </summary>
	static string NewId(string kind) { return kind + "-" + Guid.NewGuid().ToString("N"); }

	static JsonObject AddProfile(string name, int level, JsonObject data, params string[] ids)
	{
		// The identities array holds the given ids, and the host's stored object is returned so a
		// caller can add fields to it.
		return S.AddProfile(new JsonObject { ["userName"] = name, ["level"] = level, ["identities"] = new JsonArray(ids.Select(i => (JsonNode)i).ToArray()), ["data"] = data });
	}

	static JsonObject Data(int version, string ships, int money)
	{
		// The fixed values 9 for special resource and Rum|2 for cargo are what later asserts read
		// back.
		return new JsonObject { ["appVersion"] = version, ["ships"] = ships, ["money"] = money, ["specialResource"] = 9, ["experience"] = 40, ["skills"] = "", ["cargo"] = "Rum|2" };
	}

	static void Boot(string device, RuntimePlatform platform = RuntimePlatform.WindowsEditor) { SocialTests.Boot(platform, device); }

	[Fact]
	public void LoginDecodesTheServerProfileAndStartsOffersOnTheServerClock()
	{
		string device = NewId("social");
		// Of the three listed ships only Brig and Frigate come back, and the sessions count of 4
		// is read back as p.sessions.
		AddProfile("Cap", 3, Data(1, "Brig|2;Ghost|1;Frigate|1", 500), device)["specialOfferStats"] = new JsonObject { ["sessions"] = 4 };
		TimeSpan skew = TimeSpan.FromHours(-3);
		// The host clock runs three hours behind real UTC; finally restores the clock and removes
		// the offer so later tests see neither.
		S.utcNow = () => DateTime.UtcNow + skew;
		// The offer started ten minutes before the skewed server time and has a 3600-second limit.
		JsonObject offer = S.AddSpecialOffer(new JsonObject { ["type"] = 0, ["itemId"] = "offer_money", ["reward"] = 100, ["timeLimit"] = 3600, ["startedAt"] = GameServerHost.Stamp(DateTime.UtcNow + skew - TimeSpan.FromMinutes(10)) });
		try { Boot(device); }
		finally { S.utcNow = () => DateTime.UtcNow; lock (S.syncRoot) S.specialOffers.Remove(offer); }

		LocalServerProfile p = GameServerManager.instance.localProfile;
		Assert.Equal("Cap", p.userName);
		Assert.Equal(new[] { "Brig", "Frigate" }, p.ships.Select(s => s.shipInfo.name));
		Assert.Equal(2, p.ships[0].skillsLevel);
		Assert.Equal(500, p.money);
		Assert.Equal(4, p.sessions);
		Assert.Equal(2, p.serverCargo.Single(c => c.goodInfo.name == "Rum").count);
		// Ten minutes into an hour on the server's clock: 50 minutes left on the device's.
		World.RunUntil(() => SpecialOffers.instance.GetSpecialOffer<SpecialOfferPurchase>() != null);
		SpecialOfferPurchase o = SpecialOffers.instance.GetSpecialOffer<SpecialOfferPurchase>();
		// With 10 of 60 minutes used about 50 remain on the local clock, and the range allows one
		// minute either way.
		Assert.InRange((o.localEndAt - DateTime.Now).TotalMinutes, 49, 51);
		Assert.True(GameServer.timeSynced);
		// After the sync, the client's server time matches the skewed host clock to within five
		// seconds.
		Assert.InRange((GameServer.GetCurrentServerTime() - (DateTime.UtcNow + skew)).TotalSeconds, -5, 5);
	}

	[Fact]
	public void ProfileStringsRoundTripAndOnlyKnownAppVersionsAreRead()
	{
		World.Boot();
		// Lists are name|value pairs joined by semicolons. Nope is dropped from skills, and
		// Spices|0 does not come back in the cargo either.
		var hash = Hash.FromString("{\"identities\":[\"d\",\"f\",null,null],\"data\":{\"appVersion\":1,\"ships\":\"Brig|2;Frigate|4\",\"skills\":\"CritRate|2;Nope|1\",\"abilities\":\"Tornado|True\",\"cargo\":\"Rum|3;Spices|0;Pearls|2\",\"quests\":\"StartGroup:Quest_MQ_Tutorial_1\"}}");
		var p = new LocalServerProfile(hash);
		Assert.Equal("CritRate", p.serverSkills.Single().skill.name);
		// QuestLineFromString turns group:quest pairs into a lookup by group.
		Assert.Equal("Quest_MQ_Tutorial_1", LocalServerProfile.QuestLineFromString(p.quests)["StartGroup"]);
		var encoded = new Hash();
		p.Encode(encoded);
		Hash data = encoded.GetChild("data");
		Assert.Equal("Brig|2;Frigate|4", data.GetString("ships", null));
		Assert.Equal("Rum|3", data.GetString("cargo", null)); // Pearls, a good the game no longer has, is left out
		Assert.Equal("CritRate|2", data.GetString("skills", null));
		Assert.Equal("Tornado|True", data.GetString("abilities", null));
		// Decoding the encoded hash again keeps the second identity as facebookId.
		Assert.Equal("f", new LocalServerProfile(encoded).facebookId);

		// Ships are read up to version 2, the local lists up to 1; a newer profile has no ships.
		var v2 = new LocalServerProfile(Hash.FromString("{\"data\":{\"appVersion\":2,\"ships\":\"Brig|1\",\"skills\":\"CritRate|2\"}}"));
		Assert.Single(v2.ships);
		Assert.Empty(v2.serverSkills);
		// At version 3 the base ServerProfile leaves ships null rather than empty.
		Assert.Null(new ServerProfile(Hash.FromString("{\"data\":{\"appVersion\":3,\"ships\":\"Brig|1\"}}")).ships);
	}

	[Fact]
	public void GameServerCommandsAreSignedAndAnswered()
	{
		string device = NewId("social");
		int from = S.log.Count;
		// Booting as Android makes the device id the first identity.
		Boot(device, RuntimePlatform.Android);
		Assert.Equal(device, GameServer.identities[0]);
		// GCM.ID has to be set before the profile update, because the host stores it as the device
		// token checked at the end.
		if (string.IsNullOrEmpty(GCM.ID)) { GCM.Register(); PlayerLoop.RunFrame(); }
		bool? created = null, updated = null, valid = null;
		// A gift of 5 special resource is sent to the player's own device and comes back as the
		// only event.
		GameServer.CreateEvent(new ServerEventGift(device, ServerEvent.ResourceType.Special, 5), r => created = r);
		World.RunUntil(() => created != null);
		ServerEvent[] events = null;
		GameServer.GetEvents(e => events = e);
		World.RunUntil(() => events != null);
		var gift = (ServerEventGift)events.Single();
		Assert.Equal(5, gift.amount);
		Assert.Equal(ServerEvent.ResourceType.Special, gift.resource);

		LocalServerProfile mine = GameServerManager.instance.localProfile;
		mine.userName = "Renamed";
		mine.money = 321;
		mine.serverAbilities = new ServerProfileAbility[0];
		mine.serverCargo = new ServerProfileCargo[0];
		mine.serverSkills = new ServerProfileSkill[0];
		// The new money and name reach the host, as GetProfile and the overall leaderboard then
		// show.
		GameServer.UpdateProfile(mine, r => updated = r);
		World.RunUntil(() => updated != null);
		ServerProfile fetched = null;
		GameServer.GetProfile(device, p => fetched = p);
		World.RunUntil(() => fetched != null);
		Assert.Equal(321, fetched.money);
		System.Collections.Generic.IEnumerable<LeaderboardItem> board = null;
		GameServer.LeaderboardOverall(l => board = l.ToArray());
		World.RunUntil(() => board != null);
		Assert.Contains(board, i => i.userName == "Renamed");

		S.SetCountrySettings("ZZ", new JsonObject { ["ads"] = true });
		CountrySettings country = null;
		GameServer.GetCountrySettings("ZZ", "android", c => country = c);
		World.RunUntil(() => country != null);
		// An empty GooglePurchase is rejected.
		GameServer.ValidatePurchase(new GooglePurchase(), r => valid = r);
		World.RunUntil(() => valid != null);
		Assert.False(valid.Value);
		lock (S.syncRoot)
		{
			// Only log lines written since this test began are checked, and none of them may
			// report a bad signature.
			Assert.DoesNotContain(S.log.Skip(from), l => l.Contains("bad signature"));
			Assert.Equal(GCM.ID, S.deviceTokens[fetched.id]);
		}
	}

	[Fact]
	public void RivalsOfAnUnknownAppVersionAreLeftOut()
	{
		string device = NewId("social");
		// Old has app version 1 and New has version 3, and only the known version shows up among
		// the enemies.
		AddProfile("Old", 0, Data(1, "Brig|1", 10), NewId("rival"));
		AddProfile("New", 0, Data(3, "Brig|1", 10), NewId("rival"));
		Boot(device);
		GameServerManager.instance.LoadEnemiesServerProfile();
		World.RunUntil(() => GameServerManager.instance.enemiesProfiles.Any());
		Assert.Contains(GameServerManager.instance.enemiesProfiles, p => p.userName == "Old");
		Assert.DoesNotContain(GameServerManager.instance.enemiesProfiles, p => p.userName == "New");
	}

	[Fact]
	public void AnotherDevicesProfileOfTheFacebookAccountIsOffered()
	{
		// With the id cleared, the second boot below counts as a new device.
		SystemInfo.deviceUniqueIdentifier = null; // each data folder is a device
		string fb = NewId("fb");
		World.Boot(RuntimePlatform.Android);
		World.RunUntil(() => GameServerManager.instance.isInitialized);
		SocialTests.LoginFacebook(fb);
		World.RunUntil(() => S.FindProfile(null, fb) != null);

		// Initialize resets the client, so the second boot logs in fresh and the same Facebook
		// account then offers the first device's profile.
		GameServer.Initialize();
		World.Boot(RuntimePlatform.Android);
		World.RunUntil(() => GameServerManager.instance.isInitialized);
		SocialTests.LoginFacebook(fb);
		World.RunUntil(() => UI.instance.IsShowed(Resources.Load<UIFrameInfo>("DB/Social/SelectProfileFrame")));
	}

	[Fact]
	public void OnlineProfileOfTheFacebookAccountIsImportedOnTheNextStart()
	{
		string fb = NewId("fb");
		JsonObject data = Data(1, "Frigate|3", 777);
		data["quests"] = "Side:Fork"; // any quest line marks the tutorial done
		AddProfile("Synced", 4, data, NewId("other-device"), fb);
		Boot(NewId("social"));
		// Setting facebookId directly ties the client to the online account without a login.
		GameServer.facebookId = fb;
		bool done = false;
		ProfileSynchronizer.LoadOnlineProfile(() => done = true, GameServerManager.instance);
		World.RunUntil(() => done);
		// A second boot on a new device id applies the imported profile: money 777, special
		// resource 9, the Frigate, and the tutorial completed.
		Boot(NewId("social"));
		World.RunUntil(() => Profile.instance.money == 777);
		Assert.Equal(9, Profile.instance.specRes);
		Assert.Contains(Profile.instance.ships, s => s.GetAsset<ShipInfo>().name == "Frigate");
		Assert.Equal(QuestState.Completed, QuestFlow.Get("Quest_MQ_Tutorial_1").state);
	}

	[Fact]
	public void OnlineLeaderboardsPostScoresAndInviteFriends()
	{
		SocialTests.Boot(RuntimePlatform.Android);
		string me = NewId("fb"), friend = me + "-friend";
		S.AddGraphFriend(friend, "Bob");
		S.AddScore(friend, "Bob", NewId("x"), "Xan", 50);
		SocialTests.LoginFacebook(me);
		OnlineGameServerManager online = OnlineGameServerManager.instance;
		// The first player's id is the logged-in account, so the score of 500 is posted under it.
		var players = new[] { new BattleRoomPlayerData("Ann", me, null), new BattleRoomPlayerData("Bob", friend, null) };
		var custom = new Hash();
		custom.Set("infiniteBattleScores", 500);
		bool? posted = null;
		online.PostScores(new BattleRoomResult(players, custom), r => posted = r);
		World.RunUntil(() => posted != null);
		Assert.True(posted.Value);

		OnlineLeaderboardRecord[] top = null, friends = null;
		online.GetTopLeaderboardPlayers(r => top = r);
		online.GetFriendsLeaderboardPlayers(r => friends = r);
		World.RunUntil(() => top != null && friends != null);
		OnlineLeaderboardRecord ours = top.Single(r => r.user1.id == me);
		Assert.Equal(500, ours.scores);
		// index equals the record's position in the returned top list.
		Assert.Equal(Array.IndexOf(top, ours), ours.index);
		// Records share one user object per id.
		OnlineLeaderboardUser[] bobs = friends.SelectMany(r => new[] { r.user1, r.user2 }).Where(u => u.id == friend).ToArray();
		Assert.Equal(2, bobs.Length);
		Assert.Same(bobs[0], bobs[1]);

		var info = new FriendInfo();
		// Name is set by reflection to the friend's id, which the host then uses as the invite's
		// recipient.
		typeof(FriendInfo).GetProperty("Name").SetValue(info, friend);
		var player = new GameFriendPlayer(info);
		bool? invited = null;
		online.InvitePlayer(player, r => invited = r);
		World.RunUntil(() => invited != null);
		Assert.True(invited.Value);
		// senderName is Ann, then a space, then the sender's account id.
		Assert.Equal("Ann " + me, S.InvitesFor(friend).Single()["senderName"].ToString());
		// The time left on the fresh invite starts near 60 seconds, and the range allows for the
		// frames run while waiting.
		Assert.InRange(online.GetTimeleftForGameInvite(player), 55f, 60f);
	}

	/// <summary>
	/// This store reports success at every step, so Buy completes the purchase at once.
	/// </summary>
	class PaidStore : Purchases.IStore
	{
		public void Init(Action<bool> completed) { completed(true); }
		public void Register(string[] products, Action<string[]> completed) { completed(products); }
		public void Purchase(string product, bool consumable, Action<bool> completed) { completed(true); }
	}

	static Hash Offer(int type, string item, int limit, DateTime startedAt)
	{
		// Every call yields a fresh id and a reward of 30, and the start time is written with the
		// host's Stamp format.
		return Hash.FromString("{\"id\":\"" + NewId("offer") + "\",\"type\":" + type + ",\"itemId\":\"" + item + "\",\"reward\":30,\"timeLimit\":" + limit
			+ ",\"startedAt\":\"" + GameServerHost.Stamp(startedAt) + "\"}");
	}

	[Fact]
	public void SpecialOffersHideWhenExpiredOrBought()
	{
		SocialTests.Boot();
		SpecialOffers offers = SpecialOffers.instance;
		// The server's clock runs two hours ahead of the device's: the offer has 30 of its 60 minutes left.
		DateTime server = DateTime.UtcNow.AddHours(2);
		// InitOffers receives both the server and the device time. The purchase offer, with limit
		// 0, still appears although it started nine days earlier.
		offers.InitOffers(new[] { Offer(2, "Frigate", 3600, server.AddMinutes(-30)), Offer(1, "offer_gems", 0, server.AddDays(-9)) }, server, DateTime.Now);
		World.RunUntil(() => offers.GetSpecialOffer<SpecialOfferPurchase>() != null);
		SpecialOfferShip ship = offers.GetSpecialOffer<SpecialOfferShip>();
		Assert.Equal(Assets.GetItem<ShipInfo>("Frigate").price, ship.oldPrice);
		// Buying a different ship keeps the ship offer, while buying the Frigate removes it.
		Messenger.Invoke(Profile.EventType.ShipBuy, Assets.GetItem<ShipInfo>("Brig"));
		Assert.NotNull(offers.GetSpecialOffer<SpecialOfferShip>());
		Messenger.Invoke(Profile.EventType.ShipBuy, Assets.GetItem<ShipInfo>("Frigate"));
		Assert.Null(offers.GetSpecialOffer<SpecialOfferShip>());

		// Unpaid, the offer stays; paid, the reward is given and the offer is gone.
		SpecialOfferPurchase gems = offers.GetSpecialOffer<SpecialOfferPurchase>();
		int spec = Profile.instance.specRes;
		Purchases.instance.Buy(gems);
		Assert.NotNull(offers.GetSpecialOffer<SpecialOfferPurchase>());
		Purchases.instance.store = new PaidStore();
		Purchases.instance.Buy(gems);
		Assert.Equal(spec + 30, Profile.instance.specRes);
		Assert.Null(offers.GetSpecialOffer<SpecialOfferPurchase>());
		Assert.Contains(gems.id, offers.GetBoughtOffers());

		// An expired offer is hidden; an offer of an unknown type is left out.
		offers.InitOffers(new[] { Offer(2, "Frigate", 3600, server.AddMinutes(-90)), Offer(7, "x", 0, server) }, server, DateTime.Now);
		Assert.Null(offers.GetSpecialOffer<SpecialOfferShip>());
		Assert.Single(offers.offers);
	}

	[Fact]
	public void TheMapShowsRivalsAndAppliesGiftsAndRaids()
	{
		string device = NewId("social");
		AddProfile("Anne", 1, Data(1, "Brig|1", 10), NewId("rival"));
		// Three events wait on the host for this device: gifts of 50 money and 3 special resource,
		// and a raid that takes 20 money.
		foreach (string e in new[] { "{\"type\":\"gift\",\"resource\":\"Money\",\"amount\":50}", "{\"type\":\"gift\",\"resource\":\"Special\",\"amount\":3}", "{\"type\":\"battle\",\"senderName\":\"Rival\",\"amount\":20}" })
			S.AddEvent(device, e);
		// Booting the map under this device id lets it receive these events and see the Anne
		// profile.
		SystemInfo.deviceUniqueIdentifier = device;
		Map map = MapTestWorld.Boot();
		int money = Profile.instance.money, spec = Profile.instance.specRes;

		// The map scene's server object places the rivals away from the ship; a tap on one's cell
		// sails next to it, shows its badge and offers the battle.
		int[] rivals = null;
		// Blocked map cells mark the rival positions, and the wait polls until at least one is
		// placed.
		World.RunUntil(() => (rivals = Enumerable.Range(0, map.cols * map.rows).Where(MapGameServer.instance.GetBlock).ToArray()).Any());
		Assert.Equal(GameServerManager.instance.enemiesProfiles.Count(), rivals.Length);
		Assert.Contains(GameServerManager.instance.enemiesProfiles, p => p.userName == "Anne");
		// The rival nearest the player's ship is tapped, and the ship stops one cell away from it.
		int rival = rivals.OrderBy(i => map.Distance(i, map.playerShip.mapIndex)).First(), col, row;
		map.mapInfo.ToCoord(rival, out col, out row);
		MapTestWorld.Tap(map, col, row);
		World.RunUntil(() => MapTestWorld.Shows("StartServerProfile"));
		Assert.Equal(1, map.Distance(map.playerShip.mapIndex, rival));
		string[] names = GameServerManager.instance.enemiesProfiles.Select(p => p.userName).ToArray();
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<UILabel>(), l => l.GetComponentInParent<UIMapBattleCellView>() != null && names.Contains(l.text));

		// Sailing back out of sight hides the rival's cell, and its ship goes with its badge.
		UI.instance.GetCurrentFrame(MapTestWorld.Frame("StartServerProfile").layer).SendMessage("Hide");
		MapTestWorld.Tap(map, 5, 4);
		World.RunUntil(() => !map.playerShip.isMoving && !map.mapCamera.GetViewCells().Contains(rival));
		PlayerLoop.RunFrames(2);
		// After two frames, the server object's children match the shown battle badges one to one.
		Assert.Equal(UnityEngine.Object.FindObjectsOfType<UIMapBattleCellView>().Length, MapGameServer.instance.transform.childCount);

		// The events are applied later, so this wait has a longer limit than the default.
		World.RunUntil(() => Profile.instance.money != money, 3000);
		// The net change is 50 minus 20, a gain of 30.
		Assert.Equal(money + 50 - 20, Profile.instance.money);
		Assert.Equal(spec + 3, Profile.instance.specRes);
		lock (S.syncRoot)
		{
			// After the events are applied, the host keeps one event for this device, the battle,
			// and marks it consumed.
			Assert.Equal("battle", S.events.Single(e => e["recipientId"].ToString() == device)["type"].ToString());
			Assert.True((bool)S.events.Single(e => e["recipientId"].ToString() == device)["consumed"]);
		}
	}
}
