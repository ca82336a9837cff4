/*
 * Test behaviour that creates a Photon Chat client on Awake and uses immediate-mode GUI to show
 * its state and a Connect button; Update services the client. Every listener callback is empty,
 * so nothing reacts to connection changes, messages or subscriptions.
 */
using ExitGames.Client.Photon.Chat;
using UnityEngine;

namespace Vellatix.Photon
{
    public class TestChatMessenger : MonoBehaviour, IChatClientListener
    {
        private ChatClient _chatClient;

        void Awake()
        {
            _chatClient = new ChatClient(this);
        }

        void Update() { _chatClient.Service(); }

        void OnGUI()
        {
            GUILayout.Label("Chat state: " + _chatClient.State);
            // The button is hidden only while the client is connecting to the front end, so it can
            // be pressed in any other state, including when already connected.
            if (_chatClient.State != ChatState.ConnectingToFrontEnd && GUILayout.Button("Connect"))
            {
                _chatClient.Connect("YOUR_CHAT_APP_ID", "1.0", "UserName2", null);

            }
        }

        public void OnDisconnected()
        {
        }

        public void OnConnected()
        {
        }

        public void OnChatStateChange(ChatState state)
        {
        }

        public void OnGetMessages(string channelName, string[] senders, object[] messages)
        {
        }

        public void OnPrivateMessage(string sender, object message, string channelName)
        {
        }

        public void OnSubscribed(string[] channels, bool[] results)
        {
        }

        public void OnUnsubscribed(string[] channels)
        {
        }

        public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
        {
        }
    }
}
