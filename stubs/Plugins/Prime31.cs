// Stand-in for the Prime31 plug-ins: Facebook for Android (namespace Prime31), Google Play Game
// Services and Google Cloud Messaging (global classes), and the P31 namespace the game imports.
// Sign-ins succeed for the test player of PluginStandIn and fire the plug-ins' events on the next
// frame; the Facebook session is kept with the game's saved data until logout; screens and dialogs
// are recorded in PluginStandIn.requests and show nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace P31
{
	/// <summary>The game imports this namespace; it uses none of its types.</summary>
	public static class P31Info
	{
		public const string version = "stand-in";
	}
}

namespace Prime31
{
	public class P31Error
	{
		public string message { get; private set; }
		public string domain { get; private set; }
		public int code { get; private set; }

		public P31Error(string message, string domain = "stand-in", int code = -1)
		{
			this.message = message;
			this.domain = domain;
			this.code = code;
		}

		public override string ToString()
		{
			return message;
		}
	}

	public class FacebookManager
	{
		public static event Action preLoginSucceededEvent;
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action reauthorizationSucceededEvent;
		public static event Action<P31Error> reauthorizationFailedEvent;

		internal static void RaisePreLogin() { var h = preLoginSucceededEvent; if (h != null) h(); }
		internal static void RaiseSessionOpened() { var h = sessionOpenedEvent; if (h != null) h(); }
		internal static void RaiseLoginFailed(P31Error e) { var h = loginFailedEvent; if (h != null) h(e); }
		internal static void RaiseReauthorized() { var h = reauthorizationSucceededEvent; if (h != null) h(); }
		internal static void RaiseReauthorizationFailed(P31Error e) { var h = reauthorizationFailedEvent; if (h != null) h(e); }
	}

	public static class FacebookAndroid
	{
		private static bool _sessionValid;
		private static readonly List<string> _permissions = new List<string>();

		public static bool initialized { get; private set; }

		/// <summary>The session is kept on the device, as the plug-in keeps it: the access token, then one
		/// permission a line, in FacebookSession.txt beside the game's saved data, from login until logout.</summary>
		private static string SessionFile
		{
			get { return Path.Combine(Application.persistentDataPath, "FacebookSession.txt"); }
		}

		internal static void ResetSession()
		{
			_sessionValid = false;
			_permissions.Clear();
			initialized = false;
		}

		/// <summary>Opens the session kept from an earlier run on this device, if any.</summary>
		public static void init(bool printDebugOutput)
		{
			// printDebugOutput is ignored in this stub, unlike the plug-in, which turns its debug
			// logging on with it.
			initialized = true;
			if (!File.Exists(SessionFile)) return;
			string[] lines = File.ReadAllLines(SessionFile);
			PluginStandIn.facebookAccessToken = lines[0];
			_sessionValid = true;
			_permissions.Clear();
			AddPermissions(lines.Skip(1).ToArray());
		}

		private static void SaveSession()
		{
			File.WriteAllLines(SessionFile, new[] { PluginStandIn.facebookAccessToken }.Concat(_permissions));
		}

		public static bool isSessionValid()
		{
			return _sessionValid;
		}

		public static string getAccessToken()
		{
			return _sessionValid ? PluginStandIn.facebookAccessToken : string.Empty;
		}

		public static List<object> getSessionPermissions()
		{
			return new List<object>(_permissions.ToArray());
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			PluginStandIn.Record("FacebookAndroid", "loginWithReadPermissions", new object[] { permissions });
			PluginStandIn.Later(() =>
			{
				if (!PluginStandIn.facebookLoginSucceeds)
				{
					FacebookManager.RaiseLoginFailed(new P31Error("login cancelled (stand-in)"));
					return;
				}
				_sessionValid = true;
				AddPermissions(permissions);
				SaveSession();
				FacebookManager.RaisePreLogin();
				FacebookManager.RaiseSessionOpened();
			});
		}

