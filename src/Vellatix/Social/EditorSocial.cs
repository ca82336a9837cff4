using System;
using UnityEngine;

namespace Vellatix.Social
{
    public class EditorSocial : SocialBase
    {
        private bool _isLoggedIn;
        private string _playerName = string.Empty;

        public override void Login()
        {
            // Random.Range with int bounds returns 1 to 5, so separate logins may produce
            // different names and ids.
            _playerName = Environment.UserName + UnityEngine.Random.Range(1, 6);
            _isLoggedIn = true;
            OnLoggedIn();
        }

        public override void Logout()
        {
            _isLoggedIn = false;
            OnLoggedOut();
        }

        public override void GetAvatar(Action<Texture2D> completed)
        {
            completed(Assets.GetSingleton<DefaultAssets>().Load<Texture2D>("avatar"));
        }

        public override void GetFriends(Action<string[]> completed)
        {
            completed(new string[] { "jdoe", "john smith", "asmith", "fb:jdoe2", "fb:jdoe1", "fb:john1", "fb:john2", "fb:john3", "fb:john4" });
        }

        public override string playerName { get { return _playerName; } }
        /// <summary>
        /// The "fb:" prefix and lowercase name match the shape of the fake friend ids below.
        /// </summary>
        public override string playerId { get { return "fb:" + _playerName.ToLower(); } }
        public override bool isLoggedIn { get { return _isLoggedIn; } }

        /// <summary>
        /// A null callback is allowed; otherwise it is always told the report succeeded.
        /// </summary>
        public override void ReportScore(int score, Action<bool> callback)
        {
            if(callback != null)
                callback(true);
        }
    }
}
