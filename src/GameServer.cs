/*
 * Wraps each game-server command as a static call that builds a Hash of arguments, sends it
 * through the three-argument Post and passes the parsed reply to a callback. That Post adds the
 * device token and platform and serializes the Hash to JSON. It also attaches a Base64 MD5 digest
 * of that JSON followed by a fixed suffix. The four player identities live in one shared array
 * that many requests send; the identities getter asks GameServerManager to initialize when every
 * slot is empty. Login records the server time, and GetCurrentServerTime advances it by the local
 * real-time clock from then on.
 */
using System;
using System.Collections.Generic;
using Vellatix;
using UnityEngine;

static public class GameServer
{
	/// <summary>
	/// Slot order is device, Facebook, Game Center, Google Play, matching the Initialize overload
	/// and the id properties below; a fresh array holds four nulls.
	/// </summary>
	static private string[] _identities = new string[4];

	/// <summary>
	/// Base URL for every request, read once from GameSettings with a built-in default.
	/// </summary>
	static readonly string serverPath = GameSettings.Get("serverPath", "http://api.game-service.example");

	//------------------------------------------------------------------------------
	static GameServer()
	{
		// Until Login calls SetCurrentServerTime, the server clock is anchored to local
		// DateTime.Now, so GetCurrentServerTime returns local time plus elapsed real time.
		_serverSyncTime = DateTime.Now;
		_localSyncTime = Time.realtimeSinceStartup;
		GCM.Register();
	}

	public static void GetTopLeaderboardPlayers(Action<OnlineLeaderboardRecord[]> callback)
	{
		var request = new Hash();

		Post("getOnlineInfiniteBattleLeaderboardTopPlayers", request, 
			web => 
		{
			// Each result child becomes a record, and its position in the server's order
			// overwrites whatever index the JSON held; for example, the third entry gets index 2.
			var array = web.hash.GetChildren("result").Select(h => JsonUtils.CreateInstance <OnlineLeaderboardRecord>(h)).ToArray();
			for (int i = 0; i < array.Length; i ++)
			{
				array[i].index = i;
			}
			MakeSameNames(array);
			callback.SafeInvoke(array);
		});
	}

	public static void GetFriendsLeaderboardPlayers(string myId, string[] friends, Action<OnlineLeaderboardRecord[]> callback)
	{
		var request = new Hash();
		request.Set("id", myId);
		request.Set("friends", friends);

		Post("getOnlineInfiniteBattleLeaderboardFriends", request, 
			web => 
		{
			// Friend results are sorted by scores and not renumbered, so index keeps the decoded
			// value, which is -1 when the key is absent.
			var array = web.hash.GetChildren("result").Select(h => JsonUtils.CreateInstance <OnlineLeaderboardRecord>(h)).ToArraySorted(r => r.scores);
			MakeSameNames(array);
			callback.SafeInvoke(array);
		});
	}

	public static void PostScores(string[] ids, string[] names, int scores, Action<bool> callback)
	{
		var request = new Hash();
		request.Set("ids", ids);
		request.Set("names", names);
		request.Set("scores", scores);

		Post("postOnlineInfiniteBattleLeaderboardResult", request, web => 
		{
			// Reports true only if the request succeeded and the reply's result is true; any
			// transport error yields false.
			callback.SafeInvoke (
				!web.hasError && web.hash.GetBool("result", false)
				);
		});
	}

	public static void InvitePlayer(string myId, string myName, string playerId, Action<bool> callback)
	{
		var request = new Hash();
		request.Set("senderId", myId);
		request.Set("senderName", myName);
		request.Set("recipientId", playerId);

		Post("sendMultiplayerInvite", request, web => 
		{
			callback.SafeInvoke (
				!web.hasError && web.hash.GetBool("result", false)
				);
		});
	}

	/// <summary>
	/// Shares user objects across records: the first record seen for each id supplies the instance,
	/// so every later mention of that id points to the same object and shows its name. Example: if
	/// record 0 has user1 with id "a" and name "Ann" and record 3 has user2 with id "a" and name
	/// "Anna", both end up referencing the "Ann" object.
	/// </summary>
	public static void MakeSameNames(OnlineLeaderboardRecord[] records)
	{
		var dict = new Dictionary<string, OnlineLeaderboardUser>();

		foreach (var r in records)
		{
			if (!dict.ContainsKey(r.user1.id))
			{
				dict.Add(r.user1.id, r.user1);
			}
			if (!dict.ContainsKey(r.user2.id))
			{
				dict.Add(r.user2.id, r.user2);
			}
		}

		// This second pass runs after the dictionary holds every id, so each lookup finds an
		// entry.
		foreach (var r in records)
		{
			r.user1 = dict.GetValue(r.user1.id);
			r.user2 = dict.GetValue(r.user2.id);
		}
	}

