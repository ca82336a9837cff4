// Stand-in for Photon Unity Networking (PUN 1.x, Exit Games): PhotonNetwork, the local client,
// over the in-process PhotonCloud. Requests answer over the next frames (PhotonHandler's Update
// runs Dispatch), and the callbacks go, as in PUN, by SendMessage to every GameObject in
// SendMonoMessageTargets, or to every live GameObject when that is null.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Plays the local PUN client against the in-process PhotonCloud, with no network at all. Each
/// request sets _state at once and queues its answer as a closure in _pending, which Dispatch runs
/// on a later frame. Each such closure first compares the epoch it captured with _epoch.
/// ConnectUsingSettings, Disconnect, LoseConnection and ResetClient all increment _epoch, so
/// answers still queued from before them do nothing. Other clients exist only as PhotonCloud's
/// simulated ones.
/// </summary>
public static class PhotonNetwork
{
	/// <summary>
	/// A fixed label here; in PUN this constant holds the plugin's release number.
	/// </summary>
	public const string versionPUN = "1.x stand-in";

	private static PeerState _state = PeerState.PeerCreated;
	private static bool _inLobby;
	private static Room _room;
	private static PhotonPlayer _local = new PhotonPlayer(true, -1, "");
	private static List<Action> _pending = new List<Action>();
	private static int _epoch;
	private static bool _findingFriends;
	private static int _nextPlayerViewId = 1;
	private static PhotonHandler _handler;

	/// <summary>Objects that get the callbacks; null means every live GameObject.</summary>
	public static HashSet<GameObject> SendMonoMessageTargets;

	/// <summary>Filled by FindFriends (null before the first answer).</summary>
	public static List<FriendInfo> Friends { get; internal set; }

	/// <summary>When true (PUN's default), connecting and leaving a room end in the lobby.</summary>
	public static bool autoJoinLobby = true;

	/// <summary>
	/// Both rates are only stored in this stub and nothing reads them; in PUN the send rate sets
	/// how often the peer sends its outgoing messages.
	/// </summary>
	public static int sendRate { get; set; }
	public static int sendRateOnSerialize { get; set; }
	public static string gameVersion { get; private set; }

	static PhotonNetwork()
	{
		sendRate = 20;
		sendRateOnSerialize = 10;
	}

	/// <summary>Server time in seconds (PhotonCloud.clock).</summary>
	public static double time
	{
		get { return PhotonCloud.clock(); }
	}

	public static string playerName
	{
		get { return _local.name; }
		set { _local.name = value; }
	}

	public static PeerState connectionStateDetailed
	{
		get { return _state; }
	}

	public static ConnectionState connectionState
	{
		get
		{
			switch (_state)
			{
				case PeerState.PeerCreated:
				case PeerState.Disconnected: return ConnectionState.Disconnected;
				case PeerState.ConnectingToMasterserver: return ConnectionState.Connecting;
				case PeerState.Disconnecting: return ConnectionState.Disconnecting;
				default: return ConnectionState.Connected;
			}
		}
	}

	public static bool connected
	{
		get { return connectionState == ConnectionState.Connected; }
	}

	/// <summary>Connected and not between servers or rooms: operations can be called.</summary>
	public static bool connectedAndReady
	{
		get { return _state == PeerState.ConnectedToMaster || _state == PeerState.JoinedLobby || _state == PeerState.Joined; }
	}

	public static bool insideLobby
	{
		get { return _inLobby; }
	}

	public static bool inRoom
	{
		get { return _state == PeerState.Joined && _room != null; }
	}

	public static Room room
	{
		get { return _room; }
	}

	public static PhotonPlayer player
	{
		get { return _local; }
	}

	public static PhotonPlayer masterClient
	{
		get { return _room == null ? null : _room.players.Find(p => p.id == _room.masterClientId); }
	}

	public static bool isMasterClient
	{
		get { return _room != null && _room.masterClientId == _local.id; }
	}

	public static PhotonPlayer[] playerList
	{
		get
		{
			if (_room == null) return new PhotonPlayer[0];
			var list = new List<PhotonPlayer>(_room.players);
			list.Sort((a, b) => a.id.CompareTo(b.id));
			return list.ToArray();
		}
	}

