using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a battle's tasks: the GameTask on this object (usually a GameTaskNode over the task
/// objects below it). When it starts, StartTasks is sent; once the task reports completed it is
/// finished and CompleteAllTasks is sent, which means the battle is won.
/// </summary>
public class SailQuestTasks : MonoBehaviour
{
	public enum EventType
	{
		StartTasks = 0,
		CompleteAllTasks = 1,
	}

	[SerializeField]
	private GameTask _tasks;

	private void Start()
	{
		if (_tasks == null)
		{
			_tasks = GetComponent<GameTask>();
		}
		StartCoroutine(CoRun());
	}

	private IEnumerator CoRun()
	{
		Messenger.Invoke(EventType.StartTasks);
		_tasks.StartTask();
		while (!_tasks.IsCompleted())
		{
			yield return null;
		}
		_tasks.FinishTask();
		Messenger.Invoke(EventType.CompleteAllTasks);
	}
}
