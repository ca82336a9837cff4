/*
 * Hosts the runtime trackers of all unfinished achievements under one container and forwards their
 * Complete and Progress events to the social platforms. Start waits for the social controller,
 * initializes platform achievements, and syncs them when reporting is allowed. It then parents
 * every incomplete tracker under _container. The container is active only while the tutorial quest
 * is completed, so trackers get no OnEnable subscriptions before that. This is rechecked on quest
 * completion, on a new game and on profile load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievmentContainer : MonoBehaviour
{
    [SerializeField] private Transform _container;
    [SerializeField] private QuestInfo _tutorialQuest;

    private void OnEnable()
    {
        Messenger.AddListener<AAchievment>(Achievment.EventType.Complete, OnComplete);
        Messenger.AddListener<AAchievment>(Achievment.EventType.Progress, OnProgress);
        Messenger.AddListener<QuestInfo>(QuestInfo.EventType.QuestComplete, CheckTutorialComplete);
        Messenger.AddListener(Achievment.EventType.NewGame, OnNewGame);
        // Profile load reuses OnNewGame, so loading a profile also rechecks the tutorial state.
        Messenger.AddListener(Profile.EventType.ProfileLoaded, OnNewGame);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener<AAchievment>(Achievment.EventType.Complete, OnComplete);
        Messenger.RemoveListener<AAchievment>(Achievment.EventType.Progress, OnProgress);
        Messenger.RemoveListener<QuestInfo>(QuestInfo.EventType.QuestComplete, CheckTutorialComplete);
        Messenger.RemoveListener(Achievment.EventType.NewGame, OnNewGame);
        Messenger.RemoveListener(Profile.EventType.ProfileLoaded, OnNewGame);
    }

    private void Start()
    {
        StartCoroutine(CoInitialize());
    }

    private IEnumerator CoInitialize()
    {
        yield return SocialController.instance.WaitForInitialization();
        SocialPlatforms.InitAchievements();
        if (SocialController.instance.CanReportSocial())
        {
            SocialPlatforms.SyncAchievments();
        }
        InitAchievments();
        CheckTutorialComplete();
    }

    private void InitAchievments()
    {
        var achievements = Assets.GetItems<AAchievment>();
        foreach (var achievement in achievements)
        {
            if (!achievement.isCompleted)
            {
                var a = achievement.GetAchievment();
                // Completed achievements get no tracker. Reparenting under _container makes each
                // tracker active or inactive along with the container.
                a.transform.parent = _container;
            }
        }
    }

    private void OnComplete(AAchievment achievment)
    {
        var platformsCount = SocialPlatforms.UnlockAchievment(achievment, (bool result) =>
        {
            Debug.Log(string.Format(">>>Achievement {0} reported : {1}", achievment.name, result));
        });
        Debug.Log(string.Format(">>>Achievement {0} sended to {1} socials", achievment.name, platformsCount));
    }

    private void OnProgress(AAchievment achievment)
    {
        SocialPlatforms.ProgressAchievment(achievment, (result) =>
        {
        });
    }

    /// <summary>
    /// The optional parameter lets this method serve as the QuestComplete listener and also be
    /// called directly; the argument itself is never read.
    /// </summary>
    private void CheckTutorialComplete(QuestInfo questInfo = null)
    {
        _container.gameObject.SetActive(_tutorialQuest.state == QuestState.Completed);
    }

    private void OnNewGame()
    {
        CheckTutorialComplete();
    }
}
