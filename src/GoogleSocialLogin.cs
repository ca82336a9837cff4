/*
 * Asks the player once to sign in with Google after the tutorial, capped at a saved number of
 * attempts. Each time the app resumes, it reloads the attempt count, waits for the social backend
 * to initialise and then checks the gates. The count is raised and saved before Login runs, so a
 * prompt the player cancels still counts. With _maxLoginAttemts at 3, the player is prompted on at
 * most three resumes in total.
 */
using Vellatix;
using Vellatix.Social;
using System.Collections;
using UnityEngine;

public class GoogleSocialLogin : MonoBehaviour
{
    [SerializeField]
    private QuestInfo _tutorialQuest;

    [SerializeField]
    private int _sessionsBeforeLogin;

    [SerializeField]
    private int _maxLoginAttemts;

    private ISocial _social;
    private int _loginAttempts;

    private void Awake()
    {
        _social = GetComponent<GoogleSocial>();
    }

    private void OnApplicationPause(bool pause)
    {
        if(!pause)
        {
            Load();
            // Restarting drops any wait still pending from an earlier resume, so CheckLogin runs
            // at most once per resume.
            this.RestartCoroutine(C_WaitForInit);
        }
    }

    private IEnumerator C_WaitForInit()
    {
        while (!_social.isInitialized)
            yield return 0;

        CheckLogin();
    }

    private void CheckLogin()
    {
        if (_social.isLoggedIn)
            return;

        if (_loginAttempts >= _maxLoginAttemts)
            return;

        // Players who have not completed the tutorial quest are never prompted.
        if(_tutorialQuest.state != QuestState.Completed)
            return;

        var sessions = VellatixAnalytics.instance.sessions;
        if (sessions < _sessionsBeforeLogin)
            return;

        _loginAttempts++;
        Save();

        _social.Login();
    }

    private void Load()
    {
        // Both Load and Save use the "loginAttempts" value under the "GPGSLogin" node of global
        // game data.
        var node = RegistryGame.LoadGlobalGameData()["GPGSLogin"];
        _loginAttempts = node["loginAttempts"].int32;
    }

    private void Save()
    {
        var node = RegistryGame.LoadGlobalGameData()["GPGSLogin"];
        node["loginAttempts"].int32 = _loginAttempts;
        RegistryGame.SaveGlobalData();
    }
}
