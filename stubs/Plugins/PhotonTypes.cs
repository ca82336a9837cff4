// Stand-in for Photon Unity Networking (PUN 1.x, Exit Games): the data types the game uses
// (ExitGames.Client.Photon.Hashtable, PhotonPlayer, RoomInfo, Room, RoomOptions, FriendInfo,
// PhotonView, PhotonMessageInfo, the state enums) and PhotonHandler, the hidden object that runs
// the client. The client itself is PhotonNetwork.cs, the in-process cloud PhotonCloud.cs.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's property table: a Dictionary whose indexer answers null for a missing key.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public Hashtable(int capacity) : base(capacity) { }
		public Hashtable(IDictionary<object, object> other) : base(other) { }

		public new object this[object key]
		{
			get
			{
				object v;
				return key != null && TryGetValue(key, out v) ? v : null;
			}
			set { base[key] = value; }
		}

		public object Clone()
		{
			return new Hashtable(this);
		}

		public override string ToString()
		{
			var parts = new List<string>();
			foreach (var p in this) parts.Add(p.Key + "=" + p.Value);
			return "{" + string.Join(", ", parts.ToArray()) + "}";
		}

		/// <summary>Copies source (which may be this very table) into this one; null values remove keys. Returns the copy.</summary>
		internal Hashtable MergeFrom(IDictionary<object, object> source)
		{
			var changed = new Hashtable();
			if (source == null) return changed;
			foreach (var p in new List<KeyValuePair<object, object>>(source)) changed[p.Key] = p.Value;
			foreach (var p in changed)
			{
				if (p.Value == null) Remove(p.Key);
				else base[p.Key] = p.Value;
			}
			return changed;
		}
	}
}

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer
}

/// <summary>Detailed client state (PhotonNetwork.connectionStateDetailed).</summary>
public enum PeerState
{
	PeerCreated,
	ConnectingToMasterserver,
	Authenticating,
	ConnectedToMaster,
	JoinedLobby,
	Joining,
	Joined,
	Leaving,
	Disconnecting,
	Disconnected
}

public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication
}

public enum DisconnectCause
{
	ExceptionOnConnect,
	DisconnectByServerTimeout,
	DisconnectByServerLogic,
	DisconnectByClientTimeout
}

public class PhotonPlayer
{
	internal int id;
	internal Room room;
	internal readonly bool local;
	internal SimulatedClient client;
	private string _name;
	private readonly Hashtable _customProperties = new Hashtable();

	internal PhotonPlayer(bool isLocal, int id, string name)
	{
		local = isLocal;
		this.id = id;
		_name = name ?? "";
	}

	/// <summary>Actor number in the current room (-1 before the first room).</summary>
	public int ID
	{
		get { return id; }
	}

	public string name
	{
		get { return _name; }
		set { _name = value ?? ""; }
	}

	public bool isLocal
	{
		get { return local; }
	}

	public bool isMasterClient
	{
		get { return room != null && room.masterClientId == id; }
	}

	/// <summary>The live table: change it through SetCustomProperties so the room is told.</summary>
	public Hashtable customProperties
	{
		get { return _customProperties; }
	}

	/// <summary>
	/// Merges the properties (null values remove keys). In a room every client is told:
	/// OnPhotonPlayerPropertiesChanged(object[] { player, changed }) reaches the local message
	/// targets at once, as it does in PUN for changes made by this client.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		var changed = _customProperties.MergeFrom(propertiesToSet);
		if (room != null && room == PhotonNetwork.room)
			PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { this, changed });
	}

	public override string ToString()
	{
		return "#" + id.ToString("00") + " '" + _name + "'";
	}
}

public class RoomInfo
{
	protected string nameField;
	protected bool openField = true;
	protected bool visibleField = true;
	protected int maxPlayersField;
	protected int playerCountField;
	protected Hashtable customPropertiesField = new Hashtable();

	protected RoomInfo(string name)
	{
		nameField = name;
	}

	internal static RoomInfo Listing(Room room)
	{
		var info = new RoomInfo(room.name)
		{
			openField = room.open,
			visibleField = room.visible,
			maxPlayersField = room.maxPlayers,
			playerCountField = room.playerCount
		};
		var listed = room.propertiesListedInLobby;
		foreach (var p in room.customProperties)
			if (listed == null || Array.IndexOf(listed, p.Key as string) >= 0)
				info.customPropertiesField[p.Key] = p.Value;
		return info;
	}

	/// <summary>True once the room was closed down in the cloud (its last player left).</summary>
	public bool removedFromList { get; internal set; }

	public string name
	{
		get { return nameField; }
	}

	public bool open
	{
		get { return openField; }
	}

	public bool visible
	{
		get { return visibleField; }
	}

	/// <summary>0 means any number.</summary>
	public int maxPlayers
	{
		get { return maxPlayersField; }
	}

