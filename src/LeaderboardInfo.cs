/*
 * Maps a leaderboard to its identifier on each social platform. Lookups compare the platform
 * objects and return the first matching entry.
 */
using System;
using UnityEngine;

public class LeaderboardInfo : Asset
{
    [Serializable]
    public class PlatformKey
    {
        public SocialPlatformInfo platform;
        public string key;
    }

    public PlatformKey[] platformKeys;

    public PlatformKey GetPlatformKey(SocialPlatformInfo platformInfo)
    {
        foreach (var info in platformKeys)
        {
            if (info.platform == platformInfo)
                return info;
        }
        return null;
    }

    public bool HasPlatformKey(SocialPlatformInfo platformInfo)
    {
        return GetPlatformKey(platformInfo) != null;
    }

    /// <summary>
    /// An unsupported platform logs a warning and yields an empty string, so callers can test
    /// HasPlatformKey first.
    /// </summary>
    public string GetKey(SocialPlatformInfo platformInfo)
    {
        var info = GetPlatformKey(platformInfo);
        if (info != null)
            return info.key;

        Debug.LogWarning("Platform " + platformInfo + " doesn't supported this leaderboard", this);
        return string.Empty;
    }
}
