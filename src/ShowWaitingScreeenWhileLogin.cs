/*
 * Shows the waiting screen from the start of sign-in on its own platform until login succeeds or
 * fails, for at most _maxWaitingTime seconds.
 */
using System.Collections;
using Vellatix;
using Vellatix.Social;
using UnityEngine;
using System.Collections.Generic;

public class ShowWaitingScreeenWhileLogin : MonoBehaviour
{
    [SerializeField]
    private float _maxWaitingTime = 15f;

    private SocialPlatformInfo _platformInfo;
    private bool _waiting;


    private void Awake()
    {
        _platformInfo = AssetResourceUtils.GetAsset<SocialPlatformInfo>(this);
    }

    private void OnEnable()
    {
        SocialBase.PlatformStartLogin += OnPlatformStartLogin;
        SocialBase.PlatformLoggedIn += OnPlatformLoggedIn;
        SocialBase.PlatformLoginFailed += OnPlatformLoginFailed;
    }

    private void OnDisable()
    {
        SocialBase.PlatformStartLogin -= OnPlatformStartLogin;
        SocialBase.PlatformLoggedIn -= OnPlatformLoggedIn;
        SocialBase.PlatformLoginFailed -= OnPlatformLoginFailed;
    }

    private void OnPlatformStartLogin(SocialPlatformInfo info)
    {
        if (info == _platformInfo)
        {
            _waiting = true;
            // Restarting means a repeated login start begins a new timeout instead of running two
            // waits.
            this.RestartCoroutine(C_Wait);
        }
    }

    private void OnPlatformLoggedIn(SocialPlatformInfo info)
    {
        if (info == _platformInfo)
        {
            _waiting = false;
        }
    }

    private void OnPlatformLoginFailed(SocialPlatformInfo info)
    {
        if (info == _platformInfo)
        {
            _waiting = false;
        }
    }

    private IEnumerator C_Wait()
    {
        // Polls once per frame and hides the screen on success, on failure or at the time limit;
        // for example, a start at 100 s with the default 15 s hides it by 115 s at the latest.
        var endTime = Time.time + _maxWaitingTime;
        UIGame.instance.ShowWaiting();
        while (_waiting && Time.time < endTime)
        {
            yield return 0;
        }
        UIGame.instance.HideWaiting();
    }
}
