/*
 * Tests for the random game finder, which joins an open room of the requested battle type or
 * creates one, reports the outcome through its callback, and can be stopped while its room is
 * still being made. The helpers instantiate list-item prefabs from Prefabs/Net and read their
 * child labels by name, so the UI checks run against the same views the game shows. Each test
 * boots into the lobby through NetRoomTests' static helpers. Each test also polls with
 * World.RunUntil, because room operations finish over later frames.
 */
using System.Linq;
using UnityEngine;
using Vellatix.Photon;
using Xunit;
using static NetRoomTests;

public class NetFinderTests
{
	/// <summary>
	/// The lookup runs again on every access, so after each boot it returns the finder on the
	/// current GameNetworkHelper instance.
	/// </summary>
	static GameFinderRandom Finder => GameNetworkHelper.instance.GetComponent<GameFinderRandom>();
	/// <summary>
	/// Every access builds a new Options around the asset BattleRoomInfo named Duel.
	/// </summary>
	static GameFinderRandom.Options Duel => new GameFinderRandom.Options(Room("Duel"));

	internal static T Item<T>(string prefab, object item) where T : UIListItem
	{
		var view = ((GameObject)Object.Instantiate(Resources.Load<GameObject>("Prefabs/Net/" + prefab))).GetComponent<T>();
		// The first argument is null and the second is the shown item, which is a BattleRoomInfo,
		// a slot index or player data in these tests.
		view.SetItem(null, item);
		return view;
	}

	internal static GameObject Child(Component c, string name) => c.transform.Find(name).gameObject;
	static string Text(Component c, string name) => Child(c, name).GetComponent<UILabel>().text;

	[Fact]
	public void RandomFinderJoinsAnOpenRoomOfItsTypeAndListsItsPlayers()
	{
		BootInLobby();
		// Full has a one-player limit and is already filled by its creator, and Sea has a
		// different RID, so Duel is the only room the finder can join.
		PhotonCloud.CreateRoomAsOtherPlayer("Full", "a", 1, Rid(1));
		PhotonCloud.CreateRoomAsOtherPlayer("Sea", "b", 4, Rid(2));
		// The Duel creator carries player data named Rival, which the slot and complete-player
		// views read later.
		PhotonCloud.CreateRoomAsOtherPlayer("Duel", "rival", 2, Rid(1), null, true, true, PlayerData("Rival"));
		var duelItem = Item<UIListItemBattleRoomInfo>("BattleRoomItem", Room("Duel"));
		Assert.Equal(("10", "One on one at sea"), (Text(duelItem, "Price"), Text(duelItem, "Description")));
		// HasRooms turns on once the room list shows an open room of the item's type.
		World.RunUntil(() => Child(duelItem, "HasRooms").activeSelf);

		bool? found = null;
		Assert.True(Finder.StartFindGame(Duel, r => found = r));
		World.RunUntil(() => found != null);
		Assert.True(found);
		Assert.Equal("Duel", PhotonNetwork.room.name);
		World.RunUntil(() => !Child(duelItem, "HasRooms").activeSelf, 60); // the only open duel is full now

		// Slot 0 shows the local player and slot 1 the other room member, whose name arrives over
		// later frames.
		var slots = new[] { 0, 1 }.Select(i => Item<UIListItemGameFinderPlayer>("FinderPlayerItem", i)).ToArray();
		Assert.Equal(Profile.instance.userName, Text(slots[0], "Name"));
		World.RunUntil(() => Text(slots[1], "Name") == "Rival");
		Assert.True(Child(slots[1], "Ready").activeSelf);

		// With exactly two players in the room, only one entry differs from the local battle
		// player.
		var rival = BattleRoom.instance.playersAndBots.First(p => p != BattleRoom.instance.localBattlePlayer);
		Assert.Equal("Rival", Text(Item<UIListItemGameCompletePlayer>("CompletePlayerItem", rival.data), "Name"));
	}

	[Fact]
	public void StoppingASearchWaitsForItsRoomThenLeavesIt()
	{
		BootInLobby();
		Assert.False(Finder.StopFindGame(null));
		bool? found = null, stopped = null;
		Assert.True(Finder.StartFindGame(Duel, r => found = r));
		Assert.False(Finder.StartFindGame(Duel, null));
		Assert.True(GameNetwork.instance.CreatingRoom()); // no duel room: it makes one

		// Stopping while the room is still being created puts the finder in Stop. It waits for the
		// room, leaves it, and only then reports true and returns to None, refusing both stop and
		// start in the meantime.
		Assert.True(Finder.StopFindGame(r => stopped = r));
		Assert.Equal(GameFinderState.Stop, Finder.state);
		Assert.False(Finder.StopFindGame(null));
		Assert.False(Finder.CanStartFindRoom());
		World.RunUntil(() => stopped != null);
		Assert.True(stopped);
		// The search callback gets false when the search is stopped.
		Assert.False(found);
		Assert.Null(PhotonNetwork.room); // left, not just leaving
		Assert.True(GameRoom.instance == null);
		Assert.Empty(PhotonCloud.Rooms);
		Assert.Equal(GameFinderState.None, Finder.state);
		Assert.True(Finder.CanStartFindRoom());
	}

	[Fact]
	public void FinderCreatesItsOwnRoomWhenTheListedOneClosesFirst()
	{
		BootInLobby();
		var other = PhotonCloud.CreateRoomAsOtherPlayer("Closing", "a", 2, Rid(1));
		World.RunUntil(() => PhotonNetwork.GetRoomList().Length == 1);
		bool? found = null;
		Assert.True(Finder.StartFindGame(Duel, r => found = r));
		// Closing the only listed room right after the search starts makes the join fail, so the
		// finder falls back to creating a room of its own with the Duel info.
		other.SetRoomOpen(false);
		World.RunUntil(() => found != null);
		Assert.True(found);
		Assert.StartsWith("Room ", PhotonNetwork.room.name);
		Assert.Same(Room("Duel"), PhotonNetwork.room.GetRoomInfo());
		// Once a game is found there is no search left to stop.
		Assert.False(Finder.CanStopFinding());
	}

	[Fact]
	public void FindGameButtonShowsOnlyOnTheMapScreen()
	{
		World.Boot();
		// The button is resolved once before any frame switch, so the same object is checked on
		// both screens.
		var root = PlayerLoop.objects.First(o => o.name == "TestingFindGame").transform.Find("FindGameButton").gameObject;
		StartTests.CloseFrame("QuestStart");
		World.RunUntil(() => UI.instance.currentFrameInfo?.name == "MapMain");
		Assert.True(root.activeSelf);
		UI.instance.Show(Assets.GetItems<UIFrameInfo>().First(f => f.name == "MapFleet"));
		World.RunUntil(() => !root.activeSelf);
	}
}
