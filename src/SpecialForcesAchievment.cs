/*
 * Completes on a battle win only if an ability was used and the battery never fired during that
 * battle. A battery Fire sets _usedRestricted and clears _canWin. An ability use sets _canWin only
 * while nothing restricted has happened, and StartTasks resets both flags.
 */
using UnityEngine;

public class SpecialForcesAchievment : Achievment
{
    private bool _canWin;
    private bool _usedRestricted;

    private void OnEnable()
    {
        Messenger.AddListener(SailQuestTasks.EventType.StartTasks, OnStartBattle);
        Messenger.AddListener(SailQuestTasks.EventType.CompleteAllTasks, OnBattleWin);
        Messenger.AddListener(Battery.EventType.Fire, OnFire);
        Messenger.AddListener<Ability>(Ability.EventType.UseAbility, OnAbilityUse);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener(SailQuestTasks.EventType.StartTasks, OnStartBattle);
        Messenger.RemoveListener(SailQuestTasks.EventType.CompleteAllTasks, OnBattleWin);
        Messenger.RemoveListener(Battery.EventType.Fire, OnFire);
        Messenger.RemoveListener<Ability>(Ability.EventType.UseAbility, OnAbilityUse);
    }

    private void OnStartBattle()
    {
        _usedRestricted = false;
        _canWin = false;
    }

    private void OnAbilityUse(Ability a)
    {
        if (!_usedRestricted)
        {
            _canWin = true;
        }
    }

    private void OnBattleWin()
    {
        if (!_usedRestricted && _canWin)
        {
            Complete();
        }
    }

    /// <summary>
    /// Once set, _usedRestricted stops later ability uses from re-enabling the win until the next
    /// battle starts.
    /// </summary>
    private void OnFire()
    {
        _usedRestricted = true;
        _canWin = false;
    }
}