	//=== Properties: ======================================================
	static public string[] identities	{ get 	{ 
				// Only when all four slots are null or empty does it ask GameServerManager to
				// initialize. The field is read after that call, so an array assigned by
				// Initialize during the call is what gets returned.
				if (_identities.All(i => string.IsNullOrEmpty(i))) {
					GameServerManager.instance.InitializeGameServer();
				}
				return _identities; } }

	static public string userName		{ set; get; }
	static public bool loggedIn			{ private set; get; }
	static public bool isInitialized	{ private set; get; }

	//=== Public Functions: ================================================
	static public void Initialize()
	{
		// Clears every identity and the name, so the next identities read triggers the
		// initialization request again.
		_identities = new string[4];
		userName = string.Empty;
	}

	static public void Initialize(string userName, string deviceId, string facebookId, string gameCenterId, string googleId)
	{
		// This order decides which slot each id property reads.
		_identities = new string[4] {
			deviceId, facebookId, gameCenterId, googleId
		};
		GameServer.userName = userName;
	}

	static public void Post(string commandName, Hash data, Action<Web> completed, Action<string> errorCompleted)
	{
		Post(commandName, data, (web) => {
			// Exactly one of the two callbacks runs: the error text goes to errorCompleted and
			// successful replies go to completed.
			if (web.hasError) errorCompleted(web.error);
			else completed(web);
		});
	}

	/// <summary>
	/// On failure it logs the error and calls callback with defaultValue, skipping completed.
	/// Callers pass their own result callback here so that failures still get an answer, such as an
	/// empty array or null.
	/// </summary>
	static public void Post<T>(string commandName, Hash data, Action<Web> completed, Action<T> callback, T defaultValue = default(T))
	{
		Post(commandName, data, (web) => {
			if (web.hasError)
			{
				Debug.Log(web.error);
				callback(defaultValue);
			}
			else completed(web);
		});
	}

	static public void Post(string commandName, Hash data, Action<Web> completed)
	{
		// The device token is added only when GCM has a non-empty ID; otherwise the key is left
		// out.
		if (!string.IsNullOrEmpty(GCM.ID))
		{
			Debug.Log("Device token = " + GCM.ID);
			data.Set("deviceToken", GCM.ID);
		}

		// Keys are written into the caller's Hash itself, so that Hash carries them afterwards.
		data.Set("platform", Application.platform.ToString());
		
		var web = new Web();
		web.server = serverPath;
		web.path = "cmd";
		web.args["command"] = commandName;
		
		// The JSON is taken after deviceToken and platform are set, so the digest covers them too.
		var jsonString = data.ToString();
		web.args["data"] = jsonString;
		
		// MD5 is computed over the bytes StreamWriter produces (UTF-8 by default) for the JSON
		// followed by a fixed suffix.
		var md5 = System.Security.Cryptography.MD5.Create();
		var memoryStream = new System.IO.MemoryStream();
		var writer = new System.IO.StreamWriter(memoryStream);
		writer.Write(jsonString);
		writer.Write("SIGNATURE_SALT_PLACEHOLDER");
		// Close flushes the writer's buffer into the memory stream; without it ToArray could
		// return fewer bytes. MemoryStream.ToArray still works after the stream is closed.
		writer.Close();
		
		web.args["md5"] = Convert.ToBase64String(md5.ComputeHash(memoryStream.ToArray()));
		
		WebUtils.Post(web, completed );
	}

	static public void GetCountrySettings(string countryCode, string platformId, Action<CountrySettings> completed)
	{
		var args = new Hash();
		args.Set("country", countryCode);
		args.Set("platformId", platformId);

		// completed also serves as the error callback, so a failed request reports
		// default(CountrySettings).
		Post<CountrySettings>("countrySettings", args, (web) => {
			var result = web.hash.GetCoding<CountrySettings>("result", null);
			Debug.Log("ADS COUNTRY SETTINGS : " + result);
			if (result != null) 
				completed(result);
			else 
				completed(null);
		}, completed);
	}
	
	/// <summary>
	/// The count is cached for 60 seconds of Time.time. An older query time triggers GetEvents, and
	/// so does the starting value of negative infinity; GetEvents refreshes the count before
	/// completed runs. Example: with the last query at 100 s, a call at 130 s reuses the cached
	/// count and a call at 170 s fetches again.
	/// </summary>
	static public void GetEventsCount(Action<int> completed)
	{
		if (Time.time - _eventsLastQueryTime > 60)
		{
			// On failure GetEvents passes back an empty array without touching the count or query
			// time, so completed gets the previous count and the next call retries.
			GetEvents(list => {
				completed(_eventsCount);
			});
		}
		else
		{
			completed(_eventsCount);
		}
	}
	static int _eventsCount = 0;
	static float _eventsLastQueryTime = Mathf.NegativeInfinity;

