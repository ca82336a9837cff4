// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat, Exit Games): ChatClient and its
// listener over the in-process PhotonCloud. Callbacks are queued and delivered by Service(), as the
// real client does; private messages reach the receiver and echo to the sender; friends' status
// changes arrive through OnStatusUpdate. Simulated chat users (PhotonCloud.ChatUser) record what
// reaches them.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.Chat;

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState
	{
		Uninitialized,
		ConnectingToNameServer,
		ConnectedToNameServer,
		Authenticating,
		Authenticated,
		DisconnectingFromNameServer,
		ConnectingToFrontEnd,
		ConnectedToFrontEnd,
		DisconnectingFromFrontEnd,
		QueuedComingFromFrontEnd,
		Disconnecting,
		Disconnected
	}

	/// <summary>Status values friends see (custom values above these are allowed).</summary>
	public static class ChatUserStatus
	{
		public const int Offline = 0;
		public const int Invisible = 1;
		public const int Online = 2;
		public const int Away = 3;
		public const int DND = 4;
		public const int LFG = 5;
		public const int Playing = 6;
	}

	public class AuthenticationValues
	{
		public string UserId { get; set; }
	}

	public interface IChatClientListener
	{
		void OnDisconnected();
		void OnConnected();
		void OnChatStateChange(ChatState state);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnPrivateMessage(string sender, object message, string channelName);
		void OnSubscribed(string[] channels, bool[] results);
		void OnUnsubscribed(string[] channels);
		void OnStatusUpdate(string user, int status, bool gotMessage, object message);
	}

	public class ChatClient
	{
		private readonly IChatClientListener _listener;
		private readonly ClientEndpoint _endpoint;
		private List<Action> _pending = new List<Action>();
		private int _epoch;
		private bool _inService;

		public ChatClient(IChatClientListener listener)
		{
			_listener = listener;
			_endpoint = new ClientEndpoint(this);
			State = ChatState.Uninitialized;
		}

		public ChatState State { get; private set; }
		public string UserId { get; private set; }
		public string AppId { get; private set; }
		public string AppVersion { get; private set; }

		public bool CanChat
		{
			get { return State == ChatState.ConnectedToFrontEnd; }
		}

		/// <summary>Connects over the next two Service calls (OnChatStateChange..., OnConnected); friends see the user Online.</summary>
		public bool Connect(string appId, string appVersion, string userId, AuthenticationValues authValues)
		{
			if (State != ChatState.Uninitialized && State != ChatState.Disconnected)
			{
				UnityEngine.Debug.LogWarning("ChatClient.Connect: already connected or connecting (" + State + ")");
				return false;
			}
			AppId = appId;
			AppVersion = appVersion;
			UserId = authValues != null && !string.IsNullOrEmpty(authValues.UserId) ? authValues.UserId
				: !string.IsNullOrEmpty(userId) ? userId : Guid.NewGuid().ToString();
			var epoch = ++_epoch;
			ChangeState(ChatState.ConnectingToNameServer);
			Later(() =>
			{
				if (epoch != _epoch) return;
				if (!PhotonCloud.reachable)
				{
					ChangeState(ChatState.Disconnected);
					_listener.OnDisconnected();
					return;
				}
				ChangeState(ChatState.ConnectingToFrontEnd);
				Later(() =>
				{
					if (epoch != _epoch) return;
					_endpoint.userId = UserId;
					ChangeState(ChatState.ConnectedToFrontEnd);
					PhotonCloud.ChatConnect(_endpoint);
					_listener.OnConnected();
				});
			});
			return true;
		}

		/// <summary>Next Service: OnChatStateChange(Disconnected), OnDisconnected; friends see the user Offline.</summary>
		public void Disconnect()
		{
			if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting) return;
			var epoch = ++_epoch;
			State = ChatState.Disconnecting;
			Later(() =>
			{
				if (epoch != _epoch) return;
				GoOffline();
			});
		}

		private void GoOffline()
		{
			PhotonCloud.ChatDisconnect(_endpoint);
			ChangeState(ChatState.Disconnected);
			_listener.OnDisconnected();
		}

		/// <summary>Delivers the callbacks queued before this call.</summary>
		public void Service()
		{
			if (_pending.Count == 0) return;
			var now = _pending;
			_pending = new List<Action>();
			_inService = true;
			try
			{
				foreach (var a in now) a();
			}
			finally
			{
				_inService = false;
			}
		}

		public bool SetOnlineStatus(int status)
		{
			if (!CanChat) return false;
			PhotonCloud.ChatSetStatus(_endpoint, status, null, false);
			return true;
		}

		public bool SetOnlineStatus(int status, object message, bool skipMessage = false)
		{
			if (!CanChat) return false;
			PhotonCloud.ChatSetStatus(_endpoint, status, message, !skipMessage);
			return true;
		}

		public bool AddFriends(string[] friends)
		{
			if (!CanChat || friends == null || friends.Length == 0) return false;
			PhotonCloud.ChatAddFriends(_endpoint, friends);
			return true;
		}

		public bool RemoveFriends(string[] friends)
		{
			if (!CanChat || friends == null || friends.Length == 0) return false;
			PhotonCloud.ChatRemoveFriends(_endpoint, friends);
			return true;
		}

		public bool SendPrivateMessage(string target, object message)
		{
			if (!CanChat || string.IsNullOrEmpty(target) || message == null) return false;
			PhotonCloud.ChatPrivateMessage(_endpoint, target, message);
			return true;
		}

		private void ChangeState(ChatState state)
		{
			State = state;
			// Inside Service the listener hears it at once (before what follows); outside, at the next Service.
			if (_inService) _listener.OnChatStateChange(state);
			else Later(() => _listener.OnChatStateChange(state));
		}

		private void Later(Action action)
		{
			_pending.Add(action);
		}

		/// <summary>This client's presence in the cloud: what reaches it is queued for Service.</summary>
		private class ClientEndpoint : ChatEndpoint
		{
			private readonly ChatClient _client;

			public ClientEndpoint(ChatClient client)
			{
				_client = client;
			}

			internal override void OnPrivateMessage(string sender, object message, string channelName)
			{
				_client.Later(() => _client._listener.OnPrivateMessage(sender, message, channelName));
			}

			internal override void OnStatusUpdate(string user, int status, bool gotMessage, object message)
			{
				_client.Later(() => _client._listener.OnStatusUpdate(user, status, gotMessage, message));
			}

			internal override void Kicked()
			{
				var epoch = ++_client._epoch;
				_client.Later(() =>
				{
					if (epoch != _client._epoch) return;
					_client.ChangeState(ChatState.Disconnected);
					_client._listener.OnDisconnected();
				});
			}
		}
	}
}