	public int playerCount
	{
		get { return playerCountField; }
	}

	public Hashtable customProperties
	{
		get { return customPropertiesField; }
	}

	public override string ToString()
	{
		return "Room: '" + nameField + "' " + (visibleField ? "visible" : "hidden") + "," + (openField ? "open" : "closed")
			+ " " + playerCountField + "/" + maxPlayersField + " players.";
	}
}

/// <summary>A room in the cloud; PhotonNetwork.room is the one the local client is in.</summary>
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal readonly List<PhotonRpcCall> bufferedRpcs = new List<PhotonRpcCall>();
	internal int masterClientId;
	internal int nextActorId = 1;
	internal int nextSceneViewId = 1;

	internal Room(string name, RoomOptions options) : base(name)
	{
		options = options ?? new RoomOptions();
		openField = options.isOpen;
		visibleField = options.isVisible;
		maxPlayersField = options.maxPlayers;
		propertiesListedInLobby = options.customRoomPropertiesForLobby;
		customPropertiesField.MergeFrom(options.customRoomProperties);
	}

	public string[] propertiesListedInLobby { get; internal set; }

	public new bool open
	{
		get { return openField; }
		set
		{
			if (openField == value) return;
			openField = value;
			PhotonCloud.roomListDirty = true;
		}
	}

	public new bool visible
	{
		get { return visibleField; }
		set
		{
			if (visibleField == value) return;
			visibleField = value;
			PhotonCloud.roomListDirty = true;
		}
	}

	public new int maxPlayers
	{
		get { return maxPlayersField; }
		set
		{
			maxPlayersField = value;
			PhotonCloud.roomListDirty = true;
		}
	}

	public new int playerCount
	{
		get { return players.Count; }
	}

	internal bool isFull
	{
		get { return maxPlayersField > 0 && players.Count >= maxPlayersField; }
	}

	internal void CountChanged()
	{
		playerCountField = players.Count;
		PhotonCloud.roomListDirty = true;
	}

	/// <summary>
	/// Merges the properties (null values remove keys); every client in the room gets
	/// OnPhotonCustomRoomPropertiesChanged(changed), the local one at once.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		var changed = customPropertiesField.MergeFrom(propertiesToSet);
		PhotonCloud.roomListDirty = true;
		if (this == PhotonNetwork.room)
			PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", changed);
	}
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public int maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
	public bool cleanupCacheOnLeave = true;
}

public class FriendInfo
{
	public string Name { get; internal set; }
	public bool IsOnline { get; internal set; }
	public string Room { get; internal set; }

	public bool IsInRoom
	{
		get { return IsOnline && !string.IsNullOrEmpty(Room); }
	}

	public override string ToString()
	{
		return Name + "\t is: " + (!IsOnline ? "offline" : IsInRoom ? "playing" : "on master");
	}
}

public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view)
	{
		this.sender = sender;
		this.timestamp = timestamp;
		photonView = view;
	}

	public override string ToString()
	{
		return string.Format("[PhotonMessageInfo: Sender='{0}' Senttime={1}]", sender, timestamp);
	}
}

/// <summary>One RPC as sent: what a simulated client records, and what buffered calls keep.</summary>
public class PhotonRpcCall
{
	public int viewID;
	public string methodName;
	public object[] parameters;
	public PhotonPlayer sender;
	public double timestamp;

	public override string ToString()
	{
		var ps = new List<string>();
		foreach (var p in parameters ?? new object[0]) ps.Add(p == null ? "null" : p.ToString());
		return methodName + "(" + string.Join(", ", ps.ToArray()) + ") on view " + viewID + " from " + sender;
	}
}

public class PhotonView : MonoBehaviour
{
	[SerializeField] private int viewIdField;

	public int viewID
	{
		get { return viewIdField; }
		set { viewIdField = value; }
	}

	/// <summary>Null for a scene (room-owned) view, which the master client controls.</summary>
	public PhotonPlayer owner { get; internal set; }
	public object[] instantiationData { get; internal set; }
	public int group;

	public int ownerId
	{
		get { return owner != null ? owner.ID : 0; }
	}

	public bool isSceneView
	{
		get { return owner == null; }
	}

	public bool isMine
	{
		get { return owner == null ? PhotonNetwork.isMasterClient || !PhotonNetwork.inRoom : owner.isLocal; }
	}

	public override string ToString()
	{
		return string.Format("View ({0}) {1}", viewIdField, this != null ? gameObject.name : "destroyed");
	}
}

/// <summary>Hidden object (kept across scenes) whose Update runs the Photon client's queued work.</summary>
public class PhotonHandler : MonoBehaviour
{
	/// <summary>PUN keeps the connection alive from a thread with this; nothing to keep alive here.</summary>
	public static bool FallbackSendAckThread()
	{
		return true;
	}

	private void Update()
	{
		PhotonNetwork.Dispatch();
	}
}
