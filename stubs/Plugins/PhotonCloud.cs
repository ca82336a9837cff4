// Stand-in for the Photon Cloud (Exit Games' servers behind PUN and Photon Chat): an in-process
// cloud holding the rooms, their players, the online users and the chat users. The local client is
// PhotonNetwork's (and every ChatClient); tests and the host make other, simulated, clients here.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;

public static class PhotonCloud
{
	/// <summary>When false, connecting (PUN and Chat) fails.</summary>
	public static bool reachable = true;

	/// <summary>Server time in seconds, read by PhotonNetwork.time. By default the engine's real time plus 1000.</summary>
	public static Func<double> clock = DefaultClock;

	internal static readonly List<Room> rooms = new List<Room>();
	internal static bool roomListDirty;
	private static readonly List<SimulatedClient> _clients = new List<SimulatedClient>();
	private static readonly Dictionary<string, string> _presence = new Dictionary<string, string>();
	internal static readonly Dictionary<string, ChatEndpoint> chatOnline = new Dictionary<string, ChatEndpoint>();
	private static readonly Dictionary<string, SimulatedChatUser> _chatUsers = new Dictionary<string, SimulatedChatUser>();

	private static double DefaultClock()
	{
		return 1000.0 + Time.realtimeSinceStartup;
	}

	/// <summary>All rooms, visible or not.</summary>
	public static Room[] Rooms
	{
		get { return rooms.ToArray(); }
	}

	public static Room FindRoom(string roomName)
	{
		return rooms.Find(r => r.name == roomName);
	}

	/// <summary>Forgets every room, client, user and chat user, and resets PhotonNetwork to a fresh disconnected client.</summary>
	public static void Reset()
	{
		PhotonNetwork.ResetClient();
		rooms.Clear();
		_clients.Clear();
		_presence.Clear();
		chatOnline.Clear();
		_chatUsers.Clear();
		roomListDirty = false;
		reachable = true;
		clock = DefaultClock;
	}

	/// <summary>Runs the local client's pending work now, as PhotonHandler does each frame.</summary>
	public static void Step()
	{
		PhotonNetwork.Dispatch();
	}

	/// <summary>The local client loses its connection (OnConnectionFail, then OnDisconnectedFromPhoton) next frame.</summary>
	public static void DropConnection()
	{
		PhotonNetwork.LoseConnection(DisconnectCause.DisconnectByServerTimeout);
	}

	// ------------------------------------------------------------ simulated PUN clients

	/// <summary>Another client creates a room and is in it (its master). Null when the name is taken.</summary>
	public static SimulatedClient CreateRoomAsOtherPlayer(string roomName, string playerName, int maxPlayers,
		Hashtable roomProperties = null, string[] propsListedInLobby = null, bool isOpen = true, bool isVisible = true,
		Hashtable playerProperties = null)
	{
		if (string.IsNullOrEmpty(roomName) || FindRoom(roomName) != null)
		{
			Debug.LogWarning("PhotonCloud: can't create room '" + roomName + "'");
			return null;
		}
		var options = new RoomOptions
		{
			isOpen = isOpen,
			isVisible = isVisible,
			maxPlayers = maxPlayers,
			customRoomProperties = roomProperties,
			customRoomPropertiesForLobby = propsListedInLobby ?? KeysOf(roomProperties)
		};
		var room = AddRoom(roomName, options);
		return NewClient(room, playerName, playerProperties);
	}

	/// <summary>
	/// Another client joins a room (null name: the local client's room). The local client gets
	/// OnPhotonPlayerConnected on its next frame. Null when the room is missing, closed or full.
	/// </summary>
	public static SimulatedClient JoinAsOtherPlayer(string roomName, string playerName, Hashtable playerProperties = null)
	{
		var room = roomName == null ? PhotonNetwork.room : FindRoom(roomName);
		if (room == null || !room.open || room.isFull)
		{
			Debug.LogWarning("PhotonCloud: '" + playerName + "' can't join room '" + (room != null ? room.name : roomName) + "'"
				+ (room == null ? " (no such room)" : !room.open ? " (closed)" : " (full)"));
			return null;
		}
		return NewClient(room, playerName, playerProperties);
	}

