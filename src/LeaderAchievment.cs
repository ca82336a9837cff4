/*
 * Adds one for every battle won and checks for completion. Collecting battle resources assigns 0
 * to the parent's currentValue.
 */
using UnityEngine;

public class LeaderAchievment : Achievment
{
    private void OnEnable()
    {
        Messenger.AddListener(SailQuestTasks.EventType.CompleteAllTasks, OnBattleWin);
        Messenger.AddListener(GameResourceInfo.EventType.CollectBattleResources, OnCollectCrew);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener(SailQuestTasks.EventType.CompleteAllTasks, OnBattleWin);
        Messenger.RemoveListener(GameResourceInfo.EventType.CollectBattleResources, OnCollectCrew);
    }

    private void OnCollectCrew()
    {
        parent.currentValue = 0;
    }

    private void OnBattleWin()
    {
        AddProgressAndCheck(1);
    }
}