		/// <summary>With an open session this is a reauthorization; without one, a login asking these permissions.</summary>
		public static void loginWithPublishPermissions(string[] permissions)
		{
			PluginStandIn.Record("FacebookAndroid", "loginWithPublishPermissions", new object[] { permissions });
			var reauthorize = _sessionValid;
			PluginStandIn.Later(() =>
			{
				if (!PluginStandIn.facebookLoginSucceeds)
				{
					var error = new P31Error("publish permissions refused (stand-in)");
					if (reauthorize) FacebookManager.RaiseReauthorizationFailed(error);
					else FacebookManager.RaiseLoginFailed(error);
					return;
				}
				_sessionValid = true;
				AddPermissions(permissions);
				SaveSession();
				if (reauthorize)
				{
					FacebookManager.RaiseReauthorized();
				}
				else
				{
					FacebookManager.RaisePreLogin();
					FacebookManager.RaiseSessionOpened();
				}
			});
		}

		public static void reauthorizeWithPublishPermissions(string[] permissions)
		{
			loginWithPublishPermissions(permissions);
		}

		public static void logout()
		{
			PluginStandIn.Record("FacebookAndroid", "logout");
			_sessionValid = false;
			_permissions.Clear();
			File.Delete(SessionFile);
		}

		public static void showDialog(string dialogType, Dictionary<string, string> options)
		{
			PluginStandIn.Record("FacebookAndroid", "showDialog", dialogType,
				options == null ? null : new Dictionary<string, string>(options));
		}

		private static void AddPermissions(string[] permissions)
		{
			if (permissions == null) return;
			foreach (var p in permissions)
				if (!_permissions.Contains(p)) _permissions.Add(p);
		}
	}

	public class Facebook
	{
		private static readonly Facebook _instance = new Facebook();

		public static Facebook instance
		{
			get { return _instance; }
		}

		/// <summary>Answers on the next frame with a blank placeholder picture (the art is not fetched).</summary>
		public void fetchProfileImageForUserId(string userId, Action<Texture2D> completionHandler)
		{
			PluginStandIn.Later(() =>
			{
				if (completionHandler != null) completionHandler(new Texture2D(50, 50));
			});
		}

		/// <summary>Answers on the next frame whether the session is open (the stand-in token is always valid).</summary>
		public void checkSessionValidityOnServer(Action<bool> completionHandler)
		{
			PluginStandIn.Later(() =>
			{
				if (completionHandler != null) completionHandler(FacebookAndroid.isSessionValid());
			});
		}
	}
}

// ---------------------------------------------------------------- Google Cloud Messaging

public static class GoogleCloudMessaging
{
	public static string registrationId { get; private set; }

	/// <summary>Fires registrationSucceededEvent with PluginStandIn.gcmRegistrationId on the next frame.</summary>
	public static void register(string gcmSenderId)
	{
		PluginStandIn.Record("GoogleCloudMessaging", "register", gcmSenderId);
		// No server is asked in this stub. Success gives the fixed
		// PluginStandIn.gcmRegistrationId, and failure always reports SERVICE_NOT_AVAILABLE. Real
		// Google Cloud Messaging returns an id it issues and has several error codes.
		PluginStandIn.Later(() =>
		{
			if (PluginStandIn.gcmRegistrationSucceeds)
			{
				registrationId = PluginStandIn.gcmRegistrationId;
				GoogleCloudMessagingManager.RaiseSucceeded(registrationId);
			}
			else
			{
				GoogleCloudMessagingManager.RaiseFailed("SERVICE_NOT_AVAILABLE");
			}
		});
	}

	public static void unRegister()
	{
		PluginStandIn.Record("GoogleCloudMessaging", "unRegister");
		registrationId = null;
	}
}

public class GoogleCloudMessagingManager
{
	public static event Action<string> registrationSucceededEvent;
	public static event Action<string> registrationFailedEvent;

	internal static void RaiseSucceeded(string id) { var h = registrationSucceededEvent; if (h != null) h(id); }
	internal static void RaiseFailed(string error) { var h = registrationFailedEvent; if (h != null) h(error); }
}

// ---------------------------------------------------------------- Google Play Game Services

public enum GPGLeaderboardTimeScope
{
	ALL,
	WEEK,
	TODAY
}

public class GPGPlayerInfo
{
	public string name;
	public string playerId;
	public string avatarUrl;
}

public class GPGScore
{
	public string playerId;
	public string displayName;
	public long value;
	public long rank;
	public string leaderboardId;
}

