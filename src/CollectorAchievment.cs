/*
 * Adds one for each unlocked non-special ability. It completes when the count reaches the number
 * of non-special ability assets, which CheckValues writes into the parent's maxValue.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectorAchievment : Achievment
{
    private void OnEnable()
    {
        Messenger.AddListener<AAbility>(AAbility.EventType.Unlock, OnUnlock);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener<AAbility>(AAbility.EventType.Unlock, OnUnlock);
    }

    private void OnUnlock(AAbility a)
    {
        if (!a.isSpecial)
        {
            AddProgressAndCheck(1);
        }
    }

    public override void CheckValues()
    {
        IEnumerable<AAbility> nonSpecialAbilities = Assets.GetItems<AAbility>().Where(a=>!a.isSpecial);
        parent.maxValue = nonSpecialAbilities.Count();
    }
}
