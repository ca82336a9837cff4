/*
 * Turns a sequence into one log line: each item passes through the selector, and the texts are
 * joined by the separator, ", " when none is given.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Joins items into one line for the log.
/// </summary>
public static class PrintUtils
{
	public static string PrintAll<T>(this IEnumerable<T> items)
	{
		return PrintAll(items, item => item);
	}

	public static string PrintAll<T>(this IEnumerable<T> items, Func<T, object> selector, string separator = null)
	{
		// A null sequence prints as "null", while an empty one gives an empty string.
		if (items == null)
		{
			return "null";
		}
		var texts = new List<string>();
		foreach (T item in items)
		{
			object value = selector(item);
			texts.Add(value == null ? "null" : value.ToString());
		}
		return string.Join(separator ?? ", ", texts.ToArray());
	}
}
