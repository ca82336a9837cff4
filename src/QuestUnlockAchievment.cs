/*
 * Completes when the configured quest completes. It also completes on enable if that quest is
 * already completed, so a quest finished while this tracker was disabled still counts.
 */
using UnityEngine;

public class QuestUnlockAchievment : Achievment
{
    public QuestInfo quest;

    private void OnEnable()
    {
        Messenger.AddListener<QuestInfo>(QuestInfo.EventType.QuestComplete, OnQuestComplete);
        if (quest.state == QuestState.Completed)
        {
            Complete();
        }
    }
    private void OnDisable()
    {
        Messenger.RemoveListener<QuestInfo>(QuestInfo.EventType.QuestComplete, OnQuestComplete);
    }

    private void OnQuestComplete(QuestInfo quest)
    {
        if (quest == this.quest)
        {
            Complete();
        }
    }
}
