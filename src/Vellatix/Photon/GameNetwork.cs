/*
 * Wraps the Photon client so the game can connect, disconnect, and join, create or leave rooms
 * through guarded requests. Each action first runs its Check...Error method, which returns null
 * when the action is allowed or else a reason string. CheckError turns that result into a bool. An
 * allowed action starts one AsyncFunc, then calls PhotonNetwork, and finishes the AsyncFunc with
 * false at once if Photon refuses. Otherwise the matching Photon callback finishes it and raises a
 * static event. Joining a room clones the room type's GameRoom prefab, and leaving a room or
 * failing to join tears that GameRoom down.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

// ReSharper disable JoinDeclarationAndInitializer

namespace Vellatix.Photon {
	public class GameNetwork : MonoBehaviour {
		#region Events
		public static event Action joinRoom;
		public static event Action leftRoom;
		public static event Action joinRoomFailed; // присоединение к комнате не удалось
		public static event Action connectedPhoton; // приложение установило соединение
		public static event Action disconnectedPhoton; // приложение разорвало соединение
		public static event Action friendsUpdate;
		public static event Action joinLobby;
		public static event Action leftLobby;
		#endregion

		/// <summary>
		/// Passed by ref to CheckGlobalInstance in Awake, the only place in this class that can
		/// assign it.
		/// </summary>
		private static GameNetwork _instance;

		/// <summary>
		/// Passed to ConnectUsingSettings as the game version string.
		/// </summary>
		[SerializeField]
		private string		_appVersion = "1.0";
		[SerializeField]
		private bool		_userNamePostfix;
		/// <summary>
		/// Copied into PhotonNetwork.sendRate and sendRateOnSerialize once, in Start; changing
		/// these fields later does not reach Photon from this class.
		/// </summary>
		[SerializeField]
		private int			_sendRate = 4;
		[SerializeField]
		private int			_sendRateOnSerialize = 4;
		/// <summary>
		/// When true, Start calls Connect with a callback that only logs the result.
		/// </summary>
		[SerializeField]
		private bool		_connectToPhotonOnStart = true;

		/// <summary>
		/// One pending-request object per operation. Its executed flag marks a request started here
		/// and not yet finished. The Check...Error methods refuse while the relevant requests are
		/// executed, so at most one of each kind runs at a time.
		/// </summary>
		private AsyncFunc<bool>				_connectAsync;
		private AsyncFunc<bool>				_disconnectAsync;
		private AsyncFunc<bool>				_joinRoomAsync;
		private AsyncFunc<bool>				_createRoomAsync;
		private AsyncFunc<bool>				_leftRoomAsync;

		public static GameNetwork instance
		{
			get { return _instance; }
		}

		public string userName {
			get { return PhotonNetwork.playerName; }
			set { PhotonNetwork.playerName = value; }
		}

		public bool inRoom {
			get { return PhotonNetwork.inRoom; }
		}

		public bool inLobby
		{
			get { return PhotonNetwork.insideLobby; }
		}

		public bool photonConnected
		{
			get { return PhotonNetwork.connected; }
		}

		public bool photonConnectedAndReady
		{
			get { return PhotonNetwork.connectedAndReady; }
		}

		// соединяется с сервером
		public bool photonConnecting
		{
			get { return PhotonNetwork.connectionState == ConnectionState.Connecting; }
		}

		// отсоединяется от сервера
		public bool photonDisconnecting {
			get { return PhotonNetwork.connectionState == ConnectionState.Disconnecting; }
		}

		private void Awake()
		{
			// FallbackSendAckThread runs only when CheckGlobalInstance returns true, but the
			// request objects below are created either way.
			if (this.CheckGlobalInstance(ref _instance))
			{
				// всегда включаем, потому что часто он выключается
				// IF WE HAVE A FUNCTIONAL VISIBLE GAMEOBJECT, WE DON'T NEED THIS FALLBACK AT ALL. THIS HELPS IN EDITOR WHEN IN BACKGROUND
				PhotonHandler.FallbackSendAckThread();
			}

			_connectAsync = new AsyncFunc<bool>();
			_disconnectAsync = new AsyncFunc<bool>();
			_joinRoomAsync = new AsyncFunc<bool>();
			_createRoomAsync = new AsyncFunc<bool>();
			_leftRoomAsync = new AsyncFunc<bool>();
		}

		private void Start()
		{
			// Makes this GameObject a Photon message target so the callbacks in the Network Events
			// region are delivered here; GameRoom later adds its own object alongside it.
			PhotonUtils.SetPhotonMessageTargets(new [] { gameObject });

			PhotonNetwork.sendRate = _sendRate;
			PhotonNetwork.sendRateOnSerialize = _sendRateOnSerialize;

			if (_connectToPhotonOnStart)
			{
				Connect(r => Debug.Log("Connected to photon on start: " + r));
			}
		}

		#region Connect


		/// <summary>
		/// The checks run in a fixed order, so the first match wins: a pending Disconnect call is
		/// reported even while Photon also says Disconnecting. Null means Connect may proceed.
		/// </summary>
		public string CheckConnectError()
		{
			if (_connectAsync.executed)
				return "Can't connect: connecting";
			if (_disconnectAsync.executed)
				return "Can't connect: disconnecting";
			if (photonConnected)
				return "Can't connect: already connected";
			if (photonConnecting)
				return "Can't connect: photon connecting";
			if (photonDisconnecting)
				return "Can't connect: photon disconnecting";
			return null;
		}

		public bool CanConnect()
		{
			return CheckError(false, CheckConnectError);
		}

		public bool Connecting()
		{
			// True from the moment Connect starts its request, even before Photon itself reports
			// Connecting.
			return _connectAsync.executed || photonConnecting;
		}

		public bool Connect(Action<bool> callback)
		{
			if (!CheckError(true, CheckConnectError))
				return false;

			// Start must come before the Photon call, because the callbacks finish the request
			// only while executed is set. If ConnectUsingSettings returns false, the request
			// finishes with false at once and the method still returns true.
			_connectAsync.Start(callback);
			if (!PhotonNetwork.ConnectUsingSettings(_appVersion))
				_connectAsync.Finish(false);

			return true;
		}

		#endregion
		#region Disconnect

		public string CheckDisconnectError()
		{
			if (_connectAsync.executed)
				return "Can't disconnect: connecting";
			if (_disconnectAsync.executed)
				return "Can't disconnect: disconnecting";
			if (!photonConnected)
				return "Can't disconnect: already disconnected";
			if (photonConnecting)
				return "Can't disconnect: photon connecting";
			if (photonDisconnecting)
				return "Can't disconnect: photon disconnecting";
			return null;
		}

		public bool CanDisconnect()
		{
			return CheckError(false, CheckDisconnectError);
		}

		public bool Disconnecting()
		{
			return _disconnectAsync.executed || photonDisconnecting;
		}

		/// <summary>
		/// There is no early failure path here: only OnDisconnectedFromPhoton finishes this
		/// request, and it always finishes it with true.
		/// </summary>
		public bool Disconnect(Action<bool> callback)
		{
			if (!CheckError(true, CheckDisconnectError))
				return false;

			_disconnectAsync.Start(callback);
			PhotonNetwork.Disconnect();

			return true;
		}

		#endregion
		#region Join Room

		public IEnumerable<RoomInfo> GetFindedRooms()
		{
			// Returns the lobby room list Photon currently holds; it is not a fresh server query.
			return PhotonNetwork.GetRoomList();
		}

		// можно ли присоединиться к комнате
		// используется также при поиске и создание комнат
		public string CheckJoinRoomError()
		{
			if (_joinRoomAsync.executed)
				return "Can't join room: room joining";
			if (_createRoomAsync.executed)
				return "Can't join room: room creating";
			if (_leftRoomAsync.executed)
				return "Can't join room: leaving room";
			if (!inLobby)
				return "Can't join room: you not in lobby";
			if (inRoom)
				return "Can't join room: you already in room";
			if (!photonConnected)
				return "Can't join room: you not connected";
			if (!photonConnectedAndReady)
				return "Can't join room: " + PhotonNetwork.connectionStateDetailed;
			return null;
		}

		/// <summary>
		/// Rejects a closed or full room before the general checks. For example, with maxPlayers 4
		/// and playerCount 4 the room is reported as closed.
		/// </summary>
		public string CheckJoinRoomError(RoomInfo roomInfo)
		{
			if (!roomInfo.open || roomInfo.playerCount >= roomInfo.maxPlayers)
				return "Can't join room: room is closed";
			return CheckJoinRoomError();
		}

		public bool CanJoinRoom()
		{
			return CheckError(false, CheckJoinRoomError);
		}

		public bool CanJoinRoom(RoomInfo roomInfo)
		{
			return CheckError(false, () => CheckJoinRoomError(roomInfo));
		}

		public bool JoiningRoom()
		{
			// CreatingRoom tests the same PeerState.Joining, so both queries are true while Photon
			// is entering any room.
			return _joinRoomAsync.executed || PhotonNetwork.connectionStateDetailed == PeerState.Joining;
		}

		// callback может не быть вызван, если комната закрылась
		public bool JoinRoom(RoomInfo roomInfo, Action<bool> callback)
		{
			if (!CheckError(true, () => CheckJoinRoomError(roomInfo)))
				return false;

			_joinRoomAsync.Start(callback);
			if (!PhotonNetwork.JoinRoom(roomInfo.name))
				_joinRoomAsync.Finish(false);

			return true;
		}

		// callback не вызовется, если метод вернет ложь
		public bool JoinRoom(string roomName, Action<bool> callback)
		{
			if (!CheckError(true, CheckJoinRoomError))
				return false;

			_joinRoomAsync.Start(callback);
			// If Photon refuses the name at once, the request finishes with false. The callback
			// has then already run by the time this method returns true.
			if (!PhotonNetwork.JoinRoom(roomName))
				_joinRoomAsync.Finish(false);

			return true;
		}

		#endregion
		#region Create Room

		public string CheckCreateRoomError()
		{
			if (_joinRoomAsync.executed)
				return "Can't create room: room joining";
			if (_createRoomAsync.executed)
				return "Can't create room: room creating";
			if (_leftRoomAsync.executed)
				return "Can't create room: leaving room";
			if (!inLobby)
				return "Can't create room: you not in lobby";
			if (inRoom)
				return "Can't create room: you already in room";
			if (!photonConnected)
				return "Can't create room: you not connected";
			if (!photonConnectedAndReady)
				return "Can't create room: " + PhotonNetwork.connectionStateDetailed;
			return null;
		}

		public bool CanCreateRoom()
		{
			return CheckError(false, CheckCreateRoomError);
		}

		public bool CreatingRoom()
		{
			return _createRoomAsync.executed || PhotonNetwork.connectionStateDetailed == PeerState.Joining;
		}

		public bool CreateRoom(GameRoomInfo item, bool isVisiable, bool isOpen, Action<bool> callback)
		{
			// For playerName "P1" this gives "Room P1 " followed by a new GUID, so each call
			// produces a distinct name.
			var roomName = "Room " + PhotonNetwork.playerName + " " + System.Guid.NewGuid();
			return CreateRoom(item, roomName, isVisiable, isOpen, callback);
		}

		public bool CreateRoom(GameRoomInfo item, string roomName, bool isVisiable, bool isOpen, Action<bool> callback)
		{
			if (!CheckError(true, CheckCreateRoomError))
				return false;

			_createRoomAsync.Start(callback);

			// Reads the default properties from the room type's GameRoom prefab;
			// GetDefaultRoomProperties also stores roomTypeId under "RID".
			var room = item.Load<GameRoom>("prefab");
			var defaultProperties = room.GetDefaultRoomProperties();

			// Every default property key is also listed for the lobby, so room listings carry
			// these values, including "RID".
			if (!PhotonNetwork.CreateRoom(roomName, isVisiable, isOpen, item.maxPlayers, defaultProperties, defaultProperties.Keys.Cast<string>().ToArray()))
				_createRoomAsync.Finish(false);

			return true;
		}

		#endregion
		#region Leave Room

		/// <summary>
		/// Leaving needs only that no request is pending and that a room is in use; the lobby and
		/// connection state are not checked, unlike join and create.
		/// </summary>
		public string CheckLeaveRoomError()
		{
			if (_joinRoomAsync.executed)
				return "Can't leave room: room joining";
			if (_createRoomAsync.executed)
				return "Can't leave room: room creating";
			if (_leftRoomAsync.executed)
				return "Can't leave room: leaving room";
			if (!inRoom)
				return "Can't leave room: you already not in room";
			return null;
		}

		public bool CanLeaveRoom()
		{
			return CheckError(false, CheckLeaveRoomError);
		}

		public bool LeavingRoom()
		{
			return _leftRoomAsync.executed || PhotonNetwork.connectionStateDetailed == PeerState.Leaving;
		}

		public bool LeaveRoom(System.Action<bool> callback)
		{
			if (!CheckError(true, CheckLeaveRoomError))
				return false;

			_leftRoomAsync.Start(callback);
			if (!PhotonNetwork.LeaveRoom())
				_leftRoomAsync.Finish(false);

			return true;
		}

		#endregion
		#region Network Events

		/// <summary>
		/// Photon calls these methods by name on the message targets set in Start. They complete
		/// the pending requests and forward to the static events.
		/// </summary>
		private void OnJoinedLobby()
		{
			Debug.Log("OnJoinedLobby");

			joinLobby.SafeInvoke();
		}

		private void OnLeftLobby()
		{
			Debug.Log("OnLeftLobby");

			leftLobby.SafeInvoke();
		}

		private void OnCreatedRoom()
		{
			Debug.Log("OnCreatedRoom");

			// Only finishes a request started by CreateRoom. Photon follows with OnJoinedRoom for
			// the creator too, and that callback builds the GameRoom.
			if (_createRoomAsync.executed)
				_createRoomAsync.Finish(true);
		}

		private void OnPhotonCreateRoomFailed()
		{
			Debug.Log("OnPhotonCreateRoomFailed");

			if (_createRoomAsync.executed)
				_createRoomAsync.Finish(false);
		}

		private void OnJoinedRoom()
		{
			Debug.Log("OnJoinedRoom");

			// A room without a known GameRoomInfo makes this client leave the room at once.
			var gameRoomInfo = PhotonUtils.GetRoomInfo(PhotonNetwork.room);
			if (gameRoomInfo == null)
			{
				Debug.LogError("Unknown GameRoomInfo");
				if (_joinRoomAsync.executed)
					_joinRoomAsync.Finish(false);
				LeaveRoom(null);
				return;
			}

			// Only one GameRoom exists at a time; if one is still registered, this finishes a pending
			// join with false and returns before cloning a new one.
			if (GameRoom.instance != null)
			{
				Debug.LogError("Some GameRoom already exists " + GameRoom.instance, GameRoom.instance);
				if (_joinRoomAsync.executed)
					_joinRoomAsync.Finish(false);
				return;
			}

			// RoomJoined fills the player list and registers GameRoom.instance before the join
			// callback and the joinRoom event run, so their handlers can use the instance.
			var room = gameRoomInfo.Load<GameRoom>("prefab").Clone();
			room.transform.ResetPRS(transform);

			room.RoomJoined();


			if (_joinRoomAsync.executed)
				_joinRoomAsync.Finish(true);

			joinRoom.SafeInvoke();
		}

		private void OnPhotonJoinRoomFailed()
		{
			Debug.Log("OnPhotonJoinRoomFailed");

			// Removes any leftover GameRoom, calling RoomLeft before Destroy so that it
			// unregisters and clears its state first.
			var room = GameRoom.instance;
			if (room != null)
			{
				room.RoomLeft();
				Destroy(room.gameObject);
			}

			if (_joinRoomAsync.executed)
				_joinRoomAsync.Finish(false);

			joinRoomFailed.SafeInvoke();
		}

		private void OnLeftRoom()
		{
			Debug.Log("OnLeftRoom");

			// Same teardown as a failed join: RoomLeft runs first, then the object is destroyed,
			// then the pending leave request and listeners are told.
			var room = GameRoom.instance;
			if (room != null)
			{
				room.RoomLeft();
				Destroy(room.gameObject);
			}

			if (_leftRoomAsync.executed)
				_leftRoomAsync.Finish(true);

			leftRoom.SafeInvoke();
		}

		private void OnConnectedToPhoton()
		{
			Debug.Log("OnConnectedToPhoton");

			if (_connectAsync.executed)
				_connectAsync.Finish(true);

			connectedPhoton.SafeInvoke();
		}

		private void OnFailedToConnectToPhoton()
		{
			Debug.Log("OnFailedToConnectToPhoton");

			if (_connectAsync.executed)
				_connectAsync.Finish(false);

			// A failed connect reaches listeners through disconnectedPhoton, the same event a
			// normal disconnect raises.
			disconnectedPhoton.SafeInvoke();
		}

		private void OnDisconnectedFromPhoton()
		{
			Debug.Log("OnDisconnectedFromPhoton");

			// This callback fires for any disconnect. It finishes a request that Disconnect started,
			// a join or create that the drop cut short with false, and a pending leave with true,
			// since the client is out of the room all the same.
			if (_disconnectAsync.executed)
				_disconnectAsync.Finish(true);
			if (_joinRoomAsync.executed)
				_joinRoomAsync.Finish(false);
			if (_createRoomAsync.executed)
				_createRoomAsync.Finish(false);
			if (_leftRoomAsync.executed)
				_leftRoomAsync.Finish(true);

			disconnectedPhoton.SafeInvoke();
		}

		private void OnConnectionFail()
		{
			// Only logs; no request or event is touched here.
			Debug.Log("OnConnectionFail");

		}

		private void OnReceivedRoomListUpdate()
		{
			Debug.Log("OnReceivedRoomListUpdate");
		}

		private void OnConnectedToMaster()
		{
			Debug.Log("OnConnectedToMaster");
		}

		private void OnCustomAuthenticationFailed()
		{
			Debug.Log("OnCustomAuthenticationFailed");
		}

		private void OnUpdatedFriendList()
		{
			friendsUpdate.SafeInvoke();
		}

		#endregion

		/// <summary>
		/// Returns true when getError yields null or an empty string. When debug is set, a refusal
		/// is logged as an error; the action methods pass true and the Can... queries pass false.
		/// </summary>
		public static bool CheckError(bool debug, Func<string> getError)
		{
			var error = getError();
			if (string.IsNullOrEmpty(error))
				return true;
			if (debug)
				Debug.LogError(getError());
			return false;
		}
	}
}
