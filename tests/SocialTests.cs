/*
 * Drives the game's social layer through the booted test world: the editor login, Facebook sign-in
 * with Graph friends and scores, publish reauthorization, Google Play Games sign-in with
 * achievements, scores, events and quests, sign-in prompts on resume, and feed sharing. Boot gives
 * the device a new identifier and waits for the game server manager, and the helpers fetch each
 * platform's social from SocialPlatforms. Logins are scripted through PluginStandIn fields and
 * GUI.SimulateClick on the testing module's buttons. World.RunUntil polls frames until each
 * asynchronous step lands, and Dispose resets the static GameServer after every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using Prime31;
using UnityEngine;
using Vellatix;
using Vellatix.Social;
using Xunit;

/// <summary>
/// xUnit builds one instance per test and calls Dispose after it, so GameServer is reinitialized
/// between every pair of tests.
/// </summary>
public class SocialTests : IDisposable
{
	// The game server client is static: forget this device's identities, as a new process would.
	public void Dispose() { GameServer.Initialize(); }

	/// <summary>
	/// With device null every call looks like a new device; passing a fixed string lets a test come
	/// back as a device already seen. It returns only once GameServerManager is initialized, so
	/// callers can use the server at once.
	/// </summary>
	internal static void Boot(RuntimePlatform platform = RuntimePlatform.WindowsEditor, string device = null)
	{
		// The "N" format gives 32 hex digits with no hyphens.
		SystemInfo.deviceUniqueIdentifier = device ?? "social-" + Guid.NewGuid().ToString("N");
		World.Boot(platform);
		World.RunUntil(() => GameServerManager.instance.isInitialized);
	}

	/// <summary>
	/// Yields null both when no social is registered for the platform and when the one found is
	/// another type, since as gives null on a type mismatch.
	/// </summary>
	internal static T Social<T>(SocialPlatformInfo info) where T : class { return SocialPlatforms.GetSocial(info) as T; }
	internal static FacebookSocialMobile Facebook() { return Social<FacebookSocialMobile>(SocialController.GetFacebookPlatform()); }
	internal static GoogleSocial Google() { return Social<GoogleSocial>(SocialController.GetGooglePlayPlatform()); }
	/// <summary>
	/// Every call the game made to that plugin method, in order; tests read its Count, Last() or
	/// Single().
	/// </summary>
	static List<PluginRequest> Requests(string plugin, string method) { return PluginStandIn.Requests(plugin, method); }

	/// <summary>A new Facebook test player on the Graph and the sign-in stand-ins, logged in from the testing module's row.</summary>
	internal static FacebookSocialMobile LoginFacebook(string id)
	{
		// The Graph entry must exist before the click, because the login reads the player's name
		// from it.
		GameHost.server.SetGraphPlayer(id, "Ann " + id);
		PluginStandIn.facebookUserId = id;
		FacebookSocialMobile fb = Facebook();
		// The click is simulated only after the button shows up among the drawn frame's buttons.
		World.RunUntil(() => GUI.frameButtons.Contains("Facebook login"));
		GUI.SimulateClick("Facebook login");
		// The wait ends on this id, not on isLoggedIn, so a session under some earlier id does not
		// end it.
		World.RunUntil(() => fb.playerId == id);
		return fb;
	}

	[Fact]
	public void EditorSocialLogsInFromTheTestingModule()
	{
		Boot();
		// Needs SocialBase to finish initialization by default: EditorSocial has no StartInitialization.
		World.RunUntil(() => GUI.frameButtons.Contains("Editor login"), 5);
		// On the editor platform exactly one social is registered; Single throws on none or on
		// more.
		ISocial social = SocialPlatforms.GetSocials().Single();
		Assert.IsType<EditorSocial>(social);
		Assert.Null(SocialPlatforms.GetSocial(SocialController.GetFacebookPlatform()));
		GUI.SimulateClick("Editor login");
		World.RunUntil(() => GUI.frameButtons.Contains("Editor logout"), 5);
		Assert.StartsWith("fb:", social.playerId);
		// Reports go only to logged-in platforms with a key for the leaderboard.
		var board = Assets.GetItem<LeaderboardInfo>("HighScore");
		Assert.Equal(1, SocialPlatforms.ReportScoreForEveryPlatform(board, 7, null));
		Assert.Equal(0, SocialPlatforms.ReportScoreForEveryPlatform(Assets.GetItem<LeaderboardInfo>("InfiniteBattle"), 7, null));
		GUI.SimulateClick("Editor logout");
		World.RunUntil(() => !social.isLoggedIn, 5);
		// The same board that counted 1 now counts 0, so here the logout alone stops the report.
		Assert.Equal(0, SocialPlatforms.ReportScoreForEveryPlatform(board, 7, null));
	}

	[Fact]
	public void FacebookLoginLinksTheServerProfileAndReachesTheGraph()
	{
		Boot(RuntimePlatform.Android);
		// The friend id is built from the player id, so each run's friend is new on the server.
		string id = "fb-" + Guid.NewGuid().ToString("N"), friend = id + "-friend";
		GameHost.server.AddGraphFriend(friend, "Bob");
		FacebookSocialMobile fb = LoginFacebook(id);
		Assert.Equal("Ann " + id, fb.playerName);
		// The logged-in event logs the game in again with the Facebook identity.
		World.RunUntil(() => GameHost.server.FindProfile(null, id) != null);
		Assert.Equal(id, GameServer.facebookId);
		World.RunUntil(() => SocialController.instance.myAvatar != null);
		string[] friends = null;
		// The callback comes later; friends staying null means no answer yet.
		fb.GetFriends(f => friends = f);
		World.RunUntil(() => friends != null);
		Assert.Contains(friend, friends);
		// A report without a callback, which the editor backend allows, posts and answers no one.
		var thrown = new List<string>();
		// Only exception logs are kept, and the test expects none from a report with a null
		// callback.
		Action<string, string, LogType> hook = (text, stack, type) => { if (type == LogType.Exception) thrown.Add(text); };
		Debug.onLog += hook;
		try
		{
			fb.ReportScore(41, null);
			// graphScores is read under the server's syncRoot lock on every poll.
			World.RunUntil(() => { lock (GameHost.server.syncRoot) return GameHost.server.graphScores.ContainsKey(id); });
			bool posted = false;
			fb.ReportScore(42, r => posted = r);
			World.RunUntil(() => posted);
		}
		finally { Debug.onLog -= hook; }
		Assert.Empty(thrown);
		// The later report of 42 replaced the earlier 41 for this id.
		lock (GameHost.server.syncRoot) Assert.Equal(42, GameHost.server.graphScores[id]);
		fb.InviteFriends();
		// Inviting opens the plugin dialog with "apprequests" as its first argument.
		Assert.Equal("apprequests", Requests("FacebookAndroid", "showDialog").Last().args[0]);

		// The session stays on the device: the next start is logged in without asking, until logout.
		StartProfileTests.Restart(RuntimePlatform.Android);
		// The game was booted again, so the social is fetched anew rather than reused.
		fb = Facebook();
		World.RunUntil(() => fb.playerId == id);
		Assert.Empty(Requests("FacebookAndroid", "loginWithReadPermissions"));
		fb.Logout();
		Assert.False(fb.isLoggedIn);
		// Logout clears the state at once, with no frames run.
		Assert.Null(fb.playerId);
		StartProfileTests.Restart(RuntimePlatform.Android);
		// Facebook() is called on each poll because the restart builds a new social.
		World.RunUntil(() => Facebook().isInitialized);
		Assert.False(Facebook().isLoggedIn);
	}

	/// <summary>
	/// If the private field is renamed, GetField returns null and GetValue throws, which fails the
	/// test.
	/// </summary>
	static bool Reauthorized(FacebookSocialMobile fb)
	{
		return (bool)typeof(FacebookSocialMobile).GetField("_reauthorizedOk", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fb);
	}

	[Fact]
	public void PublishReauthorizationResultIsKept()
	{
		Boot(RuntimePlatform.Android);
		FacebookSocialMobile fb = Facebook();
		fb.LoginWrite();
		World.RunUntil(() => FacebookAndroid.getSessionPermissions().Contains("publish_stream"));
		Assert.True(Reauthorized(fb));

		fb.Logout();
		// The refusal is set only when the publish request is seen, so the read login made before
		// it still succeeds.
		Action<PluginRequest> refuse = r => { if (r.method == "loginWithPublishPermissions") PluginStandIn.facebookLoginSucceeds = false; };
		PluginStandIn.requested += refuse;
		try
		{
			fb.LoginWrite();
			// The count of 2 includes the request from the first LoginWrite.
			World.RunUntil(() => Requests("FacebookAndroid", "loginWithPublishPermissions").Count == 2);
			PlayerLoop.RunFrames(3);
			Assert.True(fb.isLoggedIn);
			Assert.False(Reauthorized(fb));
		}
		finally { PluginStandIn.requested -= refuse; }
	}

	[Fact]
	public void LoginOnAnOpenSessionCompletesAndLoginWriteAsksForPublishRights()
	{
		Boot(RuntimePlatform.Android);
		FacebookSocialMobile fb = LoginFacebook("fb-" + Guid.NewGuid().ToString("N"));
		bool loggedIn = false;
		// The handler is added while already logged in, so the event must come from this second
		// Login.
		fb.LoggedIn += () => loggedIn = true;
		fb.Login();
		World.RunUntil(() => loggedIn);
		fb.LoginWrite();
		World.RunUntil(() => FacebookAndroid.getSessionPermissions().Contains("publish_stream"));
		Assert.True(Reauthorized(fb));
	}

	[Fact]
	public void GoogleSignInShowsWaitingLinksTheProfileAndSubmitsScores()
	{
		Boot(RuntimePlatform.Android);
		string id = "g-" + Guid.NewGuid().ToString("N");
		PluginStandIn.googlePlayerId = id;
		PluginStandIn.googleFriendIds.Add(id + "-friend");
		GoogleSocial google = Google();
		// PlayerLoop.objects is scanned for the Waiting object, which starts inactive.
		GameObject waiting = PlayerLoop.objects.First(o => o.name == "Waiting");
		Assert.False(waiting.activeSelf); // off until the game shows it
		Assets.GetItem<QuestInfo>("Quest_MQ_Tutorial_1").Complete(); // its achievement is unlocked while signed out
		World.RunUntil(() => Assets.GetItem<AAchievment>("QuestUnlock").isCompleted);
		google.Login();
		// Login turns the waiting object on before any frame runs.
		Assert.True(waiting.activeSelf);
		World.RunUntil(() => google.isLoggedIn);
		World.RunUntil(() => !waiting.activeSelf);
		Assert.True(RegistryGame.LoadSocialData()["Google"]["loggedIn"].boolean);
		// The achievements meet the service's by their keys, both ways.
		PlayGameServices.SetAchievement("CgkIbuilder", 100f);
		SocialPlatforms.SyncAchievments();
		Assert.True(Assets.GetItem<AAchievment>("Builder").isCompleted);
		Assert.Equal("CgkIquestunlock", Requests("PlayGameServices", "unlockAchievement").Single().args[0]);
		// Progress reaches the service as the steps it lacks, however often the same value is reported.
		AAchievment invincible = Assets.GetItem<AAchievment>("Invincible");
		invincible.currentValue = 3;
		SocialPlatforms.ProgressAchievment(invincible, null);
		SocialPlatforms.ProgressAchievment(invincible, null);
		// Reported twice at 3, the service holds 3 completed steps, not 6.
		Assert.Equal(3, PlayGameServices.getAllAchievementMetadata().Single(a => a.achievementId == "CgkIinvincible").completedSteps);
		// The Google id is looked up in the fourth identity slot.
		World.RunUntil(() => GameHost.server.FindProfile(null, null, null, id) != null);
		World.RunUntil(() => SocialController.instance.myAvatar != null);

		SocialController.instance.PostHighScore();
		// The high score posted is the profile's experience.
		World.RunUntil(() => PlayGameServices.GetSubmittedScore("CgkIhighscore") == Profile.instance.experiense);
		string[] friends = null;
		google.GetFriends(f => friends = f);
		World.RunUntil(() => friends != null);
		Assert.Contains(id + "-friend", friends);

		google.SendEvent("ev-" + id, 3);
		Assert.Equal(3, PlayGameServices.GetEventCount("ev-" + id));
		GPGQuest completed = null;
		Action<GPGQuest> onQuest = q => completed = q;
		GoogleSocial.questCompleted += onQuest;
		try
		{
			// The handler is removed in the finally so the static event holds nothing after this
			// test.
			PlayGameServices.SimulateQuestCompleted(new GPGQuest { questId = "q1" });
			World.RunUntil(() => completed != null, 3);
		}
		finally { GoogleSocial.questCompleted -= onQuest; }
	}

	[Fact]
	public void ResumePromptsGoogleSignInAfterTheTutorialUpToTheCapAndNoticesSignOut()
	{
		Boot(RuntimePlatform.Android);
		// Every prompt fails, so each later resume can prompt again.
		PluginStandIn.googleSignInSucceeds = false;
		Func<int> prompts = () => Requests("PlayGameServices", "authenticate").Count;
		Action resume = () => { PlayerLoop.Pause(true); PlayerLoop.Pause(false); PlayerLoop.RunFrames(3); };
		resume();
		Assert.Equal(0, prompts());
		Assets.GetItem<QuestInfo>("Quest_MQ_Tutorial_1").state = QuestState.Completed;
		resume();
		resume();
		resume();
		// No prompt came before the tutorial; after it, three resumes give only 2 prompts, the
		// cap.
		Assert.Equal(2, prompts());

		// A sign-out while paused is noticed on resume and clears the saved flag.
		PluginStandIn.googleSignInSucceeds = true;
		GoogleSocial google = Google();
		google.Login();
		World.RunUntil(() => google.isLoggedIn);
		bool loggedOut = false;
		Action onLogout = () => loggedOut = true;
		Messenger.AddListener(SocialController.EventType.GoogleLogout, onLogout);
		PlayGameServices.signOut();
		resume();
		Messenger.RemoveListener(SocialController.EventType.GoogleLogout, onLogout);
		Assert.True(loggedOut);
		Assert.False(RegistryGame.LoadSocialData()["Google"]["loggedIn"].boolean);
		// Another account that signs in then is itself, not the one that signed out.
		PluginStandIn.googlePlayerId = "g-other-" + Guid.NewGuid().ToString("N");
		google.Login();
		World.RunUntil(() => google.isLoggedIn);
		Assert.Equal(PluginStandIn.googlePlayerId, google.playerId);
	}

	[Fact]
	public void FacebookShareWaitsForLoginThenOpensTheFeedDialog()
	{
		Boot(RuntimePlatform.Android);
		// The SharingManager is found by scanning every object for that component.
		SharingManager manager = PlayerLoop.objects.Select(o => o.GetComponent<SharingManager>()).First(m => m != null);
		SharingBase share = manager.GetSharing(Assets.GetItem<SharingInfo>("Facebook"));
		var hash = new Hash();
		hash.Set("score", 120);
		hash.Set("ship", "Brig");
		hash.Set("to", "friend-1");
		Assert.True(share.CanShare(hash));
		// The Graph player is set for whatever id PluginStandIn holds, so the login the share
		// waits for can finish.
		GameHost.server.SetGraphPlayer(PluginStandIn.facebookUserId, "Ann");
		share.Share(hash);
		World.RunUntil(() => Requests("FacebookAndroid", "showDialog").Count == 1);
		PluginRequest dialog = Requests("FacebookAndroid", "showDialog")[0];
		var args = (Dictionary<string, string>)dialog.args[1];
		Assert.Equal("feed", dialog.args[0]);
		Assert.Equal("friend-1", args["to"]);
		// Name and description are built from the hash's score and ship.
		Assert.Equal(("Victory at sea", "I scored 120 on my Brig. Can you beat that?"), (args["name"], args["description"]));
		// The other sharing asset refuses this same hash.
		Assert.False(manager.GetSharing(Assets.GetItem<SharingInfo>("Kamcord")).CanShare(hash));

		var item = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Sharing/UISharingItem")).GetComponent<UISharingItem>();
		item.SetItem(null, Assets.GetItem<SharingInfo>("Facebook"));
		// The label shows the reward of the Facebook sharing asset.
		Assert.Equal("Share and get 5 pearls", item.GetComponentInChildren<UILabel>().text);
	}
}
