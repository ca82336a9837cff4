/*
 * Keeps a single persistent object that runs coroutines for code without its own MonoBehaviour. It
 * is created on first access and survives scene loads. Wait yields whatever it is given, then
 * calls back. Queued jobs run one at a time, each starting only after the previous one finishes,
 * with an end-of-frame wait between checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Runtime : MonoBehaviour {
    static private Runtime _instance;

	private Queue<IEnumerator> _jobs = new Queue<IEnumerator>();

	static public Runtime instance {
		get {
			if (!_instance) {
				GameObject runtime = new GameObject("@runtime");
				_instance = runtime.AddComponent<Runtime>();
				DontDestroyOnLoad(_instance);
			}

			return _instance;
		}
	}

	void Start() {
		StartCoroutine(processJobs());
	}

	public void LoadResource<T>(string path, Action<T> completed) where T: UnityEngine.Object {
		completed((T)Resources.Load(path, typeof(T)));
	}

	public void DoNextUpdate(Action action) {
		// Yielding 0 waits a single frame.
		Wait(0, action);
	}

	public void Wait(object obj, Action completed) {
		StartCoroutine(wait(obj, completed));
	}

	private IEnumerator wait(object wait, Action completed) {
		yield return wait;
		
		if (completed != null)
			completed();
	}

	public void EnqueueJob(MonoBehaviour mono, IEnumerator job) {
		_jobs.Enqueue(job);
	}

	private IEnumerator processJobs() {
		while (true) {
			if (_jobs.Count > 0) {
				var job = _jobs.Dequeue();
				yield return StartCoroutine(job);
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
