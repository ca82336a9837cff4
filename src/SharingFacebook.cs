/*
 * Shares a game result to Facebook through FacebookSocial's share dialog and records an analytics
 * event. If the player is signed out, the data is held, sign-in is started, and the share is
 * posted when that platform reports a login. The dialog's title, description and optional
 * recipient come from localized keys and from paths read out of the shared Hash.
 */
using UnityEngine;
using System.Collections.Generic;
using Vellatix;
using Vellatix.Social;

public class SharingFacebook : SharingBase
{
    private const string fbGameLink = "https://www.facebook.com/appcenter/example_game";
    public string pictureUrl;
    public string headerTextKey;
    public string descriptionTextKey;
    public string analyticsKey;
    public string[] descriptionArgs;
    public string toArg;
    /// <summary>
    /// Share waiting for sign-in; only the latest one is kept, since each new Share replaces it.
    /// </summary>
    private Hash _lastData;

    private SocialPlatformInfo _platformInfo;
    private FacebookSocial _social;

    private void Awake()
    {
        _platformInfo = SocialController.GetFacebookPlatform();
        _social = SocialPlatforms.GetSocial(_platformInfo) as FacebookSocial;
    }

    private void OnEnable()
    {
        SocialBase.PlatformLoggedIn += OnPlatformLoggedIn;
    }

    private void OnDisable()
    {
        SocialBase.PlatformLoggedIn -= OnPlatformLoggedIn;
    }

    private void OnPlatformLoggedIn(SocialPlatformInfo platformInfo)
    {
        if (platformInfo == _platformInfo && _lastData != null)
        {
            var data = _lastData;
            // Cleared before sharing, so a second login event cannot post the same data again.
            _lastData = null;
            FacebookShare(data);
        }
    }

    public override void Share(Hash hash)
    {
        if (!_social.isLoggedIn)
        {
            _lastData = hash;
            _social.Login();
            return;
        }
        FacebookShare(hash);
    }

    private void FacebookShare(Hash hash)
    {
        var dict = new Dictionary<string, string>();
        dict.Add("link", fbGameLink);
        dict.Add("name", headerTextKey.Localize());
        dict.Add("picture", pictureUrl);
        dict.Add("description", GetDescription(hash));
        // The "to" field is added only when toArg names a path with a non-empty value.
        var to = GetDataValue(hash, toArg);
        if (!string.IsNullOrEmpty(to))
        {
            dict.Add("to", to);
        }
        _social.ShowShareDialog(dict);
        AnalyticsHelper.FireGoogleAnalyticEvent(new GAGamePlayGeneral
        {
            action = GAGamePlayGeneral.ActionType.Social,
            label = analyticsKey,
            value = 1
        });
    }

    protected virtual string GetDescription(Hash data)
    {
        // Each entry of descriptionArgs is a path in the hash, and its value fills the matching
        // argument of the localized description.
        var args = descriptionArgs.Select(p => GetDataValue(data, p)).ToArray();
        return descriptionTextKey.Localize(args);
    }

    private string GetDataValue(Hash hash, string path)
    {
        // An empty path gives null; a missing value gives an empty string.
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return hash.GetString(path, string.Empty);
    }
}
