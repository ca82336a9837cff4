/// <summary>
/// Completes when a battle is won without the player taking damage. StartTasks marks a battle as
/// running and zeroes the damage total. DamageDealToPlayer adds to that total only while a battle
/// runs. CompleteAllTasks ends the battle and completes the achievement only if the total is still
/// zero.
/// </summary>
public class AchievmentDryVictory : Achievment
{
    private bool _isBattleStarted;
    private int _damage;

    private void OnEnable()
    {
        Messenger.AddListener(SailQuestTasks.EventType.StartTasks, OnStartBattle);
        Messenger.AddListener(SailQuestTasks.EventType.CompleteAllTasks, OnBattleWin);
        Messenger.AddListener<int>(Life.EventType.DamageDealToPlayer, OnDamage);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener(SailQuestTasks.EventType.StartTasks, OnStartBattle);
        Messenger.RemoveListener(SailQuestTasks.EventType.CompleteAllTasks, OnBattleWin);
        Messenger.RemoveListener<int>(Life.EventType.DamageDealToPlayer, OnDamage);
    }

    private void OnStartBattle()
    {
        _isBattleStarted = true;
        _damage = 0;
    }

    private void OnBattleWin()
    {
        _isBattleStarted = false;
        if (_damage == 0)
        {
            Complete();
        }
    }

    private void OnDamage(int d)
    {
        if (_isBattleStarted)
        {
            _damage += d;
        }
    }
}