	/// <summary>The simulated clients made so far (also those that left).</summary>
	public static SimulatedClient[] Clients
	{
		get { return _clients.ToArray(); }
	}

	private static SimulatedClient NewClient(Room room, string playerName, Hashtable playerProperties)
	{
		var p = new PhotonPlayer(false, -1, playerName);
		p.customProperties.MergeFrom(playerProperties);
		var c = new SimulatedClient(p);
		_clients.Add(c);
		AddPlayer(room, p);
		return c;
	}

	private static string[] KeysOf(Hashtable table)
	{
		var keys = new List<string>();
		if (table != null)
			foreach (var k in table.Keys)
				if (k is string) keys.Add((string)k);
		return keys.ToArray();
	}

	/// <summary>Marks a user (by player name) online or offline for FindFriends, optionally in a room.</summary>
	public static void SetOnline(string userName, bool online, string roomName = null)
	{
		if (online) _presence[userName] = roomName ?? "";
		else _presence.Remove(userName);
	}

	// ------------------------------------------------------------ rooms (used by the clients)

	internal static Room AddRoom(string name, RoomOptions options)
	{
		var room = new Room(name, options);
		rooms.Add(room);
		roomListDirty = true;
		return room;
	}

	internal static void AddPlayer(Room room, PhotonPlayer player)
	{
		player.id = room.nextActorId++;
		player.room = room;
		room.players.Add(player);
		if (room.masterClientId <= 0) room.masterClientId = player.id;
		room.CountChanged();
		foreach (var c in _clients)
			if (c.player.room == room && c.player != player)
				c.events.Add("OnPhotonPlayerConnected " + player);
		if (!player.isLocal)
		{
			foreach (var call in room.bufferedRpcs)
				if (player.client != null) player.client.receivedRpcs.Add(call);
			ToLocal(room, () => PhotonNetwork.SendMonoMessage("OnPhotonPlayerConnected", player));
		}
	}

	internal static void RemovePlayer(Room room, PhotonPlayer player)
	{
		if (!room.players.Remove(player)) return;
		player.room = null;
		room.bufferedRpcs.RemoveAll(c => c.sender == player);
		room.CountChanged();
		if (room.players.Count == 0)
		{
			rooms.Remove(room);
			room.removedFromList = true;
			return;
		}
		PhotonPlayer newMaster = null;
		if (room.masterClientId == player.id)
		{
			newMaster = room.players[0];
			foreach (var p in room.players)
				if (p.id < newMaster.id) newMaster = p;
			room.masterClientId = newMaster.id;
		}
		foreach (var c in _clients)
			if (c.player.room == room)
			{
				c.events.Add("OnPhotonPlayerDisconnected " + player);
				if (newMaster != null) c.events.Add("OnMasterClientSwitched " + newMaster);
			}
		if (!player.isLocal)
		{
			ToLocal(room, () => PhotonNetwork.SendMonoMessage("OnPhotonPlayerDisconnected", player));
			if (newMaster != null)
				ToLocal(room, () => PhotonNetwork.SendMonoMessage("OnMasterClientSwitched", newMaster));
		}
	}

	/// <summary>Queues a room event for the local client, delivered if it is still in that room.</summary>
	internal static void ToLocal(Room room, Action action)
	{
		if (PhotonNetwork.room != room) return;
		PhotonNetwork.Enqueue(() =>
		{
			if (PhotonNetwork.room == room) action();
		});
	}

	internal static void SendToOthers(Room room, PhotonRpcCall call, PhotonPlayer sender)
	{
		foreach (var p in room.players.ToArray())
			if (p != sender) SendToPlayer(p, call);
	}

	internal static void SendToPlayer(PhotonPlayer target, PhotonRpcCall call)
	{
		if (target == null || target.room == null) return;
		if (target.isLocal)
		{
			var room = target.room;
			ToLocal(room, () => PhotonNetwork.ExecuteOnView(call));
		}
		else if (target.client != null)
		{
			target.client.receivedRpcs.Add(call);
		}
	}

