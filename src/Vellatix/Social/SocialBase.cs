/*
 * Shared base for social platform components. Awake finds the platform's info asset on the game
 * object, Start calls StartInitialization, and subclasses report progress through the protected
 * On* methods. These methods set the login state and raise both the instance events and the static
 * Platform* events, which carry the platform info. Saved state lives in a per-platform node of the
 * social data, named after the platform info. The public operations are defaults that check login
 * and answer with null, an empty array or true; subclasses override the ones they support.
 */
using System;
using Vellatix;
using UnityEngine;

namespace Vellatix.Social
{
    public abstract class SocialBase : MonoBehaviour, ISocial, ISocial2
    {
        /// <summary>
        /// Every platform shares these static events, so listeners compare the SocialPlatformInfo
        /// argument to react only to their own platform.
        /// </summary>
        public static event Action<SocialPlatformInfo> PlatformStartLogin;
        public static event Action<SocialPlatformInfo> PlatformLoggedIn;
        public static event Action<SocialPlatformInfo> PlatformLoggedOut;
        public static event Action<SocialPlatformInfo> PlatformLoginFailed;
        public static event Action<SocialPlatformInfo> PlatformInitialized;
        public event Action LoggedIn;
        public event Action LoggedOut;
        public event Action LoginFailed;
        public event Action Initialized;
        [SerializeField]
        private string _mainLeaderboardId;

        private SocialPlatformInfo _platformInfo;
        private bool _isInitialized;
        /// <summary>
        /// Login state behind the default isLoggedIn; a subclass may override isLoggedIn to ask its
        /// service instead.
        /// </summary>
        private bool _loggedIn;


        public SocialPlatformInfo platformInfo
        { 
            get { return _platformInfo; }
        }

        public bool isInitialized
        {
            get { return _isInitialized; }
        }

        public virtual bool isLoggedIn
        {
            get { return _loggedIn; }
        }

        public virtual string playerName
        {
            get { throw new NotSupportedException(); }
        }

        public virtual string playerId
        {
            get { throw new NotSupportedException(); }
        }

        protected SocialBase()
        {
        }

        private void Awake()
        {
            // Runs before Start, so platformInfo is ready when StartInitialization loads saved
            // data under its name.
            _platformInfo = AssetResourceUtils.GetAsset<SocialPlatformInfo>(gameObject);
        }

        private void Start()
        {
            StartInitialization();
        }

        protected virtual void StartInitialization()
        {
            OnInitialized();
        }


        protected void CheckLogin()
        {
            // Throws UnityException when not signed in, so public calls that use it belong only
            // after an isLoggedIn check.
            if (!isLoggedIn)
            {
                throw new UnityException("User is not logged in");
            }
        }

        protected virtual void OnInitialized()
        {
            // Initialized is raised at most once per component; later calls, such as one per
            // authentication result, return here.
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            Debug.Log(_platformInfo + " initialized");
            if (Initialized != null) Initialized();
            PlatformInitialized.SafeInvoke(platformInfo);
        }

        protected virtual void OnStartLogin()
        {
            PlatformStartLogin.SafeInvoke(platformInfo);
        }

        protected virtual void OnLoggedIn()
        {
            _loggedIn = true;
            if (LoggedIn != null) LoggedIn();
            PlatformLoggedIn.SafeInvoke(platformInfo);
        }

        protected virtual void OnLoggedOut()
        {
            _loggedIn = false;
            if (LoggedOut != null) LoggedOut();
            PlatformLoggedOut.SafeInvoke(platformInfo);
        }

        protected void OnLoginFailed()
        {
            _loggedIn = false;
            if (LoginFailed != null) LoginFailed();
            PlatformLoginFailed.SafeInvoke(platformInfo);
        }

        protected void SaveData()
        {
            // The platform's node is emptied before OnSaveData writes to it, so keys a subclass
            // stops writing do not stay behind; then the whole social data is persisted.
            var root = RegistryGame.LoadSocialData();
            var node = root[platformInfo.name];
            node.RemoveAll();
            OnSaveData(node);
            RegistryGame.SaveSocialData();
        }

        protected virtual void OnSaveData(Node data)
        {

        }

        protected void LoadData()
        {
            // Reads the same node without clearing it; it needs platformInfo, so it must not run
            // before Awake.
            var root = RegistryGame.LoadSocialData();
            var node = root[platformInfo.name];
            OnLoadData(node);
        }

        protected virtual void OnLoadData(Node data)
        {

        }

        protected string GetMainLeaderboardId()
        {
            return _mainLeaderboardId;
        }

        public virtual void Login()
        {
        }

        public virtual void Logout()
        {
        }

        public virtual void GetAvatar(Action<Texture2D> completed)
        {
            CheckLogin();
            completed(null);
        }

        public virtual void GetAvatar(string socialId, Action<Texture2D> completed)
        {
            CheckLogin();
            completed(null);
        }

        /// <summary>
        /// Default: an empty array after the login check.
        /// </summary>
        public virtual void GetFriends(Action<string[]> completed)
        {
            CheckLogin();
            completed(new string[0]);
        }

        public virtual void ReportScore(int score, Action<bool> callback)
        {
            // Goes through the virtual three-argument overload, so a subclass override of that
            // overload also handles main-leaderboard scores.
            ReportScore(score, _mainLeaderboardId, callback);
        }

        public virtual void ReportScore(int score, string leaderboardId, Action<bool> callback)
        {
            CheckLogin();
            if (callback != null) callback(true);
        }

        public virtual void ShowLeaderboards()
        {
        }

        public virtual void ShowLeaderboard(string leaderboardId)
        {
        }

        public virtual void InitAchievements()
        {
            
        }

        public virtual void ReportAchievment(string id, int currentValue, int maxValue, Action<bool> callback)
        {
            CheckLogin();
            if (callback != null) callback(true);
        }

        public virtual void UnlockAchievment(string id, Action<bool> callback)
        {
            CheckLogin();
            if (callback != null) callback(true);
        }

        public virtual void ShowAchievments()
        {

        }

        public virtual void SyncAchievments()
        {

        }

        public virtual void InviteFriends()
        {
        }

        public virtual void AddFriend(string otherPlayerId)
        {
        }
    }
}
