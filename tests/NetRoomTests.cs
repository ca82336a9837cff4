/*
 * Tests for GameNetwork's connection and room lifecycle: connect, lobby, create, join, leave,
 * disconnect, and the error strings returned while another request is still running. The static
 * helpers are shared with the finder tests. Room picks a BattleRoomInfo asset by name, Rid builds
 * the RID room property, and PlayerData serialises a BattleRoomPlayerData into the property
 * BattleRoom reads. Other players and failures come from PhotonCloud calls, which create or join
 * as another player, drop the connection or turn reachability off.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using Host;
using UnityEngine;
using Vellatix;
using Vellatix.Photon;
using Xunit;

public class NetRoomTests
{
	/// <summary>
	/// First throws when no asset has the name, so a renamed asset fails every test that uses it.
	/// </summary>
	internal static BattleRoomInfo Room(string name) => Assets.GetItems<BattleRoomInfo>().First(r => r.name == name);
	internal static GameNetwork Net => GameNetwork.instance;
	internal static Hashtable Rid(int id) => new Hashtable { { "RID", id } };
	/// <summary>
	/// The player data is stored as a JSON string under BattleRoom.PlayerDataProperty, with an
	/// empty second field and the first listed avatar.
	/// </summary>
	internal static Hashtable PlayerData(string name) =>
		new Hashtable { { BattleRoom.PlayerDataProperty, JsonUtils.ToJsonHash(new BattleRoomPlayerData(name, "", Assets.GetItems<ProfileAvatarInfo>().First())).ToString() } };

	/// <summary>
	/// The wait for inLobby is needed because connecting finishes over later frames, and joins are
	/// refused outside the lobby.
	/// </summary>
	internal static void BootInLobby()
	{
		World.Boot();
		World.RunUntil(() => Net.inLobby);
	}

	[Fact]
	public void CreatedRoomTracksPlayersStartsAndLeaves()
	{
		BootInLobby();
		World.RunUntil(() => App.instance.hasInternet); // AppNetwork's ping of 127.0.0.1
		bool? created = null;
		// The callback gets true once the room exists, and BattleRoom.instance is set in the same
		// pass.
		Assert.True(Net.CreateRoom(Room("Duel"), true, true, r => created = r));
		World.RunUntil(() => BattleRoom.instance != null);
		Assert.True(created);
		var room = BattleRoom.instance;
		Assert.True(room.isMaster);
		Assert.Equal(2, room.maxPlayersCount);
		Assert.Same(Room("Duel"), PhotonNetwork.room.GetRoomInfo());

		// The rival is given a null room name and ends up in this test's room with the Rival
		// player data.
		var rival = PhotonCloud.JoinAsOtherPlayer(null, "rival", PlayerData("Rival"));
		World.RunUntil(() => room.playersCount == 2);
		Assert.Contains("Rival", room.playersAndBots.Select(p => p.data.userName));
		Assert.Equal(Profile.instance.userName, room.localBattlePlayer.data.userName);

		room.StartGame();
		World.RunUntil(() => room.isGameStarted && room.isGameInited);
		// Starting the game closes the room to further joins and sends GameStartedRpc to the rival
		// exactly once.
		Assert.False(PhotonNetwork.room.open);
		Assert.Single(rival.Rpcs("GameStartedRpc"));
		room.StartGame(); // already started: nothing is sent again
		PlayerLoop.RunFrames(2);
		Assert.Single(rival.Rpcs("GameStartedRpc"));

		// FinishGame removes GameRoom and returns to the lobby, while the rival stays behind alone
		// in the room.
		room.FinishGame();
		World.RunUntil(() => GameRoom.instance == null && Net.inLobby);
		Assert.Equal(1, rival.room.playerCount);
	}

	[Fact]
	public void RequestsAreRefusedWhileAnotherRunsOrTheRoomIsFull()
	{
		World.Boot();
		Assert.Equal("Can't join room: you not in lobby", Net.CheckJoinRoomError());
		World.RunUntil(() => Net.inLobby);
		// Connect is refused while already connected.
		Assert.False(Net.Connect(null));

		PhotonCloud.CreateRoomAsOtherPlayer("Full", "a", 1, Rid(1));
		World.RunUntil(() => PhotonNetwork.GetRoomList().Length == 1);
		var full = PhotonNetwork.GetRoomList()[0];
		// Full is at its one-player limit, and the join check reports it as closed.
		Assert.Equal("Can't join room: room is closed", Net.CheckJoinRoomError(full));
		Assert.False(Net.JoinRoom(full, null));

		Assert.True(Net.CreateRoom(Room("Duel"), true, true, null));
		// While a create is pending, another create, a join and a leave are all refused.
		Assert.Equal("Can't join room: room creating", Net.CheckJoinRoomError());
		Assert.False(Net.CreateRoom(Room("Duel"), true, true, null));
		Assert.False(Net.JoinRoom("Full", null));
		Assert.Equal("Can't leave room: room creating", Net.CheckLeaveRoomError());
		World.RunUntil(() => Net.inRoom);
		// Inside the room the lobby check fails again, with the same message as before the first
		// connect.
		Assert.Equal("Can't join room: you not in lobby", Net.CheckJoinRoomError());

		// The second LeaveRoom is refused because the first one is still under way.
		Assert.True(Net.LeaveRoom(null));
		Assert.False(Net.LeaveRoom(null));
		World.RunUntil(() => Net.inLobby);
		bool? disconnected = null, connected = null;
		Assert.True(Net.Disconnect(r => disconnected = r));
		Assert.Equal("Can't connect: disconnecting", Net.CheckConnectError());
		World.RunUntil(() => disconnected == true);
		// With the cloud unreachable, the connect reports false and Connect is allowed again
		// afterwards.
		PhotonCloud.reachable = false;
		Assert.True(Net.Connect(r => connected = r));
		Assert.Equal("Can't disconnect: connecting", Net.CheckDisconnectError());
		World.RunUntil(() => connected == false);
		Assert.True(Net.CanConnect());
	}

	[Fact]
	public void AFailedConnectRetriedFromItsCallbackConnects()
	{
		BootInLobby();
		bool? disconnected = null;
		Assert.True(Net.Disconnect(r => disconnected = r));
		World.RunUntil(() => disconnected == true);
		PhotonCloud.reachable = false;
		bool? retried = null;
		// The retry runs inside the failure callback and is accepted, so the connecting state must
		// already be cleared when the callback is called.
		Assert.True(Net.Connect(r => { PhotonCloud.reachable = true; retried = Net.Connect(null); }));
		World.RunUntil(() => retried != null);
		Assert.True(retried);
		World.RunUntil(() => Net.inLobby);
	}

	[Fact]
	public void ADroppedJoinAndATakenRoomNameReportFalse()
	{
		BootInLobby();
		PhotonCloud.CreateRoomAsOtherPlayer("Sea", "a", 4, Rid(2));
		bool? joined = null, created = null;
		Assert.True(Net.JoinRoom("Sea", r => joined = r));
		// Dropping the connection right after the join request makes the join report false and
		// forces the reconnect below.
		PhotonCloud.DropConnection();
		World.RunUntil(() => joined != null);
		Assert.False(joined);

		Assert.True(Net.Connect(null));
		World.RunUntil(() => Net.inLobby);
		// The explicit name Sea is already taken by the other player's room, so creation reports
		// false, while joining that same name succeeds.
		Assert.True(Net.CreateRoom(Room("Duel"), "Sea", true, true, r => created = r));
		World.RunUntil(() => created != null);
		Assert.False(created);
		Assert.True(Net.JoinRoom("Sea", r => joined = r));
		World.RunUntil(() => GameRoom.instance != null);
		Assert.True(joined);
	}

	[Fact]
	public void FailedJoinsTearDownAndReportFalse()
	{
		BootInLobby();
		int failed = 0;
		Action onFailed = () => failed++;
		// The static event is removed in finally so that a failed assertion does not leave the
		// counter attached for later tests.
		GameNetwork.joinRoomFailed += onFailed;
		try
		{
			var gone = PhotonCloud.CreateRoomAsOtherPlayer("Gone", "a", 2, Rid(1));
			World.RunUntil(() => PhotonNetwork.GetRoomList().Length == 1);
			bool? joined = null;
			Assert.True(Net.JoinRoom(PhotonNetwork.GetRoomList()[0], r => joined = r));
			// The room's only player leaves after the join request, so the join fails and fires
			// joinRoomFailed once.
			gone.Leave();
			World.RunUntil(() => joined != null);
			Assert.False(joined);
			Assert.Equal(1, failed);

			// A room of no known type is left at once, and the join reports false.
			PhotonCloud.CreateRoomAsOtherPlayer("Odd", "b", 2, Rid(99));
			joined = null;
			Assert.True(Net.JoinRoom("Odd", r => joined = r));
			World.RunUntil(() => joined != null && Net.inLobby);
			Assert.False(joined);
			Assert.True(GameRoom.instance == null);
		}
		finally { GameNetwork.joinRoomFailed -= onFailed; }
	}

	[Fact]
	public void WithoutAPingReplyTheGameIsOffline()
	{
		Assert.NotNull(GameHost.server); // the start's settings are registered with the server stand-in
		// The original asset is kept so finally can register it back; otherwise later boots would
		// read the changed ping address.
		TextAsset settings = Resources.Load<TextAsset>("GameSettings");
		// A documentation address (TEST-NET-3): no echo ever comes back.
		Resources.Register("GameSettings", new TextAsset(settings.text.Replace("\"pingAddress\": \"127.0.0.1\"", "\"pingAddress\": \"203.0.113.1\"")));
		int offline = 0;
		Action onOffline = () => offline++;
		AppNetwork.disconnectedNetwork += onOffline;
		try
		{
			World.Boot();
			World.RunUntil(() => AppNetwork.instance.started);
			Assert.False(App.instance.hasInternet);
			// disconnectedNetwork fires exactly once when no ping reply comes back.
			Assert.Equal(1, offline);
		}
		finally
		{
			AppNetwork.disconnectedNetwork -= onOffline;
			Resources.Register("GameSettings", settings);
		}
	}

	[Fact]
	public void OnlyTheMasterStartsAndPlayersComeAndGo()
	{
		BootInLobby();
		var master = PhotonCloud.CreateRoomAsOtherPlayer("Sea", "master", 4, Rid(2), null, true, true, PlayerData("Master"));
		Assert.True(Net.JoinRoom("Sea", null));
		World.RunUntil(() => BattleRoom.instance != null);
		var room = BattleRoom.instance;
		Assert.IsType<NetworkBattleRoom>(room);
		// A joiner who is not master gets no effect from StartGame: the game stays unstarted and
		// the room stays open.
		room.StartGame();
		PlayerLoop.RunFrames(2);
		Assert.False(room.isGameStarted);
		Assert.True(PhotonNetwork.room.open);

		var third = PhotonCloud.JoinAsOtherPlayer("Sea", "third");
		World.RunUntil(() => room.playersCount == 3);
		var leaving = room.players.First(p => p.userName == "Master");
		// When the master leaves, the local player becomes master, and the departed player's entry
		// remains with connected set to false.
		master.Leave();
		World.RunUntil(() => room.playersCount == 2 && room.isMaster);
		Assert.False(leaving.connected);

		// As master, StartGame now works and the third player receives one GameStartedRpc.
		room.StartGame();
		World.RunUntil(() => room.isGameStarted);
		Assert.Single(third.Rpcs("GameStartedRpc"));
	}
}
