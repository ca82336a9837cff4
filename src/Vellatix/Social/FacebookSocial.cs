/*
 * Base for Facebook backends. It finishes initialisation immediately, keeps the player's name and
 * id for subclasses to fill, and requests avatars as 128 by 128 Graph pictures for any social id.
 */
using System;
using System.Collections.Generic;
using Vellatix;
using Prime31;
using UnityEngine;

namespace Vellatix.Social
{
    public abstract class FacebookSocial : SocialBase, ISocial2
    {
        protected static readonly string GraphURI = GameSettings.Get("graphUri", "https://graph.facebook.com");
        protected const string PathMe = "v2.2/me";
        protected const string PathFriends = "v2.2/me/friends";
        protected const string PathAvatar = "v2.2/{0}/picture?width=128&height=128";
        protected const string ApplicationId = "";

        protected string _playerName;
        protected string _playerId;

        protected override void StartInitialization()
        {
            OnInitialized();
        }

        public override string playerName
        {
            get
            {
                // Runs SocialBase's CheckLogin before handing out the cached name.
                CheckLogin();
                return _playerName;
            }
        }

        public override string playerId
        {
            get
            {
                // An empty id is reported as null, so callers only need a null test.
                if (string.IsNullOrEmpty(_playerId))
                    return null;

                return _playerId;
            }
        }

        public virtual void ShowShareDialog(Dictionary<string, string> args)
        {
        }

        public override void GetAvatar(string socialId, Action<Texture2D> completed)
        {
            var web = new Web(GraphURI, string.Format(PathAvatar, socialId));
            web.GetTexture(completed);
        }
    }
}