public class GPGAchievementMetadata
{
	public string achievementId;
	public string name;
	/// <summary>Percent, 0 to 100.</summary>
	public float progress;
	public int completedSteps;
	public int numberOfSteps;
}

public class GPGEvent
{
	public string name;
	public string eventId;
	public long count;
	public bool visible = true;
	public string eventDescription;
}

public class GPGQuestMilestone
{
	public string questMilestoneId;
	public string questId;
	public object stateEnum;
	public long currentCount;
	public long targetCount;
	public string rewardData;
}

public class GPGQuest
{
	public string name;
	public string questId;
	public object stateEnum;
	public long startTimestamp;
	public long expirationTimestamp;
	public long acceptedTimestamp;
	public string questDescription;
	public GPGQuestMilestone currentMilestone;
}

public class GPGManager
{
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<string> profileImageLoadedAtPathEvent;
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action userSignedOutEvent;
	public static event Action<string, string> incrementAchievementFailedEvent;
	public static event Action<string, bool> incrementAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> revealAchievementFailedEvent;
	public static event Action<string> revealAchievementSucceededEvent;
	public static event Action<List<GPGEvent>> allEventsLoadedEvent;
	public static event Action<GPGQuest> questListLauncherAcceptedQuestEvent;
	public static event Action<GPGQuestMilestone> questClaimedRewardsForQuestMilestoneEvent;
	public static event Action<GPGQuest> questCompletedEvent;

	internal static void Raise<T>(Action<T> h, T a) { if (h != null) h(a); }
	internal static void Raise<T1, T2>(Action<T1, T2> h, T1 a, T2 b) { if (h != null) h(a, b); }

	internal static void ScoresLoaded(List<GPGScore> s) { Raise(loadScoresSucceededEvent, s); }
	internal static void ProfileImageLoaded(string path) { Raise(profileImageLoadedAtPathEvent, path); }
	internal static void AuthSucceeded(string data) { Raise(authenticationSucceededEvent, data); }
	internal static void AuthFailed(string error) { Raise(authenticationFailedEvent, error); }
	internal static void SignedOut() { var h = userSignedOutEvent; if (h != null) h(); }
	internal static void Incremented(string id, bool newlyUnlocked) { Raise(incrementAchievementSucceededEvent, id, newlyUnlocked); }
	internal static void IncrementFailed(string id, string error) { Raise(incrementAchievementFailedEvent, id, error); }
	internal static void Unlocked(string id, bool newlyUnlocked) { Raise(unlockAchievementSucceededEvent, id, newlyUnlocked); }
	internal static void Revealed(string id) { Raise(revealAchievementSucceededEvent, id); }
	internal static void EventsLoaded(List<GPGEvent> e) { Raise(allEventsLoadedEvent, e); }
	internal static void QuestAccepted(GPGQuest q) { Raise(questListLauncherAcceptedQuestEvent, q); }
	internal static void QuestClaimed(GPGQuestMilestone m) { Raise(questClaimedRewardsForQuestMilestoneEvent, m); }
	internal static void QuestCompleted(GPGQuest q) { Raise(questCompletedEvent, q); }
}

public static class PlayGameServices
{
	private static bool _signedIn;
	private static readonly Dictionary<string, GPGAchievementMetadata> _achievements = new Dictionary<string, GPGAchievementMetadata>();
	private static readonly Dictionary<string, GPGEvent> _events = new Dictionary<string, GPGEvent>();
	private static readonly Dictionary<string, long> _bestScores = new Dictionary<string, long>();
	private static string _avatarFile;

	// A 1x1 PNG: the profile picture the stand-in "downloads".
	private const string PlaceholderPng =
		"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

	// The game's achievements as set up on the Play Games console: the Google keys of DB/Achievements.
	private static readonly string[] ConsoleAchievements =
	{
		"CgkIbloodharry", "CgkIbuilder", "CgkIcollector", "CgkIcommander", "CgkIcoolfighter", "CgkIdryvictory",
		"CgkIexplorer", "CgkIinvincible", "CgkIleader", "CgkIlucky", "CgkIpiratelegend", "CgkIquestunlock",
		"CgkIspecialforces", "CgkIthunderbolt", "CgkItradegod", "CgkIwindcatcher"
	};

