/*
 * Completes on a battle win while _canWin holds. OnBattleStart sets that flag and restarts
 * WaitForWin, which treats maxValue as a number of seconds, after which it clears the flag.
 */
using System.Collections;
using UnityEngine;

public class ThunderBoltAchievment : Achievment
{
    private bool _canWin;

    private void OnEnable()
    {
        Messenger.AddListener(SailQuestTasks.EventType.StartTasks, OnBattleStart);
        Messenger.AddListener(SailQuestTasks.EventType.CompleteAllTasks, OnBattleWin);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener(SailQuestTasks.EventType.StartTasks, OnBattleStart);
        Messenger.RemoveListener(SailQuestTasks.EventType.CompleteAllTasks, OnBattleWin);
    }

    private void OnBattleStart()
    {
        _canWin = true;
        this.RestartCoroutine(WaitForWin);
    }

    private IEnumerator WaitForWin()
    {
        yield return new WaitForSeconds(parent.maxValue);
        _canWin = false;
    }

    private void OnBattleWin()
    {
        if (_canWin)
        {
            Complete();
        }
    }
}
