/*
 * Serialized achievement asset whose node holds progress: the completed flag, the current and
 * previous values, and custom fields. It maps each social platform to that platform's achievement
 * key. It also lazily clones a runtime Achievment prefab that does the event tracking. Setting
 * isCompleted to true destroys that runtime object, and currentValue only moves upward or back to
 * 0, keeping the replaced value in previousValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AAchievment : Asset
{
    [Serializable]
    public class PlatformKey
    {
        public SocialPlatformInfo platform;
        public string key;
    }

    [SerializeField] private int _specialResourceReward;
    private Achievment _achievment;
    public int specialResourceReward { get { return _specialResourceReward; } }
    public PlatformKey[] platformKeys;

    /// <summary>
    /// Linear search that returns the first entry whose platform equals the given one. It returns
    /// null when none matches, including when platformKeys is empty.
    /// </summary>
    public PlatformKey GetPlatformKey(SocialPlatformInfo platformInfo)
    {
        foreach (PlatformKey platformKey in platformKeys)
        {
            if (platformKey.platform == platformInfo)
            {
                return platformKey;
            }
        }
        return null;
    }
    public bool HasPlatformKey (SocialPlatformInfo platformInfo)
    {
        return GetPlatformKey(platformInfo) != null;
    }
    public string GetKey(SocialPlatformInfo platformInfo)
    {
        var pk = GetPlatformKey(platformInfo);
        if (pk != null)
        {
            return pk.key;
        }
        else
        {
            Debug.LogWarning("Platform " + platformInfo + " doesn't supported this achievment", this);
            return string.Empty;
        }
    }
    public bool isCompleted
    {
        get { return node.GetInChildOrDefault<bool>("isCompleted", n => n.boolean, false); }
        set
        {
            node["isCompleted"].boolean = value;
            if (value && _achievment != null)
            {
                Destroy(_achievment.gameObject);
            }
        }
    }
    public Node fields { get { return node["fields"]; } }// for custom fields
    public int maxValue;
    public int currentValue
    {
        get { return node["currentValue"].int32; }
        set
        {
            // Only increases and resets to 0 are stored. For example, with a current value of 3,
            // setting 5 stores previous 3 and current 5, setting 0 stores previous 3 and current 0,
            // while setting 2 or 3 changes nothing.
            if (value > currentValue || value == 0)
            {
                previousValue = node["currentValue"].int32;
                node["currentValue"].int32 = value;
            }
        }
    }
    public int previousValue
    {
        get { return node["previousValue"].int32; }
        set { node["previousValue"].int32 = value; }
    }

    public Achievment GetAchievment()
    {
        if (_achievment == null)
        {
            // The clone is cached in _achievment, so later calls and the isCompleted setter act on
            // the same instance.
            _achievment = Load<Achievment>("prefab").Clone<Achievment>();
        }
        return _achievment;
    }

    public virtual void CheckValues()
    {
        Achievment achievment = GetAchievment();
        // The clone runs CheckValues so its subclass can fill in values such as maxValue, then it
        // is destroyed at once. Unity's null check then lets GetAchievment create a fresh clone
        // next time.
        achievment.CheckValues();
        DestroyImmediate(achievment.gameObject);
    }

    public string achievmentName { get { return GetString("title"); } }

    public static IEnumerable<AAchievment> GetAchievements()
    {
        return Assets.GetItems<AAchievment>();
    }
    public static Dictionary<string, AAchievment> GetAchievementsDictionary()
    {
        Dictionary<string, AAchievment> achievmentDictionary = new Dictionary<string, AAchievment>();
        foreach (var instance in GetAchievements())
        {
            var platformKey = instance.GetPlatformKey(SocialController.GetGooglePlayPlatform());
            if (platformKey == null)
            {
                continue;
            }
            // Achievements with no key for this platform were skipped above. Dictionary.Add throws
            // if two assets share the same key.
            achievmentDictionary.Add(platformKey.key, instance);
        }
        return achievmentDictionary;
    }
}
