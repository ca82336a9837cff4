// Shared part of the plug-in stand-ins for Prime31 (Facebook for Android, Google Play Game
// Services, Google Cloud Messaging): the test player the sign-ins answer with, the record of what
// the game asked the plug-ins to show, and the hidden object that fires their events a frame later.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One call the game made on a plug-in that would have shown something or sent something.</summary>
public class PluginRequest
{
	public string plugin;
	public string method;
	public object[] args;

	public override string ToString()
	{
		var parts = new List<string>();
		foreach (var a in args ?? new object[0]) parts.Add(Format(a));
		return plugin + "." + method + "(" + string.Join(", ", parts.ToArray()) + ")";
	}

	private static string Format(object a)
	{
		if (a == null) return "null";
		var dict = a as Dictionary<string, string>;
		if (dict != null)
		{
			var items = new List<string>();
			foreach (var p in dict) items.Add(p.Key + "=" + p.Value);
			return "{" + string.Join(", ", items.ToArray()) + "}";
		}
		var arr = a as string[];
		if (arr != null) return "[" + string.Join(", ", arr) + "]";
		return a.ToString();
	}
}

/// <summary>
/// Settings and records of the Prime31 stand-ins. The host and the tests set the test player here
/// before the game signs in, and read <see cref="requests"/> for the dialogs and screens asked for.
/// </summary>
public static class PluginStandIn
{
	// Facebook (FacebookAndroid, Facebook)
	public static string facebookUserId = "100000000000001";
	public static string facebookUserName = "Test Player";
	/// <summary>The Graph stand-in accepts this token.</summary>
	public static string facebookAccessToken = "test-access-token";
	public static bool facebookLoginSucceeds = true;

	// Google Play Game Services (PlayGameServices)
	public static string googlePlayerId = "g-test-player";
	public static string googlePlayerName = "Test Player";
	public static string googleAvatarUrl = "content://com.google.android.gms.games/images/test-avatar";
	public static bool googleSignInSucceeds = true;
	/// <summary>Other players the leaderboard score queries list (GoogleSocial takes them as friends).</summary>
	public static readonly List<string> googleFriendIds = new List<string>();

	// Google Cloud Messaging
	public static string gcmRegistrationId = "test-gcm-registration-id";
	public static bool gcmRegistrationSucceeds = true;

	/// <summary>When true the plug-ins' events fire inside the call instead of on the next frame.</summary>
	public static bool synchronous;

	/// <summary>What the game asked the plug-ins to show or send, oldest first.</summary>
	public static readonly List<PluginRequest> requests = new List<PluginRequest>();
	public static event Action<PluginRequest> requested;

	internal static void Record(string plugin, string method, params object[] args)
	{
		var r = new PluginRequest { plugin = plugin, method = method, args = args };
		requests.Add(r);
		var h = requested;
		if (h != null) h(r);
	}

	/// <summary>Requests of one plug-in method, e.g. Requests("FacebookAndroid", "showDialog").</summary>
	public static List<PluginRequest> Requests(string plugin, string method)
	{
		return requests.FindAll(r => r.plugin == plugin && (method == null || r.method == method));
	}

	/// <summary>Runs action on the next frame (or now when synchronous).</summary>
	internal static void Later(Action action)
	{
		if (synchronous) { action(); return; }
		PluginStandInRunner.Enqueue(action);
	}

	/// <summary>Runs the actions queued for the next frame now (for tests that drive no frames).</summary>
	public static void Flush()
	{
		PluginStandInRunner.RunPending();
	}

	/// <summary>Signs everything out and forgets the records; the settings go back to their defaults.</summary>
	public static void Reset()
	{
		facebookUserId = "100000000000001";
		facebookUserName = "Test Player";
		facebookAccessToken = "test-access-token";
		facebookLoginSucceeds = true;
		googlePlayerId = "g-test-player";
		googlePlayerName = "Test Player";
		googleAvatarUrl = "content://com.google.android.gms.games/images/test-avatar";
		googleSignInSucceeds = true;
		googleFriendIds.Clear();
		gcmRegistrationId = "test-gcm-registration-id";
		gcmRegistrationSucceeds = true;
		synchronous = false;
		requests.Clear();
		PluginStandInRunner.Clear();
		Prime31.FacebookAndroid.ResetSession();
		PlayGameServices.ResetState();
	}
}

/// <summary>Hidden object (kept across scenes) whose Update fires the plug-ins' queued events.</summary>
public class PluginStandInRunner : MonoBehaviour
{
	private static PluginStandInRunner _instance;
	private static List<Action> _queue = new List<Action>();

	internal static void Enqueue(Action action)
	{
		_queue.Add(action);
		if (_instance == null)
		{
			var go = new GameObject("PluginStandIns");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_instance = go.AddComponent<PluginStandInRunner>();
		}
	}

	internal static void Clear()
	{
		_queue.Clear();
	}

	internal static void RunPending()
	{
		if (_queue.Count == 0) return;
		var now = _queue;
		_queue = new List<Action>();
		foreach (var a in now)
		{
			// Each event is its own message from the plug-in in Unity: one failing does not stop the rest.
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	private void Update()
	{
		RunPending();
	}
}
