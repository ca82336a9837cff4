/*
 * Completes as soon as an infinite battle task starts while the active sail controller is a
 * QuestSailController.
 */
using UnityEngine;

public class CoolFighterAchievment : Achievment
{
    private void OnEnable()
    {
        Messenger.AddListener(InfiniteBattleTask.EventType.Start, OnInfiniteBattleStart);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener(InfiniteBattleTask.EventType.Start, OnInfiniteBattleStart);
    }

    private void OnInfiniteBattleStart()
    {
        if (SailController.instance is QuestSailController)
        {
            Complete();
        }
    }
}
