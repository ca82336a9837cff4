/*
 * Base for runtime achievement trackers. Subclasses listen for game events, update the parent
 * asset's currentValue and call Check. Check completes the achievement once the value reaches
 * maxValue, or otherwise reports progress. The parent's isCompleted flag guards completion, so the
 * Complete event, the reward and the splash happen only once.
 */
using System;
using UnityEngine;

public abstract class Achievment : MonoBehaviour
{
    public enum EventType
    {
        NewGame,
        Complete,
        Progress
    }

    [SerializeField] protected AAchievment parent;

    public AAchievment achievmentInfo { get { return parent; } }

    protected void Complete()
    {
        // This assignment comes before the isCompleted guard, so the stored value reaches maxValue
        // even on a repeat call.
        parent.currentValue = parent.maxValue;

        if (parent.isCompleted)
            return;
        Messenger.Invoke(EventType.Complete, parent);
        Debug.Log("achievment " + parent.achievmentName + " complete");
        AddReward();
        UIGame.instance.AddSplashMessage(TextGame.AchievmentUnlocked(parent), parent);
        // The flag is set last because its setter destroys the asset's cached runtime object,
        // which may be this one.
        parent.isCompleted = true;
    }

    protected void Progress()
    {
        if (parent.isCompleted)
            return;
        Messenger.Invoke(EventType.Progress, parent);
    }

    public virtual void CheckValues() { }

    public void Check()
    {
        Debug.Log(string.Format("Achievement {0} progress : currentValue = {1}, maxValue = {2}", parent.name, parent.currentValue, parent.maxValue));
        if (parent.currentValue >= parent.maxValue)
        {
            Complete();
        }
        else if (parent.currentValue > 0)
        {
            Progress();
        }
    }

    public void AddProgressAndCheck(int additionalValue)
    {
        parent.currentValue += additionalValue;
        Check();
    }
    public void AddReward()
    {
        Profile.instance.specRes += parent.specialResourceReward;
    }

}