	public static PhotonPlayer[] otherPlayers
	{
		get
		{
			var list = new List<PhotonPlayer>(playerList);
			list.Remove(_local);
			return list.ToArray();
		}
	}

	// ------------------------------------------------------------ connect, lobby, disconnect

	/// <summary>Connects over the next frames: OnConnectedToPhoton, then OnJoinedLobby (or OnConnectedToMaster).</summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (_state != PeerState.PeerCreated && _state != PeerState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + _state);
			return false;
		}
		PhotonNetwork.gameVersion = gameVersion;
		_state = PeerState.ConnectingToMasterserver;
		var epoch = ++_epoch;
		Enqueue(() =>
		{
			if (epoch != _epoch) return;
			if (!PhotonCloud.reachable)
			{
				_state = PeerState.Disconnected;
				SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				return;
			}
			_state = PeerState.Authenticating;
			SendMonoMessage("OnConnectedToPhoton");
			Enqueue(() =>
			{
				if (epoch != _epoch) return;
				ArriveOnMaster();
			});
		});
		return true;
	}

	/// <summary>Joins the lobby when on the master server outside it (autoJoinLobby off).</summary>
	public static bool JoinLobby()
	{
		if (_state != PeerState.ConnectedToMaster || _inLobby) return false;
		var epoch = _epoch;
		Enqueue(() => { if (epoch == _epoch && _state == PeerState.ConnectedToMaster) EnterLobby(); });
		return true;
	}

	public static bool LeaveLobby()
	{
		if (!_inLobby) return false;
		_inLobby = false;
		_state = PeerState.ConnectedToMaster;
		var epoch = _epoch;
		Enqueue(() => { if (epoch == _epoch) SendMonoMessage("OnLeftLobby"); });
		return true;
	}

	/// <summary>Leaves any room (OnLeftRoom) and the lobby (OnLeftLobby), then OnDisconnectedFromPhoton, next frame.</summary>
	public static void Disconnect()
	{
		if (_state == PeerState.PeerCreated || _state == PeerState.Disconnected || _state == PeerState.Disconnecting)
			return;
		var epoch = ++_epoch;
		_state = PeerState.Disconnecting;
		Enqueue(() =>
		{
			if (epoch != _epoch) return;
			GoOffline(null);
		});
	}

	/// <summary>The connection is lost (PhotonCloud.DropConnection): OnConnectionFail, then OnDisconnectedFromPhoton.</summary>
	internal static void LoseConnection(DisconnectCause cause)
	{
		if (_state == PeerState.PeerCreated || _state == PeerState.Disconnected) return;
		var epoch = ++_epoch;
		Enqueue(() =>
		{
			if (epoch != _epoch) return;
			GoOffline(cause);
		});
	}

	private static void GoOffline(DisconnectCause? cause)
	{
		var wasInRoom = _room != null;
		var wasInLobby = _inLobby;
		if (wasInRoom) LeaveCloudRoom();
		_inLobby = false;
		_state = PeerState.Disconnected;
		if (cause.HasValue) SendMonoMessage("OnConnectionFail", cause.Value);
		if (wasInRoom) SendMonoMessage("OnLeftRoom");
		if (wasInLobby) SendMonoMessage("OnLeftLobby");
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	private static void ArriveOnMaster()
	{
		_state = PeerState.ConnectedToMaster;
		if (autoJoinLobby) EnterLobby();
		else SendMonoMessage("OnConnectedToMaster");
	}

	private static void EnterLobby()
	{
		_state = PeerState.JoinedLobby;
		_inLobby = true;
		PhotonCloud.roomListDirty = false;
		SendMonoMessage("OnJoinedLobby");
		SendMonoMessage("OnReceivedRoomListUpdate");
	}

	// ------------------------------------------------------------ rooms

	/// <summary>The visible rooms as the lobby lists them (only the lobby-listed properties); empty outside the lobby.</summary>
	public static RoomInfo[] GetRoomList()
	{
		if (!_inLobby) return new RoomInfo[0];
		var list = new List<RoomInfo>();
		foreach (var r in PhotonCloud.rooms)
			if (r.visible) list.Add(RoomInfo.Listing(r));
		return list.ToArray();
	}

	public static bool CreateRoom(string roomName)
	{
		return CreateRoom(roomName, new RoomOptions());
	}

	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers,
		Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		return CreateRoom(roomName, new RoomOptions
		{
			isVisible = isVisible,
			isOpen = isOpen,
			maxPlayers = maxPlayers,
			customRoomProperties = customRoomProperties,
			customRoomPropertiesForLobby = propsToListInLobby
		});
	}

	/// <summary>Next frame: OnCreatedRoom and OnJoinedRoom, or OnPhotonCreateRoomFailed when the name is taken.</summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions)
	{
		if (!CanEnterRoom("CreateRoom")) return false;
		if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
		var back = _state;
		_state = PeerState.Joining;
		var epoch = _epoch;
		Enqueue(() =>
		{
			if (epoch != _epoch) return;
			if (PhotonCloud.FindRoom(roomName) != null)
			{
				_state = back;
				Debug.LogWarning("CreateRoom failed: a game with name '" + roomName + "' already exists");
				SendMonoMessage("OnPhotonCreateRoomFailed");
				return;
			}
			var created = PhotonCloud.AddRoom(roomName, roomOptions);
			EnterRoom(created);
			SendMonoMessage("OnCreatedRoom");
			SendMonoMessage("OnJoinedRoom");
		});
		return true;
	}

	/// <summary>Next frame: OnJoinedRoom, or OnPhotonJoinRoomFailed when the room is missing, closed or full.</summary>
	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom")) return false;
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.LogError("JoinRoom failed. A roomname is required.");
			return false;
		}
		var back = _state;
		_state = PeerState.Joining;
		var epoch = _epoch;
		Enqueue(() =>
		{
			if (epoch != _epoch) return;
			var target = PhotonCloud.FindRoom(roomName);
			var error = target == null ? "Game does not exist"
				: !target.open ? "Game closed"
				: target.isFull ? "Game full" : null;
			if (error != null)
			{
				_state = back;
				Debug.LogWarning("JoinRoom '" + roomName + "' failed: " + error);
				SendMonoMessage("OnPhotonJoinRoomFailed");
				return;
			}
			EnterRoom(target);
			SendMonoMessage("OnJoinedRoom");
			var buffered = new List<PhotonRpcCall>(target.bufferedRpcs);
			if (buffered.Count > 0)
				Enqueue(() =>
				{
					if (epoch != _epoch || _room != target) return;
					foreach (var call in buffered) ExecuteOnView(call);
				});
		});
		return true;
	}

	/// <summary>Next frame: OnLeftRoom; the frame after, OnJoinedLobby (or OnConnectedToMaster).</summary>
	public static bool LeaveRoom()
	{
		if (_room == null || _state != PeerState.Joined)
		{
			Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
			return false;
		}
		_state = PeerState.Leaving;
		var epoch = _epoch;
		Enqueue(() =>
		{
			if (epoch != _epoch) return;
			LeaveCloudRoom();
			_state = PeerState.ConnectedToMaster;
			SendMonoMessage("OnLeftRoom");
			Enqueue(() =>
			{
				if (epoch == _epoch && _state == PeerState.ConnectedToMaster) ArriveOnMaster();
			});
		});
		return true;
	}

	/// <summary>The master client removes another player from the room.</summary>
	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!isMasterClient)
		{
			Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
			return false;
		}
		if (kickPlayer == null || kickPlayer.isLocal || kickPlayer.room != _room || kickPlayer.client == null)
		{
			Debug.LogError("CloseConnection: no such other player in the room: " + kickPlayer);
			return false;
		}
		kickPlayer.client.Leave();
		return true;
	}

	private static bool CanEnterRoom(string operation)
	{
		if (_room != null)
		{
			Debug.LogError(operation + " failed: already in a room.");
			return false;
		}
		if (_state != PeerState.JoinedLobby && _state != PeerState.ConnectedToMaster)
		{
			Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. State: " + _state);
			return false;
		}
		return true;
	}

	private static void EnterRoom(Room target)
	{
		_inLobby = false;
		_room = target;
		_nextPlayerViewId = 1;
		PhotonCloud.AddPlayer(target, _local);
		_state = PeerState.Joined;
	}

	private static void LeaveCloudRoom()
	{
		var left = _room;
		_room = null;
		if (left != null) PhotonCloud.RemovePlayer(left, _local);
	}

	// ------------------------------------------------------------ friends

	/// <summary>Next frame: Friends holds each name's online and in-room state, then OnUpdatedFriendList.</summary>
	public static bool FindFriends(string[] friendsToFind)
	{
		if (!connected || _findingFriends || friendsToFind == null || friendsToFind.Length == 0) return false;
		_findingFriends = true;
		var names = (string[])friendsToFind.Clone();
		var epoch = _epoch;
		Enqueue(() =>
		{
			_findingFriends = false;
			if (epoch != _epoch) return;
			Friends = PhotonCloud.LookUpFriends(names);
			SendMonoMessage("OnUpdatedFriendList");
		});
		return true;
	}

	// ------------------------------------------------------------ RPC

	public static void RPC(PhotonView view, string methodName, PhotonTargets target, params object[] parameters)
	{
		var call = NewCall(view, methodName, parameters);
		if (call == null) return;
		var r = _room;
		switch (target)
		{
			case PhotonTargets.All:
			case PhotonTargets.AllBuffered:
				ExecuteOnView(call, view);
				PhotonCloud.SendToOthers(r, call, _local);
				break;
			case PhotonTargets.Others:
			case PhotonTargets.OthersBuffered:
				PhotonCloud.SendToOthers(r, call, _local);
				break;
			case PhotonTargets.MasterClient:
				if (isMasterClient) ExecuteOnView(call, view);
				else PhotonCloud.SendToPlayer(masterClient, call);
				break;
			case PhotonTargets.AllViaServer:
			case PhotonTargets.AllBufferedViaServer:
				var epoch = _epoch;
				Enqueue(() => { if (epoch == _epoch && _room == r) ExecuteOnView(call); });
				PhotonCloud.SendToOthers(r, call, _local);
				break;
		}
		if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer)
			r.bufferedRpcs.Add(call);
	}

	public static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		var call = NewCall(view, methodName, parameters);
		if (call == null) return;
		if (targetPlayer == null) Debug.LogError("RPC " + methodName + ": target player is null");
		else if (targetPlayer.isLocal) ExecuteOnView(call, view);
		else PhotonCloud.SendToPlayer(targetPlayer, call);
	}

	private static PhotonRpcCall NewCall(PhotonView view, string methodName, object[] parameters)
	{
		if (view == null)
		{
			Debug.LogError("RPC " + methodName + ": the PhotonView is null");
			return null;
		}
		if (!inRoom)
		{
			Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped: " + methodName);
			return null;
		}
		return new PhotonRpcCall
		{
			viewID = view.viewID,
			methodName = methodName,
			parameters = parameters ?? new object[0],
			sender = _local,
			timestamp = time
		};
	}

	/// <summary>Runs an RPC from the cloud on the local PhotonView with its view id.</summary>
	internal static void ExecuteOnView(PhotonRpcCall call)
	{
		PhotonView view = null;
		foreach (var o in UnityEngine.Object.FindObjectsOfType(typeof(PhotonView)))
		{
			var v = o as PhotonView;
			if (v != null && v.viewID == call.viewID) { view = v; break; }
		}
		if (view == null)
		{
			Debug.LogWarning("Received RPC \"" + call.methodName + "\" for viewID " + call.viewID + " but this PhotonView does not exist!");
			return;
		}
		ExecuteOnView(call, view);
	}

	/// <summary>Calls the named method on every component of the view's object that has one taking these arguments (and optionally a trailing PhotonMessageInfo).</summary>
	internal static void ExecuteOnView(PhotonRpcCall call, PhotonView view)
	{
		if (view == null) return;
		var info = new PhotonMessageInfo(call.sender, call.timestamp, view);
		var found = false;
		foreach (var mb in view.gameObject.GetComponents<MonoBehaviour>())
		{
			if (mb == null) continue;
			object[] args;
			var method = FindRpcMethod(mb.GetType(), call.methodName, call.parameters, info, out args);
			if (method == null) continue;
			found = true;
			try
			{
				method.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + call.methodName + "\" that takes "
				+ call.parameters.Length + " argument(s)");
	}

	/// <summary>
	/// Any method with a matching name and argument types is taken, whatever its attributes; PUN
	/// only calls methods marked as RPCs (with the RPC or PunRPC attribute).
	/// </summary>
	private static MethodInfo FindRpcMethod(Type type, string name, object[] parameters, PhotonMessageInfo info, out object[] args)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (var m in t.GetMethods(flags))
			{
				if (m.Name != name) continue;
				var ps = m.GetParameters();
				var n = parameters.Length;
				var withInfo = ps.Length == n + 1 && ps[n].ParameterType == typeof(PhotonMessageInfo);
				if (ps.Length != n && !withInfo) continue;
				var ok = true;
				for (var i = 0; i < n && ok; i++)
				{
					var a = parameters[i];
					var pt = ps[i].ParameterType;
					ok = a == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(a);
				}
				if (!ok) continue;
				args = new object[ps.Length];
				Array.Copy(parameters, args, n);
				if (withInfo) args[n] = info;
				return m;
			}
		}
		args = null;
		return null;
	}

	// ------------------------------------------------------------ instantiate

	/// <summary>Loads the resource path and clones it; its PhotonViews get new ids owned by the local player.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!inRoom)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + _state);
			return null;
		}
		return Spawn(prefabName, position, rotation, group, data, _local);
	}

	/// <summary>As Instantiate, but only the master client may, and the object belongs to the room.</summary>
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!inRoom || !isMasterClient)
		{
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
			return null;
		}
		return Spawn(prefabName, position, rotation, group, data, null);
	}

	private static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data, PhotonPlayer owner)
	{
		var prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
			return null;
		}
		// Only the local clone is made. In PUN, Instantiate also sends an event so that the other
		// clients in the room create the object; here the simulated clients are told nothing.
		var go = UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
		if (go == null) return null;
		var views = go.GetComponentsInChildren<PhotonView>();
		foreach (var v in views)
		{
			// A player object's id is owner.ID * 1000 plus a count restarted on each EnterRoom,
			// and nothing limits that count. PUN gives each player a fixed range of ids and logs
			// an error when it runs out.
			v.viewID = owner == null ? _room.nextSceneViewId++ : owner.ID * 1000 + _nextPlayerViewId++;
			v.owner = owner;
			v.instantiationData = data;
			v.group = group;
		}
		var info = new PhotonMessageInfo(_local, time, views.Length > 0 ? views[0] : null);
		go.SendMessage("OnPhotonInstantiate", info, SendMessageOptions.DontRequireReceiver);
		return go;
	}

	// ------------------------------------------------------------ dispatch

	internal static void Enqueue(Action action)
	{
		_pending.Add(action);
		if (_handler == null)
		{
			var go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_handler = go.AddComponent<PhotonHandler>();
		}
	}

	/// <summary>Runs what was queued before this call (what is queued meanwhile waits for the next). PhotonHandler calls it each frame.</summary>
	public static void Dispatch()
	{
		if (_pending.Count > 0)
		{
			var now = _pending;
			_pending = new List<Action>();
			foreach (var a in now)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
		if (_inLobby && PhotonCloud.roomListDirty)
		{
			PhotonCloud.roomListDirty = false;
			SendMonoMessage("OnReceivedRoomListUpdate");
		}
	}

	/// <summary>Sends a callback with no argument to the message targets.</summary>
	internal static void SendMonoMessage(string methodName)
	{
		foreach (var go in Targets())
			if (go != null) go.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Sends a callback with one argument to the message targets.</summary>
	internal static void SendMonoMessage(string methodName, object value)
	{
		foreach (var go in Targets())
			if (go != null) go.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
	}

	private static List<GameObject> Targets()
	{
		var list = new List<GameObject>();
		if (SendMonoMessageTargets != null)
		{
			list.AddRange(SendMonoMessageTargets);
			return list;
		}
		foreach (var o in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			var go = o as GameObject;
			if (go != null) list.Add(go);
		}
		return list;
	}

	/// <summary>Back to a fresh, disconnected client without callbacks (PhotonCloud.Reset).</summary>
	internal static void ResetClient()
	{
		++_epoch;
		_pending.Clear();
		_state = PeerState.PeerCreated;
		_inLobby = false;
		_room = null;
		_findingFriends = false;
		_local = new PhotonPlayer(true, -1, _local.name);
		SendMonoMessageTargets = null;
		Friends = null;
		autoJoinLobby = true;
	}
}
