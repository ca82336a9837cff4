using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Instance checks and coroutine helpers for components. The method-group helpers remember which
/// coroutine each method started on each component, so StopCoroutine and RestartCoroutine can stop
/// it by the method alone.
/// </summary>
public static class MonoBehaviourUtils
{
	static readonly ConditionalWeakTable<MonoBehaviour, Dictionary<string, Coroutine>> _started =
		new ConditionalWeakTable<MonoBehaviour, Dictionary<string, Coroutine>>();

	/// <summary>
	/// The first instance wins and survives scene loads; a later copy is destroyed and reports false.
	/// </summary>
	public static bool CheckGlobalInstance<T>(this T self, ref T instance) where T : MonoBehaviour
	{
		if (!CheckInstance(self, ref instance))
		{
			return false;
		}
		Object.DontDestroyOnLoad(self.transform.root.gameObject);
		return true;
	}

	/// <summary>
	/// The first live instance wins; a later copy is destroyed and reports false.
	/// </summary>
	public static bool CheckInstance<T>(this T self, ref T instance) where T : MonoBehaviour
	{
		if (instance != null && instance != self)
		{
			Object.Destroy(self.gameObject);
			return false;
		}
		instance = self;
		return true;
	}

	public static Coroutine StartWaitForCondition(this MonoBehaviour mono, Func<bool> condition, Action completed = null)
	{
		return mono.StartCoroutine(CoWaitForCondition(condition, completed));
	}

	static IEnumerator CoWaitForCondition(Func<bool> condition, Action completed)
	{
		while (!condition())
		{
			yield return null;
		}
		completed.SafeInvoke();
	}

	/// <summary>
	/// Calls action with a callback and waits for it; after timeout seconds without an answer the
	/// default value is handed on instead. The callback gets exactly one value.
	/// </summary>
	public static Coroutine StartWaitForActionCallback<T>(this MonoBehaviour mono, Action<Action<T>> action, float timeout, T defaultValue, Action<T> callback)
	{
		return mono.StartCoroutine(CoWaitForActionCallback(action, timeout, defaultValue, callback));
	}

	static IEnumerator CoWaitForActionCallback<T>(Action<Action<T>> action, float timeout, T defaultValue, Action<T> callback)
	{
		bool answered = false;
		T result = defaultValue;
		action(value =>
		{
			if (!answered)
			{
				answered = true;
				result = value;
			}
		});
		float endTime = Time.realtimeSinceStartup + timeout;
		while (!answered && Time.realtimeSinceStartup < endTime)
		{
			yield return null;
		}
		answered = true;
		callback.SafeInvoke(result);
	}

	public static Coroutine StartCoroutine(this MonoBehaviour mono, Func<IEnumerator> routine)
	{
		return Remember(mono, routine.Method.Name, mono.StartCoroutine(routine()));
	}

	public static Coroutine StartCoroutine<T>(this MonoBehaviour mono, Func<T, IEnumerator> routine, T arg)
	{
		return Remember(mono, routine.Method.Name, mono.StartCoroutine(routine(arg)));
	}

	public static void StopCoroutine(this MonoBehaviour mono, Func<IEnumerator> routine)
	{
		Stop(mono, routine.Method.Name);
	}

	public static void StopCoroutine<T>(this MonoBehaviour mono, Func<T, IEnumerator> routine)
	{
		Stop(mono, routine.Method.Name);
	}

	public static Coroutine RestartCoroutine(this MonoBehaviour mono, Func<IEnumerator> routine)
	{
		StopCoroutine(mono, routine);
		return StartCoroutine(mono, routine);
	}

	public static Coroutine RestartCoroutine<T>(this MonoBehaviour mono, Func<T, IEnumerator> routine, T arg)
	{
		StopCoroutine(mono, routine);
		return StartCoroutine(mono, routine, arg);
	}

	static Coroutine Remember(MonoBehaviour mono, string method, Coroutine coroutine)
	{
		_started.GetOrCreateValue(mono)[method] = coroutine;
		return coroutine;
	}

	static void Stop(MonoBehaviour mono, string method)
	{
		Dictionary<string, Coroutine> started;
		Coroutine coroutine;
		if (_started.TryGetValue(mono, out started) && started.TryGetValue(method, out coroutine))
		{
			started.Remove(method);
			mono.StopCoroutine(coroutine);
		}
	}
}
