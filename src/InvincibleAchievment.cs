/*
 * Adds one for every completed quest and checks against maxValue. Start assigns 0 to the parent's
 * currentValue.
 */
using UnityEngine;

public class InvincibleAchievment : Achievment
{
    [SerializeField] private int _questCompleted;

    private void Start()
    {
        parent.currentValue = 0;
    }
    private void OnEnable()
    {
        Messenger.AddListener<QuestInfo>(QuestInfo.EventType.QuestComplete, OnQuestComplete);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener<QuestInfo>(QuestInfo.EventType.QuestComplete, OnQuestComplete);
    }
    private void OnQuestComplete(QuestInfo questInfo)
    {
        AddProgressAndCheck(1);
    }
}
