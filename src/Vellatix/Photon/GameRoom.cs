/*
 * Base class for a match room. A clone of it is made when the local client joins a room, and it
 * becomes the static instance until RoomLeft clears it. It keeps a map from each PhotonPlayer to a
 * RoomPlayer, which Photon's connect and disconnect callbacks keep current. It also tracks match
 * progress in three fields that ClearState resets. Subclasses implement OnStartGame and
 * OnFinishGame and report back through OnGameStarted, OnGameInited and OnGameFinished, each of
 * which raises a static event.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace Vellatix.Photon {
	public abstract class GameRoom : MonoBehaviour
	{
		#region Events
		public static event Action roomPreLeft;
		public static event Action<RoomPlayer> roomPlayerConnected;
		public static event Action<RoomPlayer> roomPlayerDisconnected;
		public static event Action roomMasterChanged;
		public static event Action roomPropertiesChanged;
		public static event Action playerPropertiesChanged;
		public static event Action gameStarted;
		public static event Action gameInited;
		public static event Action gameFinished;
		#endregion

		/// <summary>
		/// Fixed view ID given to every room's PhotonView in Awake, so all clients address the room
		/// object by the same ID.
		/// </summary>
		public const int RoomPhotonViewId = 500;

		private static GameRoom _instance;

		protected Room room;
		protected PhotonView photonView;
		/// <summary>
		/// Keyed by PhotonPlayer; 4 is only the starting capacity.
		/// </summary>
		private readonly Dictionary<PhotonPlayer, RoomPlayer> _players = new Dictionary<PhotonPlayer, RoomPlayer>(4);
		private RoomPlayer _localPlayer;

		private bool _isGameStarted;
		/// <summary>
		/// ClearState sets both times to -1 and a positive value means that stage was reached. For
		/// example, after OnGameInited(12.5), isGameInited becomes true.
		/// </summary>
		private double _gameInitTime;
		private double _gameFinishTime;

		protected abstract void OnStartGame();
		protected abstract void OnFinishGame();

		public static GameRoom instance
		{
			get { return _instance; }
		}

		public RoomInfo roomInfo {
			get { return room; }
		}

		public bool isMaster {
			get { return PhotonNetwork.isMasterClient; }
		}

		public IEnumerable<RoomPlayer> players
		{
			get	{ return _players.Select(p => p.Value); }
		}

		public int playersCount {
			get { return _players.Count; }
		}

		public int maxPlayersCount {
			get { return room.maxPlayers; }
		}

		public RoomPlayer localPlayer
		{
			get { return _localPlayer; }
		}

		public bool isGameStarted
		{
			get { return _isGameStarted; }
		}

		public bool isGameInited
		{
			get { return _gameInitTime > 0; }
		}

		public double gameInitTime
		{
			get { return _gameInitTime; }
		}

		public bool isGameFinished {
			get { return _gameFinishTime > 0; }
		}

		public double gameFinishTime
		{
			get { return _gameFinishTime; }
		}

		private void Awake()
		{
			// Needs a PhotonView on the same object; without one, GetComponent returns null and
			// the next line throws.
			photonView = GetComponent<PhotonView>();
			photonView.viewID = RoomPhotonViewId;
		}
		
		// методы вызываются GameNetwork, когда соответствующий вызов делается из любого игрока, включая локального
		#region Room

		// в первый раз, когда компонент запускается
		public void RoomJoined()
		{
			// Lets the Network region callbacks below reach this object; RoomLeft removes it
			// again.
			PhotonUtils.AddPhotonMessageTargets(new[] { gameObject });

			room = PhotonNetwork.room;


			_players.Clear();
			// The local player is added first and the others after it; players who arrive later
			// come through OnPhotonPlayerConnected.
			_players.Add(PhotonNetwork.player, CreatePlayer(PhotonNetwork.player));
			foreach (var p in PhotonNetwork.otherPlayers)
			{
				_players.Add(p, CreatePlayer(p));
			}
			_localPlayer = _players.GetValue(PhotonNetwork.player);

			ClearState();


			// The first room to join becomes instance; a later one only logs a warning and stays
			// unregistered.
			if (_instance != null)
			{
				Debug.LogWarning("Some GameRoom already exists", _instance);
			}
			else
			{
				_instance = this;
			}

			OnRoomJoined();
		}

		protected virtual void OnRoomJoined() {}

		// в последний раз при уничтожении компонента
		public void RoomLeft()
		{
			// Fires before anything is cleared, so handlers can still read the players and the
			// room.
			roomPreLeft.SafeInvoke();

			PhotonUtils.RemovePhotonMessageTargets(new[] { gameObject });

			_players.Clear();
			_localPlayer = null;
			room = null;

			ClearState();

			if (_instance != this)
			{
				Debug.LogWarning("Some GameRoom already exists", _instance);
			}
			else
			{
				_instance = null;
			}

			OnRoomLeft();
		}

		protected virtual void OnRoomLeft() {}

		private void ClearState()
		{
			_gameInitTime = -1;
			_gameFinishTime = -1;
			_isGameStarted = false;

			OnClearState();
		}

		protected virtual void OnClearState() {}

		public void KickPlayer(RoomPlayer player)
		{
			if (isMaster)
				PhotonNetwork.CloseConnection(player.photonPlayer);
		}

		public RoomPlayer GetPlayer(PhotonPlayer photonPlayer)
		{
			return _players.GetValue(photonPlayer);
		}

		public Hashtable GetDefaultRoomProperties()
		{
			var hashtable = new Hashtable();
			OnGetDefaultRoomProperties(hashtable);
			// "RID" is written after the subclass hook, so it replaces any "RID" the subclass set.
			hashtable.AddOrSet("RID", gameObject.GetAsset<GameRoomInfo>().roomTypeId);
			return hashtable;
		}

		protected virtual void OnGetDefaultRoomProperties(Hashtable hashtable)
		{}

		public void StartGame()
		{
			// Only the master may start. Setting room.open to false stops new joins before the
			// subclass starts the match.
			if (!_localPlayer.isMaster)
			{
				Debug.LogWarning("Local player is not master");
				return;
			}
			if (isGameStarted)
			{
				Debug.LogWarning("Game already started");
				return;
			}
			room.open = false;
			OnStartGame();
		}

		protected void OnGameStarted()
		{
			// Subclasses call this once the match has begun; ClearState is the only place that
			// sets the flag back.
			_isGameStarted = true;

			gameStarted.SafeInvoke();
		}

		protected void OnGameInited(double time)
		{
			_gameInitTime = time;

			gameInited.SafeInvoke();
		}

		protected void OnGameFinished(double time)
		{
			_gameFinishTime = time;

			gameFinished.SafeInvoke();
		}

		public void FinishGame()
		{
			if (isGameFinished)
			{
				Debug.LogWarning("Game already finished");
				return;
			}
			OnFinishGame();
		}
		#endregion

		#region Network

		protected virtual void OnMasterClientSwitched()
		{
			roomMasterChanged.SafeInvoke();
		}

		protected virtual void OnPhotonCustomRoomPropertiesChanged()
		{
			roomPropertiesChanged.SafeInvoke();
		}

		protected virtual void OnPhotonPlayerPropertiesChanged()
		{
			playerPropertiesChanged.SafeInvoke();
		}

		/// <summary>
		/// Adds the newcomer even when the room is closed. Dictionary.Add throws if the same
		/// PhotonPlayer is already present.
		/// </summary>
		protected virtual void OnPhotonPlayerConnected(PhotonPlayer photonPlayer)
		{
			Debug.Log("OnPhotonPlayerConnected " + photonPlayer.name);

			if (!room.open)
			{
				Debug.LogError("Player connected when room closed");
			}

			var player = CreatePlayer(photonPlayer);
			_players.Add(photonPlayer, player);

			roomPlayerConnected.SafeInvoke(player);
		}

		protected virtual RoomPlayer CreatePlayer(PhotonPlayer photonPlayer)
		{
			return new RoomPlayer(photonPlayer);
		}

		protected virtual void OnPhotonPlayerDisconnected(PhotonPlayer photonPlayer)
		{
			Debug.Log("OnPhotonPlayerDisconnected " + photonPlayer.name);

			// An unknown player is logged and ignored. Otherwise the RoomPlayer is told first,
			// then removed from the map, then announced.
			var roomPlayer = _players.GetValue(photonPlayer);
			if (roomPlayer == null)
			{
				Debug.LogError("Unknown player disconnected");
				return;
			}
			
			roomPlayer.OnDisconnect();
			_players.Remove(photonPlayer);

			roomPlayerDisconnected.SafeInvoke(roomPlayer);
		}

		#endregion
	}
}