/// <summary>A chat user's presence in PhotonCloud: its id, status and friends, and where messages for it go.</summary>
public abstract class ChatEndpoint
{
	internal string userId;
	internal int status = ChatUserStatus.Offline;
	internal object statusMessage;
	internal bool hasStatusMessage;
	internal readonly HashSet<string> friends = new HashSet<string>();

	internal abstract void OnPrivateMessage(string sender, object message, string channelName);
	internal abstract void OnStatusUpdate(string user, int status, bool gotMessage, object message);

	/// <summary>The same user id connected elsewhere.</summary>
	internal virtual void Kicked() { }
}

/// <summary>A private message as a simulated chat user received it.</summary>
public class ChatPrivateMessage
{
	public string sender;
	public object message;
	public string channelName;

	public override string ToString()
	{
		return sender + " (" + channelName + "): " + message;
	}
}

/// <summary>A friend's status change as a simulated chat user received it.</summary>
public class ChatStatusUpdate
{
	public string user;
	public int status;
	public bool gotMessage;
	public object message;
}

/// <summary>Another chat user in the cloud (PhotonCloud.ChatUser): it acts at once and records what reaches it.</summary>
public class SimulatedChatUser : ChatEndpoint
{
	public readonly List<ChatPrivateMessage> receivedMessages = new List<ChatPrivateMessage>();
	public readonly List<ChatStatusUpdate> statusUpdates = new List<ChatStatusUpdate>();

	internal SimulatedChatUser(string name)
	{
		userId = name;
	}

	public string name
	{
		get { return userId; }
	}

	public bool online
	{
		get
		{
			ChatEndpoint e;
			return PhotonCloud.chatOnline.TryGetValue(userId, out e) && e == this;
		}
	}

	public int currentStatus
	{
		get { return online ? status : ChatUserStatus.Offline; }
	}

	/// <summary>Connects with a status (and message); friends who added this user get OnStatusUpdate. Also online to FindFriends.</summary>
	public SimulatedChatUser GoOnline(int withStatus = ChatUserStatus.Online, object message = null)
	{
		if (!online) PhotonCloud.ChatConnect(this);
		if (withStatus != ChatUserStatus.Online || message != null)
			PhotonCloud.ChatSetStatus(this, withStatus, message, message != null);
		return this;
	}

	public void SetStatus(int newStatus, object message = null)
	{
		if (online) PhotonCloud.ChatSetStatus(this, newStatus, message, message != null);
	}

	public void GoOffline()
	{
		PhotonCloud.ChatDisconnect(this);
	}

	public void AddFriends(params string[] names)
	{
		if (online) PhotonCloud.ChatAddFriends(this, names);
	}

	/// <summary>Sends a private message (it reaches the target's ChatClient on its next Service). False when offline.</summary>
	public bool SendPrivateMessage(string target, object message)
	{
		if (!online || string.IsNullOrEmpty(target)) return false;
		PhotonCloud.ChatPrivateMessage(this, target, message);
		return true;
	}

	internal override void OnPrivateMessage(string sender, object message, string channelName)
	{
		receivedMessages.Add(new ChatPrivateMessage { sender = sender, message = message, channelName = channelName });
	}

	internal override void OnStatusUpdate(string user, int status, bool gotMessage, object message)
	{
		statusUpdates.Add(new ChatStatusUpdate { user = user, status = status, gotMessage = gotMessage, message = message });
	}
}