	internal static List<FriendInfo> LookUpFriends(string[] names)
	{
		var list = new List<FriendInfo>();
		foreach (var name in names)
		{
			var info = new FriendInfo { Name = name };
			string where;
			var client = _clients.Find(c => c.connected && c.player.name == name && c.player.room != null)
				?? _clients.Find(c => c.connected && c.player.name == name);
			if (client != null)
			{
				info.IsOnline = true;
				info.Room = client.player.room != null ? client.player.room.name : "";
			}
			else if (_presence.TryGetValue(name, out where))
			{
				info.IsOnline = true;
				info.Room = where;
			}
			else if (name == PhotonNetwork.playerName && PhotonNetwork.connected)
			{
				info.IsOnline = true;
				info.Room = PhotonNetwork.room != null ? PhotonNetwork.room.name : "";
			}
			else
			{
				ChatEndpoint chat;
				info.IsOnline = chatOnline.TryGetValue(name, out chat) && chat is SimulatedChatUser;
				info.Room = "";
			}
			list.Add(info);
		}
		return list;
	}

	// ------------------------------------------------------------ chat

	/// <summary>The simulated chat user of that name (made on first use, offline until GoOnline).</summary>
	public static SimulatedChatUser ChatUser(string name)
	{
		SimulatedChatUser user;
		if (!_chatUsers.TryGetValue(name, out user))
			_chatUsers[name] = user = new SimulatedChatUser(name);
		return user;
	}

	internal static void ChatConnect(ChatEndpoint endpoint)
	{
		ChatEndpoint old;
		if (chatOnline.TryGetValue(endpoint.userId, out old) && old != endpoint) old.Kicked();
		chatOnline[endpoint.userId] = endpoint;
		endpoint.friends.Clear();
		endpoint.status = ChatUserStatus.Online;
		endpoint.statusMessage = null;
		endpoint.hasStatusMessage = false;
		BroadcastStatus(endpoint);
	}

	internal static void ChatDisconnect(ChatEndpoint endpoint)
	{
		ChatEndpoint current;
		if (endpoint.userId == null || !chatOnline.TryGetValue(endpoint.userId, out current) || current != endpoint) return;
		chatOnline.Remove(endpoint.userId);
		endpoint.friends.Clear();
		foreach (var other in new List<ChatEndpoint>(chatOnline.Values))
			if (other.friends.Contains(endpoint.userId))
				other.OnStatusUpdate(endpoint.userId, ChatUserStatus.Offline, false, null);
	}

	internal static void ChatSetStatus(ChatEndpoint endpoint, int status, object message, bool withMessage)
	{
		endpoint.status = status;
		if (withMessage)
		{
			endpoint.statusMessage = message;
			endpoint.hasStatusMessage = true;
		}
		BroadcastStatus(endpoint);
	}

	private static void BroadcastStatus(ChatEndpoint endpoint)
	{
		var shown = endpoint.status == ChatUserStatus.Invisible ? ChatUserStatus.Offline : endpoint.status;
		foreach (var other in new List<ChatEndpoint>(chatOnline.Values))
			if (other != endpoint && other.friends.Contains(endpoint.userId))
				other.OnStatusUpdate(endpoint.userId, shown, endpoint.hasStatusMessage, endpoint.statusMessage);
	}

	/// <summary>Adds friends; those online report their status at once, as the chat server does.</summary>
	internal static void ChatAddFriends(ChatEndpoint endpoint, string[] names)
	{
		foreach (var name in names)
		{
			if (string.IsNullOrEmpty(name) || !endpoint.friends.Add(name)) continue;
			ChatEndpoint friend;
			if (chatOnline.TryGetValue(name, out friend) && friend.status != ChatUserStatus.Invisible)
				endpoint.OnStatusUpdate(name, friend.status, friend.hasStatusMessage, friend.statusMessage);
		}
	}

	internal static void ChatRemoveFriends(ChatEndpoint endpoint, string[] names)
	{
		foreach (var name in names) endpoint.friends.Remove(name);
	}

	/// <summary>Reaches the target if online (dropped otherwise) and echoes to the sender, both on channel "sender:target".</summary>
	internal static void ChatPrivateMessage(ChatEndpoint sender, string target, object message)
	{
		var channel = sender.userId + ":" + target;
		ChatEndpoint receiver;
		if (chatOnline.TryGetValue(target, out receiver) && receiver != sender)
			receiver.OnPrivateMessage(sender.userId, message, channel);
		sender.OnPrivateMessage(sender.userId, message, channel);
	}
}