	static public void CreateEvent(ServerEvent e, Action<bool> completed)
	{
		var args = new Hash();
		// The event writes its own fields into args; no identities are added here.
		e.Encode(args);
				
		Post("eventCreate", args, (web) => {
			completed(web.hash.GetBool("result", false));
		});
	}

	static public void GetEvents(Action<ServerEvent[]> onFetched)
	{
		var args = new Hash();
		args.Set("identities", identities);
		
		// Count and timestamp change only on success, because Post<T> sends errors straight to
		// onFetched with the empty default.
		Post<ServerEvent[]>("events", args, (web) => {
			var list = ServerEvent.FromHash(web.hash.GetChildren("result")).ToArray();
			_eventsCount = list.Length;
			_eventsLastQueryTime = Time.time;
			onFetched(list);
		}, onFetched, new ServerEvent[0]);
	}
	
	static public void RemoveEvents(IEnumerable<ServerEvent> events, Action<bool> completed)
	{
		var args = new Hash();
		args.Set("identities", identities);
		// Only the event ids are sent.
		args.Set("events", events.Select(e => e.id).ToArray());
		
		Post("eventsRemove", args, (web) => {
			completed(web.hash.GetBool("result", false));
		});
	}

	static public void ConsumeEvents(IEnumerable<ServerEvent> events, Action<bool> completed)
	{
		var args = new Hash();
		args.Set("identities", identities);
		args.Set("events", events.Select(e => e.id).ToArray());

		Post("eventsConsume", args, (web) => {
			completed(!web.hasError && web.hash.GetBool("result", false));
		});
	}
	
	static public void LeaderboardOverall(Action<IEnumerable<LeaderboardItem>> completed)
	{
		var args = new Hash();
		args.Set("identities", identities);
		
		Post("leaderboardOverall", args, (web) => {
			// Select is lazy: records are created when completed enumerates the sequence, and
			// again on every further enumeration.
			var list = web.hash.GetEnumerable<Hash>("result").Select(h => JsonUtils.CreateInstance<LeaderboardItem>(h));
			completed(list);
		});
	}

	static public void LeaderboardFriends(string[] friends, Action<IEnumerable<LeaderboardItem>> completed)
	{
		var args = new Hash();
		args.Set("identities", identities);
		args.Set("friends", friends);
		
		Post("leaderboardFriends", args, (web) => {
			var list = web.hash.GetEnumerable<Hash>("result").Select(h => JsonUtils.CreateInstance<LeaderboardItem>(h));
			completed(list);
		});
	}

	static public void LeaderboardCountry(string country, Action<IEnumerable<LeaderboardItem>> completed)
	{
		var args = new Hash();
		args.Set("identities", identities);
		args.Set("country", country);
		
		Post("leaderboardCountry", args, (web) => {
			var list = web.hash.GetEnumerable<Hash>("result").Select(h => JsonUtils.CreateInstance<LeaderboardItem>(h));
			completed(list);
		});
	}
	
	//=== Properties: ======================================================	
	static public string deviceId 
	{
		// These setters write into the current array directly and bypass the initialization check
		// in identities.
		get { return _identities[0]; }
		set {_identities[0] = value;}
	}
	static public string facebookId 
	{
		get { return _identities[1]; }
		set {_identities[1] = value;}
	}
	static public string gameCenterId 
	{
		get { return _identities[2]; }
		set {_identities[2] = value;}
	}
	static public string googlePlayGameId 
	{
		get { return _identities[3]; }
		set {_identities[3] = value;}
	}

	//=== Public Functions: ================================================
	static public void UpdateProfile(LocalServerProfile p, Action<bool> completed)
	{
		var args = new Hash();
		
		// The profile writes its own fields; unlike most calls, no identities are added here.
		p.Encode(args);
		Debug.Log("profileUpdate\n" + args);

		Post("profileUpdate", args, (web) => {
			completed(!web.hasError);
		});
	}
	
	static public void GetProfiles(int level, string[] friends, Action<ServerProfile[]> completed)
	{
		var args = new Hash();
		args.Set("identities", identities);
		args.Set("level", level);
		args.Set("friends", friends);
		
		Post<ServerProfile[]>("profiles", args, (web) => { 
			completed(web.hash.GetEnumerable<Hash>("result").Select(h => JsonUtils.CreateInstance<ServerProfile>(h)).ToArray());
		}, completed, new ServerProfile[0]);
	}

