/*
 * Base component for tasks run by GameTaskNode. StartTask begins the work, IsCompleted and
 * IsFailed are polled every frame, and FinishTask is called once the task counts as done. By
 * default a task never fails.
 */
using UnityEngine;

public abstract class GameTask : MonoBehaviour
{
    // Public Virtual Methods....................................................................................Public Virtual Methods

    public abstract void StartTask();

    public virtual bool IsFailed()
    {
        return false;
    }

    public abstract bool IsCompleted();

    public abstract void FinishTask();

    // ................................................................................Public Virtual Methods
}