/// <summary>
/// Another PUN client in the cloud, made by PhotonCloud.CreateRoomAsOtherPlayer or
/// JoinAsOtherPlayer. What it does reaches the local client on its next frame; what it receives
/// (RPCs, room events) is recorded.
/// </summary>
public class SimulatedClient
{
	public readonly PhotonPlayer player;
	/// <summary>RPCs sent to this client, oldest first.</summary>
	public readonly List<PhotonRpcCall> receivedRpcs = new List<PhotonRpcCall>();
	/// <summary>Room events this client saw (player connected / disconnected, master switched).</summary>
	public readonly List<string> events = new List<string>();
	internal bool connected = true;

	internal SimulatedClient(PhotonPlayer player)
	{
		this.player = player;
		player.client = this;
	}

	public Room room
	{
		get { return player.room; }
	}

	public bool inRoom
	{
		get { return player.room != null; }
	}

	public bool isMasterClient
	{
		get { return player.isMasterClient; }
	}

	/// <summary>RPCs received with that method name.</summary>
	public List<PhotonRpcCall> Rpcs(string methodName)
	{
		return receivedRpcs.FindAll(c => c.methodName == methodName);
	}

	/// <summary>Merges player properties; the local client gets OnPhotonPlayerPropertiesChanged.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		var changed = player.customProperties.MergeFrom(propertiesToSet);
		if (player.room != null)
			PhotonCloud.ToLocal(player.room, () => PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { player, changed }));
	}

	/// <summary>Merges room properties; the local client gets OnPhotonCustomRoomPropertiesChanged.</summary>
	public void SetRoomProperties(Hashtable propertiesToSet)
	{
		var r = player.room;
		if (r == null) return;
		var changed = r.customProperties.MergeFrom(propertiesToSet);
		PhotonCloud.roomListDirty = true;
		PhotonCloud.ToLocal(r, () => PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", changed));
	}

	public void SetRoomOpen(bool open)
	{
		if (player.room != null) player.room.open = open;
	}

	/// <summary>Sends an RPC as this client (the local client runs it on its PhotonView with that id next frame).</summary>
	public void RPC(int viewID, string methodName, PhotonTargets target, params object[] parameters)
	{
		var r = player.room;
		if (r == null) return;
		var call = NewCall(viewID, methodName, parameters);
		switch (target)
		{
			case PhotonTargets.MasterClient:
				PhotonCloud.SendToPlayer(r.players.Find(p => p.id == r.masterClientId), call);
				break;
			case PhotonTargets.Others:
			case PhotonTargets.OthersBuffered:
				PhotonCloud.SendToOthers(r, call, player);
				break;
			default:
				PhotonCloud.SendToOthers(r, call, player);
				receivedRpcs.Add(call);
				break;
		}
		if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer)
			r.bufferedRpcs.Add(call);
	}

	public void RPC(int viewID, string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (player.room == null) return;
		var call = NewCall(viewID, methodName, parameters);
		if (targetPlayer == player) receivedRpcs.Add(call);
		else PhotonCloud.SendToPlayer(targetPlayer, call);
	}

	private PhotonRpcCall NewCall(int viewID, string methodName, object[] parameters)
	{
		return new PhotonRpcCall
		{
			viewID = viewID,
			methodName = methodName,
			parameters = parameters ?? new object[0],
			sender = player,
			timestamp = PhotonNetwork.time
		};
	}

	/// <summary>Leaves the room (staying online); the local client gets OnPhotonPlayerDisconnected, and OnMasterClientSwitched if it was master.</summary>
	public void Leave()
	{
		if (player.room != null) PhotonCloud.RemovePlayer(player.room, player);
	}

	/// <summary>Leaves the room and goes offline (FindFriends reports it offline).</summary>
	public void Disconnect()
	{
		Leave();
		connected = false;
	}

	public override string ToString()
	{
		return "SimulatedClient " + player + (player.room != null ? " in " + player.room.name : "");
	}
}
