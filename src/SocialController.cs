/*
 * Bridges the game to the social platforms held by SocialPlatforms: on Awake it looks up a social
 * for each configured platform that is supported here. It then posts the player's experience as a
 * high score on Start and after every completed quest. Each score report first waits for
 * GameServerManager to initialize, then checks CanReportSocial, then goes out to every logged-in
 * platform. Platform login and logout events become Messenger events and rerun the avatar lookup,
 * which tries Facebook, then Game Center, then Google, and otherwise settles on no avatar.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using P31;

using Json = Node;
using Object = UnityEngine.Object;

using Vellatix;
using Vellatix.Social;

public class SocialController : MonoBehaviour
{
	#region Inspector Variables

	[SerializeField] SocialPlatformInfo _facebookPlatform = null;
	[SerializeField] SocialPlatformInfo _gameCenterPlatform = null;
	[SerializeField] SocialPlatformInfo _googlePlatform = null;

	[SerializeField] LeaderboardInfo _highScoreLeaderboard = null;
	[SerializeField] LeaderboardInfo _infiniteBattleLeaderboard = null;

	#endregion

	#region Nonserialized Variables

	/// <summary>
	/// Global instance set in Awake through CheckGlobalInstance; the static platform getters read
	/// this field directly, so they require a controller to exist.
	/// </summary>
	static SocialController _instance;

	bool _waitForInitializationStarted;
	/// <summary>
	/// Each social stays null when its platform is unsupported on this device, which is why the
	/// avatar code checks Supported before using one.
	/// </summary>
	ISocial _facebookSocial;
	ISocial _googlePlayServicesSocial;
	ISocial _gameCenterSocial;

	/// <summary>
	/// Avatar fetched from a logged-in platform, or null when none supplied one; only OnGetAvatar
	/// sets it.
	/// </summary>
	Texture2D _myAvatar;
	/// <summary>
	/// Icon of the avatar chosen in the profile, reloaded whenever the profile raises
	/// UserAvatarChanged.
	/// </summary>
	Texture2D _profileAvatar;

	#endregion

#region Properties

	public Texture2D myAvatar
	{
		get { return _myAvatar; }
	}
	public Texture2D profileAvatar
	{
		get { return _profileAvatar; }
	}

	/// <summary>
	/// Fallback texture loaded once in Awake from the default assets under the name "avatar".
	/// </summary>
	public Texture2D defaultAvatar
	{
		get; private set;
	}

	#endregion

	#region Methods

	/// <summary>
	/// Logs a warning but still returns null when no controller has registered, so callers must
	/// cope with null.
	/// </summary>
	public static SocialController instance
	{
		get
		{
			if(_instance == null)
			{
				Debug.LogWarning(
					"No controller"
					);
			}

			return _instance;
		}
	}

	void Awake()
	{
		// Only the instance accepted as the global one goes on to load the default avatar and look
		// up socials.
		if(!MonoBehaviourUtils.CheckGlobalInstance(this, ref _instance))
		{
			return;
		}

		defaultAvatar = Assets.GetSingleton<DefaultAssets>()
			.Load<Texture2D>("avatar");

		if(IAppPlatformableUtils.Supported(_facebookPlatform))
		{
			_facebookSocial = SocialPlatforms.GetSocial(_facebookPlatform);
		}
		if(IAppPlatformableUtils.Supported(_gameCenterPlatform))
		{
			_gameCenterSocial = SocialPlatforms.GetSocial(_gameCenterPlatform);
		}
		if(IAppPlatformableUtils.Supported(_googlePlatform))
		{
			_googlePlayServicesSocial = SocialPlatforms.GetSocial(_googlePlatform);
		}
	}

	void Start()
	{
		// The high score is posted once at startup and again after each finished quest; the
		// profile avatar is read here so it is set before any UserAvatarChanged event arrives.
		PostHighScore();
		OnUserAvatarChanged();

		this.RestartCoroutine(C_UpdateAvatar);
	}

	/// <summary>
	/// Raised for every platform through the static SocialBase event; Facebook and Google logins
	/// are forwarded with the player id, and every login reruns the avatar lookup.
	/// </summary>
	void OnPlatformLoggedIn(SocialPlatformInfo info)
	{
		if(info == _facebookPlatform)
		{
			Messenger.Invoke(EventType.FacebookLogin, _facebookSocial.playerId);
		}
		else if(info == _gameCenterPlatform)
		{
		}
		else if(info == _googlePlatform)
		{
			Messenger.Invoke(EventType.GoogleLogin, _googlePlayServicesSocial.playerId);
		}

		this.RestartCoroutine(C_UpdateAvatar);
	}

	/// <summary>
	/// Mirrors OnPlatformLoggedIn for logouts; rerunning the avatar lookup lets the avatar fall
	/// back to the next logged-in platform or to null.
	/// </summary>
	void OnPlatformLoggedOut(SocialPlatformInfo info)
	{
		if(info == _facebookPlatform)
		{
			Messenger.Invoke(EventType.FacebookLogout);
		}
		else if(info == _gameCenterPlatform)
		{
		}
		else if(info == _googlePlatform)
		{
			Messenger.Invoke(EventType.GoogleLogout);
		}

		this.RestartCoroutine(C_UpdateAvatar);
	}

	void OnUserAvatarChanged()
	{
		_profileAvatar = Profile.instance.userAvatar.Load<Texture2D>("icon");
	}

	void OnEnable()
	{
		Messenger.AddListener<QuestInfo>(QuestInfo.EventType.QuestComplete, OnQuestComplete);
		Messenger.AddListener(Profile.EventType.UserAvatarChanged, OnUserAvatarChanged);

		// The SocialBase events are static and hold a reference to this controller until OnDisable
		// removes the handlers, so these subscriptions must stay paired with OnDisable.
		SocialBase.PlatformLoggedIn += OnPlatformLoggedIn;
		SocialBase.PlatformLoggedOut += OnPlatformLoggedOut;
	}

	void OnDisable()
	{
		Messenger.RemoveListener<QuestInfo>(QuestInfo.EventType.QuestComplete, OnQuestComplete);
		Messenger.RemoveListener(Profile.EventType.UserAvatarChanged, OnUserAvatarChanged);

		SocialBase.PlatformLoggedIn -= OnPlatformLoggedIn;
		SocialBase.PlatformLoggedOut -= OnPlatformLoggedOut;
	}

	public static SocialPlatformInfo GetFacebookPlatform()
	{
		return _instance._facebookPlatform;
	}

	public static SocialPlatformInfo GetGameCenterPlatform()
	{
		return _instance._gameCenterPlatform;
	}

	public static SocialPlatformInfo GetGooglePlayPlatform()
	{
		return _instance._googlePlatform;
	}

	/// <summary>
	/// Returns an empty string, never null, when the platform is unsupported, its social has not
	/// initialized yet, or the player is not logged in; otherwise it returns the platform's player
	/// id.
	/// </summary>
	public static string GetSocialId(SocialPlatformInfo platformInfo)
	{
		if(!platformInfo.Supported())
		{
			return string.Empty;
		}

		ISocial social = SocialPlatforms.GetSocial(platformInfo);

		if(!social.isInitialized)
		{
			Debug.LogWarning(
				"Social for " + platformInfo + " doesn't yet initialized",
				platformInfo
				);

			return string.Empty;
		}
		if(!social.isLoggedIn)
		{
			return string.Empty;
		}

		return social.playerId;
	}

	/// <summary>
	/// Reads through instance and the Facebook social, so it assumes a controller exists and
	/// Facebook is supported here.
	/// </summary>
	public static bool isFacebookLogged
	{
		get
		{
			return instance._facebookSocial.isLoggedIn;
		}
	}

	public static void FacebookLogin()
	{
		instance._facebookSocial.Login();
	}

	public static void SubscribeFacebookLoginEvent(Action onLogin)
	{
		if(onLogin != null)
		{
			Debug.Log(instance);
			Debug.Log(instance._facebookSocial);
			instance._facebookSocial.LoggedIn += onLogin;
		}
	}

	public static void UnsubscribeFacebookLoginEvent(Action onLogin)
	{
		// Does nothing when no controller exists, so handlers can be removed after the controller
		// is gone.
		if(_instance != null)
		{
			if(onLogin != null)
			{
				instance._facebookSocial.LoggedIn -= onLogin;
			}
		}
	}

	/// <summary>
	/// Unlike GetSocialId, this maps an empty player id to null.
	/// </summary>
	public static string facebookSocialId
	{
		get
		{
			string fbId = instance._facebookSocial.playerId;
			if(!string.IsNullOrEmpty(fbId))
			{
				return fbId;
			}

			return null;
		}
	}

	/// <summary>
	/// Every completed quest re-posts the experience high score. For an infinite battle the stored
	/// best score is posted only when the last run matched or beat it: last 120 with best 120 posts
	/// 120, last 90 with best 120 posts nothing.
	/// </summary>
	void OnQuestComplete(QuestInfo questInfo)
	{
		PostHighScore();

		InfiniteBattleInfo infiniteBattle = questInfo as InfiniteBattleInfo;
		if(infiniteBattle != null)
		{
			int bestScore = infiniteBattle.bestScore;
			if(infiniteBattle.lastScore >= bestScore)
			{
				Debug.Log("Post Infinite scores");
				PostInifiniteBattleScore(infiniteBattle);
			}
		}
	}

	#region Leaderboards

	IEnumerator CoPostScore(LeaderboardInfo leaderboardInfo, int score)
	{
		// Yielding the returned Coroutine suspends this one until GameServerManager reports
		// initialized.
		yield return WaitForInitialization();

		if(!CanReportSocial())
		{
			yield break;
		}

		// A banned player's score is reported as 0 rather than skipped.
		if(GameServerManager.instance.banned)
		{
			score = 0;
		}

		Debug.Log(
			"Start report score " + leaderboardInfo
				+ " " + score
				+ " for every platforms"
			);
		// The count covers only platforms where the player is logged in and the leaderboard has a
		// key; results arrive later through the callback, which only logs them.
		int reportCount = SocialPlatforms.ReportScoreForEveryPlatform(
			leaderboardInfo, score,
			(platform, result) =>
			{
				Debug.Log(
					"Result of posting score " + leaderboardInfo
					+ " for " + platform
					+ ": " + result
					);
			});

		Debug.Log(
			"Reported score " + leaderboardInfo
				+ " " + score
				+ " for " + reportCount + " platforms"
			);
	}

	/// <summary>
	/// Returns the started coroutine so callers can yield on it until the report has been handed to
	/// the platforms.
	/// </summary>
	Coroutine ReportScore(LeaderboardInfo leaderboardInfo, int score)
	{
		return StartCoroutine(CoPostScore(leaderboardInfo, score));
	}

	public void PostHighScore()
	{
		ReportScore(_highScoreLeaderboard, Profile.instance.experiense);
	}

	public Coroutine PostInifiniteBattleScore(InfiniteBattleInfo info)
	{
		return ReportScore(info.leaderboard, info.bestScore);
	}
	#endregion

	#region Avatar

	/// <summary>
	/// Waits with no time limit until every registered social has initialized, then starts the
	/// avatar chain.
	/// </summary>
	IEnumerator C_UpdateAvatar()
	{
		foreach(ISocial social in SocialPlatforms.GetSocials())
		{
			while(!social.isInitialized)
			{
				yield return 0;
			}
		}
		CheckFacebookAvatar();
	}

	/// <summary>
	/// Facebook is tried first; when it is unsupported or logged out the chain continues as if
	/// Facebook had returned no avatar.
	/// </summary>
	void CheckFacebookAvatar()
	{
		if(    IAppPlatformableUtils.Supported(_facebookPlatform)
			&& _facebookSocial.isLoggedIn
			)
		{
			Debug.Log("Get FB avatar");
			_facebookSocial.GetAvatar(OnFacebookGetAvatar);
		}
		else
		{
			OnFacebookGetAvatar(null);
		}
	}
	/// <summary>
	/// A null texture from Facebook moves on to Game Center, then Google Play; the first of these
	/// that is logged in supplies the final avatar, even if it also returns null.
	/// </summary>
	void OnFacebookGetAvatar(Texture2D avatar)
	{
		if(avatar != null)
		{
			OnGetAvatar(avatar);
			return;
		}

		if(IAppPlatformableUtils.Supported(_gameCenterPlatform)
			&& _gameCenterSocial.isLoggedIn
			)
		{
			Debug.Log("Get GC avatar");
			_gameCenterSocial.GetAvatar(OnGetAvatar);
		}
		else if(IAppPlatformableUtils.Supported(_googlePlatform)
			&& _googlePlayServicesSocial.isLoggedIn
			)
		{
			Debug.Log("Get GPGS avatar");
			_googlePlayServicesSocial.GetAvatar(OnGetAvatar);
		}
		else
		{
			OnGetAvatar(null);
		}
	}

	/// <summary>
	/// Stores the result, null included, and always raises AvatarLoaded so listeners are told even
	/// when no avatar was found.
	/// </summary>
	void OnGetAvatar(Texture2D avatar)
	{
		_myAvatar = avatar;

		Messenger.Invoke(EventType.AvatarLoaded);
	}
	#endregion

	#region SocialInitialization

	/// <summary>
	/// Waits for still-uninitialized socials against one shared deadline, maxWaitTime seconds from
	/// the start: with 5 s and a first social taking 4 s, the next gets at most 1 s. The first
	/// social still pending at the deadline ends the wait, and any left uninitialized are logged as
	/// an error.
	/// </summary>
	public IEnumerator CoWaitForSocialInitialization(float maxWaitTime)
	{
		ISocial[] socials = SocialPlatforms.GetSocials()
			.Where(s => !s.isInitialized)
			.ToArray();

		if(socials.Length == 0)
		{
			yield break;
		}

		float endWaitTime = Time.time + maxWaitTime;

		foreach(ISocial social in socials)
		{
			while(!social.isInitialized && Time.time < endWaitTime)
			{
				yield return null;
			}

			if(!social.isInitialized)
			{
				Debug.LogWarning(
					"Initializing of " + social.platformInfo + " too long"
					);
				break;
			}
		}

		ISocial[] uninitializedSocials = SocialPlatforms.GetSocials()
			.Where(s => !s.isInitialized)
			.ToArray();

		if(uninitializedSocials.Length > 0)
		{
			Debug.LogError(
				"Not initalized social platforms: "
				+ uninitializedSocials
					.PrintAll(s => s.platformInfo)
				);
		}
	}

	public Coroutine WaitForInitialization()
	{
		return this.StartCoroutine(CoCheckInitialization);
	}

	/// <summary>
	/// Polls once per frame with no time limit until GameServerManager is initialized, and ends at
	/// once if it already is.
	/// </summary>
	IEnumerator CoCheckInitialization()
	{
		GameServerManager gameServer = GameServerManager.instance;

		if(gameServer.isInitialized)
		{
			yield break;
		}

		Debug.Log("Wait for GameServerManager initialization");

		while(!gameServer.isInitialized)
		{
			yield return null;
		}

		Debug.Log("GameServerManager initialized");
	}

	/// <summary>
	/// Reporting needs both internet access and the server's permission to report; each refusal is
	/// logged with its reason.
	/// </summary>
	public bool CanReportSocial()
	{
		if(!App.instance.hasInternet)
		{
			Debug.Log("Can't report, no internet");
			return false;
		}
		if(!GameServerManager.instance.canReportSocial)
		{
			Debug.Log("Can't report, no server profile");
			return false;
		}

		return true;
	}
	#endregion

	#endregion

	/// <summary>
	/// Messenger event keys raised by this controller; the login events carry the platform player
	/// id.
	/// </summary>
	public enum EventType
	{
		FacebookLogin,
		FacebookLogout,
		GoogleLogin,
		GoogleLogout,
		AvatarLoaded
	}
}