	static public void Login(Action<LocalServerProfile> callback)
	{
		var args = new Hash();
		args.Set("identities", identities);
		Debug.Log("Hash to server:\n" + args);

		// Passing callback with null as the error path means a failed login reports a null profile
		// and skips offers and time sync.
		Post<LocalServerProfile>("login", args, web => {
			Debug.Log("Login hash from server:\n" + web.hash);
			var hash = web.hash.GetChild("result");
			var profile = new LocalServerProfile(hash);
			// The caller gets the profile before special offers and the server clock are set up,
			// so code inside the callback still sees the old server time.
			callback(profile);

			// Staff with special offers
			IEnumerable<Hash> offers = hash.GetChildren("specialOffers");
			DateTime serverDateTime;
			hash.TryGet("serverTime", out serverDateTime);
			// Offers receive both the server time and local DateTime.Now; the server time then
			// becomes the new clock anchor.
			SpecialOffers.instance.InitOffers(offers, serverDateTime, DateTime.Now);

			SetCurrentServerTime(serverDateTime);
		}, callback, null);
	}

	static public void GetProfileForSync(Action<IEnumerable<LocalServerProfile>> callback)
	{
		var args = new Hash();
		// Looks profiles up by Facebook id only.
		args.Set("facebookId", facebookId);
		Debug.Log("Hash to server:\n" + args);
		
		Post<IEnumerable<LocalServerProfile>>("profileForSync", args, web => {
			if (web.hasError)
			{
				Debug.LogError(string.Format ("Error from server: {0}", web.error));
				callback(new List<LocalServerProfile>());
			}
			else
			{
				Debug.Log("ProfileForSync hash from server:\n" + web.hash);
				callback(web.hash.GetEnumerable<Hash>("result").Select(h => JsonUtils.CreateInstance<LocalServerProfile>(h)).ToArray());
			}
		}, callback, null);
	}

	static public void GetProfile(string identity, Action<ServerProfile> callback)
	{
		var args = new Hash();
		// Sends a single identity instead of the shared identities array.
		args.Set("identities", new string[] {identity});
		
		Post<ServerProfile>("profile", args, web => {
			ServerProfile profile;
			web.hash.TryGetCoding<ServerProfile>("result", out profile);
			callback(profile);
		}, callback, null);
	}

	static public void ValidatePurchase(GooglePurchase p, Action<bool> callback)
	{
		var args = new Hash();
		args.Set("identities", identities);
		
		// Purchase fields are grouped into a nested receipt Hash, and the signature sits beside it
		// at the top level.
		var receipt = new Hash();
		receipt.Set("orderId", p.orderId);
		receipt.Set("packageName", p.packageName);
		receipt.Set("productId", p.productId);
		receipt.Set("purchaseTime", p.purchaseTime);
		receipt.Set("purchaseState", p.purchaseState);
		receipt.Set("developerPayload", p.developerPayload);
		receipt.Set("purchaseToken", p.purchaseToken);
		
		args.Set("receipt", receipt);
		args.Set("signature", p.signature);
		args.Set("ga", GAInfo());
		
		
		Post("validateAndroidPurchase", args, web => {
			// A null callback is allowed here, and the result is then dropped.
			if (callback != null) callback(web.hash.GetBool("result", false));
		});
	}

	/// <summary>
	/// Adds the analytics build, user id and session id to the validation request.
	/// </summary>
	private static Hash GAInfo()
	{
		Hash hash = new Hash();
		hash.Set("build", GA.SettingsGA.Build);
		hash.Set("userId", GA.API.GenericInfo.UserID);
		hash.Set("sessionId", GA.API.GenericInfo.SessionID);
		return hash;
	}
	
	/// <summary>
	/// Together with the next field this forms the clock anchor: a server DateTime and the local
	/// real-time seconds at which it arrived.
	/// </summary>
	private static DateTime _serverSyncTime;
	private static float _localSyncTime;
	private static bool _timeSynced = false;

	public static bool timeSynced { get { return _timeSynced; } }
	private static void SetCurrentServerTime(DateTime serverTime)
	{
		_serverSyncTime = serverTime;
		_localSyncTime = Time.realtimeSinceStartup;
		_timeSynced = true;
	}

	public static DateTime GetCurrentServerTime()
	{
		// Adds the real time elapsed since the anchor. Example: an anchor of 12:00:00 taken at
		// realtimeSinceStartup 100.0 gives 12:00:45.5 at 145.5.
		return _serverSyncTime + TimeSpan.FromSeconds(Time.realtimeSinceStartup - _localSyncTime);
	}
}
