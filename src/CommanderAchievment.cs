/*
 * Completes on a battle win if no player ship died since the battle's tasks started. OnStartBattle
 * sets _isAllAlive, any PlayerShipDie clears it, and the win checks it. Before the first start the
 * flag is false, so a win at that point does nothing.
 */
using UnityEngine;

public class CommanderAchievment : Achievment
{
    private bool _isAllAlive;

    private void OnEnable()
    {
        Messenger.AddListener(SailQuestTasks.EventType.StartTasks, OnStartBattle);
        Messenger.AddListener(SailQuestTasks.EventType.CompleteAllTasks, OnBattleWin);
        Messenger.AddListener(Life.EventType.PlayerShipDie, OnShipDie);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener(SailQuestTasks.EventType.StartTasks, OnStartBattle);
        Messenger.RemoveListener(SailQuestTasks.EventType.CompleteAllTasks, OnBattleWin);
        Messenger.RemoveListener(Life.EventType.PlayerShipDie, OnShipDie);
    }

    private void OnStartBattle()
    {
        _isAllAlive = true;
    }

    private void OnBattleWin()
    {
        if (_isAllAlive)
        {
            Complete();
        }
    }

    private void OnShipDie()
    {
        _isAllAlive = false;
    }
}
