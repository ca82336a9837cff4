/*
 * Wraps a Photon chat client as a singleton that sends and receives typed ChatMessage objects and
 * keeps a friend list. Update calls Service every frame, and the listener callbacks below come
 * from there. Connect, Disconnect and RefreshFriends each hold an AsyncFunc that the matching
 * callback finishes. Friend refreshes also finish through GameNetwork's friendsUpdate event or a
 * timeout coroutine. Received and sent messages are kept by guid, and received ones are cleared on
 * disconnect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon.Chat;

namespace Vellatix.Photon
{
	public class ChatMessenger : MonoBehaviour, IChatClientListener
	{
		public static event Action connectedChat;
		public static event Action disconnectedChat;
		public static event Action getMessages;
		public static event Action friendsUpdate;
		
		/// <summary>
		/// Seconds of real time a friend refresh may take before it is reported as failed.
		/// </summary>
		public float maxTimeForFriendUpdate;

		public string appId;
		public string appVersion;
		
		
		private readonly Dictionary<string, FriendPlayer> _friends
			= new Dictionary<string, FriendPlayer>();

		private readonly Dictionary<string, ChatMessage> _receivedMessages
			= new Dictionary<string, ChatMessage>();
		
		private readonly Dictionary<string, ChatMessage> _sendedMessages
			= new Dictionary<string, ChatMessage>();


		private AsyncFunc<bool> _connectAsync;
		private AsyncFunc<bool> _disconnectAsync;
		private AsyncFunc<bool> _updateFriendsAsynce;

		
		private ExitGames.Client.Photon.Chat.ChatClient _chatClient;


		private static ChatMessenger _instance;
		public static ChatMessenger instance { get { return _instance; } }
		


		private void Awake()
		{
			// A duplicate instance skips setup, so only the registered instance owns a chat
			// client.
			if (!this.CheckGlobalInstance(ref _instance)) return;

			_chatClient = new ExitGames.Client.Photon.Chat.ChatClient(this);
			_connectAsync = new AsyncFunc<bool>();
			_disconnectAsync = new AsyncFunc<bool>();
			_updateFriendsAsynce = new AsyncFunc<bool>();
		}

		private void Update()
		{
			// The chat client processes traffic here, so no connect, message or status callback
			// arrives unless this component is active.
			_chatClient.Service();
		}

		private void OnEnable()
		{
			GameNetwork.friendsUpdate += OnFriendsUpdate;
		}

		private void OnDisable()
		{
			GameNetwork.friendsUpdate -= OnFriendsUpdate;
		}

		public bool SetStatus(int status)
		{
			return _chatClient.SetOnlineStatus(status);
		}

		
		public bool chatConnected { get { return _chatClient.CanChat; } }
		
		/// <summary>
		/// True only when no connect or disconnect is pending and the client cannot already chat.
		/// </summary>
		public bool CanConnect()
		{
			return !_connectAsync.executed
				   && !_disconnectAsync.executed
				   && !chatConnected;
		}

		public bool Connecting()
		{
			return _connectAsync.executed;
		}
		
		public bool Connect(string userId, Action<bool> callback)
		{
			if (_disconnectAsync.executed)
			{
				Debug.LogError("Can't connect: disconnecting");
				return false;
			}
			
			if (_connectAsync.executed)
			{
				Debug.LogError("Already connecting");
				return false;
			}

			if (chatConnected)
			{
				Debug.LogWarning("Already connected");
				return false;
			}

			// The operation is started before calling the client, so an immediate refusal still
			// reaches the callback with false. Connect then still returns true, meaning the
			// request was accepted rather than that the connection succeeded.
			_connectAsync.Start(callback);
			if (!_chatClient.Connect(appId, appVersion, userId, null))
			{
				Debug.LogWarning("Can't connect to chat client");
				_connectAsync.Finish(false);
			}

			return true;
		}

		public bool CanDisconnect()
		{
			return !_connectAsync.executed
				   && !_disconnectAsync.executed
				   && chatConnected;
		}

		public bool Disconnecting()
		{
			return _disconnectAsync.executed;
		}
		
		
		public bool Disconnect(Action<bool> callback)
		{
			if (_connectAsync.executed)
			{
				Debug.LogError("Can't disconnect: connecting");
				return false;
			}
			
			if (_disconnectAsync.executed)
			{
				Debug.LogError("Already disconnecting");
				return false;
			}

			if (!chatConnected)
			{
				Debug.LogWarning("Already disconnected");
				return false;
			}

			_disconnectAsync.Start(callback);
			// The pending disconnect is finished with true in OnDisconnected.
			_chatClient.Disconnect();
			
			return true;
		}

		

		public IEnumerable<FriendPlayer> friends { get { return _friends.Values; } }
		public IEnumerable<ChatMessage> receivedMessages { get { return _receivedMessages.Values; } }
		public IEnumerable<ChatMessage> sendedMessages { get { return _sendedMessages.Values; } }

		/// <summary>
		/// Filtered lazily on each enumeration, so it reflects viewed flags at read time.
		/// </summary>
		public IEnumerable<ChatMessage> newMessages { get { return receivedMessages.Where(m => !m.viewed); } }

		
		
		public FriendPlayer GetPlayer(string user)
		{
			return _friends.GetValue(user);
		}
		
		public bool RefreshFriends(string[] userNames, Action<bool> callback)
		{
			if (!chatConnected)
			{
				Debug.LogError("Photon chat not connected");
				return false;
			}

			if (!GameNetwork.instance.photonConnected)
			{
				Debug.LogError("Photon network not connected");
				return false;
			}
			
			if (!GameNetwork.instance.inLobby && !GameNetwork.instance.inRoom)
			{
				Debug.LogError("Photon can refresh friends only in lobby or room");
				return false;
			}

			if (_updateFriendsAsynce.executed)
			{
				Debug.LogError("Already updating friends");
				return false;
			}

			if (userNames.IsNullOrEmpty())
			{
				Debug.LogWarning("Can't add empty list of friends");
				return false;
			}
			
			if (!PhotonNetwork.FindFriends(userNames))
			{
				Debug.LogError("Can't PhotonNetwork.FindFriends");
				return false;
			}

			if (!_chatClient.AddFriends(userNames))
			{
				Debug.LogError("Can't _chatClient.AddFriends");
				return false;
			}
			
			// Started only after both requests succeed, so an early false return leaves nothing
			// pending.
			_updateFriendsAsynce.Start(callback);

			this.RestartCoroutine(C_CheckFriendsUpdate);

			return true;
		}

		private IEnumerator C_CheckFriendsUpdate()
		{
			// If OnFriendsUpdate arrives first, it stops this coroutine. Otherwise, after the wait
			// the pending refresh is finished with false.
			var maxTime = Time.realtimeSinceStartup + maxTimeForFriendUpdate;
			while (Time.realtimeSinceStartup < maxTime) yield return 0;

			if (_updateFriendsAsynce.executed)
			{
				Debug.LogError("Updating friends failed");
				_updateFriendsAsynce.Finish(false);
			}
		}
		
		
		
		protected virtual FriendPlayer CreateFriendPlayer(FriendInfo info)
		{
			return new FriendPlayer(info);
		}

		private void OnFriendsUpdate()
		{
			this.StopCoroutine(C_CheckFriendsUpdate);
			
			_friends.Clear();
			
			// The list is rebuilt entirely from PhotonNetwork.Friends and keyed by userId.
			// Dictionary.Add throws if two entries share a userId.
			foreach (var friend in PhotonNetwork.Friends)
			{
				var friendPlayer = CreateFriendPlayer(friend);
				_friends.Add(friendPlayer.userId, friendPlayer);
			}

			// Listeners are notified before the pending callback runs, so both see the new list.
			// This also runs for updates no refresh requested.
			friendsUpdate.SafeInvoke();

			if (_updateFriendsAsynce.executed)
			{
				_updateFriendsAsynce.Finish(true);
			}
		}

		
		
		
		public void OnDisconnected()
		{
			Debug.Log("Chat OnDisconnected");

			// An intentional disconnect reports success, while a connect still pending reports
			// failure.
			if (_disconnectAsync.executed)
			{
				_disconnectAsync.Finish(true);
			}

			if (_connectAsync.executed)
			{
				_connectAsync.Finish(false);
			}

			// Only received messages are dropped; sent messages remain available through
			// GetSendedMessage.
			_receivedMessages.Clear();

			disconnectedChat.SafeInvoke();
		}

		public void OnConnected()
		{
			Debug.Log("Chat OnConnected");

			if (_connectAsync.executed)
			{
				_connectAsync.Finish(true);
			}
			
			connectedChat.SafeInvoke();
		}

		public void OnChatStateChange(ExitGames.Client.Photon.Chat.ChatState state)
		{
			Debug.Log("Chat state changed: " + state);
		}

		public void OnGetMessages(string channelName, string[] senders, object[] messages)
		{
			var hasNewMessages = false;
			// messages is read at the same index as senders, so the two arrays are expected to
			// have equal length.
			for (var i = 0; i < senders.Length; i++)
			{
				var message = CreateReceivedChatMessage(senders[i], messages[i], channelName);

				// Messages from local user and of unknown type should skipped
				if (message == null || message.isFromLocal) continue;

				// Dictionary.Add throws if a guid is received twice.
				_receivedMessages.Add(message.guid, message);
				OnReceiveMessage(message);

				hasNewMessages = true;
			}

			if (hasNewMessages)
			{
				// Listeners are raised once per batch, and only if at least one message was kept.
				getMessages.SafeInvoke();
			}
		}

		public void OnPrivateMessage(string sender, object message, string channelName)
		{
			var chatMessage = CreateReceivedChatMessage(sender, message, channelName);

			// Messages from local user and of unknown type should skipped
			if (chatMessage == null || chatMessage.isFromLocal) return;
			
			_receivedMessages.Add(chatMessage.guid, chatMessage);
			OnReceiveMessage(chatMessage);
			
			getMessages.SafeInvoke();
		}

		public void OnSubscribed(string[] channels, bool[] results)
		{
			Debug.Log("Subscribed: " + PrintUtils.PrintAll(ArrayUtils.Range(channels.Length), i => channels[i] + ": " + results[i]));
		}

		public void OnUnsubscribed(string[] channels)
		{
			Debug.Log("Unsubscribed: " + PrintUtils.PrintAll(channels));
		}

		public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
		{
			Debug.Log("Chat OnStatusUpdate: " + user + " = " + status);

			var friend = GetPlayer(user);
			if (friend != null)
			{
				friend.status = status;
			}
		}



		public ChatMessage GetSendedMessage(string guid)
		{
			return _sendedMessages.GetValue(guid);
		}

		public ChatMessage GetReceivedMessage(string guid)
		{
			return _receivedMessages.GetValue(guid);
		}

		public bool SendChatMessage(ChatMessage chatMessage)
		{
			// The message is recorded only if the client accepted it for sending.
			if (_chatClient.SendPrivateMessage(chatMessage.receiver, chatMessage.GetJson()))
			{
				_sendedMessages.Add(chatMessage.guid, chatMessage);
				return true;
			}

			return false;
		}

		protected virtual ChatMessage CreateReceivedChatMessage(string sender, object message, string channelName)
		{
			// The payload is parsed from its string form, and its "type" field chooses the class.
			var messageHash = Hash.FromString(message.ToString());
			var chatMessageType = messageHash.GetString("type", string.Empty);
			// Type.GetType with a name that is not assembly-qualified searches only the calling
			// assembly and mscorlib, so message classes defined elsewhere resolve to null here.
			var messageType = Type.GetType(chatMessageType);
			if (messageType == null)
			{
				Debug.LogError("Unknown chat message type " + chatMessageType);
				return null;
			}
			// A known type that is not a ChatMessage throws instead of being skipped like an
			// unknown one.
			if (!typeof(ChatMessage).IsAssignableFrom(messageType))
			{
				throw new InvalidCastException("Type " + chatMessageType + " is not a " + typeof(ChatMessage).FullName);
			}
			// Activator.CreateInstance requires a public parameterless constructor on the message
			// class.
			var chatMessage = (ChatMessage)Activator.CreateInstance(messageType);
			chatMessage.Decode(messageHash);
			
			return chatMessage;
		}

		protected virtual void OnReceiveMessage(ChatMessage chatMessage)
		{
		}
	}
}
