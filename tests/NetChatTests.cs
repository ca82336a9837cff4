/*
 * Checks GameChatMessenger against PhotonCloud, whose chat users the tests control: connecting,
 * refreshing friends, sending and receiving game invites, and how a friend's list item shows them.
 * ConnectWithFriend builds the shared setup in order: lobby boot, user name, chat connect, the
 * friend coming online, then a friends refresh, waiting on each callback before the next call.
 * Invites are sent as messages to the friend's list item and checked both on the messenger and
 * among the messages the friend's side received. Expiry is checked by advancing PlayerLoop in
 * seconds.
 */
using System.Linq;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Vellatix;
using Vellatix.Photon;
using Xunit;

public class NetChatTests
{
	static GameChatMessenger Chat => GameChatMessenger.instance;

	static GameFriendPlayer ConnectWithFriend(string friend)
	{
		NetRoomTests.BootInLobby();
		GameNetwork.instance.userName = "me";
		// The callbacks set these nullable flags, so null means not yet answered.
		bool? connected = null, refreshed = null;
		Assert.True(Chat.Connect("me", r => connected = r));
		World.RunUntil(() => connected == true);
		PhotonCloud.ChatUser(friend).GoOnline();
		Assert.True(Chat.RefreshFriends(new[] { friend }, r => refreshed = r));
		World.RunUntil(() => refreshed == true);
		// The friend is read back from the messenger; the cast throws if it is not a
		// GameFriendPlayer.
		return (GameFriendPlayer)Chat.GetPlayer(friend);
	}

	static UIListItemGameFriendPlayer Item(GameFriendPlayer friend) => NetFinderTests.Item<UIListItemGameFriendPlayer>("FriendPlayerItem", friend);
	static bool Shown(Component c, string path) => NetFinderTests.Child(c, path).activeSelf;

	[Fact]
	public void InviteToAFriendLastsUntilItExpires()
	{
		var friend = ConnectWithFriend("fb-friend");
		Assert.Equal(GameChatStatus.Online, friend.gameStatus);
		var item = Item(friend);
		Assert.True(Shown(item, "Ready"));

		item.SendMessage("G_InviteDuel");
		// Inviting must send the friend one private message containing GameInvite and keep an
		// invite with room type 1.
		Assert.Contains("GameInvite", PhotonCloud.ChatUser("fb-friend").receivedMessages.Single().message.ToString());
		Assert.Equal(1, Chat.GetInviteTo(friend).roomTypeId);
		Assert.True(Shown(item, "InviteInRoom"));
		PlayerLoop.RunSeconds(1);
		// After one second the countdown reads 0:29. The invite must still exist at 29 seconds and
		// be gone at 31, with Ready shown again.
		Assert.Equal("0:29", item.transform.Find("InviteInRoom/Time").GetComponent<UILabel>().text);

		PlayerLoop.RunSeconds(28);
		Assert.NotNull(Chat.GetInviteTo(friend));
		PlayerLoop.RunSeconds(2);
		Assert.Null(Chat.GetInviteTo(friend));
		Assert.False(Shown(item, "InviteInRoom"));
		Assert.True(Shown(item, "Ready"));
		Assert.Empty(Chat.receivedMessages); // the sender's own echo is skipped
	}

	[Fact]
	public void ANewInviteReplacesTheOldAndDiscardEndsIt()
	{
		var friend = ConnectWithFriend("fb-friend");
		var item = Item(friend);
		item.SendMessage("G_InviteDuel");
		var first = Chat.GetInviteTo(friend);
		item.SendMessage("G_InviteInfiniteBattle");
		// A new invite marks the old one viewed and takes its place with room type 2.
		Assert.True(first.viewed);
		Assert.Equal(2, Chat.GetInviteTo(friend).roomTypeId);

		item.SendMessage("G_DiscardInvite");
		Assert.Null(Chat.GetInviteTo(friend));
		Assert.False(Shown(item, "InviteInRoom"));
		Assert.Equal(2, PhotonCloud.ChatUser("fb-friend").receivedMessages.Count);
	}

	[Fact]
	public void FriendsStatusAndReceivedInvitesReachTheList()
	{
		var friend = ConnectWithFriend("fb-friend");
		var item = Item(friend);
		PhotonCloud.ChatUser("fb-friend").SetStatus(ChatUserStatus.Playing);
		// The friend's Playing status must reach the item as InRoom, with Ready hidden.
		World.RunUntil(() => Shown(item, "InRoom"));
		Assert.Equal(GameChatStatus.InRoom, friend.gameStatus);
		Assert.False(Shown(item, "Ready"));

		var invite = ChatMessage.Create<GameInvite>("me", 30);
		invite.sender = "fb-friend";
		invite.roomTypeId = 1;
		// The message without a type must be skipped, so only the typed invite reaches
		// newMessages.
		PhotonCloud.ChatUser("fb-friend").SendPrivateMessage("me", "{\"guid\": \"old\", \"sender\": \"fb-friend\"}"); // no type: skipped
		PhotonCloud.ChatUser("fb-friend").SendPrivateMessage("me", invite.GetJson());
		World.RunUntil(() => Chat.newMessages.Any());
		Assert.Equal(1, ((GameInvite)Chat.newMessages.Single()).roomTypeId);
		GameNetworkHelper.instance.ClearMultiplayerInvitations(); // the map menu's online battle entry
		Assert.Empty(Chat.newMessages);
	}

	[Fact]
	public void FriendsRefreshIsGuardedAndTimesOutWithoutAnAnswer()
	{
		NetRoomTests.BootInLobby();
		// RefreshFriends must return false without starting while chat is not connected.
		Assert.False(Chat.RefreshFriends(new[] { "x" }, null)); // chat not connected
		bool? connected = null, refreshed = null;
		Chat.Connect("me", r => connected = r);
		// A second Connect while the first is pending must return false.
		Assert.False(Chat.Connect("me", null));
		World.RunUntil(() => connected == true);
		// An empty friend list is refused.
		Assert.False(Chat.RefreshFriends(new string[0], null));
		Assert.True(Chat.RefreshFriends(new[] { "x" }, r => refreshed = r));
		Assert.False(Chat.RefreshFriends(new[] { "x" }, null)); // one at a time
		// Dropping the connection with a refresh pending must end it with a false result, and
		// later refreshes are refused.
		PhotonCloud.DropConnection();
		World.RunUntil(() => refreshed != null);
		Assert.False(refreshed);
		Assert.False(Chat.RefreshFriends(new[] { "x" }, null)); // network not connected
	}

	[Fact]
	public void TestChatMessengerConnectsOnItsButton()
	{
		World.Boot();
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/Net/TestChat"));
		// The test waits until the frame's GUI buttons include Connect, clicks it, and then waits
		// for the state label to read ConnectedToFrontEnd; Connect must still be offered
		// afterwards.
		World.RunUntil(() => GUI.frameButtons.Contains("Connect"));
		GUI.SimulateClick("Connect");
		World.RunUntil(() => GUI.frameLabels.Contains("Chat state: ConnectedToFrontEnd"));
		Assert.Contains("Connect", GUI.frameButtons);
	}
}
