/*
 * Android Facebook backend built on the Prime31 FacebookAndroid plugin. Initialisation checks the
 * stored session on the server; when it is valid, it restores the saved id and name and fetches
 * the profile with GetMe, and otherwise it ends initialisation logged out. Login opens a
 * read-permission session if none is valid (a valid one counts as opened at once), and the
 * session-opened event calls GetMe, which stores the profile, saves it and raises initialised and
 * logged-in. LoginWrite also requests publish permissions once the session opens. Avatar and
 * friends come through CachedResource loaders that Logout clears along with the id and name.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Vellatix;
using Prime31;
using UnityEngine;

namespace Vellatix.Social
{
    public class FacebookSocialMobile : FacebookSocial
    {
        /// <summary>
        /// These permissions are requested by ReauthorizeForPublish.
        /// </summary>
        private string[] publishPermissions = new string[] { "publish_stream" };

        /// <summary>
        /// Set by LoginWrite and used once in OnSessionOpenedEvent; Login resets it, so a plain
        /// login never asks for publish rights.
        /// </summary>
        private bool _needReauthorize;
        private bool _reauthorizedOk;

        /// <summary>
        /// Starts as an empty delegate so GetMe can invoke it without a null check; it fires after
        /// every successful profile fetch.
        /// </summary>
        public static System.Action onMeRecieved = () => { };

        private CachedResource<Texture2D> _avatar;
        private CachedResource<Hash[]> _friends;

        public override bool isLoggedIn
        {
            // Reflects the plugin's session, not _playerId, so this can be true before GetMe has
            // filled the id.
            get { return FacebookAndroid.isSessionValid(); }
        }

        protected override void StartInitialization()
        {
            FacebookAndroid.init(true);

            _avatar = new CachedResource<Texture2D>((completed) =>
            {
                // Reads _playerId when the load starts, which is why GetAvatar waits for a known
                // id first.
                Facebook.instance.fetchProfileImageForUserId(_playerId, (Texture2D tex) => completed(tex));
            });
            _friends = new CachedResource<Hash[]>((completed) =>
            {
                var args = new Dictionary<string, string>();
                FacebookGet(PathFriends, args, (web) =>
                {
                    if (web.hasError)
                    {
                        Debug.LogError("Can't get friends");
                        // A failed request yields an empty array, not null, so CachedResource
                        // keeps it and does not ask again until Clear.
                        completed(new Hash[0]);
                    }
                    else
                        completed(web.hash.GetEnumerable<Hash>("data").ToArray());
                });
            });

			Facebook.instance.checkSessionValidityOnServer((isSessionValid) =>
			{
				if (isSessionValid)
				{
	            	// Restoring saved data first makes the name and id usable before GetMe returns
	            	// and refreshes them.
	            	LoadData();
					GetMe();
				}
				else
				{
					OnInitialized();
				}
			});
        }

        protected override void OnLoadData(Node node)
        {
            _playerId = node["id"].text;
            _playerName = node["name"].text;
        }

        protected override void OnSaveData(Node node)
        {
            node["id"].text = _playerId;
            node["name"].text = _playerName;
        }

        /// <summary>
        /// Plugin events are subscribed only while the component is enabled and removed
        /// symmetrically in OnDisable.
        /// </summary>
        void OnEnable()
        {
            FacebookManager.preLoginSucceededEvent += this.OnPreLoginSucceededEvent;
            FacebookManager.sessionOpenedEvent += this.OnSessionOpenedEvent;
            FacebookManager.loginFailedEvent += this.OnLoginFailedEvent;
            FacebookManager.reauthorizationSucceededEvent += this.OnReauthorizationSucceededEvent;
            FacebookManager.reauthorizationFailedEvent += this.OnReauthorizationFailedEvent;
        }

        void OnDisable()
        {
            FacebookManager.preLoginSucceededEvent -= this.OnPreLoginSucceededEvent;
            FacebookManager.sessionOpenedEvent -= this.OnSessionOpenedEvent;
            FacebookManager.loginFailedEvent -= this.OnLoginFailedEvent;
            FacebookManager.reauthorizationSucceededEvent -= this.OnReauthorizationSucceededEvent;
            FacebookManager.reauthorizationFailedEvent -= this.OnReauthorizationFailedEvent;
        }

        private void OnPreLoginSucceededEvent()
        {
        }

        private void OnSessionOpenedEvent()
        {
            Debug.Log("FB SESSION OPENED");
            // The profile is fetched again every time a session opens.
            GetMe();

            if (_needReauthorize)
            {
                _needReauthorize = false;
                ReauthorizeForPublish();
            }
            else
            {
                _reauthorizedOk = true;
            }
        }

        private void OnLoginFailedEvent(P31Error error)
        {
            Debug.LogError("FB LOGIN FAILED");
            Debug.LogError(error.message);

            OnLoginFailed();
			// Also marks initialisation done, so anything waiting on isInitialized stops waiting
			// even though no session opened.
			OnInitialized();
        }

        private void OnReauthorizationSucceededEvent()
        {
            Debug.Log("FB REAUTHORIZED");
            _reauthorizedOk = true;
        }

        private void OnReauthorizationFailedEvent(P31Error error)
        {
            Debug.LogError("FB REAUTHORIZE FAILED");
            Debug.LogError(error.message);
        }

        public override void Login()
        {
            // Set before control passes to the Facebook login screen, as ShowDialog does before
            // its dialogs.
            AdsHelper.skipAds = true;
            _needReauthorize = false;
            OnStartLogin();
            LoginFB();
        }

        public override void Logout()
        {
            FacebookAndroid.logout();

            _playerId = null;
            _playerName = null;
            // Clearing the caches keeps the next account from receiving this one's avatar or
            // friends; SaveData then stores the emptied id and name.
            _avatar.Clear();
            _friends.Clear();
            _reauthorizedOk = false;

            SaveData();
            OnLoggedOut();
        }

        public override void GetAvatar(Action<Texture2D> completed)
        {
            // If the id is not known yet, a coroutine polls each frame until GetMe sets it, then
            // loads through the cache.
            CheckLogin();
            if (string.IsNullOrEmpty(playerId))
                StartCoroutine(LoadAvatar(completed));
            else
                _avatar.Get(completed);
        }

        private IEnumerator LoadAvatar(Action<Texture2D> completed)
        {
            while (string.IsNullOrEmpty(playerId))
                yield return null;

            _avatar.Get(completed);
        }

        public override void GetFriends(Action<string[]> completed)
        {
            CheckLogin();
            _friends.Get((hashs) =>
            {
                // Friends without an "id" map to an empty string.
                completed.SafeInvoke(hashs.Select((h) => h.GetString("id", string.Empty)).ToArray());
            });
        }

        public override void ReportScore(int score, Action<bool> callback)
        {
            var args = new Dictionary<string, string>() { { "score", score.ToString() } };
            // Posts to "<playerId>/scores"; the callback, if any, runs only when the response has
            // no error.
            FacebookPost(_playerId + "/scores", args, (web) =>
            {
                if(web.error == null)
                    callback.SafeInvoke(true);
            });
        }

        public override void InviteFriends()
        {
            var args = new Dictionary<string, string>()
            {
                { "method", "apprequests" },
                { "title", "ui_invite_friends_title".Localize() },
                { "message", "ui_invite_friends_message".Localize() }
            };
            ShowDialog("apprequests", args);
        }

        public override void AddFriend(string otherPlayerId)
        {
            var args = new Dictionary<string, string>()
            {
                { "method", "friends" },
                { "id", otherPlayerId }
            };
            ShowDialog("friends", args);
        }

        public override void ShowShareDialog(Dictionary<string, string> args)
        {
            ShowDialog("feed", args);
        }

        public void ShowDialog(string dialogType, Dictionary<string, string> options)
        {
            // Sets skipAds before the plugin dialog opens.
            AdsHelper.skipAds = true;
            FacebookAndroid.showDialog(dialogType, options);
        }

        public void LoginWrite()
        {
            _needReauthorize = true;
            LoginFB();
        }

        public void GetFriendHash(string id, Action<Hash> callback)
        {
            _friends.Get((hashs) =>
            {
                // Passes the first friend with a matching id, or FirstOrDefault's default when
                // none matches.
                callback.SafeInvoke(hashs.FirstOrDefault((h) => h.GetString("id", string.Empty) == id));
            });
        }

        /// <summary>
        /// Adds the current access token, then the caller's args, which overwrite any key of the
        /// same name. Unlike FacebookPost it sets skipOnError to false, and its callers check the
        /// error themselves.
        /// </summary>
        private void FacebookGet(string path, IDictionary<string, string> args, Action<Web> callback)
        {
            var web = new Web();
            web.server = GraphURI;
            web.path = path;
            web.args["access_token"] = FacebookAndroid.getAccessToken();
            web.skipOnError = false;

            if (args != null)
            {
                foreach (var pair in args)
                    web.args[pair.Key] = pair.Value;
            }

            web.Get(callback);
        }

        private void FacebookPost(string path, IDictionary<string, string> args, Action<Web> callback)
        {
            var web = new Web();
            web.server = GraphURI;
            web.path = path;
            web.args["access_token"] = FacebookAndroid.getAccessToken();

            if (args != null)
            {
                foreach (var pair in args)
                    web.args[pair.Key] = pair.Value;
            }

            web.Post(callback);
        }

        private void LoginFB()
        {
            Debug.Log("LOGIN FIRED");

            // A valid existing session starts no new login and counts as opened at once;
            // otherwise a login with an empty read-permission list is opened.
            _reauthorizedOk = false;
            if(!FacebookAndroid.isSessionValid())
                FacebookAndroid.loginWithReadPermissions(new string[0]);
            else
                OnSessionOpenedEvent();
        }

        private void GetMe()
        {
            FacebookGet(PathMe, null, (web) =>
            {
                // On failure the id and name become empty, so playerId reports null;
                // initialisation is marked done before the failure is raised.
                if (!string.IsNullOrEmpty(web.error))
                {
                    _playerId = string.Empty;
                    _playerName = string.Empty;
					OnInitialized();
                    OnLoginFailed();
                }
                else
                {
                    _playerId = web.hash.GetString("id", string.Empty);
                    _playerName = web.hash.GetString("name", string.Empty);

                    // On success the profile is saved first, then initialised, logged-in and
                    // onMeRecieved fire in that order.
                    SaveData();
					OnInitialized();
                    OnLoggedIn();
					onMeRecieved();
                }
            });
        }

        private void ReauthorizeForPublish()
        {
            FacebookAndroid.loginWithPublishPermissions(publishPermissions);
        }
    }
}
