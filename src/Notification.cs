/*
 * Short notices over the screen (a quest completed without its window). Create queues one; each
 * shows its text on _label under _root (a child object) for _time seconds of real time, one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Notification : MonoBehaviour
{
	private static Notification _instance;

	[SerializeField]
	private GameObject _root;

	[SerializeField]
	private UILabel _label;

	[SerializeField]
	private float _time = 3.0f;

	private readonly Queue<string> _queue = new Queue<string>();
	private bool _showing;

	public static Notification Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		this.CheckGlobalInstance(ref _instance);
		GameObjectUtils.ChangeActive(_root, false);
	}

	public void Create(Notification.NotificationType type, string text, object data)
	{
		Debug.Log("Notification " + type + ": " + text);
		_queue.Enqueue(text);
		if(!_showing)
		{
			StartCoroutine(CoShow());
		}
	}

	IEnumerator CoShow()
	{
		_showing = true;
		while(_queue.Count > 0)
		{
			_label.text = _queue.Dequeue();
			GameObjectUtils.ChangeActive(_root, true);
			float endTime = Time.realtimeSinceStartup + _time;
			while(Time.realtimeSinceStartup < endTime)
			{
				yield return null;
			}
			GameObjectUtils.ChangeActive(_root, false);
		}
		_showing = false;
	}

	public enum NotificationType
	{
		Quest = 0,
	}
}