	internal static void ResetState()
	{
		_signedIn = false;
		_achievements.Clear();
		foreach (var id in ConsoleAchievements) GetAchievement(id);
		_events.Clear();
		_bestScores.Clear();
	}

	/// <summary>Adds or replaces an achievement the service knows (progress in percent), for SyncAchievments.</summary>
	public static void SetAchievement(string achievementId, float progress)
	{
		GetAchievement(achievementId).progress = progress;
	}

	/// <summary>Best score submitted on a leaderboard by the test player, or -1.</summary>
	public static long GetSubmittedScore(string leaderboardId)
	{
		long v;
		return _bestScores.TryGetValue(leaderboardId ?? "", out v) ? v : -1;
	}

	/// <summary>Event counts the game incremented.</summary>
	public static long GetEventCount(string eventId)
	{
		GPGEvent e;
		return _events.TryGetValue(eventId ?? "", out e) ? e.count : 0;
	}

	/// <summary>As if the player signed out from the Play Games screens: fires userSignedOutEvent.</summary>
	public static void SimulateUserSignedOut()
	{
		_signedIn = false;
		GPGManager.SignedOut();
	}

	/// <summary>As if the player completed a quest (fires questCompletedEvent on the next frame).</summary>
	public static void SimulateQuestCompleted(GPGQuest quest)
	{
		PluginStandIn.Later(() => GPGManager.QuestCompleted(quest));
	}

	public static bool isSignedIn()
	{
		return _signedIn;
	}

	public static void attemptSilentAuthentication()
	{
		PluginStandIn.Record("PlayGameServices", "attemptSilentAuthentication");
		// In this stub a silent sign-in succeeds or fails exactly as authenticate does, by
		// PluginStandIn.googleSignInSucceeds. On Google Play Game Services a silent attempt shows
		// no sign-in screen, so it can fail where authenticate would ask the player to sign in.
		SignIn();
	}

	public static void authenticate()
	{
		PluginStandIn.Record("PlayGameServices", "authenticate");
		SignIn();
	}

	private static void SignIn()
	{
		PluginStandIn.Later(() =>
		{
			if (PluginStandIn.googleSignInSucceeds)
			{
				_signedIn = true;
				GPGManager.AuthSucceeded(PluginStandIn.googlePlayerId);
			}
			else
			{
				_signedIn = false;
				GPGManager.AuthFailed("SIGN_IN_FAILED (stand-in)");
			}
		});
	}

	public static void signOut()
	{
		PluginStandIn.Record("PlayGameServices", "signOut");
		_signedIn = false;
	}

	public static GPGPlayerInfo getLocalPlayerInfo()
	{
		if (!_signedIn) return null;
		return new GPGPlayerInfo
		{
			name = PluginStandIn.googlePlayerName,
			playerId = PluginStandIn.googlePlayerId,
			avatarUrl = PluginStandIn.googleAvatarUrl
		};
	}

	/// <summary>Writes a placeholder picture to a temporary file and reports its path on the next frame.</summary>
	public static void loadProfileImageForUri(string uri)
	{
		PluginStandIn.Record("PlayGameServices", "loadProfileImageForUri", uri);
		// The uri is only recorded here. Every call reports the same placeholder file rather than
		// the picture found at that address.
		PluginStandIn.Later(() =>
		{
			if (_avatarFile == null || !File.Exists(_avatarFile))
			{
				_avatarFile = Path.Combine(Path.GetTempPath(), "gpg-avatar-standin-" + Guid.NewGuid().ToString("N") + ".png");
				File.WriteAllBytes(_avatarFile, Convert.FromBase64String(PlaceholderPng));
			}
			GPGManager.ProfileImageLoaded(_avatarFile);
		});
	}

