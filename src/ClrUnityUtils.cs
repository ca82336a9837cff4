using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Linq = System.Linq.Enumerable;

/// <summary>
/// Sequence helpers for files that do not import System.Linq. Being in the global namespace they
/// are found before System.Linq, so each one must behave as its System.Linq namesake does.
/// </summary>
public static class ClrUnityUtils
{
	public static int Count<T>(this IEnumerable<T> source) { return Linq.Count(source); }
	public static T[] ToArray<T>(this IEnumerable<T> source) { return Linq.ToArray(source); }
	public static List<T> ToList<T>(this IEnumerable<T> source) { return Linq.ToList(source); }
	public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return Linq.Where(source, predicate); }
	public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) { return Linq.Select(source, selector); }
	public static bool Any<T>(this IEnumerable<T> source) { return Linq.Any(source); }
	public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return Linq.Any(source, predicate); }
	public static bool All<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return Linq.All(source, predicate); }
	public static int Sum<T>(this IEnumerable<T> source, Func<T, int> selector) { return Linq.Sum(source, selector); }
	public static T First<T>(this IEnumerable<T> source) { return Linq.First(source); }
	public static T FirstOrDefault<T>(this IEnumerable<T> source) { return Linq.FirstOrDefault(source); }
	public static bool Contains<T>(this IEnumerable<T> source, T item) { return Linq.Contains(source, item); }
	public static IEnumerable<T> Union<T>(this IEnumerable<T> first, IEnumerable<T> second) { return Linq.Union(first, second); }

	/// <summary>
	/// The sequence without the given items (one or more single elements).
	/// </summary>
	public static IEnumerable<T> Except<T>(this IEnumerable<T> source, params T[] items) { return Linq.Except(source, items); }

	public static IEnumerable<T> Cast<T>(this IEnumerable source) { return Linq.Cast<T>(source); }

	public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
	{
		foreach (T item in Linq.ToArray(source))
		{
			action(item);
		}
	}

	/// <summary>
	/// Skips nulls, destroyed engine objects included.
	/// </summary>
	public static IEnumerable<T> SelectNotNull<T>(this IEnumerable<T> source)
	{
		foreach (T item in source)
		{
			if (!IsNull(item))
			{
				yield return item;
			}
		}
	}

	public static IEnumerable<TResult> SelectNotNull<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
	{
		return SelectNotNull(Linq.Select(source, selector));
	}

	public static IEnumerable<TResult> SelectOfType<TResult>(this IEnumerable source) { return Linq.OfType<TResult>(source); }

	/// <summary>
	/// The first element with the greatest key; throws on an empty sequence.
	/// </summary>
	public static T MaxElement<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
	{
		return BestElement(source, key, 1, true);
	}

	public static T MaxElementOrDefault<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
	{
		return BestElement(source, key, 1, false);
	}

	public static T MinElement<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
	{
		return BestElement(source, key, -1, true);
	}

	static T BestElement<T, TKey>(IEnumerable<T> source, Func<T, TKey> key, int sign, bool required)
	{
		Comparer<TKey> comparer = Comparer<TKey>.Default;
		bool found = false;
		T best = default(T);
		TKey bestKey = default(TKey);
		foreach (T item in source)
		{
			TKey itemKey = key(item);
			if (!found || comparer.Compare(itemKey, bestKey) * sign > 0)
			{
				found = true;
				best = item;
				bestKey = itemKey;
			}
		}
		if (!found && required)
		{
			throw new InvalidOperationException("Sequence contains no elements");
		}
		return best;
	}

	/// <summary>
	/// Index of the first element that matches, or -1.
	/// </summary>
	public static int FirstIndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		int index = 0;
		foreach (T item in source)
		{
			if (predicate(item))
			{
				return index;
			}
			index++;
		}
		return -1;
	}

	public static T[] ToArraySorted<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) { return Linq.ToArray(Linq.OrderBy(source, key)); }
	public static List<T> SortToList<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) { return Linq.ToList(Linq.OrderBy(source, key)); }

	/// <summary>
	/// Sorts the array in place by the key; equal keys keep their order.
	/// </summary>
	public static void Sort<T, TKey>(this T[] array, Func<T, TKey> key)
	{
		T[] sorted = ToArraySorted(array, key);
		Array.Copy(sorted, array, array.Length);
	}

	/// <summary>
	/// A random element drawn with the engine's Random, or the default of T when empty.
	/// </summary>
	public static T RandomItem<T>(this IEnumerable<T> source)
	{
		T[] items = Linq.ToArray(source);
		return items.Length == 0 ? default(T) : items[UnityEngine.Random.Range(0, items.Length)];
	}

	public static Dictionary<TKey, List<T>> ToGroupDictionary<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
	{
		var result = new Dictionary<TKey, List<T>>();
		foreach (T item in source)
		{
			TKey itemKey = key(item);
			List<T> group;
			if (!result.TryGetValue(itemKey, out group))
			{
				group = new List<T>();
				result.Add(itemKey, group);
			}
			group.Add(item);
		}
		return result;
	}

	public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
	{
		TValue value;
		return dictionary.TryGetValue(key, out value) ? value : defaultValue;
	}

	public static void AddOrSet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
	{
		dictionary[key] = value;
	}

	/// <summary>
	/// True when every bit of flag is set in value.
	/// </summary>
	public static bool IsFlag(this Enum value, Enum flag)
	{
		long bits = Convert.ToInt64(flag);
		return (Convert.ToInt64(value) & bits) == bits;
	}

	/// <summary>
	/// Calls the target's method of that name (any visibility) whose parameters take the arguments'
	/// runtime types, preferring the most specific one. False when none fits.
	/// </summary>
	public static bool TryInvoke(this object target, string methodName, params object[] args)
	{
		MethodInfo best = null;
		foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (method.Name == methodName && Accepts(method, args) && (best == null || MoreSpecific(method, best)))
			{
				best = method;
			}
		}
		if (best == null)
		{
			return false;
		}
		best.Invoke(target, args);
		return true;
	}

	static bool Accepts(MethodInfo method, object[] args)
	{
		ParameterInfo[] parameters = method.GetParameters();
		if (parameters.Length != args.Length)
		{
			return false;
		}
		for (int i = 0; i < args.Length; i++)
		{
			Type type = parameters[i].ParameterType;
			if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]))
			{
				return false;
			}
		}
		return true;
	}

	static bool MoreSpecific(MethodInfo method, MethodInfo other)
	{
		ParameterInfo[] a = method.GetParameters();
		ParameterInfo[] b = other.GetParameters();
		for (int i = 0; i < a.Length; i++)
		{
			if (!b[i].ParameterType.IsAssignableFrom(a[i].ParameterType))
			{
				return false;
			}
		}
		return true;
	}

	static bool IsNull<T>(T item)
	{
		UnityEngine.Object unityObject = item as UnityEngine.Object;
		return item == null || (unityObject as object != null && unityObject == null);
	}
}
