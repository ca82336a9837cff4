/*
 * The game's session with its server. On Start it waits a little for the social platforms, then
 * sets GameServer's identities (device, Facebook, Game Center, Google) and user name and logs in;
 * a later Facebook or Google login logs in again so the server links the new identity. The first
 * login answer, good or bad, marks the manager initialized; only a received profile allows social
 * reporting. It also keeps the rivals and the profile's events for the map, each loaded by a
 * coroutine that ends when the server has answered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vellatix.Social;

public class GameServerManager : MonoBehaviour
{
	/// <summary>
	/// How long Start waits for the social platforms to initialize before the first login.
	/// </summary>
	[SerializeField] private float _socialWaitTime = 5f;
	/// <summary>
	/// How long the rivals query waits for the Facebook friends list.
	/// </summary>
	[SerializeField] private float _friendsWaitTime = 10f;
	/// <summary>
	/// Resources folder of the country flag textures, named by lower-case country code.
	/// </summary>
	[SerializeField] private string _flagsPath = "Flags";

	private static GameServerManager _instance;

	private bool _isInitialized;
	private LocalServerProfile _localProfile;
	private List<ServerEvent> _profileEvents = new List<ServerEvent>();
	private ServerProfile[] _enemiesProfiles = new ServerProfile[0];
	private readonly Dictionary<string, Texture2D> _flags = new Dictionary<string, Texture2D>();

	public static GameServerManager instance { get { return _instance; } }

	/// <summary>
	/// True once the first login has been answered, whether or not it brought a profile.
	/// </summary>
	public bool isInitialized { get { return _isInitialized; } }
	public bool canReportSocial { get { return _localProfile != null; } }
	public bool banned { get { return _localProfile != null && _localProfile.banned; } }
	public IEnumerable<ServerEvent> profileEvents { get { return _profileEvents; } }
	public IEnumerable<ServerProfile> enemiesProfiles { get { return _enemiesProfiles; } }

	/// <summary>
	/// The profile of the last successful login, or null.
	/// </summary>
	public LocalServerProfile localProfile { get { return _localProfile; } }

	void Awake()
	{
		this.CheckGlobalInstance(ref _instance);
	}

	void OnEnable()
	{
		Messenger.AddListener<string>(SocialController.EventType.FacebookLogin, OnSocialLogin);
		Messenger.AddListener<string>(SocialController.EventType.GoogleLogin, OnSocialLogin);
	}

	void OnDisable()
	{
		Messenger.RemoveListener<string>(SocialController.EventType.FacebookLogin, OnSocialLogin);
		Messenger.RemoveListener<string>(SocialController.EventType.GoogleLogin, OnSocialLogin);
	}

	void Start()
	{
		StartCoroutine(C_Initialize());
	}

	IEnumerator C_Initialize()
	{
		SocialController socialController = SocialController.instance;
		if (socialController != null)
		{
			yield return StartCoroutine(socialController.CoWaitForSocialInitialization(_socialWaitTime));
		}
		InitializeGameServer();
	}

	void OnSocialLogin(string playerId)
	{
		InitializeGameServer();
	}

	public void InitializeGameServer()
	{
		string deviceId = SystemInfo.deviceUniqueIdentifier;
		string facebookId = null;
		string gameCenterId = null;
		string googleId = null;
		if (SocialController.instance != null)
		{
			facebookId = GetSocialId(SocialController.GetFacebookPlatform());
			gameCenterId = GetSocialId(SocialController.GetGameCenterPlatform());
			googleId = GetSocialId(SocialController.GetGooglePlayPlatform());
		}
		if (string.IsNullOrEmpty(deviceId))
		{
			deviceId = null;
		}

		string userName = Profile.instance != null ? Profile.instance.userName : string.Empty;
		GameServer.Initialize(userName, deviceId, facebookId, gameCenterId, googleId);

		// Without any identity the login would ask for one again through GameServer.identities.
		if (deviceId == null && facebookId == null && gameCenterId == null && googleId == null)
		{
			Debug.LogError("No identity for the game server");
			return;
		}

		GameServer.Login(OnLogin);
	}

	/// <summary>
	/// The player id of a supported, initialized and logged-in platform, otherwise null.
	/// </summary>
	static string GetSocialId(SocialPlatformInfo platformInfo)
	{
		if (platformInfo == null || !platformInfo.Supported())
		{
			return null;
		}
		ISocial social = SocialPlatforms.GetSocial(platformInfo);
		if (social == null || !social.isInitialized || !social.isLoggedIn)
		{
			return null;
		}
		string id = social.playerId;
		return string.IsNullOrEmpty(id) ? null : id;
	}

	void OnLogin(LocalServerProfile profile)
	{
		if (profile != null)
		{
			_localProfile = profile;
		}
		else
		{
			Debug.LogWarning("Game server login failed");
		}
		_isInitialized = true;
	}

	public Coroutine LoadProfileEvents()
	{
		return StartCoroutine(C_LoadProfileEvents());
	}

	IEnumerator C_LoadProfileEvents()
	{
		bool done = false;
		GameServer.GetEvents(events =>
		{
			_profileEvents = new List<ServerEvent>(events ?? new ServerEvent[0]);
			done = true;
		});
		while (!done)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Asks for rivals near the player's level, Facebook friends first when Facebook is logged in.
	/// </summary>
	public Coroutine LoadEnemiesServerProfile()
	{
		return StartCoroutine(C_LoadEnemiesServerProfile());
	}

	IEnumerator C_LoadEnemiesServerProfile()
	{
		string[] friends = new string[0];
		ISocial facebook = GetLoggedInFacebook();
		if (facebook != null)
		{
			bool gotFriends = false;
			facebook.GetFriends(ids =>
			{
				friends = ids ?? new string[0];
				gotFriends = true;
			});
			float endTime = Time.realtimeSinceStartup + _friendsWaitTime;
			while (!gotFriends && Time.realtimeSinceStartup < endTime)
			{
				yield return null;
			}
		}

		bool done = false;
		GameServer.GetProfiles(Profile.instance.level, friends, profiles =>
		{
			// A profile whose ships could not be read has nothing to show on the map.
			_enemiesProfiles = (profiles ?? new ServerProfile[0]).Where(p => p != null && p.ships != null).ToArray();
			done = true;
		});
		while (!done)
		{
			yield return null;
		}
	}

	static ISocial GetLoggedInFacebook()
	{
		if (SocialController.instance == null)
		{
			return null;
		}
		SocialPlatformInfo platformInfo = SocialController.GetFacebookPlatform();
		if (platformInfo == null || !platformInfo.Supported())
		{
			return null;
		}
		ISocial social = SocialPlatforms.GetSocial(platformInfo);
		if (social == null || !social.isInitialized || !social.isLoggedIn)
		{
			return null;
		}
		return social;
	}

	/// <summary>
	/// Removes the events on the server; on success they leave profileEvents too.
	/// </summary>
	public Coroutine RemoveProfileEvents(IEnumerable<ServerEvent> events, Action<bool> callback)
	{
		return StartCoroutine(C_RemoveProfileEvents(events.ToArray(), callback));
	}

	IEnumerator C_RemoveProfileEvents(ServerEvent[] events, Action<bool> callback)
	{
		bool done = false;
		bool result = false;
		GameServer.RemoveEvents(events, r =>
		{
			result = r;
			done = true;
		});
		while (!done)
		{
			yield return null;
		}
		if (result)
		{
			_profileEvents.RemoveAll(e => events.Contains(e));
		}
		callback.SafeInvoke(result);
	}

	/// <summary>
	/// Marks the events consumed on the server and then here.
	/// </summary>
	public Coroutine ConsumeEvents(IEnumerable<ServerEvent> events, Action<bool> callback)
	{
		return StartCoroutine(C_ConsumeEvents(events.ToArray(), callback));
	}

	IEnumerator C_ConsumeEvents(ServerEvent[] events, Action<bool> callback)
	{
		bool done = false;
		bool result = false;
		GameServer.ConsumeEvents(events, r =>
		{
			result = r;
			done = true;
		});
		while (!done)
		{
			yield return null;
		}
		if (result)
		{
			events.ForEach(e => e.MarkConsumed());
		}
		callback.SafeInvoke(result);
	}

	/// <summary>
	/// The flag texture for a country code from the flags folder, cached; null when there is no
	/// code or no such texture.
	/// </summary>
	public Texture2D LoadFlagTexture(string countryCode)
	{
		if (string.IsNullOrEmpty(countryCode))
		{
			return null;
		}
		string key = countryCode.ToLowerInvariant();
		Texture2D flag;
		if (!_flags.TryGetValue(key, out flag))
		{
			flag = Resources.Load<Texture2D>(_flagsPath + "/" + key);
			_flags.Add(key, flag);
		}
		return flag;
	}

	public enum EventType
	{
		LoseBattleServerProfile = 0,
		WinBattleServerProfile = 1,
		WinBattleServerEvent = 2,
	}
}
