/*
 * Keeps one cloned social component per platform info asset supported on the running platform,
 * keyed by that info. Static helpers look these up and fan leaderboard and achievement calls out
 * to them. The singleton is set up either by its own Awake or lazily by the instance getter, which
 * searches the scene and runs Init. Every helper goes through GetSocialPlatforms, so with no
 * instance they see an empty set and return 0 or do nothing.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

using P31;

using Vellatix;
using Vellatix.Social;

public class SocialPlatforms : MonoBehaviour
{
	#region Inspector Variables

	/// <summary>
	/// Chooses which diagnostics are logged; the default Important keeps warnings and errors and
	/// drops plain logs.
	/// </summary>
	[SerializeField] DebugMode _debugMode = DebugMode.Important;

	#endregion

	#region Nonserialized Variables

	static SocialPlatforms _instance;

	/// <summary>
	/// Filled by Init; AddOrSet replaces an earlier entry for the same platform info.
	/// </summary>
	readonly Dictionary<SocialPlatformInfo, ISocial> _platforms
		= new Dictionary<SocialPlatformInfo, ISocial>();

	#endregion

	#region Methods

	/// <summary>
	/// Falls back to the default Important while no instance exists, so a missing instance is
	/// still reported.
	/// </summary>
	public static DebugMode debugMode
	{
		get { return _instance != null ? _instance._debugMode : DebugMode.Important; }
	}

	public static SocialPlatforms instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = Find.First<SocialPlatforms>();

				if(_instance != null)
				{
					_instance.Init();
				}
			}
			if(_instance == null && debugMode.IsFlag(DebugMode.Error))
			{
				Debug.LogError("No SocialPlatforms on scene");
			}

			return _instance;
		}
	}

	void Awake()
	{
		if(MonoBehaviourUtils.CheckGlobalInstance(this, ref _instance))
		{
			Init();
		}
	}

	void Init()
	{
		if(debugMode.IsFlag(DebugMode.Log))
		{
			Debug.Log(
				"Start initialize SocialPlatforms for "
					+ Application.platform
					+ ": "
					+ Assets.GetItems<SocialPlatformInfo>()
						.Where(p => p.Supported())
						.PrintAll()
				);
		}

		// Only platform infos that report Supported for the current platform get a social. One
		// without a "prefab" SocialBase is skipped and stays absent, so TryGetSocial later treats
		// it as unsupported.
		foreach(SocialPlatformInfo info in Assets.GetItems<SocialPlatformInfo>()
			.Where(p => p.Supported())
			)
		{
			SocialBase prefab = info.GetComponent<SocialBase>("prefab");
			if(prefab == null)
			{
				if(debugMode.IsFlag(DebugMode.Warning))
				{
					Debug.LogWarning("No social prefab for " + info);
				}

				continue;
			}

			// Each platform gets its own clone of the prefab, registered under its info.
			SocialBase instance = prefab.Clone();
			instance.transform.ResetPRS(transform);

			_platforms.AddOrSet(info, instance);
		}
	}

	/// <summary>
	/// Returns a fresh empty dictionary when there is no instance, so callers can always iterate
	/// the result.
	/// </summary>
	static IDictionary<SocialPlatformInfo, ISocial> GetSocialPlatforms()
	{
		SocialPlatforms instance = SocialPlatforms.instance;

		if(instance == null)
		{
			return new Dictionary<SocialPlatformInfo, ISocial>(0);
		}

		return instance._platforms;
	}

	public static ISocial GetSocial(SocialPlatformInfo platformInfo)
	{
		ISocial social;

		if(TryGetSocial(platformInfo, out social))
		{
			return social;
		}

		return null;
	}

	/// <summary>
	/// Returns false with a null social when there is no instance, when the platform has no
	/// registered social, or when the entry is null; the latter two are logged according to
	/// debugMode.
	/// </summary>
	public static bool TryGetSocial(
		SocialPlatformInfo platformInfo,
		out ISocial social
		)
	{
		SocialPlatforms instance = SocialPlatforms.instance;

		if(instance == null)
		{
			social = null;

			return false;
		}

		if(!GetSocialPlatforms()
			.TryGetValue(platformInfo, out social)
			)
		{
			if(debugMode.IsFlag(DebugMode.Warning))
			{
				Debug.LogWarning(
					"Social platform " + platformInfo + " doesn't supported for "
						+ Application.platform
					);
			}
			return false;
		}

		if(social == null)
		{
			if(debugMode.IsFlag(DebugMode.Error))
			{
				Debug.LogError("No social platform for " + platformInfo);
			}

			return false;
		}

		return true;
	}

	/// <summary>
	/// Lazy iterators over the live dictionary: entries are read as they are enumerated, and adding
	/// platforms during enumeration would throw.
	/// </summary>
	public static IEnumerable<ISocial> GetSocials()
	{
		foreach(var pair in GetSocialPlatforms())
		{
			yield return pair.Value;
		}
	}

	public static IEnumerable<SocialPlatformInfo> GetPlatforms()
	{
		foreach(var pair in GetSocialPlatforms())
		{
			yield return pair.Key;
		}
	}

	/// <summary>
	/// Reports only to platforms where the player is logged in and the leaderboard has a non-empty
	/// key, and returns how many reports were started. With three platforms, two logged in and one
	/// of those lacking a key, it returns 1. The callback may be null; otherwise it receives each
	/// platform with its result.
	/// </summary>
	public static int ReportScoreForEveryPlatform(
		LeaderboardInfo leaderboardInfo, int score,
		Action<SocialPlatformInfo, bool> callback
		)
	{
		int count = 0;

		foreach(var pair in GetSocialPlatforms())
		{
			SocialPlatformInfo platformInfo = pair.Key;
			ISocial social = pair.Value;

			if(!social.isLoggedIn)
			{
				continue;
			}

			LeaderboardInfo.PlatformKey key
				= leaderboardInfo.GetPlatformKey(platformInfo);
			if(key == null || string.IsNullOrEmpty(key.key))
			{
				continue;
			}

			count++;

			if(debugMode.IsFlag(DebugMode.Log))
			{
				Debug.Log(
					"Start report score " + leaderboardInfo
						+ " for " + platformInfo
					);
			}

			social.ReportScore(
				score, key.key,
				r =>
				{
					if(callback != null)
					{
						callback(platformInfo, r);
					}
				}
				);
		}

		return count;
	}

	/// <summary>
	/// Calls back false at once when the platform has no social or the leaderboard has no key for
	/// it; otherwise the social's ReportScore delivers the result.
	/// </summary>
	public static void ReportScore(
		SocialPlatformInfo platformInfo,
		LeaderboardInfo leaderboardInfo, int score,
		Action<bool> callback
		)
	{
		ISocial social;

		string key = leaderboardInfo.GetKey(platformInfo);
		if(!TryGetSocial(platformInfo, out social)
			|| string.IsNullOrEmpty(key)
			)
		{
			if(callback != null)
			{
				callback(false);
			}

			return;
		}

		social.ReportScore(score, key, callback);
	}

	public static void ShowLeaderboards(SocialPlatformInfo platformInfo)
	{
		ISocial social;
		if(!TryGetSocial(platformInfo, out social))
		{
			return;
		}

		social.ShowLeaderboards();
	}
	#endregion

	#region Achievements

	/// <summary>
	/// Initializes achievements on every registered social whether or not the player is logged in,
	/// and returns the number of platforms.
	/// </summary>
	public static int InitAchievements()
	{
		int platformsCount = 0;
		foreach(var pair in GetSocialPlatforms())
		{
			ISocial social = pair.Value;

			platformsCount++;

			social.InitAchievements();
		}

		return platformsCount;
	}

	/// <summary>
	/// Counts every platform with a social but syncs only those where the player is logged in.
	/// </summary>
	public static int SyncAchievments()
	{
		int count = 0;
		foreach(var pair in GetSocialPlatforms())
		{
			SocialPlatformInfo platformInfo = pair.Key;
			ISocial social;
			if(!TryGetSocial(platformInfo, out social))
			{
				continue;
			}

			count++;

			if(social.isLoggedIn)
			{
				social.SyncAchievments();
			}
		}

		return count;
	}

	public static void ShowAchievments(SocialPlatformInfo platformInfo)
	{
		ISocial social;
		if(!TryGetSocial(platformInfo, out social))
		{
			return;
		}

		if(social.isLoggedIn)
		{
			social.ShowAchievments();
		}
	}

	/// <summary>
	/// Returns the number of platforms that have a key for this achievement, including ones where
	/// the player is logged out and nothing is sent, so the count can exceed the number of unlock
	/// requests sent.
	/// </summary>
	public static int UnlockAchievment(
		AAchievment achievment,
		Action<bool> callback
		)
	{
		int platformsCount = 0;
		foreach(var pair in GetSocialPlatforms())
		{
			SocialPlatformInfo platformInfo = pair.Key;
			ISocial social = pair.Value;

			AAchievment.PlatformKey key
				= achievment.GetPlatformKey(platformInfo);
			if(key == null || string.IsNullOrEmpty(key.key))
			{
				continue;
			}

			platformsCount++;

			if(social.isLoggedIn)
			{
				social.UnlockAchievment(key.key, callback);
			}
		}

		return platformsCount;
	}

	/// <summary>
	/// Counts the same way as UnlockAchievment; logged-in platforms receive the achievement's
	/// current and max values as progress.
	/// </summary>
	public static int ProgressAchievment(
		AAchievment achievment,
		Action<bool> callback
		)
	{
		int platformsCount = 0;
		foreach(var pair in GetSocialPlatforms())
		{
			SocialPlatformInfo platformInfo = pair.Key;
			ISocial social = pair.Value;

			AAchievment.PlatformKey key
				= achievment.GetPlatformKey(platformInfo);
			if(key == null || string.IsNullOrEmpty(key.key))
			{
				continue;
			}

			platformsCount++;

			if(debugMode.IsFlag(DebugMode.Log))
			{
				Debug.Log(
					"Start report score " + achievment + " for " + platformInfo
					);
			}

			if(social.isLoggedIn)
			{
				social.ReportAchievment(
					key.key, achievment.currentValue, achievment.maxValue,
					callback);
			}
		}

		return platformsCount;
	}
	#endregion

	/// <summary>
	/// Bit flags tested with IsFlag: All is 0x07 and Important is 0x06, so Important passes the
	/// Warning and Error checks but not Log.
	/// </summary>
	[Flags]
	public enum DebugMode : byte
	{
		None		= 0x00,
		Log			= 0x01,
		Warning		= 0x02,
		Error		= 0x04,
		All			= Log
						| Warning
						| Error,
		Important	= Warning
						| Error
	}
}
