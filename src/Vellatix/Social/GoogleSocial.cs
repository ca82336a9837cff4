/*
 * Connects the game to Google Play Game Services through the shared SocialBase interface on
 * Android. On start it reads a saved signed-in flag and, if the flag is set, tries silent sign-in;
 * initialization then finishes in the authentication callbacks instead of at once. Service
 * callbacks attached in OnEnable keep the saved flag current and raise the base login and logout
 * notifications. The achievement, event and quest callbacks mostly log, and quest completion is
 * passed on through questCompleted. The avatar is fetched in two steps, a profile-image callback
 * and then a file-loading coroutine, while friends come from a leaderboard score query; sign-in is
 * checked again when the app resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Vellatix.Social
{
    public class GoogleSocial : SocialBase
    {
        /// <summary>
        /// Local player info, filled lazily by GetPlayerInfo and cleared by Logout and sign-out.
        /// </summary>
        private GPGPlayerInfo _playerInfo;

        /// <summary>
        /// Loaded avatar texture; it is null until a load succeeds, and again after Logout, a
        /// sign-out or a failed load.
        /// </summary>
        private Texture2D _avatar;
        /// <summary>
        /// Callbacks queued by GetAvatar while the image loads; C_LoadImage invokes them once with
        /// the result and then clears them.
        /// </summary>
        private Action<Texture2D> _avatarCompleted;

        /// <summary>
        /// Player ids taken from the main leaderboard's scores; it is created in
        /// StartInitialization only on Android.
        /// </summary>
        private CachedResource<string[]> _friends;

        /// <summary>
        /// Persisted flag saying whether the player was signed in at the last save; on startup it
        /// decides whether silent sign-in is tried.
        /// </summary>
        private bool _wasLoggedIn;
        /// <summary>
        /// True while C_LoadImage runs; it stops a second profile-image event from starting another
        /// load and stops GetAvatar from sending another image request.
        /// </summary>
        private bool _loadingImage;

        /// <summary>
        /// Raised with each quest the service reports as completed, for listeners outside this
        /// class.
        /// </summary>
        public static event Action<GPGQuest> questCompleted;

        public override bool isLoggedIn
        {
            // Asks the service directly instead of using the base _loggedIn flag, so the answer
            // follows the service's own state.
            get { return PlayGameServices.isSignedIn(); }
        }

        public override string playerName
        {
            get
            {
                // CheckLogin throws when signed out, so callers must check isLoggedIn first.
                CheckLogin();
                return GetPlayerInfo().name;
            }
        }

        public override string playerId
        {
            get
            {
                CheckLogin();
                return GetPlayerInfo().playerId;
            }
        }

        protected override void StartInitialization()
        {
            // On any other platform initialization finishes at once and the friends setup below is
            // skipped.
            if (Application.platform != RuntimePlatform.Android)
            {
                OnInitialized();
                return;
            }
            // Reads _wasLoggedIn from this platform's saved node before choosing how to start.
            LoadData();
            // Signed in at the last save: try silent sign-in, after which
            // OnAuthenticationSucceeded or OnAuthenticationFailed calls OnInitialized.
            if (_wasLoggedIn)
            {
                PlayGameServices.attemptSilentAuthentication();
            }
            else
            {
                // Not signed in at the last save, so no sign-in is attempted and initialization
                // finishes now.
                OnInitialized();
            }

            // The loader requests the main leaderboard's scores for the ALL time scope and passes
            // the ids of the listed players to completed as an array.
            _friends = new CachedResource<string[]>((completed) =>
                                                        {
                                                            // Declared as null first so the lambda can refer to
                                                            // itself and unsubscribe after its first result,
                                                            // which stops later score loads from running it
                                                            // again.
                                                            Action<List<GPGScore>> convertScoresToFriends = null;
                                                            convertScoresToFriends = scores =>
                                                                                         {
                                                                                             Debug.Log("YOU HAVE NO FRIENDS");
                                                                                             GPGManager.loadScoresSucceededEvent -= convertScoresToFriends;
                                                                                             completed(scores.Select(s => s.playerId).ToArray());
                                                                                         };
                                                            GPGManager.loadScoresSucceededEvent += convertScoresToFriends;
                                                            PlayGameServices.loadScoresForLeaderboard(GetMainLeaderboardId(),
                                                                                                      GPGLeaderboardTimeScope.ALL, true, true);
                                                        });
        }

        protected override void OnLoadData(Node data)
        {
            // Restores the saved sign-in flag from this platform's node.
            _wasLoggedIn = data["loggedIn"].boolean;
        }

        protected override void OnSaveData(Node data)
        {
            Debug.Log("Save google social,  _wasLoggedIn:" + _wasLoggedIn);
            // SaveData has emptied the node before this runs, so this is the only key stored for
            // the platform.
            data["loggedIn"].boolean = _wasLoggedIn;
        }

        private GPGPlayerInfo GetPlayerInfo()
        {
            // Fetched once per sign-in; returns null while signed out with nothing cached.
            if (_playerInfo == null && isLoggedIn)
            {
                _playerInfo = PlayGameServices.getLocalPlayerInfo();
            }
            return _playerInfo;
        }

        private void OnEnable()
        {
            // Service callbacks are attached only while the component is enabled, and OnDisable
            // removes exactly the same set, so no handler stays on the GPGManager events.
            GPGManager.profileImageLoadedAtPathEvent += OnProfileImageLoadedAtPath;

            GPGManager.authenticationSucceededEvent += OnAuthenticationSucceeded;
            GPGManager.authenticationFailedEvent += OnAuthenticationFailed;
            GPGManager.userSignedOutEvent += OnUserSignedOutEvent;

            GPGManager.incrementAchievementFailedEvent += OnIncrementAchievementFailed;
            GPGManager.incrementAchievementSucceededEvent += OnIncrementAchievementSucceeded;

            GPGManager.unlockAchievementFailedEvent += OnUnlockAchievementFailed;
            GPGManager.unlockAchievementSucceededEvent += OnUnlockAchievementSucceeded;

            GPGManager.revealAchievementFailedEvent += OnRevealAchievementFailed;
            GPGManager.revealAchievementSucceededEvent += OnRevealAchievementSucceeded;

            GPGManager.allEventsLoadedEvent += OnAllEventsLoadedEvent;

            GPGManager.questListLauncherAcceptedQuestEvent += OnQuestListLauncherAcceptedQuestEvent;
            GPGManager.questClaimedRewardsForQuestMilestoneEvent += OnQuestClaimedRewardsForQuestMilestoneEvent;
            GPGManager.questCompletedEvent += OnQuestCompletedEvent;
        }

        private void OnDisable()
        {
            GPGManager.profileImageLoadedAtPathEvent -= OnProfileImageLoadedAtPath;

            GPGManager.authenticationSucceededEvent -= OnAuthenticationSucceeded;
            GPGManager.authenticationFailedEvent -= OnAuthenticationFailed;
            GPGManager.userSignedOutEvent -= OnUserSignedOutEvent;

            GPGManager.incrementAchievementFailedEvent -= OnIncrementAchievementFailed;
            GPGManager.incrementAchievementSucceededEvent -= OnIncrementAchievementSucceeded;

            GPGManager.unlockAchievementFailedEvent -= OnUnlockAchievementFailed;
            GPGManager.unlockAchievementSucceededEvent -= OnUnlockAchievementSucceeded;

            GPGManager.revealAchievementFailedEvent -= OnRevealAchievementFailed;
            GPGManager.revealAchievementSucceededEvent -= OnRevealAchievementSucceeded;

            GPGManager.allEventsLoadedEvent -= OnAllEventsLoadedEvent;

            GPGManager.questListLauncherAcceptedQuestEvent -= OnQuestListLauncherAcceptedQuestEvent;
            GPGManager.questClaimedRewardsForQuestMilestoneEvent -= OnQuestClaimedRewardsForQuestMilestoneEvent;
            GPGManager.questCompletedEvent -= OnQuestCompletedEvent;
        }

        /// <summary>
        /// Runs when the service reports a local file path for the profile image; C_LoadImage then
        /// reads that file.
        /// </summary>
        private void OnProfileImageLoadedAtPath(string path)
        {
            Debug.Log("Start load image from path: " + path);
            // A load already running is left alone, and the queued callbacks will get its result.
            if (_loadingImage)
            {
                Debug.LogWarning("Image already loading");
                return;
            }
            this.StartCoroutine(C_LoadImage, path);
        }

        private IEnumerator C_LoadImage(string path)
        {
            _loadingImage = true;
            var www = new WWW("file://" + path);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Error on loading avatar: " + www.error);
                _avatar = null;
            }
            else
            {
                _avatar = www.texture;
            }
            Debug.Log("Loading avatar: " + _avatar);
            _loadingImage = false;
            _avatarCompleted.SafeInvoke(_avatar);
            _avatarCompleted = null;
        }

        private void OnAuthenticationSucceeded(string data)
        {
            // Initialization is completed first (no effect if it already ran), then the flag is
            // saved so the next launch tries silent sign-in, and only after that are the logged-in
            // notifications raised.
            OnInitialized();
            Debug.Log("Google Play Game Services authentification success. " + data);
            _wasLoggedIn = true;
            SaveData();
            OnLoggedIn();
        }

        private void OnUserSignedOutEvent()
        {
            // On a sign-out (reported by the service, found on resume, or from Logout), the cached
            // player info, avatar, pending avatar callbacks and any running image load are
            // dropped so the next account loads its own; the cleared flag
            // is saved so the next launch does not try silent sign-in, then the logged-out
            // notifications are raised.
            _playerInfo = null;
            _avatar = null;
            _avatarCompleted = null;
            this.StopCoroutine<string>(C_LoadImage);
            _loadingImage = false;
            _wasLoggedIn = false;
            SaveData();
            OnLoggedOut();
        }

        private void OnAuthenticationFailed(string data)
        {
            // A failure also ends initialization, so a failed silent sign-in at startup still
            // raises Initialized; the saved flag stays as it was, and the next launch tries again.
            OnInitialized();
            Debug.Log("Google Play Game Services authentification failed. " + data);
            OnLoginFailed();
        }

        private void OnUnlockAchievementFailed(string id, string error)
        {
            // The achievement result callbacks below only log; they do not reach the callbacks
            // passed to ReportAchievment or UnlockAchievment.
            Debug.LogError(string.Format("Achievement {0} unlocking throw error {1}", id, error));
        }

        private void OnUnlockAchievementSucceeded(string id, bool isNew)
        {
            Debug.Log(string.Format("Achievement {0} unlocked", id));
        }

        private void OnIncrementAchievementFailed(string id, string error)
        {
            Debug.LogError(string.Format("Achievement {0} progress increment throw error {1}", id, error));
        }

        private void OnIncrementAchievementSucceeded(string id, bool isNew)
        {
            Debug.Log(string.Format("Achievement {0} progress incremented", id));
        }

        private void OnRevealAchievementFailed(string id, string error)
        {
            Debug.LogError(string.Format("Achievement {0} reveal throw error {1}", id, error));
        }

        private void OnRevealAchievementSucceeded(string id)
        {
            Debug.Log(string.Format("Achievement {0} revealed", id));
        }

        private void OnAllEventsLoadedEvent(List<GPGEvent> list)
        {
            // Logs one line per event with its name, id, count, visibility and description.
            Debug.Log("Load all events: " + list.PrintAll(e => String.Format("{0} {1} {2} {3} {4}", e.name, e.eventId, e.count, e.visible, e.eventDescription), "\n"));
        }

        private void OnQuestListLauncherAcceptedQuestEvent(GPGQuest quest)
        {
            Debug.Log("Quest list launcher accepted quest event: " + PrintQuest(quest));
        }

        private void OnQuestClaimedRewardsForQuestMilestoneEvent(GPGQuestMilestone questMilestone)
        {
            Debug.Log("Quest claimed rewards for quest milestone: " + PrintQuestMilestone(questMilestone));
        }

        private void OnQuestCompletedEvent(GPGQuest quest)
        {
            Debug.Log("Quest completed: " + PrintQuest(quest));
            // Passes the completed quest on to questCompleted subscribers after logging it.
            questCompleted.SafeInvoke(quest);
        }

        private string PrintQuest(GPGQuest quest)
        {
            // Formatters for log output only; a null quest or milestone prints as [ null ].
            if (quest == null) return "[ null ]";
            return string.Format("[ {0} - {1}; {2}; {3} {4} {5}; {6};\n{7}]", quest.name, quest.questId, quest.stateEnum, quest.startTimestamp,
                                 quest.expirationTimestamp, quest.acceptedTimestamp, quest.questDescription, PrintQuestMilestone(quest.currentMilestone));
        }

        private string PrintQuestMilestone(GPGQuestMilestone questMilestone)
        {
            if (questMilestone == null) return "[ null ]";
            // Progress shows as current over target count, for example 3/10.
            return string.Format("[ {0} - {1}; {2}: {3}/{4}; {5}]", questMilestone.questMilestoneId, questMilestone.questId, questMilestone.stateEnum,
                                 questMilestone.currentCount, questMilestone.targetCount, questMilestone.rewardData);
        }

        public override void Login()
        {
            try
            {
                // Announces the start of sign-in, which a waiting screen for this platform reacts
                // to, before asking the service; the result arrives later through the
                // authentication callbacks. Exceptions are logged and not rethrown.
                OnStartLogin();
                PlayGameServices.authenticate();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public override void Logout()
        {
            // Signs out, then clears the cached data and raises logged-out as a sign-out does.
            PlayGameServices.signOut();
            OnUserSignedOutEvent();
        }

        public override void GetFriends(Action<string[]> completed)
        {
            // Throws when signed out; otherwise the id array comes through _friends.Get.
            CheckLogin();
            _friends.Get(completed);
        }

        public override void GetAvatar(Action<Texture2D> completed)
        {
            // Answers null at once off Android or when the player has no avatar URL, and answers
            // with the cached texture when one exists. Otherwise the callback is queued and one
            // image request is sent; calls made during the load only join the queue.
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("Bad platform loaded");
                completed(null);
                return;
            }
            CheckLogin();
            // Unity's object test: false for null and for a destroyed texture.
            if (_avatar)
            {
                Debug.Log("avatar already loaded");
                completed(_avatar);
                return;
            }
            var avatarUrl = GetPlayerInfo().avatarUrl;
            if (string.IsNullOrEmpty(avatarUrl))
            {
                Debug.Log("avatarUrl = empty or null");
                completed(null);
                return;
            }
            // Callbacks are chained, so several callers waiting on one load are all answered.
            _avatarCompleted += completed;
            if (!_loadingImage)
            {
                Debug.Log("Start PlayGameServices.loadProfileImageForUri");
                PlayGameServices.loadProfileImageForUri(GetPlayerInfo().avatarUrl);
            }
            Debug.Log("End of GetAvatar");
        }

        public override void ReportScore(int score, string leaderboardId, Action<bool> callback)
        {
            CheckLogin();
            PlayGameServices.submitScore(leaderboardId, score, string.Empty);
            // The callback gets true right after the submit call, before the service reports any
            // result.
            if (callback != null) callback(true);
        }

        public override void ShowLeaderboards()
        {
            PlayGameServices.showLeaderboards();
        }

        public override void ShowLeaderboard(string leaderboardId)
        {
            PlayGameServices.showLeaderboard(leaderboardId);
        }

        public override void ReportAchievment(string id, int currentValue, int maxValue, Action<bool> callback)
        {
            // The service adds the steps it is given, so only the steps it still lacks toward
            // currentValue are sent, and a repeated report sends none; the callback gets true at
            // once.
            var gpgAch = PlayGameServices.getAllAchievementMetadata().Find(a => a.achievementId == id);
            var steps = currentValue - (gpgAch != null ? gpgAch.completedSteps : 0);
            if (steps > 0) PlayGameServices.incrementAchievement(id, steps);
            if (callback != null) callback(true);
        }

        public override void ShowAchievments()
        {
            PlayGameServices.showAchievements();
        }

        public override void SyncAchievments()
        {
            // Matches local achievements with the service's by id, in both directions. Example:
            // local completed and service progress 40 sends an unlock; local not completed and
            // service progress 100 marks it completed locally. Ids the service does not list are
            // skipped.
            var dict = AAchievment.GetAchievementsDictionary();
            var gpgDict = new Dictionary<string, GPGAchievementMetadata>();
            foreach (var gpgAchievementMetadata in PlayGameServices.getAllAchievementMetadata())
            {
                // Add throws if the service lists the same id twice.
                gpgDict.Add(gpgAchievementMetadata.achievementId, gpgAchievementMetadata);
            }

            foreach (var pair in dict)
            {
                var key = pair.Key;
                var ach = pair.Value;
                if (!gpgDict.ContainsKey(key))
                {
                    continue;
                }
                var gpgAch = gpgDict[key];
                if (ach.isCompleted && gpgAch.progress < 100f)
                {
                    UnlockAchievment(key, null);
                }
                else if (!ach.isCompleted && gpgAch.progress >= 100f)
                {
                    ach.isCompleted = true;
                }
            }
        }

        public override void UnlockAchievment(string id, Action<bool> callback)
        {
            PlayGameServices.unlockAchievement(id, true);
            if (callback != null) callback(true);
        }

        public void LoadAllEvents()
        {
            // The loaded list arrives in OnAllEventsLoadedEvent, which only logs it.
            PlayGameServices.loadAllEvents();
        }

        public void SendEvent(string id, int count)
        {
            PlayGameServices.incrementEvent(id, count);
        }

        public void ShowQuests()
        {
            PlayGameServices.showQuestList();
        }

        private void OnApplicationPause(bool pause)
        {
            // On resume, sign-in is checked again because it may have changed while the app was
            // paused.
            if (!pause)
            {
                this.RestartCoroutine(C_CheckLoggedIn);
            }
        }

        private IEnumerator C_CheckLoggedIn()
        {
            // Waits one frame, then treats a signed-out service as a sign-out: the saved flag is
            // cleared and logged-out is raised, even if the player was already signed out.
            yield return null;
            if (!isLoggedIn)
            {
                OnUserSignedOutEvent();
            }
        }

    }
}