	/// <summary>Lists PluginStandIn.googleFriendIds and the test player's own best score, on the next frame.</summary>
	public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
	{
		PluginStandIn.Record("PlayGameServices", "loadScoresForLeaderboard", leaderboardId, timeScope, isSocial, personalWindow);
		// timeScope, isSocial and personalWindow are only recorded and do not narrow the list in
		// this stub, whereas Google Play Game Services filters scores by time span and by social
		// or public collection. Friends' entries also carry a fixed value of 0 here.
		PluginStandIn.Later(() =>
		{
			var scores = new List<GPGScore>();
			foreach (var id in PluginStandIn.googleFriendIds)
				scores.Add(new GPGScore { playerId = id, displayName = id, leaderboardId = leaderboardId });
			long own;
			if (_bestScores.TryGetValue(leaderboardId ?? "", out own))
				scores.Add(new GPGScore { playerId = PluginStandIn.googlePlayerId, displayName = PluginStandIn.googlePlayerName, value = own, leaderboardId = leaderboardId });
			scores.Sort((a, b) => b.value.CompareTo(a.value));
			for (var i = 0; i < scores.Count; i++) scores[i].rank = i + 1;
			GPGManager.ScoresLoaded(scores);
		});
	}

	public static void submitScore(string leaderboardId, long score, string scoreTag)
	{
		PluginStandIn.Record("PlayGameServices", "submitScore", leaderboardId, score, scoreTag);
		long best;
		var key = leaderboardId ?? "";
		if (!_bestScores.TryGetValue(key, out best) || score > best) _bestScores[key] = score;
	}

	public static void showLeaderboards()
	{
		PluginStandIn.Record("PlayGameServices", "showLeaderboards");
	}

	public static void showLeaderboard(string leaderboardId)
	{
		PluginStandIn.Record("PlayGameServices", "showLeaderboard", leaderboardId);
	}

	public static void showAchievements()
	{
		PluginStandIn.Record("PlayGameServices", "showAchievements");
	}

	public static void showQuestList()
	{
		PluginStandIn.Record("PlayGameServices", "showQuestList");
	}

	/// <summary>Adds steps toward the achievement; steps count as percent when the step total is unknown.</summary>
	public static void incrementAchievement(string achievementId, int numSteps)
	{
		PluginStandIn.Record("PlayGameServices", "incrementAchievement", achievementId, numSteps);
		var a = GetAchievement(achievementId);
		var wasDone = a.progress >= 100f;
		a.completedSteps += numSteps;
		a.progress = a.numberOfSteps > 0
			? Mathf.Min(100f, 100f * a.completedSteps / a.numberOfSteps)
			: Mathf.Min(100f, a.completedSteps);
		var nowDone = a.progress >= 100f;
		PluginStandIn.Later(() =>
		{
			if (_signedIn) GPGManager.Incremented(achievementId, !wasDone && nowDone);
			else GPGManager.IncrementFailed(achievementId, "not signed in");
		});
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		PluginStandIn.Record("PlayGameServices", "unlockAchievement", achievementId, showsCompletionNotification);
		var a = GetAchievement(achievementId);
		var wasDone = a.progress >= 100f;
		a.progress = 100f;
		PluginStandIn.Later(() => GPGManager.Unlocked(achievementId, !wasDone));
	}

	public static void revealAchievement(string achievementId)
	{
		PluginStandIn.Record("PlayGameServices", "revealAchievement", achievementId);
		GetAchievement(achievementId);
		PluginStandIn.Later(() => GPGManager.Revealed(achievementId));
	}

	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		return new List<GPGAchievementMetadata>(_achievements.Values);
	}

	public static void loadAllEvents()
	{
		PluginStandIn.Record("PlayGameServices", "loadAllEvents");
		PluginStandIn.Later(() => GPGManager.EventsLoaded(new List<GPGEvent>(_events.Values)));
	}

	public static void incrementEvent(string eventId, int steps)
	{
		PluginStandIn.Record("PlayGameServices", "incrementEvent", eventId, steps);
		GPGEvent e;
		var key = eventId ?? "";
		if (!_events.TryGetValue(key, out e))
			_events[key] = e = new GPGEvent { eventId = eventId, name = eventId, eventDescription = "" };
		e.count += steps;
	}

	private static GPGAchievementMetadata GetAchievement(string id)
	{
		GPGAchievementMetadata a;
		var key = id ?? "";
		if (!_achievements.TryGetValue(key, out a))
			_achievements[key] = a = new GPGAchievementMetadata { achievementId = id, name = id };
		return a;
	}
}
