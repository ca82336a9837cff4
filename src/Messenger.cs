/*
 * Global message bus. Listeners are kept per event value (any enum value; values of different
 * enum types never meet). Invoke calls the listeners present when it starts, in the order they
 * were added, skipping any removed meanwhile; one added meanwhile waits for the next Invoke.
 * A listener without argument hears every Invoke of its event; a typed one hears the Invokes
 * whose argument is of its type (or null for a reference type). Nobody listening is fine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger
{
	static readonly Dictionary<Enum, List<Delegate>> _listeners = new Dictionary<Enum, List<Delegate>>();

	public static void AddListener(Enum eventType, Action handler) { Add(eventType, handler); }
	public static void AddListener<T>(Enum eventType, Action<T> handler) { Add(eventType, handler); }
	public static void RemoveListener(Enum eventType, Action handler) { Remove(eventType, handler); }
	public static void RemoveListener<T>(Enum eventType, Action<T> handler) { Remove(eventType, handler); }

	public static void Invoke(Enum eventType)
	{
		foreach(var handler in Snapshot(eventType))
		{
			if(!IsListening(eventType, handler)) continue;

			var action = handler as Action;
			if(action != null) action();
		}
	}

	public static void Invoke<T>(Enum eventType, T arg)
	{
		foreach(var handler in Snapshot(eventType))
		{
			if(!IsListening(eventType, handler)) continue;

			var typed = handler as Action<T>;
			if(typed != null)
			{
				typed(arg);
				continue;
			}

			var action = handler as Action;
			if(action != null)
			{
				action();
				continue;
			}

			// A listener of another type than T still hears an argument of its type.
			var parameterType = handler.GetType().GetGenericArguments()[0];
			if(arg == null ? !parameterType.IsValueType : parameterType.IsInstanceOfType(arg))
			{
				handler.DynamicInvoke(arg);
			}
		}
	}

	public enum MessengerMode
	{
		DONT_REQUIRE_LISTENER = 0,
	}

	static void Add(Enum eventType, Delegate handler)
	{
		if(handler == null) return;

		List<Delegate> list;
		if(!_listeners.TryGetValue(eventType, out list))
		{
			list = new List<Delegate>();
			_listeners.Add(eventType, list);
		}
		list.Add(handler);
	}

	static void Remove(Enum eventType, Delegate handler)
	{
		List<Delegate> list;
		if(handler != null && _listeners.TryGetValue(eventType, out list))
		{
			list.Remove(handler);
		}
	}

	static Delegate[] Snapshot(Enum eventType)
	{
		List<Delegate> list;
		return _listeners.TryGetValue(eventType, out list) ? list.ToArray() : new Delegate[0];
	}

	/// <summary>
	/// Compares by instance, so of two equal delegates added twice and one removed, one still
	/// hears.
	/// </summary>
	static bool IsListening(Enum eventType, Delegate handler)
	{
		List<Delegate> list;
		if(!_listeners.TryGetValue(eventType, out list)) return false;

		foreach(var d in list)
		{
			if(ReferenceEquals(d, handler)) return true;
		}
		return false;
	}
}
