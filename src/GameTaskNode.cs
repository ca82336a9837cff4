/*
 * Composite task that runs the GameTask components on its sorted children, either all at once or
 * one after another, and reports their combined progress. StartTask stops any earlier run, clears
 * both flags and starts the matching coroutine. IsCompleted and IsFailed read flags that the
 * coroutine updates each frame, so a parent node can poll this node like a leaf task. FinishTask
 * stops the coroutine, and when finishTasksIfFailed is set and a failure was seen, it finishes
 * every child task as well.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameTaskNode : GameTask
{
    public bool parallel = true;
    public bool finishTasksIfFailed;

    private bool _isCompleted;
    private bool _isFailed;

    // Public Virtual Methods...............................................................................Public Virtual Methods

    public override void StartTask()
    {
        StopAllCoroutines();
        _isFailed = false;
        _isCompleted = false;

        if (this.parallel)
        {
            this.StartCoroutine(CoStartParallel);
        }
        else
        {
            this.StartCoroutine(CoStartList);
        }
    }

    public override bool IsCompleted()
    {
        return _isCompleted;
    }

    public override bool IsFailed()
    {
        return _isFailed;
    }

    public override void FinishTask()
    {
        StopAllCoroutines();
        if (_isFailed && this.finishTasksIfFailed)
        {
            var childs = TransformUtils.GetSortedChildren(this.transform, false, false);
            var tasks = childs.SelectNotNull(c => c.GetComponent<GameTask>());
            foreach (var task in tasks)
            {
                task.FinishTask();
            }
        }
    }

    // ...............................................................................Public Virtual Methods

    private IEnumerator CoStartParallel()
    {
        List<Transform> children = TransformUtils.GetSortedChildren(this.transform, false, false);

        IEnumerable<GameTask> tasks = children.SelectNotNull(c => c.GetComponent<GameTask>());

        foreach (GameTask task in tasks)
        {
            task.StartTask();
        }

        while (true)
        {
            // Failure does not end the wait. The node completes only when every child reports
            // completed, and _isFailed reflects only the latest frame. With no child tasks,
            // nothing is incomplete, so the node completes on the first pass.
            _isFailed = tasks.Any(t => t.IsFailed());
            _isCompleted = !tasks.Any(t => !t.IsCompleted());
            if (_isCompleted)
            {
                break;
            }

            yield return null;
        }

        // Children are finished only after all of them have completed.
        foreach (GameTask task in tasks)
        {
            task.FinishTask();
        }
    }

    private IEnumerator CoStartList()
    {
        List<Transform> children = TransformUtils.GetSortedChildren(this.transform, false, false);

        IEnumerable<GameTask> tasks = children.SelectNotNull(c => c.GetComponent<GameTask>());

        foreach (GameTask task in tasks)
        {
            task.StartTask();
            while (true)
            {
                // _isFailed mirrors only the child currently being waited on and never stops the
                // sequence. Each child is finished before the next one starts.
                _isFailed = task.IsFailed();
                if (task.IsCompleted())
                {
                    break;
                }

                yield return null;
            }
            task.FinishTask();
        }
        // Set only after the last child finishes, so a node with no child tasks completes at once.
        _isCompleted = true;
    }
}
